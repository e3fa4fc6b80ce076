using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Definitions
{
    /// <summary>
    /// Contains read and write methods to access the database and handle objects of the MediumItem type.
    /// </summary>
    public static class MediumDB
    {
        /// <summary>
        /// Adds a new database record for the medium referred to by the specified MediumItem type instance.
        /// </summary>
        /// <param name="Item">
        /// The medium to add to the database.
        /// </param>
        public static ReturnValue AddNew(MediumItem Item)
        {
            // A null item returns UndefinedError instead of throwing. Every outcome of this method
            // is reported through ReturnValue.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }
            else
            {
                // Validation runs first and itself queries T_MEDIUM for a duplicate title or code.
                // A clash therefore returns RecordNotUnique before any insert is tried.
                ReturnValue propertyValidationResult = Item.ValidationResult;

                if (propertyValidationResult != ReturnValue.NoError)
                {
                    return propertyValidationResult;
                }
                else
                {
                    try
                    {
                        List<CommandParameter> lstParams = new List<CommandParameter>();
                        // MEDIUMID is not inserted, so the key comes from the database. AddNew
                        // returns only a status; GetLatestMediumID can read the new key
                        // afterwards.
                        string sCommandString = "INSERT INTO T_MEDIUM (TITLE, MEDIUMCODE) " +
                                                "VALUES (@PARAM01, @PARAM02)";

                        lstParams.Add(new CommandParameter("@PARAM01", DbType.String, Item.Title));
                        lstParams.Add(new CommandParameter("@PARAM02", DbType.String, Item.MediumCode));

                        // Any count other than exactly one affected row becomes an exception,
                        // which the catch reports as UndefinedError.
                        if (SqlManager.GetNonQueryCommandResult(sCommandString, lstParams) != 1)
                        {
                            throw new Exception();
                        }
                        else
                        {
                            return ReturnValue.NoError;
                        }
                    }
                    catch
                    {
                        return ReturnValue.UndefinedError;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the database record for the medium referred to by the specified key, and returns an appropriate MediumItem type instance.
        /// </summary>
        /// <param name="MediumID">
        /// The key for the requested medium.
        /// </param>
        /// <returns>
        /// A MediumItem type instance that refers to the requested medium.
        /// </returns>
        public static MediumItem Open(int MediumID)
        {
            try
            {
                // Zero is never accepted as a key. Zero, a missing row and any read error all end
                // as a null return.
                if (MediumID == 0)
                {
                    throw new Exception();
                }
                else
                {
                    List<CommandParameter> lstParams = new List<CommandParameter>();
                    string sCommandString = "SELECT * FROM T_MEDIUM WHERE MEDIUMID = @PARAM01";

                    lstParams.Add(new CommandParameter("@PARAM01", DbType.Int32, MediumID));

                    // The using statement covers the if that follows, so the reader is disposed on
                    // every exit, including the throw. The Close inside only ends it earlier.
                    using (DbDataReader drMedium = SqlManager.GetDataReader(sCommandString, lstParams))

                    if (drMedium.HasRows)
                    {
                        // Only the first matching row is read.
                        drMedium.Read();

                        MediumItem objMedium = new MediumItem();

                        objMedium.MediumID = Convert.ToInt32(drMedium["MEDIUMID"]);
                        objMedium.Title = drMedium["TITLE"].ToString();
                        objMedium.MediumCode = drMedium["MEDIUMCODE"].ToString();

                        drMedium.Close();

                        return objMedium;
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
        /// Modifies the database record for the medium referred to by the specified MediumItem type instance.
        /// </summary>
        /// <param name="Item">
        /// The medium to modify in the database.
        /// </param>
        public static ReturnValue Update(MediumItem Item)
        {
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }
            else
            {
                ReturnValue propertyValidationResult = Item.ValidationResult;

                if (propertyValidationResult != ReturnValue.NoError)
                {
                    return propertyValidationResult;
                }
                else
                {
                    try
                    {
                        List<CommandParameter> lstParams = new List<CommandParameter>();
                        string sCommandString = "UPDATE T_MEDIUM " +
                                                "SET TITLE = @PARAM01, MEDIUMCODE = @PARAM02 " +
                                                "WHERE MEDIUMID = @PARAM03";

                        lstParams.Add(new CommandParameter("@PARAM01", DbType.String, Item.Title));
                        lstParams.Add(new CommandParameter("@PARAM02", DbType.String, Item.MediumCode));
                        lstParams.Add(new CommandParameter("@PARAM03", DbType.Int32, Item.MediumID));

                        // A key with no matching row affects zero rows, so it is reported as
                        // UndefinedError rather than passing silently.
                        if (SqlManager.GetNonQueryCommandResult(sCommandString, lstParams) != 1)
                        {
                            throw new Exception();
                        }
                        else
                        {
                            return ReturnValue.NoError;
                        }
                    }
                    catch
                    {
                        return ReturnValue.UndefinedError;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the database record for the medium referred to by the specified MediumItem type instance.
        /// </summary>
        /// <param name="Item">
        /// The medium to delete from the database.
        /// </param>
        public static ReturnValue Delete(MediumItem Item)
        {
            // Unlike AddNew and Update, Delete does not run ValidationResult.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }
            else
            {
                List<CommandParameter> lstParams = new List<CommandParameter>();
                // Deletion is refused while any mail using this medium has STATUSID 1, 2 or 3.
                // Mails with any other status do not block it.
                string sCommandString = "SELECT COUNT(1) AS ANZAHL " +
                                        "FROM T_MAIL " +
                                        "WHERE MEDIUMID = @PARAM01 AND " +
                                              "(STATUSID = 1 OR STATUSID = 2 OR STATUSID = 3)";

                lstParams.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MediumID));

                // This count runs outside the try block, so a database error here reaches the
                // caller instead of becoming UndefinedError.
                if (Convert.ToInt32(SqlManager.GetScalarCommandResult(sCommandString, lstParams)) > 0)
                {
                    return ReturnValue.ProcessingDenied;
                }
                else
                {
                    try
                    {
                        lstParams = new List<CommandParameter>();
                        sCommandString = "DELETE FROM T_MEDIUM WHERE MEDIUMID = @PARAM01";

                        lstParams.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MediumID));

                        if (SqlManager.GetNonQueryCommandResult(sCommandString, lstParams) != 1)
                        {
                            throw new Exception();
                        }
                        else
                        {
                            return ReturnValue.NoError;
                        }
                    }
                    catch
                    {
                        return ReturnValue.UndefinedError;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the media in the database, ordered by their title.
        /// </summary>
        /// <returns>
        /// A List of IBasicItem type instances for the media in the database.
        /// </returns>
        public static List<IBasicItem> GetItems()
        {
            List<IBasicItem> lstMediumItems = new List<IBasicItem>();

            // Any exception ends the loop and returns the media gathered so far, which may be
            // none.
            try
            {
                // Only keys are read here. Each medium is then loaded by its own Open query, in
                // title order.
                DbDataReader drMedia = SqlManager.GetDataReader("SELECT MEDIUMID FROM T_MEDIUM ORDER BY TITLE");

                if (drMedia.HasRows)
                {
                    while (drMedia.Read())
                    {
                        IBasicItem objMediumItem = MediumDB.Open(Convert.ToInt32(drMedia["MEDIUMID"]));

                        lstMediumItems.Add(objMediumItem);

                        objMediumItem = null;
                    }
                }

                drMedia.Close();
            }
            catch
            {}
            
            return lstMediumItems;
        }        

        /// <summary>
        /// Retrieves the number of media in the database.
        /// </summary>
        /// <returns>
        /// The number of media in the database.
        /// </returns>
        public static int GetItemsCount()
        {
            // The value -1 marks a failed count, so it can be told apart from an empty table,
            // which gives 0.
            int i = -1;

            try
            {
                i = Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT COUNT(1) AS ANZAHL FROM T_MEDIUM"));
            }
            catch
            {}

            return i;
        }

        /// <summary>
        /// Retrieves the key of the latest medium that has been added in the database.
        /// </summary>
        /// <returns>
        /// The key of the latest medium that has been added in the database.
        /// </returns>
        public static int GetLatestMediumID()
        {
            // The highest key is treated as the newest record. There is no try block here, so
            // errors reach the caller.
            return Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT MAX(MEDIUMID) AS MAXIMUM FROM T_MEDIUM"));
        }
    }
}
