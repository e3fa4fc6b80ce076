/*
 * Represents one pairing of two person IDs. Its display strings are fetched from PersonDB on every
 * read, and its validation check is used by PersonCopyRecipientDB.AddNew.
 */
using System;
using Postbook.Data;

namespace Postbook.Definitions
{
    public class PersonCopyRecipientItem : IComparable
    {
        private int personCopyRecipientID;
        public int PersonCopyRecipientID
        {
            get { return personCopyRecipientID; }
            set { personCopyRecipientID = value; }
        }

        private int personID1;
        public int PersonID1
        {
            get { return personID1; }
            set { personID1 = value; }
        }

        private int personID2;
        public int PersonID2
        {
            get { return personID2; }
            set { personID2 = value; }
        }

		/// <summary>
		/// Each read calls PersonDB.Open, so every access costs a database query.
		/// </summary>
		public string Person1DisplayString
		{
			get
			{
				return PersonDB.Open(this.personID1).DisplayString;
			}
		}

		public string Person2DisplayString
		{
			get
			{
				return PersonDB.Open(this.personID2).DisplayString;
			}
		}

        public int CompareTo(object obj)
        {
            if (obj is PersonCopyRecipientItem)
            {
                PersonCopyRecipientItem temp = (PersonCopyRecipientItem)obj;

                // Orders by the second person's display string. Each comparison opens both people
                // again, so it costs two queries.
                return this.Person2DisplayString.CompareTo(temp.Person2DisplayString);
            }
            else
                throw new ArgumentException("Object is not PersonCopyRecipientItem");
        }

        public ReturnValue ValidationResult
        {
            get
            {
                ReturnValue returnValue = ReturnValue.NoError;

                // Either ID at 0 gives RequiredFieldEmpty; otherwise the result is NoError.
                if (this.personID1 == 0 || this.personID2 == 0)
                    returnValue = ReturnValue.RequiredFieldEmpty;

                return returnValue;
            }
        }
    }
}
