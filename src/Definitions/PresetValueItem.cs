/*
 * Holds one T_PRESET_VALUE row and decides whether it may be written. ValidationResult requires a
 * preset ID and a non-empty value. It then queries the table directly to reject a value that
 * another row of the same preset already has.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Definitions
{
    public class PresetValueItem
    {
        private int presetValueID;
        private Int16 presetID;
        private string stringValue;
        private int? orderNo;


        #region Public Properties

        public int PresetValueID
        {
            get { return presetValueID; }
            set { presetValueID = value; }
        }

        public Int16 PresetID
        {
            get { return presetID; }
            set { presetID = value; }
        }

        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }

        public int? OrderNo
        {
            get { return orderNo; }
            set { orderNo = value; }
        }

        public ReturnValue ValidationResult
        {
            get
            {
                ReturnValue rv = ReturnValue.NoError;

                // A PresetID of 0 counts as unset, so 0 can never be stored through PresetValueDB.
                if ((presetID == 0) || string.IsNullOrEmpty(stringValue))
                {
                    rv = ReturnValue.RequiredFieldEmpty;
                }
                else
                {
                    List<CommandParameter> cmdParams = new List<CommandParameter>();
                    // Excluding this item's own PRESET_VALUEID lets an update keep its current
                    // value. Whether "Red" and "red" count as equal depends on the database
                    // collation, since the comparison is done in SQL.
                    string cmdText = "SELECT COUNT(1) AS ANZAHL FROM T_PRESET_VALUE WHERE PRESET_VALUEID <> @PARAM01 AND PRESETID = @PARAM02 AND S_VALUE = @PARAM03";

                    cmdParams.Add(new CommandParameter("@PARAM01", DbType.Int32, presetValueID));
                    cmdParams.Add(new CommandParameter("@PARAM02", DbType.Int16, presetID));
                    cmdParams.Add(new CommandParameter("@PARAM03", DbType.String, stringValue));

                    if (Convert.ToInt32(SqlManager.GetScalarCommandResult(cmdText, cmdParams)) > 0)
                    {
                        rv = ReturnValue.RecordNotUnique;
                    }
                }

                return rv;
            }
        }

        #endregion Public Properties
    }
}
