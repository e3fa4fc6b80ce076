/*
 * Maintains rows of T_PERSON_COPY_RECIPIENT, each pairing PERSONID1 with PERSONID2, through
 * SqlManager's static parameterised helpers. AddNew and Delete require exactly one affected row,
 * and DeleteAllCopyRecipientItems accepts any non-negative count. GetCopyRecipientItems returns
 * the linked people as items from PersonDB.Open. Failures become ReturnValue.UndefinedError or a
 * shorter list rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Postbook.Data;


namespace Postbook.Definitions
{
    public static class PersonCopyRecipientDB
    {
        public static ReturnValue AddNew(PersonCopyRecipientItem Item)
        {
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            // Validation runs before any database access, so an item with either person ID at 0
            // returns RequiredFieldEmpty without touching the table.
            ReturnValue result = Item.ValidationResult;
            if (result != ReturnValue.NoError)
            {
                return result;
            }

            try
            {
                List<CommandParameter> parameters = new List<CommandParameter>();
                string sqlCommandText = "INSERT INTO T_PERSON_COPY_RECIPIENT (PERSONID1, PERSONID2) VALUES (@PARAM01, @PARAM02)";

                parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, Item.PersonID1));
                parameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.Int32, Item.PersonID2));

                // SqlManager returns -1 on any failure, so anything other than exactly one
                // inserted row, including a failed insert, becomes UndefinedError through the
                // catch.
                if (SqlManager.GetNonQueryCommandResult(sqlCommandText, parameters) != 1)
                {
                    throw new Exception();
                }

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        public static ReturnValue Delete(PersonCopyRecipientItem Item)
        {
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            try
            {
                List<CommandParameter> parameters = new List<CommandParameter>();
                string sqlCommandText = "DELETE FROM T_PERSON_COPY_RECIPIENT WHERE PERSON_COPY_RECIPIENTID = @PARAM01";

                // Deletes by the row's own key only; the item's PersonID1 and PersonID2 are not
                // used. A key that matches no row gives 0 and thus UndefinedError.
                parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, Item.PersonCopyRecipientID));

                if (SqlManager.GetNonQueryCommandResult(sqlCommandText, parameters) != 1)
                {
                    throw new Exception();
                }

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        public static List<IBasicItem> GetCopyRecipientItems(int PersonID1, PersonDB.ListStatus ListStatus)
        {
            List<IBasicItem> items = new List<IBasicItem>();

            try
            {
                // ID 0 throws into the catch, which returns an empty list.
                if (PersonID1 == 0)
                {
                    throw new Exception();
                }

                string sqlCommandText;
                List<CommandParameter> parameters = new List<CommandParameter>();

                sqlCommandText = "SELECT PERSONID FROM T_PERSON WHERE PERSONID IN (SELECT PERSONID2 AS PERSONID FROM T_PERSON_COPY_RECIPIENT WHERE PERSONID1 = @PARAM01)";
                parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, PersonID1));

                // Maps ListStatus to STATUSID 1 to 4; AllItems and any value not listed add no
                // condition. These values are literals in the text, so the parameter list stays
                // unchanged.
                switch (ListStatus)
                {
                    case PersonDB.ListStatus.OnlineItems:
                        sqlCommandText += " AND (STATUSID = 1)";
                        break;
                    case PersonDB.ListStatus.OfflineItems:
                        sqlCommandText += " AND (STATUSID = 2)";
                        break;
                    case PersonDB.ListStatus.ArchivedItems:
                        sqlCommandText += " AND (STATUSID = 3)";
                        break;
                    case PersonDB.ListStatus.DeletedItems:
                        sqlCommandText += " AND (STATUSID = 4)";
                        break;
                    case PersonDB.ListStatus.OnlineAndOfflineItems:
                        sqlCommandText += " AND (STATUSID = 1 OR STATUSID = 2)";
                        break;
                    case PersonDB.ListStatus.AllItems:
                        // No filter
                        break;
                }

                sqlCommandText += " ORDER BY LASTNAME, FIRSTNAME";

                // A null reader from a failed query makes HasRows throw into the catch, so that
                // case yields an empty list. An exception while opening people returns those
                // collected so far.
                DbDataReader reader = SqlManager.GetDataReader(sqlCommandText, parameters);

                // Each item is opened separately so the list always contains the current data
                if (reader.HasRows == true)
                {
                    while (reader.Read())
                    {
                        IBasicItem item = PersonDB.Open(Convert.ToInt32(reader["PERSONID"]));
                        items.Add(item); // already sorted correctly
                        item = null;
                    }
                }

                reader.Close();
            }
            catch
            {
                // Do nothing
            }

            return items;
        }

        public static ReturnValue DeleteAllCopyRecipientItems(int PersonID1)
        {
            try
            {
                if (PersonID1 == 0)
                {
                    throw new Exception();
                }

                List<CommandParameter> parameters = new List<CommandParameter>();
                string sqlCommandText = "DELETE FROM T_PERSON_COPY_RECIPIENT WHERE PERSONID1 = @PARAM01";

                parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, PersonID1));

                // Only a negative result, which SqlManager uses for failure, counts as an error; a
                // person with no rows deletes 0 and still gets NoError.
                if (SqlManager.GetNonQueryCommandResult(sqlCommandText, parameters) < 0)
                {
                    throw new Exception();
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
