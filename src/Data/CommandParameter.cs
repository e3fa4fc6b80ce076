/*
 * Carries one parameter name, DbType and value for SqlManager, which copies each one into a
 * provider parameter on a new command. Both constructors store null as DBNull.Value. For the four
 * string DbTypes, a value whose ToString() is empty also becomes DBNull.Value, unless the second
 * constructor is given AllowEmptyString true.
 */
using System;

namespace Postbook.Data
{
    public class CommandParameter
    {
        public string ParameterName { get; set; }
        public System.Data.DbType DbType { get; set; }
        public object Value { get; set; }

        public CommandParameter(string ParameterName, System.Data.DbType DbType, object Value)
        {
            this.ParameterName = ParameterName;
            this.DbType = DbType;

            if (Value != null)
            {
                switch (DbType)
                {
                    case System.Data.DbType.AnsiString:
                    case System.Data.DbType.String:
                    case System.Data.DbType.StringFixedLength:
                    case System.Data.DbType.AnsiStringFixedLength:
                        // Only the string DbTypes are checked, and the check goes through
                        // ToString(). For example, ("@PARAM01", DbType.String, "") stores
                        // DBNull.Value, so the column receives NULL, while ("@PARAM01",
                        // DbType.Int32, 0) keeps 0.
                        if (Value.ToString() != string.Empty)
                            this.Value = Value;
                        else
                            this.Value = DBNull.Value;
                        break;

                    default:
                        this.Value = Value;
                        break;
                }
            }
            else
                this.Value = DBNull.Value;
        }

        public CommandParameter(string ParameterName, System.Data.DbType DbType, object Value, bool AllowEmptyString)
        {
            this.ParameterName = ParameterName;
            this.DbType = DbType;

            if (Value != null)
            {
                switch (DbType)
                {
                    case System.Data.DbType.AnsiString:
                    case System.Data.DbType.String:
                    case System.Data.DbType.StringFixedLength:
                    case System.Data.DbType.AnsiStringFixedLength:
                        // With AllowEmptyString true, an empty string is stored as it is and
                        // written as an empty value rather than NULL; null still becomes
                        // DBNull.Value.
                        if (Value.ToString() != string.Empty || AllowEmptyString)
                            this.Value = Value;
                        else
                            this.Value = DBNull.Value;
                        break;

                    default:
                        this.Value = Value;
                        break;
                }
            }
            else
                this.Value = DBNull.Value;
        }
    }
}
