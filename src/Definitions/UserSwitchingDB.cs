/*
 * Maintains T_USER_SWITCHING rows that link a person (PERSONID) to an agent (AGENT_PERSONID), and
 * lists the people on either side of such links. AddNew validates and inserts one link, Delete
 * removes one link by its own ID, and DeleteAllUserAgencyItems removes every link of one agent.
 * Both listing methods filter T_PERSON by STATUSID according to PersonDB.ListStatus, order by
 * LASTNAME, then FIRSTNAME, and load each person through PersonDB.Open. Failures become
 * UndefinedError or an empty or partial list instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Definitions
{
    public static class UserSwitchingDB
    {
        public static ReturnValue AddNew(UserSwitchingItem Item)
        {
            if (Item == null)
                return ReturnValue.UndefinedError;

            // Validation only requires both IDs to be nonzero. Nothing here checks whether the
            // same pair already exists.
            ReturnValue rv = Item.ValidationResult;

            if (rv != ReturnValue.NoError)
                return rv;

            try
            {
                List<CommandParameter> cmdParams = new List<CommandParameter>();
                string cmdText = "INSERT INTO T_USER_SWITCHING (PERSONID, AGENT_PERSONID) VALUES (@PARAM01, @PARAM02)";

                cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.PersonID));
                cmdParams.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.AgentPersonID));

                // Any row count other than 1, or any exception, is reported as UndefinedError.
                if (SqlManager.GetNonQueryCommandResult(cmdText, cmdParams) != 1)
                    throw new Exception();

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Removes the single row with this UserSwitchingID, and must affect exactly one row to
        /// succeed.
        /// </summary>
        public static ReturnValue Delete(UserSwitchingItem Item)
        {
            if (Item == null)
                return ReturnValue.UndefinedError;

            try
            {
                List<CommandParameter> cmdParams = new List<CommandParameter>();
                string cmdText = "DELETE FROM T_USER_SWITCHING WHERE USER_SWITCHINGID = @PARAM01";

                cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.UserSwitchingID));

                if (SqlManager.GetNonQueryCommandResult(cmdText, cmdParams) != 1)
                    throw new Exception();

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Lists the people linked to AgentPersonID as their agent, taken from rows where
        /// AGENT_PERSONID matches and read from their PERSONID.
        /// </summary>
        public static List<IBasicItem> GetUserAgencyItems(int AgentPersonID, PersonDB.ListStatus ListStatus)
        {
            List<IBasicItem> items = new List<IBasicItem>();

            try
            {
                if (AgentPersonID == 0)
                    throw new Exception();

                List<CommandParameter> cmdParams = new List<CommandParameter>();

                string cmdText = "SELECT PERSONID FROM T_PERSON WHERE PERSONID IN (SELECT PERSONID FROM T_USER_SWITCHING WHERE AGENT_PERSONID = @PARAM01)";

                cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int32, AgentPersonID));

                // Status mapping: Online is 1, Offline is 2, Archived is 3, Deleted is 4, and
                // OnlineAndOffline is 1 or 2. AllItems, and any other value, add no filter.
                switch (ListStatus)
                {
                    case PersonDB.ListStatus.OnlineItems:
                        cmdText += " AND (STATUSID = 1)";
                        break;
                    case PersonDB.ListStatus.OfflineItems:
                        cmdText += " AND (STATUSID = 2)";
                        break;
                    case PersonDB.ListStatus.ArchivedItems:
                        cmdText += " AND (STATUSID = 3)";
                        break;
                    case PersonDB.ListStatus.DeletedItems:
                        cmdText += " AND (STATUSID = 4)";
                        break;
                    case PersonDB.ListStatus.OnlineAndOfflineItems:
                        cmdText += " AND (STATUSID = 1 OR STATUSID = 2)";
                        break;
                    case PersonDB.ListStatus.AllItems:
                    default:
                        break;
                }

                cmdText += " ORDER BY LASTNAME, FIRSTNAME";

                DbDataReader dr = SqlManager.GetDataReader(cmdText, cmdParams);

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        IBasicItem item = PersonDB.Open(Convert.ToInt32(dr["PERSONID"]));
                        items.Add(item);
                        item = null;
                    }
                }

                dr.Close();
            }
            catch
            {
            }

            return items;
        }

        /// <summary>
        /// The reverse direction: lists the agents linked to PersonID, read from the AGENT_PERSONID
        /// of rows whose PERSONID matches.
        /// </summary>
        public static List<IBasicItem> GetUserAgentItems(int PersonID, PersonDB.ListStatus ListStatus)
        {
            List<IBasicItem> items = new List<IBasicItem>();

            try
            {
                if (PersonID == 0)
                    throw new Exception();

                List<CommandParameter> cmdParams = new List<CommandParameter>();

                string cmdText = "SELECT PERSONID FROM T_PERSON WHERE PERSONID IN (SELECT AGENT_PERSONID FROM T_USER_SWITCHING WHERE PERSONID = @PARAM01)";

                cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID));

                switch (ListStatus)
                {
                    case PersonDB.ListStatus.OnlineItems:
                        cmdText += " AND (STATUSID = 1)";
                        break;
                    case PersonDB.ListStatus.OfflineItems:
                        cmdText += " AND (STATUSID = 2)";
                        break;
                    case PersonDB.ListStatus.ArchivedItems:
                        cmdText += " AND (STATUSID = 3)";
                        break;
                    case PersonDB.ListStatus.DeletedItems:
                        cmdText += " AND (STATUSID = 4)";
                        break;
                    case PersonDB.ListStatus.OnlineAndOfflineItems:
                        cmdText += " AND (STATUSID = 1 OR STATUSID = 2)";
                        break;
                    case PersonDB.ListStatus.AllItems:
                    default:
                        break;
                }

                cmdText += " ORDER BY LASTNAME, FIRSTNAME";

                DbDataReader dr = SqlManager.GetDataReader(cmdText, cmdParams);

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        IBasicItem item = PersonDB.Open(Convert.ToInt32(dr["PERSONID"]));
                        items.Add(item);
                        item = null;
                    }
                }

                dr.Close();
            }
            catch
            {
            }

            return items;
        }

        /// <summary>
        /// Removes every link in which AgentPersonID is the agent. An agent ID of 0 yields
        /// UndefinedError.
        /// </summary>
        public static ReturnValue DeleteAllUserAgencyItems(int AgentPersonID)
        {
            try
            {
                if (AgentPersonID == 0)
                    throw new Exception();

                List<CommandParameter> cmdParams = new List<CommandParameter>();
                string cmdText = "DELETE FROM T_USER_SWITCHING WHERE AGENT_PERSONID = @PARAM01";

                cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int32, AgentPersonID));

                // Only a negative result fails, so deleting zero rows counts as success. This
                // differs from Delete, which requires exactly one row.
                if (SqlManager.GetNonQueryCommandResult(cmdText, cmdParams) < 0)
                    throw new Exception();
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }

            return ReturnValue.NoError;
        }
    }
}
