/*
 * Pairs an ID string with display text to serve as an IBasicItem. When the text is read, it is
 * shortened to the DisplayStringLengthMax application setting.
 */
using System;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Definitions
{
    public class BasicItem : IBasicItem
    {
        private string iD;
        private string displayString;

        #region Public Properties

        public string ID
        {
            get { return iD; }
        }

        public string DisplayString
        {
            get
            {
                string rv = displayString;

                // The limit is read from configuration on every access. With a limit of 10,
                // "Registration form" (17 characters) becomes its first 7 characters plus "...",
                // giving "Registr...", which is exactly 10 characters.
                if (rv.Length > Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
                    rv = rv.Substring(0, Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";

                return rv;
            }
        }

        #endregion Public Properties

        #region Constructors

        public BasicItem(string ID, string DisplayString)
        {
            this.iD = ID;
            this.displayString = DisplayString;
        }

        #endregion Constructors
    }
}
