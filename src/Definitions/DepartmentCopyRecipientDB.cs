/*
 * Stores and reads the links between a department and the persons who receive copies of its mail,
 * kept as rows of T_DEPARTMENT_COPY_RECIPIENT. The write methods return a ReturnValue code instead
 * of throwing, and any failure inside a try, including an exception thrown on purpose, becomes
 * UndefinedError. The list method collects matching person IDs and loads each one through
 * PersonDB.Open, so the result holds full person items sorted by name.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Postbook.Data;

namespace Postbook.Definitions
{
	public static class DepartmentCopyRecipientDB
	{
		public static ReturnValue AddNew(DepartmentCopyRecipientItem Item)
		{
			if (Item == null)							// check whether the item is valid.
			{
				return ReturnValue.UndefinedError;
			}

			// ValidationResult yields RequiredFieldEmpty when either DepartmentID or PersonID is
			// 0, and that code goes back to the caller unchanged without touching the database.
			ReturnValue result = Item.ValidationResult;	// check whether the data is valid.
			if (result != ReturnValue.NoError)
			{
				return result;
			}

			try
			{
				List<CommandParameter> CommandParameters = new List<CommandParameter>();
				string sqlCommandText = "INSERT INTO T_DEPARTMENT_COPY_RECIPIENT (DEPARTMENTID, PERSONID) VALUES (@PARAM01, @PARAM02)";

				CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, Item.DepartmentID));
				CommandParameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.Int32, Item.PersonID));

				// Exactly one inserted row counts as success; any other count is turned into an
				// exception so the catch maps it to UndefinedError.
				if (SqlManager.GetNonQueryCommandResult(sqlCommandText, CommandParameters) != 1)
				{
					throw new System.Exception();
				}
				else
				{
					return ReturnValue.NoError;
				}
			}
			catch
			{
				return ReturnValue.UndefinedError;
			}
		}

		public static ReturnValue Delete(DepartmentCopyRecipientItem Item)
		{
			if (Item == null)							// check whether the item is valid.
			{
				return ReturnValue.UndefinedError;
			}

			try
			{
				List<CommandParameter> CommandParameters = new List<CommandParameter>();
				// Removes a single link by its own key; DepartmentID and PersonID of the item are
				// not used here, so DepartmentCopyRecipientID must be set.
				string sqlCommandText = "DELETE FROM T_DEPARTMENT_COPY_RECIPIENT WHERE DEPARTMENT_COPY_RECIPIENTID = @PARAM01";

				CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, Item.DepartmentCopyRecipientID));

				if (SqlManager.GetNonQueryCommandResult(sqlCommandText, CommandParameters) != 1)
				{
					throw new System.Exception();
				}
				else
				{
					return ReturnValue.NoError;
				}
			}
			catch
			{
				return ReturnValue.UndefinedError;
			}
		}
		
		public static List<IBasicItem> GetCopyRecipientItems(int DepartmentID, PersonDB.ListStatus ListStatus)
		{
			List<IBasicItem> items = new List<IBasicItem>();

			try
			{
				// An ID of 0 is rejected by throwing, which the catch turns into an empty list.
				if (DepartmentID == 0)
				{
					throw new System.Exception();
				}

				List<CommandParameter> CommandParameters = new List<CommandParameter>();
				string sqlCommandText = "SELECT PERSONID FROM T_PERSON WHERE PERSONID IN (SELECT PERSONID FROM T_DEPARTMENT_COPY_RECIPIENT WHERE DEPARTMENTID = @PARAM01)";

				/* filter the results */
				CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, DepartmentID));

				// The status clause is appended after the subquery closes, so it filters
				// T_PERSON.STATUSID, and AllItems adds nothing; for example OnlineAndOfflineItems
				// yields ... WHERE PERSONID IN (...) AND (STATUSID = 1 OR STATUSID = 2) ORDER BY
				// LASTNAME, FIRSTNAME.
				switch (ListStatus)
				{
					case PersonDB.ListStatus.OnlineItems:					//PersonStatus.Online
						sqlCommandText += " AND (STATUSID = 1)";
						break;
					case PersonDB.ListStatus.OfflineItems:					//PersonStatus.Offline
						sqlCommandText += " AND (STATUSID = 2)";
						break;
					case PersonDB.ListStatus.ArchivedItems:					//PersonStatus.Archive
						sqlCommandText += " AND (STATUSID = 3)";
						break;
					case PersonDB.ListStatus.DeletedItems:					//PersonStatus.Deleted
						sqlCommandText += " AND (STATUSID = 4)";
						break;
					case PersonDB.ListStatus.OnlineAndOfflineItems:			//(PersonStatus.Online || PersonStatus.Offline)
						sqlCommandText += " AND (STATUSID = 1 OR STATUSID = 2)";
						break;
					case PersonDB.ListStatus.AllItems:						//(PersonStatus.Online || PersonStatus.Offline || PersonStatus.Archive || PersonStatus.Deleted)
						break;
				}

				sqlCommandText += " ORDER BY LASTNAME, FIRSTNAME";


				DbDataReader reader = SqlManager.GetDataReader(sqlCommandText, CommandParameters);
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						// Each row costs a further query through PersonDB.Open, and its result is
						// added in reader order, which keeps the name sorting.
						IBasicItem item = PersonDB.Open(Convert.ToInt32(reader["PERSONID"]));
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

		public static ReturnValue DeleteAllCopyRecipientItems(int DepartmentID)
		{
			try
			{
				if (DepartmentID == 0)
				{
					throw new System.Exception();
				}

				List<CommandParameter> CommandParameters = new List<CommandParameter>();
				string sqlCommandText = "DELETE FROM T_DEPARTMENT_COPY_RECIPIENT WHERE DEPARTMENTID = @PARAM01";

				CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, DepartmentID));

				int result = SqlManager.GetNonQueryCommandResult(sqlCommandText, CommandParameters);
				// A count of 0 is success, since a department with no copy recipients has nothing
				// to delete; only a negative result is treated as failure.
				if (result < 0)
				{
					throw new System.Exception();
				}
			}
			catch
			{
				return ReturnValue.UndefinedError;
			}

			return ReturnValue.NoError;
		}
	}
}
