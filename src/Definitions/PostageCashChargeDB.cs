/*
 * Stores postage cash charges in table T_POSTAGE_CASH_CHARGE through SqlManager, always with
 * parameterised SQL. AddNew and Update check the item's ValidationResult first. AddNew, Update and
 * Delete catch any exception and return UndefinedError, and they also do so when the affected-row
 * count is not one. Open reads one row into a PostageCashChargeItem. GetItems reads only the ids,
 * ordered by entry date, and calls Open for each one, so every listed item costs its own query.
 * The date-bounded sum builds its filter one way or another depending on
 * LocalConfiguration.DatabaseType.
 */
using Postbook.Configuration;
using Postbook.Data;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Postbook.Definitions {
  public static class PostageCashChargeDB {
    public static ReturnValue AddNew(PostageCashChargeItem Item) {
      // A null item returns UndefinedError instead of throwing.
      if (Item == null) return ReturnValue.UndefinedError;

      // Validation runs before any database access, and its RequiredFieldEmpty result is passed
      // through unchanged, so callers can tell a missing field from a database failure.
      ReturnValue returnResult = Item.ValidationResult;

      if (returnResult != ReturnValue.NoError)
        return returnResult;

      // Any exception, including the one thrown below for a wrong row count, collapses into
      // UndefinedError.
      try {
        List<CommandParameter> Parameters = new List<CommandParameter>();

        // The id column is not part of the insert, so the database assigns it;
        // GetLatestPostageCashChargeID can read the highest id afterwards.
        string sqlString = "INSERT INTO T_POSTAGE_CASH_CHARGE (" +
          "ENTRYDATE" +
          ", AMOUNT" +
          ", REMARKS" +
          ") VALUES (" +
          "@PARAM01" +
          ", @PARAM02" +
          ", @PARAM03" +
          ")";
        // Only the date part is stored: .Date drops the time of day, so an entry made at 14:30 is
        // saved at midnight of that day.
        if (Item.EntryDate.HasValue)
          Parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Date, Item.EntryDate.Value.Date));
        else
          Parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Date, null));
        Parameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.Double, Item.Amount));
        Parameters.Add(new CommandParameter("@PARAM03", System.Data.DbType.String, Item.Remarks));

        // Exactly one affected row counts as success; zero or several rows are turned into an
        // exception so the catch returns UndefinedError.
        if (SqlManager.GetNonQueryCommandResult(sqlString, Parameters) != 1)
          throw new Exception();

        return ReturnValue.NoError;
      }
      catch {
        return ReturnValue.UndefinedError;
      }
    }

    public static PostageCashChargeItem Open(int PostageCashChargeID) {
      try {
        // Id 0 is treated as "no record" and yields null without querying.
        if (PostageCashChargeID == 0)
          throw new Exception();

        List<CommandParameter> parameters = new List<CommandParameter>();

        string sqlString = "SELECT * FROM T_POSTAGE_CASH_CHARGE WHERE POSTAGE_CASH_CHARGEID = @PARAM01";
        parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, PostageCashChargeID));

        // The using has no braces, so it covers the whole if/else that follows, and the reader is
        // disposed when that statement ends, including when it throws.
        using (DbDataReader dbDataReader = SqlManager.GetDataReader(sqlString, parameters))

        if (dbDataReader.HasRows) {
          dbDataReader.Read();

          // EntryDate and Amount are converted without a DBNull check; a NULL in either column
          // throws, and Open then returns null.
          PostageCashChargeItem Item = new PostageCashChargeItem
          {
            PostageCashChargeID = Convert.ToInt32(dbDataReader["POSTAGE_CASH_CHARGEID"]),
            EntryDate = Convert.ToDateTime(dbDataReader["ENTRYDATE"]),
            Amount = Convert.ToDouble(dbDataReader["AMOUNT"])
          };
          // A NULL REMARKS becomes an empty string, so a loaded item never has null Remarks.
          if (dbDataReader["REMARKS"] != System.DBNull.Value)
            Item.Remarks = dbDataReader["REMARKS"].ToString();
          else
            Item.Remarks = string.Empty;

          dbDataReader.Close();

          return Item;
        }
        else
          throw new Exception();
      }
      catch {
        // A zero id, a missing row and a read or conversion error all give the same null result.
        return null;
      }
    }

    public static ReturnValue Update(PostageCashChargeItem Item) {
      if (Item == null) return ReturnValue.UndefinedError;

      ReturnValue returnResult = Item.ValidationResult;

      if (returnResult != ReturnValue.NoError)
        return returnResult;

      try {
        List<CommandParameter> Parameters = new List<CommandParameter>();

        string sqlString = "UPDATE T_POSTAGE_CASH_CHARGE SET " +
          "ENTRYDATE = @PARAM01" +
          ", AMOUNT = @PARAM02" +
          ", REMARKS = @PARAM03" +
          " WHERE POSTAGE_CASH_CHARGEID = @PARAM04";
        if (Item.EntryDate.HasValue)
          Parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Date, Item.EntryDate.Value.Date));
        else
          Parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Date, null));
        Parameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.Double, Item.Amount));
        Parameters.Add(new CommandParameter("@PARAM03", System.Data.DbType.String, Item.Remarks));
        // The row is chosen by PostageCashChargeID; an id that matches no row affects zero rows
        // and returns UndefinedError.
        Parameters.Add(new CommandParameter("@PARAM04", System.Data.DbType.Int32, Item.PostageCashChargeID));

        if (SqlManager.GetNonQueryCommandResult(sqlString, Parameters) != 1)
          throw new Exception();

        return ReturnValue.NoError;
      }
      catch {
        return ReturnValue.UndefinedError;
      }
    }

    public static ReturnValue Delete(PostageCashChargeItem Item) {
      // Delete needs only the id and does not validate the other fields.
      if (Item == null) return ReturnValue.UndefinedError;

      try {
        List<CommandParameter> Parameters = new List<CommandParameter>();

        string sqlString = "DELETE FROM T_POSTAGE_CASH_CHARGE WHERE POSTAGE_CASH_CHARGEID = @PARAM01";
        Parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, Item.PostageCashChargeID));

        if (SqlManager.GetNonQueryCommandResult(sqlString, Parameters) != 1)
          throw new Exception();

        return ReturnValue.NoError;
      }
      catch {
        return ReturnValue.UndefinedError;
      }
    }

    public static List<PostageCashChargeItem> GetItems() {
      List<PostageCashChargeItem> returnList = new List<PostageCashChargeItem>();

      try {
        string sqlQuery = "SELECT POSTAGE_CASH_CHARGEID FROM T_POSTAGE_CASH_CHARGE ORDER BY ENTRYDATE";

        // Only ids are read here, in ascending ENTRYDATE order; the full rows are loaded by Open.
        DbDataReader dbDataReader = SqlManager.GetDataReader(sqlQuery);

        if (dbDataReader.HasRows) {
          while (dbDataReader.Read()) {
            // Open runs a separate query for each id while this reader is still open.
            PostageCashChargeItem Item = Open(Convert.ToInt32(dbDataReader["POSTAGE_CASH_CHARGEID"]));

            // A null returned by Open is added as it is, so the list can hold null entries.
            returnList.Add(Item);

            Item = null;
          }
        }

        // If an error occurs, the list keeps whatever items were collected before it.
        dbDataReader.Close();
      }
      catch {
      }

      return returnList;
    }

    public static int GetItemsCount() {
      // -1 marks a failed query, which distinguishes it from the 0 of an empty table.
      int Count = -1;

      try {
        string sqlString = "SELECT COUNT(1) AS ANZAHL FROM T_POSTAGE_CASH_CHARGE";

        Count = Convert.ToInt32(SqlManager.GetScalarCommandResult(sqlString));
      }
      catch {
      }

      return Count;
    }

    public static double GetSumPostageCashCharge() {
      double Amount = 0;

      try {
        string sqlString = "SELECT SUM(AMOUNT) AS SUMME FROM T_POSTAGE_CASH_CHARGE";

        Amount = Convert.ToDouble(SqlManager.GetScalarCommandResult(sqlString));
      }
      catch {
      }

      return Amount;
    }

    public static double GetSumPostageCashCharge(Nullable<DateTime> DateFrom, Nullable<DateTime> DateTo) {
      double Amount = 0;

      try {
        string sqlString;
        List<CommandParameter> Parameters = new List<CommandParameter>();

        // The always-true (1 = 1) lets each optional bound be appended with a leading AND.
        sqlString = "SELECT SUM(AMOUNT) AS SUMME FROM T_POSTAGE_CASH_CHARGE WHERE (1 = 1)";

        if (DateFrom.HasValue) {
          // Only MSAccess and MSSqlServer add a condition; for any other database type the bound
          // is ignored and the sum is unfiltered.
          switch (LocalConfiguration.DatabaseType) {
            case DatabaseType.MSAccess:
              sqlString += " AND (ENTRYDATE >= @PARAM01)";
              Parameters.Add(new CommandParameter("@PARAM01", DbType.Date, DateFrom));
              break;
            case DatabaseType.MSSqlServer:
              string strDateFrom;
              // SQL Server receives the date as an unpadded month/day/year string, which CONVERT
              // style 101 parses. DATEDIFF in days >= 0 keeps entries on or after that day,
              // whatever their time.
              strDateFrom = DateFrom.Value.Month.ToString() + "/" + DateFrom.Value.Day.ToString() + "/" + DateFrom.Value.Year.ToString();
              sqlString += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM01, 101), ENTRYDATE) >= 0)";
              Parameters.Add(new CommandParameter("@PARAM01", DbType.String, strDateFrom));
              break;
          }
        }
        if (DateTo.HasValue) {
          switch (LocalConfiguration.DatabaseType) {
            case DatabaseType.MSAccess:
              sqlString += " AND (ENTRYDATE <= @PARAM02)";
              Parameters.Add(new CommandParameter("@PARAM02", DbType.Date, DateTo));
              break;
            case DatabaseType.MSSqlServer:
              string strDateTo;
              strDateTo = DateTo.Value.Month.ToString() + "/" + DateTo.Value.Day.ToString() + "/" + DateTo.Value.Year.ToString();
              // DATEDIFF <= 0 keeps entries on or before the DateTo day, so both bounds are
              // inclusive.
              sqlString += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM02, 101), ENTRYDATE) <= 0)";
              Parameters.Add(new CommandParameter("@PARAM02", DbType.String, strDateTo));
              break;
          }
        }

        // A failure or an empty match leaves Amount at 0.
        Amount = Convert.ToDouble(SqlManager.GetScalarCommandResult(sqlString, Parameters));
      }
      catch {
      }

      return Amount;
    }

    /// <summary>
    /// This has no try/catch, so database errors reach the caller. It returns the current highest
    /// id, which is not necessarily the row a given AddNew created if other inserts ran in between.
    /// </summary>
    public static int GetLatestPostageCashChargeID() => Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT MAX(POSTAGE_CASH_CHARGEID) AS MAXIMUM FROM T_POSTAGE_CASH_CHARGE"));
  }
}
