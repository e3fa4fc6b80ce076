/*
 * Reads presets from table T_PRESET. Open loads one preset by its short id, mapping NULL columns
 * to an empty string or null, and returns null when the id is 0, the row is missing or an error
 * occurs. GetItems reads the ids in display order and calls Open for each one, returning the
 * presets as IBasicItem.
 */
using Postbook.Data;

using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Postbook.Definitions {
  public static class PresetDB {
    public static PresetItem Open(short PresetID) {
      try {
        if (PresetID == 0)
          throw new Exception();

        List<CommandParameter> Parameters = new List<CommandParameter>();

        string sqlString = "SELECT * FROM T_PRESET WHERE PRESETID = @PARAM01";
        Parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int16, PresetID));

        // The braceless using covers the following if/else, so the reader is disposed on both the
        // return and the throw.
        using (DbDataReader dbDataReader = SqlManager.GetDataReader(sqlString, Parameters))

        if (dbDataReader.HasRows) {
          dbDataReader.Read();

          PresetItem Item = new PresetItem
          {
            PresetID = Convert.ToInt16(dbDataReader["PRESETID"]),
            Title = dbDataReader["TITLE"].ToString()
          };
          // A NULL ALT_TEXT becomes an empty string, which PresetItem.DisplayString treats as "no
          // alternative text".
          if (dbDataReader["ALT_TEXT"] != System.DBNull.Value)
            Item.AlternativeText = dbDataReader["ALT_TEXT"].ToString();
          else
            Item.AlternativeText = string.Empty;
          // A NULL ORDERNO stays null rather than becoming 0.
          if (dbDataReader["ORDERNO"] != System.DBNull.Value)
            Item.OrderNo = Convert.ToInt32(dbDataReader["ORDERNO"]);
          else
            Item.OrderNo = null;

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

    public static List<IBasicItem> GetItems() {
      List<IBasicItem> returnList = new List<IBasicItem>();

      try {
        // Presets are sorted first by ORDERNO, then by alternative text, then by title; rows
        // without an ORDERNO sort wherever the database places NULLs.
        string sqlQuery = "SELECT PRESETID FROM T_PRESET ORDER BY ORDERNO, ALT_TEXT, TITLE";

        DbDataReader dbDataReader = SqlManager.GetDataReader(sqlQuery);

        if (dbDataReader.HasRows) {
          while (dbDataReader.Read()) {
            // Each id costs its own Open query, and a null result is added to the list as it is.
            IBasicItem Item = Open(Convert.ToInt16(dbDataReader["PRESETID"]));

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

  }
}
