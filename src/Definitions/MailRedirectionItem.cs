/*
 * Carries one redirection step of a mail: the mail key, an order number, a person key shown as the
 * postman, the sending and receiving persons with optional departments, a redirection date,
 * remarks, four generic slots each of flags, dates, numbers and texts, and a time stamp. Items
 * compare by OrderNo through IComparable, so a list of steps sorts by that number. The display
 * properties resolve person and department keys through PersonDB and DepartmentDB on every read
 * rather than caching names. ValidationResult reports whether the required keys and the
 * redirection date are filled in.
 */
using System;
using System.Data.Common;
using Postbook.Data;



namespace Postbook.Definitions
{
    /// <summary>
    /// Class for mail redirections
    /// </summary>
    public class MailRedirectionItem : IComparable
    {
        private int mailRedirectionID;
        private int mailID;
        /// <summary>
        /// Sort key used by CompareTo; ValidationResult treats 0 as missing, so real steps carry a
        /// nonzero number.
        /// </summary>
        private int orderNo;
        /// <summary>
        /// Non-nullable key, so 0 means unset; ValidationResult rejects 0, and Postman looks this
        /// key up in PersonDB.
        /// </summary>
        private int personID1;
        private int fromPersonID;
        /// <summary>
        /// Department keys are nullable and optional: the department display strings return an
        /// empty string when they are null.
        /// </summary>
        private int? fromDepartmentID;
        private int toPersonID;
        private int? toDepartmentID;
        private DateTime? redirectionDate;
        private string remarks;
        /// <summary>
        /// The sixteen Property* fields, four each of flags, dates, numbers and texts, carry values
        /// as they are; in this class only their own properties read or write them.
        /// </summary>
        private bool propertyBoolean01;
        private bool propertyBoolean02;
        private bool propertyBoolean03;
        private bool propertyBoolean04;
        private DateTime? propertyDate01;
        private DateTime? propertyDate02;
        private DateTime? propertyDate03;
        private DateTime? propertyDate04;
        private double? propertyNumber01;
        private double? propertyNumber02;
        private double? propertyNumber03;
        private double? propertyNumber04;
        private string propertyText01;
        private string propertyText02;
        private string propertyText03;
        private string propertyText04;
        private DateTime? timeStamp;



        public int MailRedirectionID
        {
            get
            {
                return this.mailRedirectionID;
            }
            set
            {
                this.mailRedirectionID = value;
            }
        }
        public int MailID
        {
            get
            {
                return this.mailID;
            }
            set
            {
                this.mailID = value;
            }
        }
        public int OrderNo
        {
            get
            {
                return this.orderNo;
            }
            set
            {
                this.orderNo = value;
            }
        }
        public int PersonID1
        {
            get
            {
                return this.personID1;
            }
            set
            {
                this.personID1 = value;
            }
        }
        public int FromPersonID
        {
            get
            {
                return this.fromPersonID;
            }
            set
            {
                this.fromPersonID = value;
            }
        }
        public int? FromDepartmentID
        {
            get
            {
                return this.fromDepartmentID;
            }
            set
            {
                this.fromDepartmentID = value;
            }
        }
        public int ToPersonID
        {
            get
            {
                return this.toPersonID;
            }
            set
            {
                this.toPersonID = value;
            }
        }
        public int? ToDepartmentID
        {
            get
            {
                return this.toDepartmentID;
            }
            set
            {
                this.toDepartmentID = value;
            }
        }
        public DateTime? RedirectionDate
        {
            get
            {
                return this.redirectionDate;
            }
            set
            {
                this.redirectionDate = value;
            }
        }
        public string Remarks
        {
            get
            {
                return this.remarks;
            }
            set
            {
                this.remarks = value;
            }
        }
        public bool PropertyBoolean01
        {
            get
            {
                return this.propertyBoolean01;
            }
            set
            {
                this.propertyBoolean01 = value;
            }
        }
        public bool PropertyBoolean02
        {
            get
            {
                return this.propertyBoolean02;
            }
            set
            {
                this.propertyBoolean02 = value;
            }
        }
        public bool PropertyBoolean03
        {
            get
            {
                return this.propertyBoolean03;
            }
            set
            {
                this.propertyBoolean03 = value;
            }
        }
        public bool PropertyBoolean04
        {
            get
            {
                return this.propertyBoolean04;
            }
            set
            {
                this.propertyBoolean04 = value;
            }
        }
        public DateTime? PropertyDate01
        {
            get
            {
                return this.propertyDate01;
            }
            set
            {
                this.propertyDate01 = value;
            }
        }
        public DateTime? PropertyDate02
        {
            get
            {
                return this.propertyDate02;
            }
            set
            {
                this.propertyDate02 = value;
            }
        }
        public DateTime? PropertyDate03
        {
            get
            {
                return this.propertyDate03;
            }
            set
            {
                this.propertyDate03 = value;
            }
        }
        public DateTime? PropertyDate04
        {
            get
            {
                return this.propertyDate04;
            }
            set
            {
                this.propertyDate04 = value;
            }
        }
        public double? PropertyNumber01
        {
            get
            {
                return this.propertyNumber01;
            }
            set
            {
                this.propertyNumber01 = value;
            }
        }
        public double? PropertyNumber02
        {
            get
            {
                return this.propertyNumber02;
            }
            set
            {
                this.propertyNumber02 = value;
            }
        }
        public double? PropertyNumber03
        {
            get
            {
                return this.propertyNumber03;
            }
            set
            {
                this.propertyNumber03 = value;
            }
        }
        public double? PropertyNumber04
        {
            get
            {
                return this.propertyNumber04;
            }
            set
            {
                this.propertyNumber04 = value;
            }
        }
        public string PropertyText01
        {
            get
            {
                return this.propertyText01;
            }
            set
            {
                this.propertyText01 = value;
            }
        }
        public string PropertyText02
        {
            get
            {
                return this.propertyText02;
            }
            set
            {
                this.propertyText02 = value;
            }
        }
        public string PropertyText03
        {
            get
            {
                return this.propertyText03;
            }
            set
            {
                this.propertyText03 = value;
            }
        }
        public string PropertyText04
        {
            get
            {
                return this.propertyText04;
            }
            set
            {
                this.propertyText04 = value;
            }
        }
        public DateTime? TimeStamp
        {
            get
            {
                return this.timeStamp;
            }
            set
            {
                this.timeStamp = value;
            }
        }



        /// <summary>
        /// Method to define the criterion to need to sorting the objects
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // The is test fails for null as well as for other types, so both end in
            // ArgumentException rather than a sort position.
            if (obj is MailRedirectionItem)
            {
                MailRedirectionItem item = (MailRedirectionItem)obj;

                // Ascending by OrderNo: a step with 1 compared with one with 3 gives a negative
                // result and sorts first. Equal numbers give 0, and their relative order is left
                // to the sort algorithm.
                return this.OrderNo.CompareTo(item.OrderNo);
            }
            else
            {
                throw new ArgumentException("Object is not MailRedirectionItem");
            }
        }
        /// <summary>
        /// Returns the display string of the postman
        /// </summary>
        public string Postman
        {
            get
            {
                // Resolves personID1 with a PersonDB query on each read and returns that person's
                // DisplayString; nothing is cached between reads.
                return PersonDB.Open(this.personID1).DisplayString;
            }
        }
        /// <summary>
        /// Returns the person name of the sender as display string for this item
        /// </summary>
        public string FromPersonDisplayString
        {
            get
            {
                // Same per-read lookup as Postman, for the sending person.
                return PersonDB.Open(this.fromPersonID).DisplayString;
            }
        }
        /// <summary>
        /// Returns the department name of the sender as display string for this item
        /// </summary>
        public string FromDepartmentDisplayString
        {
            get
            {
                string PersonDepartmentDisplayString = string.Empty;

                // Queries DepartmentDB only when a sending department is set; otherwise the result
                // is an empty string.
                if (this.fromDepartmentID.HasValue)
                {
                    PersonDepartmentDisplayString = DepartmentDB.Open(this.fromDepartmentID.Value).DisplayString;
                }

                return PersonDepartmentDisplayString;
            }
        }
        /// <summary>
        /// Returns the person name of the recipient as display string for this item
        /// </summary>
        public string ToPersonDisplayString
        {
            get
            {
                // Same per-read lookup as Postman, for the receiving person.
                return PersonDB.Open(this.toPersonID).DisplayString;
            }
        }
        /// <summary>
        /// Returns the department name of the recipient as display string for this item
        /// </summary>
        public string ToDepartmentDisplayString
        {
            get
            {
                string PersonDepartmentDisplayString = string.Empty;

                // Mirrors FromDepartmentDisplayString for the receiving side: an empty string when
                // no department is set.
                if (this.toDepartmentID.HasValue)
                {
                    PersonDepartmentDisplayString = DepartmentDB.Open(this.toDepartmentID.Value).DisplayString;
                }

                return PersonDepartmentDisplayString;
            }
        }
        /// <summary>
        /// Returns the result of the validation
        /// </summary>
        public ReturnValue ValidationResult
        {
            get
            {
                // RequiredFieldEmpty is returned when any of mailID, orderNo, personID1,
                // fromPersonID or toPersonID is 0, or when redirectionDate is null. The two
                // department keys are not checked. For example, a step with all keys set but no
                // date fails, and setting the date alone makes it pass.
                ReturnValue returnValue = ReturnValue.NoError;


                //Check for empty required fields
                if (this.mailID == 0 ||
                    this.orderNo == 0 ||
                    this.personID1 == 0 ||
                    this.fromPersonID == 0 ||
                    this.toPersonID == 0 ||
                    !this.redirectionDate.HasValue)
                {
                    returnValue = ReturnValue.RequiredFieldEmpty;
                }


                //Return the result of the validation
                return returnValue;
            }
        }



        /// <summary>
        /// The four flags are set to false and TimeStamp to the current time. RedirectionDate is
        /// left null, so a new item fails validation until a date and the required keys are
        /// assigned.
        /// </summary>
        public MailRedirectionItem()
        {
            //PROPERTY_BOOLEAN_01
            this.propertyBoolean01 = false;
            //PROPERTY_BOOLEAN_02
            this.propertyBoolean02 = false;
            //PROPERTY_BOOLEAN_03
            this.propertyBoolean03 = false;
            //PROPERTY_BOOLEAN_04
            this.propertyBoolean04 = false;
            //TIMESTAMP
            this.timeStamp = DateTime.Now;
        }
    }
}
