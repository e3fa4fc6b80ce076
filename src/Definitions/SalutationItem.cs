/*
 * One salutation row, exposed as an IBasicItem. Its ID is SalutationID as text, and its display
 * string is the title cut to the DisplayStringLengthMax application setting.
 */
using System;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Definitions
{
    public class SalutationItem : IBasicItem
    {
        private int salutationID;
        private string title;
        private int? orderNo;

        #region Public Properties

        public int SalutationID
        {
            get { return salutationID; }
            set { salutationID = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public int? OrderNo
        {
            get { return orderNo; }
            set { orderNo = value; }
        }

        public string ID
        {
            // SalutationID 7 gives the ID "7".
            get { return salutationID.ToString(); }
        }

        public string DisplayString
        {
            get
            {
                string rv = title;

                // The limit is read on every access. With a limit of 8, "Dear Professor" (14
                // characters) keeps its first 5 characters and gains "...", giving "Dear ...".
                if (rv.Length > Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
                    rv = rv.Substring(0, Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";

                return rv;
            }
        }

        #endregion Public Properties
    }
}
