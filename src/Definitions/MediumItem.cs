using System;

namespace Postbook.Definitions
{
    /// <summary>
    /// Contains the properties for the medium as they are shown in the program.
    /// </summary>
    public class MediumItem : IBasicItem
    {
        // ------------------------------------------------- //
        #region PRIVATE VARIABLES

        private int        mediumID;
	    private string     title;
	    private string     mediumCode;

        #endregion
        // ------------------------------------------------- //


        // ------------------------------------------------- //
        #region PUBLIC PROPERTIES

        /// <summary>
        /// The medium's unique key.
        /// </summary>
        public int MediumID
        {
            get { return mediumID; }
            set { mediumID = value; }
        }

        /// <summary>
        /// The medium's title. 
        /// (Required field) (Must be unique.)
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// The medium's code. 
        /// (Required field) (Must be unique.)
        /// </summary>
        public string MediumCode
        {
            get { return mediumCode; }
            set { mediumCode = value; }
        }

        #endregion
        // ------------------------------------------------- //

        
        // ------------------------------------------------- //
        #region IBasicItem Members

        // --------------------------------------------- //
        #region PUBLIC PROPERTIES

        /// <summary>
        /// A character string uniquely identifying the item.
        /// </summary>
        public string ID
        {
            // ID is the key as text, so an item not yet saved yields "0".
            get { return (mediumID.ToString()); }
        }

        /// <summary>
        /// The character string that is used to display the item in the user interface.
        /// </summary>
        public string DisplayString
        {
            get
            {
                // A null title is displayed as an empty string.
                string s = title ?? String.Empty;

                // The limit is read from the DisplayStringLengthMax app setting on every call.
                // With a limit of 20, a 25-character title becomes its first 17 characters plus
                // "...", which is 20 characters in total.
                if (s.Length > Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
                {
                    s = s.Substring(0, (Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3)) + "...";
                }

                return s;
            }
        }

        /// <summary>
        /// Validates an item by looking for invalid properties.
        /// </summary>
        public ReturnValue ValidationResult
        {
            get
            {
                ReturnValue rvReturnValue = ReturnValue.NoError;

                // An empty or null required field fails here without touching the database.
                if (String.IsNullOrEmpty(title) || String.IsNullOrEmpty(mediumCode))
                {
                    rvReturnValue = ReturnValue.RequiredFieldEmpty;
                }
                else
                {
                    System.Collections.Generic.List<Data.CommandParameter> lstParams = new System.Collections.Generic.List<Data.CommandParameter>();
                    // The item's own key is excluded, so saving an unchanged item does not clash
                    // with itself. A new item with key 0 is checked against every row. Either a
                    // duplicate title or a duplicate code counts as not unique.
                    string sCommandString = "SELECT COUNT(1) AS ANZAHL " +
                                            "FROM T_MEDIUM " +
                                            "WHERE MEDIUMID <> @PARAM01 AND " +
                                                  "(TITLE = @PARAM02 OR MEDIUMCODE = @PARAM03)";

                    lstParams.Add(new Data.CommandParameter("@PARAM01", System.Data.DbType.Int32, mediumID));
                    lstParams.Add(new Data.CommandParameter("@PARAM02", System.Data.DbType.String, title));
                    lstParams.Add(new Data.CommandParameter("@PARAM03", System.Data.DbType.String, mediumCode));

                    if (Convert.ToInt32(Data.SqlManager.GetScalarCommandResult(sCommandString, lstParams)) > 0)
                    {
                        rvReturnValue = ReturnValue.RecordNotUnique;
                    }
                }

                return rvReturnValue;
            }
        }

        #endregion
        // --------------------------------------------- //
        #endregion
        // ------------------------------------------------- //
    }
}
