/*
 * Maps department records in T_DEPARTMENT (title, person ID and hidden flag) to and from
 * DepartmentItem objects. Insert, update and delete each require exactly one affected row and
 * report the outcome as a ReturnValue, while Open returns null when nothing is found. GetItems
 * reads only IDs in title order and then calls Open for each, so every listed item is loaded by a
 * separate query. Deletion is refused while T_MAIL_REDIRECTION still names the department.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Postbook.Data;

namespace Postbook.Definitions
{
	/// <summary>
	/// DepartmentDB class has the following methods:
	/// AddNew ( DepartmentItem )
	/// Open ( DepartmentID )
	/// Update ( DepartmentItem )
	/// Delete ( DepartmentItem )
	/// GetItems ( nullable bool? )
	/// GetItemsCount ( nullable bool? )
	/// GetLatestDepartmentID
	/// </summary>
	public static class DepartmentDB
	{
		public static ReturnValue AddNew(DepartmentItem Item)
		{
			if (Item == null)							// check whether the item is valid.
			{
				return ReturnValue.UndefinedError;
			}

			// The code from ValidationResult is returned as is, before any SQL runs.
			ReturnValue result = Item.ValidationResult;	// check whether the data is valid.
			if (result != ReturnValue.NoError)
			{
				return result;
			}

			try
			{
				List<CommandParameter> CommandParameters = new List<CommandParameter>();
				string sqlCommandText = "INSERT INTO T_DEPARTMENT (TITLE, PERSONID, HIDDEN) VALUES (@PARAM01, @PARAM02, @PARAM03)";

				CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.String, Item.Title));
				CommandParameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.Int32, Item.PersonID));
				CommandParameters.Add(new CommandParameter("@PARAM03", System.Data.DbType.Boolean, Item.Hidden));

				// Any row count other than 1 is raised as an exception and reported as
				// UndefinedError.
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

		public static DepartmentItem Open(int DepartmentID)
		{
			try
			{
				// An ID of 0 is sent straight to the catch, so the caller gets null.
				if (DepartmentID == 0)					// check whether the id is valid.
				{
					throw new System.Exception();
				}

				List<CommandParameter> CommandParameters = new List<CommandParameter>();
				string sqlCommandText = "SELECT * FROM T_DEPARTMENT WHERE DEPARTMENTID = @PARAM01";
				
				CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, DepartmentID));

				using (DbDataReader reader = SqlManager.GetDataReader(sqlCommandText, CommandParameters))
				{
					// Only the first row is read; an empty result throws so that a missing
					// department also ends as null.
					if (reader.HasRows)
					{
						reader.Read();
						DepartmentItem item = new DepartmentItem();
						item.DepartmentID = Convert.ToInt32(reader["DEPARTMENTID"]);
						item.Title = reader["TITLE"].ToString();
						item.PersonID = Convert.ToInt32(reader["PERSONID"]);
						item.Hidden = Convert.ToBoolean(reader["HIDDEN"]);
					
						reader.Close();

						return item;						// return the item only if the result of the query contains data.
					}
					else
					{
						throw new System.Exception();
					}
				}
			}
			catch
			{
				return null;							// exit abnormally.
			}
		}

		public static ReturnValue Update(DepartmentItem Item)
		{
			if (Item == null)							// check whether the item is valid.
			{
				return ReturnValue.UndefinedError;
			}
			
			ReturnValue result = Item.ValidationResult;	// check whether the data is valid.
			if (result != ReturnValue.NoError)
			{
				return result;
			}

			try
			{
				List<CommandParameter> CommandParameters = new List<CommandParameter>();
				// DEPARTMENTID only selects the row and is not changed; an item whose ID matches
				// no row affects 0 rows and yields UndefinedError.
				string sqlCommandText = "UPDATE T_DEPARTMENT SET TITLE = @PARAM01, PERSONID = @PARAM02, HIDDEN = @PARAM03 WHERE DEPARTMENTID = @PARAM04";
				
				CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.String, Item.Title));
				CommandParameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.Int32, Item.PersonID));
				CommandParameters.Add(new CommandParameter("@PARAM03", System.Data.DbType.Boolean, Item.Hidden));
				CommandParameters.Add(new CommandParameter("@PARAM04", System.Data.DbType.Int32, Item.DepartmentID));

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

		public static ReturnValue Delete(DepartmentItem Item)
		{
			if (Item == null)							// check whether the item is valid.
			{
				return ReturnValue.UndefinedError;
			}

			List<CommandParameter> commandParameters = new List<CommandParameter>();
			// The department ID is bound to both @PARAM01 and @PARAM02, so a redirection counts
			// whether the department is its source or its target.
			string sqlCheckCommandText = "SELECT COUNT(1) AS ANZAHL FROM T_MAIL_REDIRECTION WHERE FROM_DEPARTMENTID = @PARAM01 OR TO_DEPARTMENTID = @PARAM02";

			commandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, Item.DepartmentID));
			commandParameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.Int32, Item.DepartmentID));

			// Any such redirection blocks deletion with ProcessingDenied, and the department row
			// is left in place.
			if (Convert.ToInt32(SqlManager.GetScalarCommandResult(sqlCheckCommandText, commandParameters)) > 0)
			{
				return ReturnValue.ProcessingDenied;
			}

			try
			{
				List<CommandParameter> CommandParameters = new List<CommandParameter>();
				string sqlCommandText = "DELETE FROM T_DEPARTMENT WHERE DEPARTMENTID = @PARAM01";

				CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, Item.DepartmentID));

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

		public static List<IBasicItem> GetItems(bool? Hidden = null)
		{
			List<IBasicItem> items = new List<IBasicItem>();

			try
			{
				// The constant (1 = 1) condition lets the optional filter be appended with AND
				// whether or not it is present.
				string sqlCommandText = "SELECT DEPARTMENTID FROM T_DEPARTMENT WHERE (1 = 1)";
				List<CommandParameter> CommandParameters = new List<CommandParameter>();

				// A null Hidden lists all departments; true or false keeps only rows with that
				// HIDDEN value.
				if (Hidden != null)
				{
					sqlCommandText += " AND (HIDDEN = @PARAM01)";
					CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Boolean, Hidden));
				}


				sqlCommandText += " ORDER BY TITLE";

				DbDataReader reader = SqlManager.GetDataReader(sqlCommandText, CommandParameters);
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						// Open runs a separate query for each ID, and items are added in reader
						// order so the TITLE sorting is kept.
						IBasicItem item = Open(Convert.ToInt32(reader["DEPARTMENTID"]));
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

		public static Int32 GetItemsCount(bool? Hidden = null)
		{
			// -1 is returned when the count query fails, a value a real count can never take, so
			// callers can tell an error from an empty table.
			Int32 count = -1;

			try
			{
				string sqlCommandText = "SELECT COUNT(1) AS ANZAHL FROM T_DEPARTMENT WHERE (1 = 1)";
				List<CommandParameter> CommandParameters = new List<CommandParameter>();

				if (Hidden != null)
				{
					sqlCommandText += " AND (HIDDEN = @PARAM01)";
					CommandParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Boolean, Hidden));
				}

				count = Convert.ToInt32(SqlManager.GetScalarCommandResult(sqlCommandText, CommandParameters));
			}
			catch
			{
				// return count anyway in case of any error.
			}

			return count;
		}

		public static int GetLatestDepartmentID()
		{
			// Unlike the other methods there is no catch here, so an exception from the query or
			// the conversion reaches the caller.
			return Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT MAX(DEPARTMENTID) AS MAXIMUM FROM T_DEPARTMENT"));
		}
	}
}
