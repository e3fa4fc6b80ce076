/*
 * Reads countries from T_COUNTRY through SqlManager. Open loads one row by ID into a CountryItem,
 * and GetItems lists all IDs ordered by title and opens each one separately. Failures are
 * swallowed, giving null from Open and a possibly shorter list from GetItems.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Postbook.Data;

namespace Postbook.Definitions
{
	public class CountryItem : IBasicItem
	{
		private int countryID;
		public int CountryID
		{
			get { return this.countryID; }
			set { this.countryID = value; }
		}

		private string title;
		public string Title
		{
			get { return this.title; }
			set { this.title = value; }
		}

		private string titleEn;
		public string TitleEn
		{
			get { return this.titleEn; }
			set { this.titleEn = value; }
		}

		private string isoCode2;
		public string IsoCode2
		{
			get { return this.isoCode2; }
			set { this.isoCode2 = value; }
		}

		public string ID
		{
			get
			{
				return this.countryID.ToString();
			}
		}

		public string DisplayString
		{
			get
			{
				string temp = this.title;

				// Truncates to the DisplayStringLengthMax app setting, counting the ellipsis. With
				// a maximum of 10, a 14-character title becomes its first 7 characters plus "...".
				if (temp.Length > Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
					temp = temp.Substring(0, Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";

				return temp;
			}
		}
	}

	public static class CountryDB
	{
		public static CountryItem Open(int CountryID)
		{
			try
			{
				// ID 0, no matching row or any failure returns null. Only the first row is read,
				// and the reader is disposed when the if statement under the using ends, including
				// when that statement throws.
				if (CountryID == 0)
					throw new Exception();
				
				List<CommandParameter> commandParameters = new List<CommandParameter>();

				string selStr = "SELECT * FROM T_COUNTRY WHERE COUNTRYID = @PARAM01";
				
				commandParameters.Add(new CommandParameter("@PARAM01", DbType.Int32, CountryID));

				using (System.Data.Common.DbDataReader dataReader = SqlManager.GetDataReader(selStr, commandParameters))

				if (dataReader.HasRows)
				{
					dataReader.Read();
					
					CountryItem countryItem = new CountryItem();
					countryItem.CountryID = Convert.ToInt32(dataReader["COUNTRYID"]);
					countryItem.Title = dataReader["TITLE"].ToString();
					countryItem.TitleEn = dataReader["TITLE_EN"].ToString();
					countryItem.IsoCode2 = dataReader["ISOCODE2"].ToString();

					dataReader.Close();

					return countryItem;
				}
				else
					throw new Exception();
			}
			catch
			{
				return null;
			}
		}

		public static List<IBasicItem> GetItems()
		{
			List<IBasicItem> items = new List<IBasicItem>();

			try
			{
				string selStr = "SELECT COUNTRYID FROM T_COUNTRY ORDER BY TITLE";
				
				System.Data.Common.DbDataReader dataReader = SqlManager.GetDataReader(selStr);

				if (dataReader.HasRows)
				{
					while (dataReader.Read())
					{
						// Costs one extra query per country; a null returned by Open is added as
						// it is.
						IBasicItem item = CountryDB.Open(Convert.ToInt32(dataReader["COUNTRYID"]));
						items.Add(item);
						item = null;
					}
				}

				dataReader.Close();
			}
			catch
			{
			}

			return items;
		}
	}
}
