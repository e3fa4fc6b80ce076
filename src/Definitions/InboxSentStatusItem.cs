/*
 * Holds one row of the daily mail summary built by InboxSentStatusDB.GetItems: the entry date, the
 * counts of incoming and sent mail, and the summed postage, which stays 0 when the database sum is
 * null.
 */
using System;

namespace Postbook.Definitions
{
	public class InboxSentStatusItem
	{
		#region internal pointer
		private DateTime entryDate;
		private Int32 sumInbox;
		private Int32 sumSent;
		private double sumPostage;
		#endregion

		#region public properties
		public DateTime EntryDate
		{
			get
			{
				return entryDate;
			}
			set
			{
				entryDate = value;
			}
		}

		public Int32 SumInbox
		{
			get
			{
				return sumInbox;
			}
			set
			{
				sumInbox = value;
			}
		}

		public Int32 SumSent
		{
			get
			{
				return sumSent;
			}
			set
			{
				sumSent = value;
			}
		}

		public double SumPostage
		{
			get
			{
				return sumPostage;
			}
			set
			{
				sumPostage = value;
			}
		}
		#endregion
	}
}
