using System;
using System.Data;
using Postbook.Data;

namespace Postbook.Definitions
{
    /// <summary>
    /// Specffies a preset-mail subject.
    /// </summary>
    public class PresetSubjectItem : IBasicItem
    {
        #region private properties

        private int presetSubjectID;
        private string subject;

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the ID of the preset-mail subject.
        /// </summary>
        public int PresetSubjectID
        {
            get { return presetSubjectID; }
            set { presetSubjectID = value; }
        }

        /// <summary>
        /// Gets or sets the subject of the preset-mail.
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        /// <summary>
        /// Gets the ID of the item.
        /// </summary>
        public string ID
        {
            get { return presetSubjectID.ToString(); }
        }

        /// <summary>
        /// Gets the string which is displayed in search results.
        /// </summary>
        public string DisplayString
        {
            get
            {
                string result = subject;
                if (result.Length > Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
                {
                    // Keeps the result within the maximum including the ellipsis: with
                    // DisplayStringLengthMax 20 and a 25-character subject, 17 characters plus
                    // "..." gives 20. The setting must be at least 3 for Substring to accept the
                    // length.
                    result = result.Substring(0, Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the validation result of the item.
        /// </summary>
        public ReturnValue ValidationResult
        {
            get
            {
                ReturnValue result = ReturnValue.NoError;

                //check for empty required fields
                if (string.IsNullOrEmpty(subject)) { result = ReturnValue.RequiredFieldEmpty; }
                else
                {
                    //check for record uniqueness
                    System.Collections.Generic.List<CommandParameter> commandParameters = new System.Collections.Generic.List<CommandParameter>();
                    // Excludes the item's own ID, so re-saving an existing subject unchanged is
                    // not counted as a duplicate of itself.
                    string commandText = "SELECT COUNT(1) AS ANZAHL FROM T_PRESET_SUBJECT WHERE PRESET_SUBJECTID <> @PARAM01 AND SUBJECT = @PARAM02";

                    commandParameters.Add(new CommandParameter("@PARAM01", DbType.Int32, presetSubjectID));
                    commandParameters.Add(new CommandParameter("@PARAM02", DbType.String, subject));

                    // Any other row with the same subject makes the item invalid. Only reached
                    // when the subject is non-empty, so empty subjects never query the database.
                    if (Convert.ToInt32(SqlManager.GetScalarCommandResult(commandText, commandParameters)) > 0)
                    {
                        result = ReturnValue.RecordNotUnique;
                    }
                }

                return result;
            }
        }

        #endregion
    }
}
