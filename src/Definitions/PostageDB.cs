/*
 * Stores postage rates in table T_POSTAGE using SqlManager. AddNew and Update validate the item
 * first, and Delete works by id. AddNew, Update and Delete return UndefinedError on any exception
 * or on a row count other than one. Open loads one rate, or returns null on any failure. GetItems
 * reads ids in a chosen sort order and opens each, returning them as IBasicItem for list display.
 * GetPostages returns the distinct rate values, and the count and latest-id queries give simple
 * totals.
 */
using Postbook.Data;

using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Postbook.Definitions {
  public static class PostageDB {
    /// <summary>
    /// Selects the ORDER BY clause that GetItems builds.
    /// </summary>
    public enum SortCriterion : short {
      Title = 1,
      Postage = 2
    }

    /// <summary>
    /// Used by GetItems when the caller passes no criterion.
    /// </summary>
    public static SortCriterion DefaultSortCriterion => SortCriterion.Title;

    public static ReturnValue AddNew(PostageItem Item) {
      if (Item == null) return ReturnValue.UndefinedError;

      // PostageItem validation queries the database for a duplicate title, so AddNew can return
      // RecordNotUnique before anything is inserted.
      ReturnValue returnResult = Item.ValidationResult;

      if (returnResult != ReturnValue.NoError)
        return returnResult;

      try {
        List<CommandParameter> Parameters = new List<CommandParameter>();

        string sqlString = "INSERT INTO T_POSTAGE (" +
          "TITLE" +
          ", POSTAGE" +
          ") VALUES (" +
          "@PARAM01" +
          ", @PARAM02" +
          ")";
        Parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.String, Item.Title));
        Parameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.Double, Item.Postage));

        // Exactly one inserted row counts as success; any other count becomes UndefinedError
        // through the catch.
        if (SqlManager.GetNonQueryCommandResult(sqlString, Parameters) != 1)
          throw new Exception();

        return ReturnValue.NoError;
      }
      catch {
        return ReturnValue.UndefinedError;
      }
    }

    public static PostageItem Open(int PostageID) {
      try {
        // Id 0 returns null without querying.
        if (PostageID == 0)
          throw new Exception();

        List<CommandParameter> parameters = new List<CommandParameter>();

        string sqlString = "SELECT * FROM T_POSTAGE WHERE POSTAGEID = @PARAM01";
        parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, PostageID));

        // The braceless using covers the following if/else, so the reader is disposed on both the
        // return and the throw.
        using (DbDataReader dbDataReader = SqlManager.GetDataReader(sqlString, parameters))

        if (dbDataReader.HasRows) {
          dbDataReader.Read();

          PostageItem Item = new PostageItem
          {
            PostageID = Convert.ToInt32(dbDataReader["POSTAGEID"]),
            Title = dbDataReader["TITLE"].ToString(),
            Postage = Convert.ToDouble(dbDataReader["POSTAGE"])
          };

          dbDataReader.Close();

          return Item;
        }
        else
          throw new Exception();
      }
      catch {
        return null;
      }
    }

    public static ReturnValue Update(PostageItem Item) {
      if (Item == null) return ReturnValue.UndefinedError;

      // Because this includes the uniqueness check, which excludes the item's own id, an item can
      // keep its current title when it is updated.
      ReturnValue returnResult = Item.ValidationResult;

      if (returnResult != ReturnValue.NoError)
        return returnResult;

      try {
        List<CommandParameter> Parameters = new List<CommandParameter>();

        string sqlString = "UPDATE T_POSTAGE SET " +
          "TITLE = @PARAM01" +
          ", POSTAGE = @PARAM02" +
          " WHERE POSTAGEID = @PARAM03";
        Parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.String, Item.Title));
        Parameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.Double, Item.Postage));
        // An id that matches no row gives zero affected rows and UndefinedError.
        Parameters.Add(new CommandParameter("@PARAM03", System.Data.DbType.Int32, Item.PostageID));

        if (SqlManager.GetNonQueryCommandResult(sqlString, Parameters) != 1)
          throw new Exception();

        return ReturnValue.NoError;
      }
      catch {
        return ReturnValue.UndefinedError;
      }
    }

    public static ReturnValue Delete(PostageItem Item) {
      // Delete skips validation and uses only PostageID.
      if (Item == null) return ReturnValue.UndefinedError;

      try {
        List<CommandParameter> Parameters = new List<CommandParameter>();

        string sqlString = "DELETE FROM T_POSTAGE WHERE POSTAGEID = @PARAM01";
        Parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, Item.PostageID));

        if (SqlManager.GetNonQueryCommandResult(sqlString, Parameters) != 1)
          throw new Exception();

        return ReturnValue.NoError;
      }
      catch {
        return ReturnValue.UndefinedError;
      }
    }

    public static List<IBasicItem> GetItems(SortCriterion? SortCriterion = null, bool DescendOrder = false) {
      List<IBasicItem> returnList = new List<IBasicItem>();

      try {
        string sqlQuery = "SELECT POSTAGEID FROM T_POSTAGE";

        // A null criterion falls back to DefaultSortCriterion, which is Title.
        if (!SortCriterion.HasValue)
          SortCriterion = DefaultSortCriterion;

        string sortOrder = "ASC";
        if (DescendOrder) sortOrder = "DESC";

        // Sorting by Postage uses TITLE as a tie-breaker in the same direction; with DescendOrder
        // set, that gives "POSTAGE DESC, TITLE DESC". An enum value other than these two adds no
        // ORDER BY.
        if (SortCriterion == PostageDB.SortCriterion.Title)
          sqlQuery += " ORDER BY TITLE " + sortOrder;
        else if (SortCriterion == PostageDB.SortCriterion.Postage)
          sqlQuery += " ORDER BY POSTAGE " + sortOrder + ", TITLE " + sortOrder;

        DbDataReader dbDataReader = SqlManager.GetDataReader(sqlQuery);

        if (dbDataReader.HasRows) {
          while (dbDataReader.Read()) {
            // Each id costs a separate Open query, and a null result is added to the list as it
            // is.
            IBasicItem Item = Open(Convert.ToInt32(dbDataReader["POSTAGEID"]));

            returnList.Add(Item);

            Item = null;
          }
        }

        // On an error, the items collected before the failure are returned.
        dbDataReader.Close();
      }
      catch {
      }

      return returnList;
    }

    public static int GetItemsCount() {
      // -1 marks a failed query, separate from the 0 of an empty table.
      int Count = -1;

      try {
        string sqlString = "SELECT COUNT(1) AS ANZAHL FROM T_POSTAGE";

        Count = Convert.ToInt32(SqlManager.GetScalarCommandResult(sqlString));
      }
      catch {
      }

      return Count;
    }

    public static List<double> GetPostages() {
      List<double> returnList = new List<double>();

      try {
        // DISTINCT with ORDER BY gives each rate once, in ascending order; on an error, the values
        // read so far are returned.
        string sqlQuery = "SELECT DISTINCT POSTAGE FROM T_POSTAGE ORDER BY POSTAGE";

        DbDataReader dbDataReader = SqlManager.GetDataReader(sqlQuery);

        if (dbDataReader.HasRows) {
          while (dbDataReader.Read())
            returnList.Add(Convert.ToDouble(dbDataReader["POSTAGE"]));
        }

        dbDataReader.Close();
      }
      catch {
      }

      return returnList;
    }

    /// <summary>
    /// This has no try/catch, so errors propagate; it returns the table's highest id at the moment
    /// it is called.
    /// </summary>
    public static int GetLatestPostageID() => Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT MAX(POSTAGEID) AS MAXIMUM FROM T_POSTAGE"));
  }
}
