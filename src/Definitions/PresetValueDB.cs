/*
 * Static data access for T_PRESET_VALUE rows: insert, load by ID, update, delete, list and count,
 * all sent through SqlManager with named parameters. AddNew and Update run
 * PresetValueItem.ValidationResult first and return its code without touching the table when it is
 * not NoError. Writes must affect exactly one row. Any other count, and any exception inside the
 * try, becomes UndefinedError. The list methods select only IDs and then call Open for each row,
 * so every listed item costs one further query. A failure part-way leaves the list empty or
 * holding the items read so far, instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Definitions
{
    public static class PresetValueDB
    {
        /// <summary>
        /// A null item is rejected as UndefinedError. PRESET_VALUEID is not among the inserted
        /// columns, so the item's own PresetValueID is not used here.
        /// </summary>
        public static ReturnValue AddNew(PresetValueItem Item)
        {
            if (Item == null)
                return ReturnValue.UndefinedError;

            // Validation runs outside the try, so a database error raised by its uniqueness query
            // reaches the caller rather than becoming UndefinedError.
            ReturnValue rv = Item.ValidationResult;

            if (rv != ReturnValue.NoError)
                return rv;

            try
            {
                List<CommandParameter> cmdParams = new List<CommandParameter>();
                string cmdText = "INSERT INTO T_PRESET_VALUE (PRESETID, S_VALUE, ORDERNO) VALUES (@PARAM01, @PARAM02, @PARAM03)";

                cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int16, Item.PresetID));
                cmdParams.Add(new CommandParameter("@PARAM02", DbType.String, Item.StringValue));
                // An item without OrderNo passes null as the value of @PARAM03.
                if (Item.OrderNo.HasValue)
                    cmdParams.Add(new CommandParameter("@PARAM03", DbType.Int32, Item.OrderNo.Value));
                else
                    cmdParams.Add(new CommandParameter("@PARAM03", DbType.Int32, null));

                // Throwing here routes a row count other than 1 into the same catch that handles
                // database errors.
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
        /// Returns null for ID 0, for an ID with no row, and for any error while reading.
        /// </summary>
        public static PresetValueItem Open(int PresetValueID)
        {
            try
            {
                if (PresetValueID == 0)
                    throw new Exception();

                List<CommandParameter> cmdParams = new List<CommandParameter>();
                string cmdText = "SELECT * FROM T_PRESET_VALUE WHERE PRESET_VALUEID = @PARAM01";

                cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int32, PresetValueID));

                using (DbDataReader dr = SqlManager.GetDataReader(cmdText, cmdParams))
                {
                    if (dr.HasRows)
                    {
                        dr.Read();

                        PresetValueItem item = new PresetValueItem();

                        item.PresetValueID = Convert.ToInt32(dr["PRESET_VALUEID"]);
                        item.PresetID = Convert.ToInt16(dr["PRESETID"]);
                        item.StringValue = dr["S_VALUE"].ToString();

                        // ORDERNO can be database NULL, which is mapped to a null OrderNo rather
                        // than converted.
                        if (dr["ORDERNO"] != System.DBNull.Value)
                            item.OrderNo = Convert.ToInt32(dr["ORDERNO"]);
                        else
                            item.OrderNo = null;

                        dr.Close();

                        return item;
                    }
                }

                // Reached only when the reader had no rows. The throw turns this into the null
                // return below.
                throw new Exception();
            }
            catch
            {
                return null;
            }
        }

        public static ReturnValue Update(PresetValueItem Item)
        {
            if (Item == null)
                return ReturnValue.UndefinedError;

            ReturnValue rv = Item.ValidationResult;

            if (rv != ReturnValue.NoError)
                return rv;

            try
            {
                List<CommandParameter> cmdParams = new List<CommandParameter>();
                // The row is matched by PresetValueID. An ID missing from the table updates 0 rows
                // and so yields UndefinedError.
                string cmdText = "UPDATE T_PRESET_VALUE SET PRESETID = @PARAM01, S_VALUE = @PARAM02, ORDERNO = @PARAM03 WHERE PRESET_VALUEID = @PARAM04";

                cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int16, Item.PresetID));
                cmdParams.Add(new CommandParameter("@PARAM02", DbType.String, Item.StringValue));
                if (Item.OrderNo.HasValue)
                    cmdParams.Add(new CommandParameter("@PARAM03", DbType.Int32, Item.OrderNo.Value));
                else
                    cmdParams.Add(new CommandParameter("@PARAM03", DbType.Int32, null));
                cmdParams.Add(new CommandParameter("@PARAM04", DbType.Int32, Item.PresetValueID));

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
        /// Deletes without validating the item. The same exactly-one-row rule applies, so deleting
        /// an already removed ID yields UndefinedError.
        /// </summary>
        public static ReturnValue Delete(PresetValueItem Item)
        {
            if (Item == null)
                return ReturnValue.UndefinedError;

            try
            {
                List<CommandParameter> cmdParams = new List<CommandParameter>();
                string cmdText = "DELETE FROM T_PRESET_VALUE WHERE PRESET_VALUEID = @PARAM01";

                cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.PresetValueID));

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
        /// A null PresetID lists values of all presets. Results are ordered by ORDERNO, then
        /// S_VALUE.
        /// </summary>
        public static List<PresetValueItem> GetItems(Int16? PresetID)
        {
            List<PresetValueItem> items = new List<PresetValueItem>();

            try
            {
                List<CommandParameter> cmdParams = new List<CommandParameter>();

                // The constant WHERE (1 = 1) lets optional conditions always be appended with "
                // AND ...".
                string cmdText = "SELECT PRESET_VALUEID FROM T_PRESET_VALUE WHERE (1 = 1)";

                if (PresetID.HasValue)
                {
                    cmdText += " AND PRESETID = @PARAM01";
                    cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int16, PresetID.Value));
                }

                cmdText += " ORDER BY ORDERNO, S_VALUE";

                DbDataReader dr = SqlManager.GetDataReader(cmdText, cmdParams);

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        // Open returns null when it fails, and that null is added to the list as
                        // it is.
                        PresetValueItem item = Open(Convert.ToInt32(dr["PRESET_VALUEID"]));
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
        /// An empty title lists values of all presets. Otherwise the join keeps only values whose
        /// preset has exactly this TITLE.
        /// </summary>
        public static List<PresetValueItem> GetItems(string PresetTitle)
        {
            List<PresetValueItem> items = new List<PresetValueItem>();

            try
            {
                List<CommandParameter> cmdParams = new List<CommandParameter>();

                string cmdText = "SELECT PRESET_VALUEID FROM T_PRESET_VALUE INNER JOIN T_PRESET ON T_PRESET_VALUE.PRESETID = T_PRESET.PRESETID WHERE (1 = 1)";

                if (PresetTitle != string.Empty)
                {
                    cmdText += " AND T_PRESET.TITLE = @PARAM01";
                    cmdParams.Add(new CommandParameter("@PARAM01", DbType.String, PresetTitle));
                }

                cmdText += " ORDER BY T_PRESET_VALUE.ORDERNO, T_PRESET_VALUE.S_VALUE";

                DbDataReader dr = SqlManager.GetDataReader(cmdText, cmdParams);

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        PresetValueItem item = Open(Convert.ToInt32(dr["PRESET_VALUEID"]));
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
        /// Returns -1 on any error, so callers can tell a failure from a real count of 0.
        /// </summary>
        public static int GetItemsCount(Int16? PresetID)
        {
            int rv = -1;

            try
            {
                List<CommandParameter> cmdParams = new List<CommandParameter>();

                string cmdText = "SELECT COUNT(1) AS ANZAHL FROM T_PRESET_VALUE WHERE (1 = 1)";

                if (PresetID.HasValue)
                {
                    cmdText += " AND PRESETID = @PARAM01";
                    cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int16, PresetID.Value));
                }

                rv = Convert.ToInt32(SqlManager.GetScalarCommandResult(cmdText, cmdParams));
            }
            catch
            {
            }

            return rv;
        }

        /// <summary>
        /// Unlike the other members, there is no try/catch here, so errors from the query or the
        /// conversion reach the caller.
        /// </summary>
        public static int GetLatestPresetValueID()
        {
            return Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT MAX(PRESET_VALUEID) AS MAXIMUM FROM T_PRESET_VALUE"));
        }
    }
}
