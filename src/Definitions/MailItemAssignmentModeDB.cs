/*
 * Reads assignment modes for mail items from T_MAILITEM_ASSIGNMENTMODE. Open loads one row by ID
 * into a MailItemAssignmentModeItem and returns null on any failure. GetItems lists the IDs sorted
 * by ORDERNO and then TITLE and calls Open for each one, returning the results as IBasicItem
 * values for display.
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
    #region MailItemAssignmentModeItem

    /// <summary>
    /// Represents an assignment mode of a mail item
    /// </summary>
    public class MailItemAssignmentModeItem : IBasicItem
    {
        /// <summary>
        /// These fields are filled from the columns MAILITEM_ASSIGNMENTMODEID, TITLE and ORDERNO;
        /// orderNo is null when the column is null.
        /// </summary>
        private short mailItemAssignmentModeID;
        private string title;
        private int? orderNo;

        public MailItemAssignmentModeItem()
        {
        }

        public short MailItemAssignmentModeID
        {
            get { return this.mailItemAssignmentModeID; }
            set { this.mailItemAssignmentModeID = value; }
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
        /// The ID is the numeric key as text, so key 3 gives "3".
        /// </summary>
        public string ID
        {
            get { return mailItemAssignmentModeID.ToString(); }
        }
        public string DisplayString
        {
            get
            {
                String Out = title;

                // DisplayStringLengthMax is read from the app settings on every call. With a
                // maximum of 20, a 25-character title becomes its first 17 characters followed by
                // "...", 20 characters in all.
                if (Out.Length > Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
                {
                    Out = Out.Substring(0, Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";
                }

                return Out;
            }
        }
    }
    #endregion

    public static class MailItemAssignmentModeDB
    {
        /// <summary>
        /// Gets mail item assignment mode item from database
        /// </summary>
        /// <param name="MailItemAssignmentModeID">Assignment mode ID from database</param>
        public static MailItemAssignmentModeItem Open(short MailItemAssignmentModeID)
        {
            try
            {
                // ID 0 is sent straight to the catch, so it returns null without a query.
                if (MailItemAssignmentModeID == 0)
                {
                    throw new Exception();
                }

                List<CommandParameter> Parameters = new List<CommandParameter>();

                String Command = "SELECT * FROM T_MAILITEM_ASSIGNMENTMODE WHERE MAILITEM_ASSIGNMENTMODEID = @PARAM01";

                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int16, MailItemAssignmentModeID));

                // The using statement covers the if statement that follows, so the reader is
                // disposed on every path out of it.
                using (DbDataReader DataReader = SqlManager.GetDataReader(Command, Parameters))

                if (DataReader.HasRows)
                {
                    DataReader.Read();

                    MailItemAssignmentModeItem Item = new MailItemAssignmentModeItem();

                    Item.MailItemAssignmentModeID = Convert.ToInt16(DataReader["MAILITEM_ASSIGNMENTMODEID"]);
                    Item.Title = DataReader["TITLE"].ToString();
                    // A null ORDERNO becomes a null OrderNo; any other value is converted to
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
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets all mail item assignment mode items from database in the correct order
        /// </summary>
        public static List<IBasicItem> GetItems()
        {
            List<IBasicItem> Out = new List<IBasicItem>();

            try
            {
                // Only the IDs are selected here; each full item is loaded by a separate Open
                // call, one query per row.
                DbDataReader DataReader = SqlManager.GetDataReader("SELECT MAILITEM_ASSIGNMENTMODEID FROM T_MAILITEM_ASSIGNMENTMODE ORDER BY ORDERNO, TITLE");

                if (DataReader.HasRows)
                {
                    while (DataReader.Read())
                    {
                        // A failed Open returns null, and that null is still added to Out. An
                        // exception in the loop ends it, keeping the items gathered so far.
                        IBasicItem Item = MailItemAssignmentModeDB.Open(Convert.ToInt16(DataReader["MAILITEM_ASSIGNMENTMODEID"]));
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
