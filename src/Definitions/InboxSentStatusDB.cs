/*
 * Builds a per-day summary of mail: for each ENTRYDATE, the number of incoming mails (SUBTYPE 1),
 * sent mails (SUBTYPE 2) and the summed postage, counting only mails with STATUSID 1 or 3. The SQL
 * text differs between Access and SQL Server in the TOP syntax and in how the date bounds are
 * compared. Any error leaves the list with the rows read so far.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Postbook.Data;

namespace Postbook.Definitions
{
	public static class InboxSentStatusDB
	{
		public static List<InboxSentStatusItem> GetItems(DateTime? DateFrom, DateTime? DateTo, int ItemsMax)
		{
			List<InboxSentStatusItem> items = new List<InboxSentStatusItem>();

			try
			{
				string sqlCommandText = string.Empty;
				List<CommandParameter> CommandParameters = new List<CommandParameter>();

				switch (Configuration.LocalConfiguration.DatabaseType)
				{
					case Configuration.DatabaseType.MSAccess:
						// An ItemsMax of -1 is rewritten to Int32.MaxValue, so TOP 2147483647 acts
						// as no limit. Each inner SELECT tags a mail with 1 in INBOX or SENT, and
						// MAILID stays in the column list so UNION keeps distinct mails that share
						// the other values. Because TOP takes rows in ORDER BY order, the result
						// holds the earliest ItemsMax dates.
						sqlCommandText = "SELECT TOP " + ItemsMax.ToString().Replace("-1", Int32.MaxValue.ToString()) + " ENTRYDATE, SUM(INBOX) AS SUM_INBOX, SUM(SENT) AS SUM_SENT, SUM(POSTAGE) AS SUM_POSTAGE FROM (SELECT MAILID, ENTRYDATE, 1 AS INBOX, 0 AS SENT, POSTAGE FROM T_MAIL WHERE (SUBTYPE = 1) AND (STATUSID = 1 OR STATUSID = 3) UNION SELECT MAILID, ENTRYDATE, 0 AS INBOX, 1 AS SENT, POSTAGE FROM T_MAIL WHERE (SUBTYPE = 2) AND (STATUSID = 1 OR STATUSID = 3)) AS A WHERE (1 = 1)";
						break;
					case Configuration.DatabaseType.MSSqlServer:
						// Same query as for Access, except that SQL Server takes the TOP count in
						// parentheses.
						sqlCommandText = "SELECT TOP (" + ItemsMax.ToString().Replace("-1", Int32.MaxValue.ToString()) + ") ENTRYDATE, SUM(INBOX) AS SUM_INBOX, SUM(SENT) AS SUM_SENT, SUM(POSTAGE) AS SUM_POSTAGE FROM (SELECT MAILID, ENTRYDATE, 1 AS INBOX, 0 AS SENT, POSTAGE FROM T_MAIL WHERE (SUBTYPE = 1) AND (STATUSID = 1 OR STATUSID = 3) UNION SELECT MAILID, ENTRYDATE, 0 AS INBOX, 1 AS SENT, POSTAGE FROM T_MAIL WHERE (SUBTYPE = 2) AND (STATUSID = 1 OR STATUSID = 3)) AS A WHERE (1 = 1)";
						break;
				}

				if (DateFrom != null)
				{
					switch (Configuration.LocalConfiguration.DatabaseType)
					{
						case Configuration.DatabaseType.MSAccess:
							sqlCommandText += " AND (ENTRYDATE >= @PARAM01)";
							CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Date, DateFrom));
							break;
						case Configuration.DatabaseType.MSSqlServer:
							// The bound is passed as text in month/day/year order without zero
							// padding, which style 101 in CONVERT parses; DATEDIFF in days then
							// ignores the time of day, so a mail at any hour of the DateFrom day
							// passes >= 0.
							string dateFrom = DateFrom.Value.Month.ToString() + "/" + DateFrom.Value.Day.ToString() + "/" + DateFrom.Value.Year.ToString();
							sqlCommandText += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM01, 101), ENTRYDATE) >= 0)";			// 101 denotes US standard.
							CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.String, dateFrom));
							break;
					}
				}

				if (DateTo != null)
				{
					switch (Configuration.LocalConfiguration.DatabaseType)
					{
						case Configuration.DatabaseType.MSAccess:
							sqlCommandText += " AND (ENTRYDATE <= @PARAM02)";
							CommandParameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.Date, DateTo));
							break;
						case Configuration.DatabaseType.MSSqlServer:
							string dateTo = DateTo.Value.Month.ToString() + "/" + DateTo.Value.Day.ToString() + "/" + DateTo.Value.Year.ToString();
							// Likewise, <= 0 keeps every mail of the DateTo day, whatever its
							// time.
							sqlCommandText += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM02, 101), ENTRYDATE) <= 0)";			// 101 denotes US standard.
							CommandParameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.String, dateTo));
							break;
					}
				}

				sqlCommandText += " GROUP BY ENTRYDATE ORDER BY ENTRYDATE";


				DbDataReader reader = SqlManager.GetDataReader(sqlCommandText, CommandParameters);
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						InboxSentStatusItem item = new InboxSentStatusItem();
						item.EntryDate = Convert.ToDateTime(reader["ENTRYDATE"]);
						item.SumInbox = Convert.ToInt32(reader["SUM_INBOX"]);
						item.SumSent = Convert.ToInt32(reader["SUM_SENT"]);
						// A SUM over only null postage values comes back as DBNull, and the item
						// then keeps SumPostage at 0.
						if (reader["SUM_POSTAGE"] != System.DBNull.Value)
						{
							item.SumPostage = Convert.ToDouble(reader["SUM_POSTAGE"]);
						}

						items.Add(item);
						item = null;
					}
				}

				reader.Close();
			}
			catch
			{
				// return items anyway in case of any error.
			}

			return items;
		}
	}
}
