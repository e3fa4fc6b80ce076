/*
 * Holds one postage cash charge (id, entry date, amount, remarks) as PostageCashChargeDB reads and
 * writes it, and reports whether the fields required for saving are set.
 */
using System;

namespace Postbook.Definitions {
  public class PostageCashChargeItem {
    private int postageCashChargeID;
    private Nullable<DateTime> entryDate;
    private double amount;
    private string remarks;

    public int PostageCashChargeID {
      get { return postageCashChargeID; }
      set { postageCashChargeID = value; }
    }

    public Nullable<DateTime> EntryDate {
      get { return entryDate; }
      set { entryDate = value; }
    }

    public double Amount {
      get { return amount; }
      set { amount = value; }
    }

    public string Remarks {
      get { return remarks; }
      set { remarks = value; }
    }

    public ReturnValue ValidationResult {
      get {
        ReturnValue returnResult = ReturnValue.NoError;

        // A missing date or an amount of exactly 0 gives RequiredFieldEmpty; negative amounts
        // pass.
        if (entryDate.HasValue == false || amount == 0)
          returnResult = ReturnValue.RequiredFieldEmpty;

        return returnResult;
      }
    }
  }
}
