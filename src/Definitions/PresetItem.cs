/*
 * A preset entry with an id, a title, an optional alternative text and an optional order number,
 * exposed as IBasicItem for list display. DisplayString prefers the alternative text over the
 * title.
 */
using System;
using System.Configuration;

namespace Postbook.Definitions {
  public class PresetItem : IBasicItem {
    private short presetID;
    private string title;
    private string alternativeText;
    private Nullable<int> orderNo;

    public short PresetID {
      get { return presetID; }
      set { presetID = value; }
    }

    public string Title {
      get { return title; }
      set { title = value; }
    }

    public string AlternativeText {
      get { return alternativeText; }
      set { alternativeText = value; }
    }

    public Nullable<int> OrderNo {
      get { return orderNo; }
      set { orderNo = value; }
    }

    public string ID => presetID.ToString();

    public string DisplayString {
      get {
        string displayString = title;

        // The title is used only when alternativeText is exactly empty, which is how PresetDB.Open
        // stores a missing ALT_TEXT.
        if (alternativeText != string.Empty)
          displayString = alternativeText;

        // As in PostageItem, a string longer than DisplayStringLengthMax is cut to max-3
        // characters plus "...".
        if(displayString.Length > Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
          displayString = displayString.Substring(0, Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"])-3) + "...";

        return displayString;
      }
    }
  }
}
