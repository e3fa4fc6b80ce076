/*
 * Read-only access to T_SALUTATION. Open loads one row into a SalutationItem. GetItems lists all
 * salutations as IBasicItem ordered by ORDERNO, then TITLE, by selecting the IDs and calling Open
 * for each one. Errors become a null item or an empty or partial list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Definitions
{
    public static class SalutationDB
    {
        public static SalutationItem Open(int SalutationID)
        {
            try
            {
                // ID 0 is treated as no salutation and returns null.
                if (SalutationID == 0)
                    throw new Exception();

                List<CommandParameter> cmdParams = new List<CommandParameter>();
                string cmdText = "SELECT * FROM T_SALUTATION WHERE SALUTATIONID = @PARAM01";

                cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int32, SalutationID));

                // This using has no braces, so its body is the following if statement alone. The
                // reader is disposed when that statement finishes, whether it returns or not.
                using (DbDataReader dr = SqlManager.GetDataReader(cmdText, cmdParams))

                if (dr.HasRows)
                {
                    dr.Read();

                    SalutationItem item = new SalutationItem();

                    item.SalutationID = Convert.ToInt32(dr["SALUTATIONID"]);
                    item.Title = dr["TITLE"].ToString();

                    if (dr["ORDERNO"] != System.DBNull.Value)
                        item.OrderNo = Convert.ToInt32(dr["ORDERNO"]);
                    else
                        item.OrderNo = null;

                    dr.Close();

                    return item;
                }

                // Reached when no row matched. The throw makes the method return null.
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
                DbDataReader dr = SqlManager.GetDataReader("SELECT SALUTATIONID FROM T_SALUTATION ORDER BY ORDERNO, TITLE");

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        // A null result from Open is added to the list unchanged.
                        IBasicItem item = Open(Convert.ToInt32(dr["SALUTATIONID"]));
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
    }
}
