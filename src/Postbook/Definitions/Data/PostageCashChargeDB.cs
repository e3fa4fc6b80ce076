using Postbook.Configuration;
using Postbook.Data;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Postbook.Definitions {
  public static class PostageCashChargeDB {
    public static ReturnValue AddNew(PostageCashChargeItem Item) {
      if (Item == null) return ReturnValue.UndefinedError;

      ReturnValue returnResult = Item.ValidationResult;

      if (returnResult != ReturnValue.NoError)
        return returnResult;

      try {
        List<CommandParameter> Parameters = new List<CommandParameter>();

        string sqlString = "INSERT INTO T_POSTAGE_CASH_CHARGE (" +
          "ENTRYDATE" +
          ", AMOUNT" +
          ", REMARKS" +
          ") VALUES (" +
          "@PARAM01" +
          ", @PARAM02" +
          ", @PARAM03" +
          ")";
        if (Item.EntryDate.HasValue)
          Parameters.Add(new CommandParameter(parameterName: "@PARAM01", parameterType: System.Data.DbType.Date, parameterValue: Item.EntryDate.Value.Date));
        else
          Parameters.Add(new CommandParameter(parameterName: "@PARAM01", parameterType: System.Data.DbType.Date, parameterValue: null));
        Parameters.Add(new CommandParameter(parameterName: "@PARAM02", parameterType: System.Data.DbType.Double, parameterValue: Item.Amount));
        Parameters.Add(new CommandParameter(parameterName: "@PARAM03", parameterType: System.Data.DbType.String, parameterValue: Item.Remarks));

        if (SqlManager.GetNonQueryCommandResult(commandText: sqlString, commandParameters: Parameters) != 1)
          throw new Exception();

        return ReturnValue.NoError;
      }
      catch {
        return ReturnValue.UndefinedError;
      }
    }

    public static PostageCashChargeItem Open(int PostageCashChargeID) {
      try {
        if (PostageCashChargeID == 0)
          throw new Exception();

        List<CommandParameter> parameters = new List<CommandParameter>();

        string sqlString = "SELECT * FROM T_POSTAGE_CASH_CHARGE WHERE POSTAGE_CASH_CHARGEID = @PARAM01";
        parameters.Add(new CommandParameter(parameterName: "@PARAM01", parameterType: System.Data.DbType.Int32, parameterValue: PostageCashChargeID));

        DbDataReader dbDataReader = SqlManager.GetDataReader(commandText: sqlString, commandParameters: parameters);

        if (dbDataReader.HasRows) {
          dbDataReader.Read();

          PostageCashChargeItem Item = new PostageCashChargeItem
          {
            PostageCashChargeID = Convert.ToInt32(dbDataReader["POSTAGE_CASH_CHARGEID"]),
            EntryDate = Convert.ToDateTime(dbDataReader["ENTRYDATE"]),
            Amount = Convert.ToDouble(dbDataReader["AMOUNT"])
          };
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
          Parameters.Add(new CommandParameter(parameterName: "@PARAM01", parameterType: System.Data.DbType.Date, parameterValue: Item.EntryDate.Value.Date));
        else
          Parameters.Add(new CommandParameter(parameterName: "@PARAM01", parameterType: System.Data.DbType.Date, parameterValue: null));
        Parameters.Add(new CommandParameter(parameterName: "@PARAM02", parameterType: System.Data.DbType.Double, parameterValue: Item.Amount));
        Parameters.Add(new CommandParameter(parameterName: "@PARAM03", parameterType: System.Data.DbType.String, parameterValue: Item.Remarks));
        Parameters.Add(new CommandParameter(parameterName: "@PARAM04", parameterType: System.Data.DbType.Int32, parameterValue: Item.PostageCashChargeID));

        if (SqlManager.GetNonQueryCommandResult(commandText: sqlString, commandParameters: Parameters) != 1)
          throw new Exception();

        return ReturnValue.NoError;
      }
      catch {
        return ReturnValue.UndefinedError;
      }
    }

    public static ReturnValue Delete(PostageCashChargeItem Item) {
      if (Item == null) return ReturnValue.UndefinedError;

      try {
        List<CommandParameter> Parameters = new List<CommandParameter>();

        string sqlString = "DELETE FROM T_POSTAGE_CASH_CHARGE WHERE POSTAGE_CASH_CHARGEID = @PARAM01";
        Parameters.Add(new CommandParameter(parameterName: "@PARAM01", parameterType: System.Data.DbType.Int32, parameterValue: Item.PostageCashChargeID));

        if (SqlManager.GetNonQueryCommandResult(commandText: sqlString, commandParameters: Parameters) != 1)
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

        DbDataReader dbDataReader = SqlManager.GetDataReader(sqlQuery);

        if (dbDataReader.HasRows) {
          while (dbDataReader.Read()) {
            PostageCashChargeItem Item = Open(Convert.ToInt32(dbDataReader["POSTAGE_CASH_CHARGEID"]));

            returnList.Add(Item);

            Item = null;
          }
        }

        dbDataReader.Close();
      }
      catch {
      }

      return returnList;
    }

    public static int GetItemsCount() {
      int Count = -1;

      try {
        string sqlString = "SELECT COUNT(1) AS ANZAHL FROM T_POSTAGE_CASH_CHARGE";

        Count = Convert.ToInt32(SqlManager.GetScalarCommandResult(commandText: sqlString));
      }
      catch {
      }

      return Count;
    }

    public static double GetSumPostageCashCharge() {
      double Amount = 0;

      try {
        string sqlString = "SELECT SUM(AMOUNT) AS SUMME FROM T_POSTAGE_CASH_CHARGE";

        Amount = Convert.ToDouble(SqlManager.GetScalarCommandResult(commandText: sqlString));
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

        sqlString = "SELECT SUM(AMOUNT) AS SUMME FROM T_POSTAGE_CASH_CHARGE WHERE (1 = 1)";

        if (DateFrom.HasValue) {
          switch (LocalConfiguration.DatabaseType) {
            case DatabaseType.MSAccess:
              sqlString += " AND (ENTRYDATE >= @PARAM01)";
              Parameters.Add(new CommandParameter(parameterName: "@PARAM01", parameterType: DbType.Date, parameterValue: DateFrom));
              break;
            case DatabaseType.MSSqlServer:
              string strDateFrom;
              strDateFrom = DateFrom.Value.Month.ToString() + "/" + DateFrom.Value.Day.ToString() + "/" + DateFrom.Value.Year.ToString();
              sqlString += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM01, 101), ENTRYDATE) >= 0)";
              Parameters.Add(new CommandParameter(parameterName: "@PARAM01", parameterType: DbType.String, parameterValue: strDateFrom));
              break;
          }
        }
        if (DateTo.HasValue) {
          switch (LocalConfiguration.DatabaseType) {
            case DatabaseType.MSAccess:
              sqlString += " AND (ENTRYDATE <= @PARAM02)";
              Parameters.Add(new CommandParameter(parameterName: "@PARAM02", parameterType: DbType.Date, parameterValue: DateTo));
              break;
            case DatabaseType.MSSqlServer:
              string strDateTo;
              strDateTo = DateTo.Value.Month.ToString() + "/" + DateTo.Value.Day.ToString() + "/" + DateTo.Value.Year.ToString();
              sqlString += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM02, 101), ENTRYDATE) <= 0)";
              Parameters.Add(new CommandParameter(parameterName: "@PARAM02", parameterType: DbType.String, parameterValue: strDateTo));
              break;
          }
        }

        Amount = Convert.ToDouble(SqlManager.GetScalarCommandResult(commandText: sqlString, commandParameters: Parameters));
      }
      catch {
      }

      return Amount;
    }

    public static int GetLatestPostageCashChargeID() => Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT MAX(POSTAGE_CASH_CHARGEID) AS MAXIMUM FROM T_POSTAGE_CASH_CHARGE"));
  }
}
