/*
 * Reads list modes for mail items from T_MAILLIST_MODE. Open loads one row by ID into a
 * MailListModeItem and returns null on any failure. GetItems selects the IDs ordered by ORDERNO
 * and then TITLE and opens each one, giving a sorted list of IBasicItem values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Data;
using System.Data.Common;

using Postbook.Data;

namespace Postbook.Definitions
{
    #region MailListModeItem

    /// <summary>
    /// Represents a list mode of a mail item
    /// </summary>
    public class MailListModeItem : IBasicItem
    {
        /// <summary>
        /// These fields are filled from the columns MAILLIST_MODEID, TITLE and ORDERNO; orderNo
        /// stays null when the column is null.
        /// </summary>
        private short mailListModeID;
        private string title;
        private int? orderNo;

        public MailListModeItem()
        {
        }

        public short MailListModeID
        {
            get { return this.mailListModeID; }
            set { this.mailListModeID = value; }
        }
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }
        public int? OrderNo
        {
            get { return this.orderNo; }
            set { this.orderNo = value; }
        }
        /// <summary>
        /// The ID is the short key as text, so key 7 gives "7".
        /// </summary>
        public string ID
        {
            get { return mailListModeID.ToString(); }
        }
        public string DisplayString
        {
            get
            {
                String Out = title;

                // The limit comes from the DisplayStringLengthMax app setting. With a limit of 10,
                // the title "Outgoing mail list" is cut to "Outgoin...", which is 7 characters
                // plus 3 dots.
                if (Out.Length > Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
                {
                    Out = Out.Substring(0, Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";
                }

                return Out;
            }
        }
    }
    #endregion

    public static class MailListModeDB
    {
        /// <summary>
        /// Gets mail list mode item from database
        /// </summary>
        /// <param name="MailListModeID">List mode ID from database</param>
        public static MailListModeItem Open(short MailListModeID)
        {
            try
            {
                // ID 0 goes straight to the catch and returns null without querying.
                if (MailListModeID == 0)
                {
                    throw new Exception();
                }

                List<CommandParameter> Parameters = new List<CommandParameter>();

                String Command = "SELECT * FROM T_MAILLIST_MODE WHERE MAILLIST_MODEID = @PARAM01";

                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int16, MailListModeID));

                // The using block disposes the reader on return and on throw alike; the explicit
                // Close before returning comes earlier.
                using (DbDataReader DataReader = SqlManager.GetDataReader(Command, Parameters))
                {

                    if (DataReader.HasRows)
                    {
                        DataReader.Read();

                        MailListModeItem Item = new MailListModeItem();

                        Item.MailListModeID = Convert.ToInt16(DataReader["MAILLIST_MODEID"]);
                        Item.Title = DataReader["TITLE"].ToString();
                        // A DBNull ORDERNO gives a null OrderNo; any other value is converted to
                        // Int32.
                        if (DataReader["ORDERNO"] != DBNull.Value) Item.OrderNo = Convert.ToInt32(DataReader["ORDERNO"]); else Item.OrderNo = null;

                        DataReader.Close();

                        return Item;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets all mail list mode items from database in the correct order
        /// </summary>
        public static List<IBasicItem> GetItems()
        {
            List<IBasicItem> Out = new List<IBasicItem>();

            try
            {
                // Sorting is done by the query, so the list follows the order of ORDERNO and then
                // TITLE.
                DbDataReader DataReader = SqlManager.GetDataReader("SELECT MAILLIST_MODEID FROM T_MAILLIST_MODE ORDER BY ORDERNO, TITLE");

                if (DataReader.HasRows)
                {
                    while (DataReader.Read())
                    {
                        // Each ID is loaded by its own Open call; a null from Open is added as is,
                        // and an exception ends the loop, keeping the items already added.
                        IBasicItem Item = MailListModeDB.Open(Convert.ToInt16(DataReader["MAILLIST_MODEID"]));
                        Out.Add(Item);
                        Item = null;
                    }
                }

                DataReader.Close();
            }
            catch
            {
            }

            return Out;
        }
    }
}
