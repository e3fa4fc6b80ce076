/*
 * Represents one postage rate (id, title, price) that PostageDB saves and loads, and shows it in
 * lists through IBasicItem's ID and DisplayString. Before saving, ValidationResult requires a
 * title and a non-zero price, and queries the database so that no other row has the same title.
 */
using Postbook.Configuration;
using Postbook.Data;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Postbook.Definitions {
  public class PostageItem : IBasicItem {
    private int postageID;
    private string title;
    private double postage;

    public int PostageID {
      get { return postageID; }
      set { postageID = value; }
    }

    public string Title {
      get { return title; }
      set { title = value; }
    }

    public double Postage {
      get { return postage; }
      set { postage = value; }
    }

    public string ID => postageID.ToString();

    public string DisplayString {
      get {
        string displayString = title;

        // DisplayStringLengthMax comes from the app settings. A longer title is cut to max-3
        // characters plus "...", so a 25-character title with a maximum of 20 becomes 17
        // characters and "...".
        if (displayString.Length > Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"])) {
          displayString = displayString.Substring(0, Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";
        }

        return displayString;
      }
    }

    public ReturnValue ValidationResult {
      get {
        ReturnValue returnResult = ReturnValue.NoError;

        // An empty title or a price of exactly 0 fails without reaching the database.
        if (string.IsNullOrEmpty(title) || postage == 0) {
          returnResult = ReturnValue.RequiredFieldEmpty;
        }
        else {
          List<CommandParameter> Parameters = new List<CommandParameter>();

          // Excluding the item's own id lets an update keep its title; a new item, whose id is
          // still 0, is compared against every row whose id is not 0.
          string sqlString = "SELECT COUNT(1) AS ANZAHL FROM T_POSTAGE WHERE POSTAGEID <> @PARAM01 AND TITLE = @PARAM02";
          Parameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int32, postageID));
          Parameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.String, title));

          if (Convert.ToInt32(SqlManager.GetScalarCommandResult(sqlString, Parameters)) > 0) {
            returnResult = ReturnValue.RecordNotUnique;
          }
        }

        return returnResult;
      }
    }
  }
}
