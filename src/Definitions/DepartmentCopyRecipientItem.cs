using System;

namespace Postbook.Definitions
{
	/// <summary>
	/// Links a department to one copy-recipient person. Instances sort by the person's display
	/// string.
	/// </summary>
	public class DepartmentCopyRecipientItem : IComparable
	{
		#region internal pointer
		private Int32 departmentCopyRecipientID;
		private Int32 departmentID;
		private Int32 personID;
		#endregion

		#region public properties
		public Int32 DepartmentCopyRecipientID
		{
			get
			{
				return departmentCopyRecipientID;
			}
			set
			{
				departmentCopyRecipientID = value;
			}
		}

		public Int32 DepartmentID
		{
			get
			{
				return departmentID;
			}
			set
			{
				departmentID = value;
			}
		}

		public Int32 PersonID
		{
			get
			{
				return personID;
			}
			set
			{
				personID = value;
			}
		}
		#endregion

		#region properties to get additional data
		public string DepartmentDisplayString	// get the department's display string.
		{
			get
			{
				// Every access loads the department from the database again.
				return DepartmentDB.Open(departmentID).DisplayString;
			}
		}

		public string PersonDisplayString		// get the person's display string.
		{
			get
			{
				return PersonDB.Open(personID).DisplayString;
			}
		}
		#endregion

		#region methods
		/// <summary>
		/// Each comparison loads both persons from the database, so sorting costs two lookups per
		/// comparison.
		/// </summary>
		public int CompareTo(Object obj)
		{
			if (obj is DepartmentCopyRecipientItem)
			{
				DepartmentCopyRecipientItem castedObj = (DepartmentCopyRecipientItem)obj;
				return this.PersonDisplayString.CompareTo(castedObj.PersonDisplayString);
			}
			else
			{
				throw new ArgumentException("Object is not DepartmentCopyRecipientItem");
			}
		}
		#endregion

		#region validation
		/// <summary>
		/// Check whether the item meets all requirements for saving. If there's any failure, exit immediately and return the error code.
		/// </summary>
		public ReturnValue ValidationResult		// properties to check whether the item data is valid.
		{
			get
			{
				ReturnValue result = ReturnValue.NoError;

				// 0 means unset. DepartmentCopyRecipientID is not checked because the insert does
				// not write it.
				if (this.departmentID == 0 || this.personID == 0)
				{
					result = ReturnValue.RequiredFieldEmpty;
				}

				return result;
			}
		}
		#endregion
	}
}
