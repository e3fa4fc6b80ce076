/*
 * Holds one mailing user mode (numeric key, title, optional order number) and loads such records
 * from table T_MAILLIST_USERMODE through SqlManager. MailListUserModeDB.Open reads one row by key
 * and maps its columns onto a MailListUserModeItem. It returns null on any failure instead of
 * throwing. GetItems first reads only the keys in ORDERNO, TITLE order and then calls Open for
 * each key, so the list keeps that order and holds the items as IBasicItem entries. DisplayString
 * shortens the title to a maximum length taken from the application settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Data;
using Postbook.Data;



namespace Postbook.Definitions
{
    /// <summary>
    /// Class for mailing user mode
    /// </summary>
    public class MailListUserModeItem : IBasicItem
    {
        /// <summary>
        /// Key read from column MAILLIST_USERMODEID; MailListUserModeDB.Open rejects 0, so an item
        /// left at the default key cannot be reloaded.
        /// </summary>
        private short mailListUserModeID;
        private string title;
        /// <summary>
        /// Nullable because the ORDERNO column may hold DBNull; GetItems sorts by this column first
        /// and by TITLE second.
        /// </summary>
        private int? orderNo;



        public short MailListUserModeID
        {
            get
            {
                return this.mailListUserModeID;
            }
            set
            {
                this.mailListUserModeID = value;
            }
        }
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
            }
        }
        public int? OrderNo
        {
            get
            {
                return this.orderNo;
            }
            set
            {
                this.orderNo = value;
            }
        }



        /// <summary>
        /// Key as text, built on each read from the numeric field, so a key of 7 gives "7".
        /// </summary>
        public string ID
        {
            get
            {
                return this.mailListUserModeID.ToString();
            }
        }
        /// <summary>
        /// Returns the display string in the formfield with possible length restrictons
        /// </summary>
        public string DisplayString
        {
            get
            {
                //Returnvalue
                string ReturnString = this.title;

                // The limit comes from the DisplayStringLengthMax app setting, read on each
                // access. A longer title is cut to the limit minus three characters and followed
                // by an ellipsis, so with a limit of 20 a 25-character title becomes its first 17
                // characters plus "...", 20 in total. A title at or below the limit is returned
                // unchanged. Title must be set before this is read.
                if (ReturnString.Length > Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
                {
                    ReturnString = ReturnString.Substring(0, Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";
                }

                return ReturnString;
            }
        }



    }



    /// <summary>
    /// Class for mailing user mode database
    /// </summary>
    public static class MailListUserModeDB
    {
        /// <summary>
        /// Opens the item with the specified ID and returns an item
        /// </summary>
        /// <param name="MailListUserModeID"></param>
        /// <returns></returns>
        public static MailListUserModeItem Open(short MailListUserModeID)
        {
            try
            {
                // A key of 0 is handled like a missing row: the exception thrown here is caught
                // below and the method returns null, as it does for any query or conversion
                // failure.
                if (MailListUserModeID == 0)
                {
                    throw new Exception();
                }



                //Build command parameters
                List<CommandParameter> Parameters = new List<CommandParameter>();
                //Build command text
                string CommandText = "SELECT * FROM T_MAILLIST_USERMODE WHERE MAILLIST_USERMODEID = @PARAM01";
                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int16, MailListUserModeID));
                //Call query command
                using (DbDataReader DataReader = SqlManager.GetDataReader(CommandText, Parameters))
                {


                    //Records found
                    if (DataReader.HasRows)
                    {
                        //Fetch the first database entry
                        DataReader.Read();
                        // Only the first row of the result is mapped; the using block disposes the
                        // reader even when mapping throws.
                        MailListUserModeItem Item = new MailListUserModeItem();

                        Item.MailListUserModeID = Convert.ToInt16(DataReader["MAILLIST_USERMODEID"]);
                        Item.Title = DataReader["TITLE"].ToString();
                        //ORDERNO
                        if (DataReader["ORDERNO"] != DBNull.Value)
                        {
                            // DBNull in ORDERNO maps to a null OrderNo instead of reaching
                            // Convert.ToInt32, which would throw on DBNull.
                            Item.OrderNo = Convert.ToInt32(DataReader["ORDERNO"]);
                        }
                        else
                        {
                            Item.OrderNo = null;
                        }


                        //Close DB connection
                        DataReader.Close();


                        //Return item
                        return Item;
                    }
                    //No records found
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
        /// Returns all database items unfiltered
        /// </summary>
        /// <returns></returns>
        public static List<IBasicItem> GetItems()
        {
            List<IBasicItem> Items = new List<IBasicItem>();

            try
            {
                //Call query command
                DbDataReader DataReader = SqlManager.GetDataReader("SELECT MAILLIST_USERMODEID FROM T_MAILLIST_USERMODE ORDER BY ORDERNO, TITLE");


                //Records found
                if (DataReader.HasRows)
                {
                    while (DataReader.Read())
                    {
                        // Each key costs a separate query through Open; if Open fails for a key it
                        // returns null, and that null is still added to the list.
                        MailListUserModeItem Item = MailListUserModeDB.Open(Convert.ToInt16(DataReader["MAILLIST_USERMODEID"]));
                        Items.Add(Item);
                        Item = null;
                    }
                }

                DataReader.Close();
            }
            catch { }

            // Any exception ends the loop, and the items gathered up to that point are returned,
            // which may be an empty list.
            return Items;
        }
    }
}
