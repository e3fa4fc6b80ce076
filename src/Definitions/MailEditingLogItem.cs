using Postbook.Configuration;
using Postbook.Data;
using System;

namespace Postbook.Definitions
{
    /// <summary>
    /// Represents a log item for an editing process of a mail record
    /// </summary>
    public class MailEditingLogItem
    {
        /// <summary>
        /// The unique ID of the log record (primary key)
        /// </summary>
        private int mailEditingLogID;

        /// <summary>
        /// The ID of the related mail
        /// </summary>
        private int mailID;

        /// <summary>
        /// Indicates whether the process related to this row was in the inbox or outbox
        /// </summary>
        private int inboxSentID;

        /// <summary>
        /// Indicates whether the process related to this row was in the inbox or outbox
        /// </summary>
        /// <remarks>See the Mode enum</remarks>
        private Mode mode;

        /// <summary>
        /// Indicates whether the process related to this row was a normal or an internal process
        /// </summary>
        /// <remarks>See the Internal enum</remarks>
        private Internal internal_;

        /// <summary>
        /// The ID of the related mail record
        /// </summary>
        private Nullable<int> relatedMailID;

        /// <summary>
        /// The ID of the medium
        /// </summary>
        private Nullable<int> mediumID;

        /// <summary>
        /// The entry date in .NET's Date/Time format
        /// </summary>
        private Nullable<DateTime> entryDate;

        /// <summary>
        /// The salutation of the person or company
        /// </summary>
        private string salutation;

        /// <summary>
        /// The last name, if the person is a student the student's first name
        /// </summary>
        private string lastName;

        /// <summary>
        /// The first name of the person
        /// </summary>
        private string firstName;

        /// <summary>
        /// The name of the company, if the person is a student the student's last name
        /// </summary>
        private string contactPerson;

        /// <summary>
        /// The name of the street and the house number
        /// </summary>
        private string street;

        /// <summary>
        /// The name of the district
        /// </summary>
        private string district;

        /// <summary>
        /// Thepostal code
        /// </summary>
        private string postalCode;

        /// <summary>
        /// The name of the city
        /// </summary>
        private string city;

        /// <summary>
        /// The name of the country
        /// </summary>
        private string country;

        /// <summary>
        /// The subject
        /// </summary>
        private string subject;

        /// <summary>
        /// The internal date in .NET's Date/Time format
        /// </summary>
        private Nullable<DateTime> internalDate;

        /// <summary>
        /// Indicates whether the mail contains attachments
        /// </summary>
        private bool attachments;

        /// <summary>
        /// The description of the attachments
        /// </summary>
        private string attachmentDescription;

        /// <summary>
        /// The ID of the category
        /// </summary>
        private Nullable<int> categoryID;

        /// <summary>
        /// The filing number
        /// </summary>
        private string filing;

        /// <summary>
        /// The name of the process
        /// </summary>
        private string process;

        /// <summary>
        /// The postage in Euro
        /// </summary>
        private Nullable<double> postage;

        /// <summary>
        /// Indicates whether a resubmission date has been set
        /// </summary>
        private bool resubmission;

        /// <summary>
        /// The resubmission date in .NET's Date/Time format
        /// </summary>
        private Nullable<DateTime> resubmissionDate;

        /// <summary>
        /// Remarks
        /// </summary>
        private string remarks;

        /// <summary>
        /// User definable field 01 (boolean)
        /// </summary>
        private bool propertyBoolean01;

        /// <summary>
        /// User definable field 02 (boolean)
        /// </summary>
        private bool propertyBoolean02;

        /// <summary>
        /// User definable field 03 (boolean)
        /// </summary>
        private bool propertyBoolean03;

        /// <summary>
        /// User definable field 04 (boolean)
        /// </summary>
        private bool propertyBoolean04;

        /// <summary>
        /// User definable field 01 (date/time in .NET format)
        /// </summary>
        private Nullable<DateTime> propertyDate01;

        /// <summary>
        /// User definable field 02 (date/time in .NET format)
        /// </summary>
        private Nullable<DateTime> propertyDate02;

        /// <summary>
        /// User definable field 03 (date/time in .NET format)
        /// </summary>
        private Nullable<DateTime> propertyDate03;

        /// <summary>
        /// User definable field 04 (date/time in .NET format)
        /// </summary>
        private Nullable<DateTime> propertyDate04;

        /// <summary>
        /// User definable field 01 (number)
        /// </summary>
        private Nullable<double> propertyNumber01;

        /// <summary>
        /// User definable field 02 (number)
        /// </summary>
        private Nullable<double> propertyNumber02;

        /// <summary>
        /// User definable field 03 (number)
        /// </summary>
        private Nullable<double> propertyNumber03;

        /// <summary>
        /// User definable field 04 (number)
        /// </summary>
        private Nullable<double> propertyNumber04;

        /// <summary>
        /// User definable field 01 (text)
        /// </summary>
        private string propertyText01;

        /// <summary>
        /// User definable field 02 (text)
        /// </summary>
        private string propertyText02;

        /// <summary>
        /// User definable field 03 (text)
        /// </summary>
        private string propertyText03;

        /// <summary>
        /// User definable field 04 (text)
        /// </summary>
        private string propertyText04;

        /// <summary>
        /// The index/primary key of the person ("from" for inbox, "to" for outbox)
        /// </summary>
        private Nullable<int> personID1;

        /// <summary>
        /// The index/primary key of the user who is/was responsible for the process
        /// </summary>
        private Nullable<int> personID2;

        /// <summary>
        /// The redirection date of the mail in .NET's Date/Time format
        /// </summary>
        private Nullable<DateTime> redirectionDate;

        /// <summary>
        /// The creation date of the record in .NET's Date/Time format
        /// </summary>
        private Nullable<DateTime> created;

        /// <summary>
        /// The index/primary key of the status
        /// </summary>
        private short statusID;

        /// <summary>
        /// The index/primary key of the person whose mailbox is related to this mail entry cause, e.g. in a vacation case the substitute teacher is responsible, but personID1 contains the related mailbox with regard to the "address to" list (accordingly for mail outbox)
        /// </summary>
        private Nullable<int> personID3;

        /// <summary>
        /// The timestamp of the editing process
        /// </summary>
        private Nullable<DateTime> timeStamp;

        /// <summary>
        /// Gets or sets the unique ID of the log record (primary key)
        /// </summary>
        public int MailEditingLogID
        {
            get { return mailEditingLogID; }
            set { mailEditingLogID = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the related mail
        /// </summary>
        public int MailID
        {
            // ValidationResult treats zero as not set. A log entry validates only once it points
            // at a mail whose ID is non-zero, while MailItem itself accepts ID 0.
            get { return mailID; }
            set { mailID = value; }
        }

        /// <summary>
        /// Indicates whether the process related to this row was in the inbox or outbox
        /// </summary>
        public int InboxSentID
        {
            // ValidationResult treats zero as missing. Any other value, negative ones included,
            // passes the required-field check.
            get { return inboxSentID; }
            set { inboxSentID = value; }
        }

        /// <summary>
        /// Indicates whether the process related to this row was in the inbox or outbox
        /// </summary>
        public Mode Mode
        {
            // ValidationResult accepts only Mode.Inbox and Mode.Sent. Any other value, including
            // one cast from an integer outside the enum, makes the item invalid.
            get { return mode; }
            set { mode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the process related to this row was a normal or an internal process
        /// </summary>
        public Internal Internal
        {
            // Only Internal.External and Internal.Internal pass validation. A plain internal would
            // not compile as a field name, since it is a C# keyword.
            get { return internal_; }
            set { internal_ = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the related mail record
        /// </summary>
        public Nullable<int> RelatedMailID
        {
            get { return relatedMailID; }
            set { relatedMailID = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the medium
        /// </summary>
        public Nullable<int> MediumID
        {
            // A null medium fails validation only while GlobalConfiguration.EnforceMedium is true.
            // With the flag off, a log entry may omit the medium.
            get { return mediumID; }
            set { mediumID = value; }
        }

        /// <summary>
        /// Gets or sets the entry date in .NET's Date/Time format
        /// </summary>
        public Nullable<DateTime> EntryDate
        {
            // The entry date is required in every configuration; null makes the item invalid.
            get { return entryDate; }
            set { entryDate = value; }
        }

        /// <summary>
        /// Gets or sets the salutation of the person or company
        /// </summary>
        public string Salutation
        {
            get { return salutation; }
            set { salutation = value; }
        }

        /// <summary>
        /// Gets or sets the last name, if the person is a student the student's first name
        /// </summary>
        public string LastName
        {
            // The last name is required in every configuration. string.IsNullOrEmpty rejects both
            // null and "", but a value of only spaces still passes.
            get { return lastName; }
            set { lastName = value; }
        }

        /// <summary>
        /// Gets or sets the first name of the person
        /// </summary>
        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the company, if the person is a student the student's last name
        /// </summary>
        public string ContactPerson
        {
            get { return contactPerson; }
            set { contactPerson = value; }
        }

        /// <summary>
        /// Gets or sets the name of the street and the house number
        /// </summary>
        public string Street
        {
            // Street, postal code and city are each required only while their own
            // GlobalConfiguration Enforce flag is set. District and country are never checked.
            get { return street; }
            set { street = value; }
        }

        /// <summary>
        /// Gets or sets the district
        /// </summary>
        public string District
        {
            get { return district; }
            set { district = value; }
        }

        /// <summary>
        /// Gets or sets the postal code
        /// </summary>
        public string PostalCode
        {
            get { return postalCode; }
            set { postalCode = value; }
        }

        /// <summary>
        /// Gets or sets the name of the city
        /// </summary>
        public string City
        {
            get { return city; }
            set { city = value; }
        }

        /// <summary>
        /// Gets or sets the country
        /// </summary>
        public string Country
        {
            get { return country; }
            set { country = value; }
        }

        /// <summary>
        /// Gets or sets the subject
        /// </summary>
        public string Subject
        {
            // The subject is required in every configuration, using the same null-or-empty test as
            // LastName.
            get { return subject; }
            set { subject = value; }
        }

        /// <summary>
        /// Gets or sets the internal date in .NET's Date/Time format
        /// </summary>
        public Nullable<DateTime> InternalDate
        {
            get { return internalDate; }
            set { internalDate = value; }
        }

        /// <summary>
        /// Indicates whether the mail contains attachments
        /// </summary>
        public bool Attachments
        {
            get { return attachments; }
            set { attachments = value; }
        }

        /// <summary>
        /// Gets or sets the description of the attachments
        /// </summary>
        public string AttachmentDescription
        {
            get { return attachmentDescription; }
            set { attachmentDescription = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the category
        /// </summary>
        public Nullable<int> CategoryID
        {
            // The category is required only while GlobalConfiguration.EnforceCategory is true.
            get { return categoryID; }
            set { categoryID = value; }
        }

        /// <summary>
        /// Gets or sets the filing number
        /// </summary>
        public string Filing
        {
            get { return filing; }
            set { filing = value; }
        }

        /// <summary>
        /// Gets or sets the name of the process
        /// </summary>
        public string Process
        {
            get { return process; }
            set { process = value; }
        }

        /// <summary>
        /// Gets or sets the postage in Euro
        /// </summary>
        public Nullable<double> Postage
        {
            get { return postage; }
            set { postage = value; }
        }

        /// <summary>
        /// Indicates whether a resubmission date has been set
        /// </summary>
        public bool Resubmission
        {
            // This flag and ResubmissionDate are stored independently. A true flag with a null
            // date fails validation, while a false flag with a date set is accepted and the date
            // is kept.
            get { return resubmission; }
            set { resubmission = value; }
        }

        /// <summary>
        /// Gets or sets the resubmission date in .NET's Date/Time format
        /// </summary>
        public Nullable<DateTime> ResubmissionDate
        {
            get { return resubmissionDate; }
            set { resubmissionDate = value; }
        }

        /// <summary>
        /// Gets or sets the remarks
        /// </summary>
        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 01 (boolean)
        /// </summary>
        public bool PropertyBoolean01
        {
            get { return propertyBoolean01; }
            set { propertyBoolean01 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 02 (boolean)
        /// </summary>
        public bool PropertyBoolean02
        {
            get { return propertyBoolean02; }
            set { propertyBoolean02 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 03 (boolean)
        /// </summary>
        public bool PropertyBoolean03
        {
            get { return propertyBoolean03; }
            set { propertyBoolean03 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 04 (boolean)
        /// </summary>
        public bool PropertyBoolean04
        {
            get { return propertyBoolean04; }
            set { propertyBoolean04 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 01 (date/time in .NET format)
        /// </summary>
        public Nullable<DateTime> PropertyDate01
        {
            get { return propertyDate01; }
            set { propertyDate01 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 02 (date/time in .NET format)
        /// </summary>
        public Nullable<DateTime> PropertyDate02
        {
            get { return propertyDate02; }
            set { propertyDate02 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 03 (date/time in .NET format)
        /// </summary>
        public Nullable<DateTime> PropertyDate03
        {
            get { return propertyDate03; }
            set { propertyDate03 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 04 (date/time in .NET format)
        /// </summary>
        public Nullable<DateTime> PropertyDate04
        {
            get { return propertyDate04; }
            set { propertyDate04 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 01 (number)
        /// </summary>
        public Nullable<double> PropertyNumber01
        {
            get { return propertyNumber01; }
            set { propertyNumber01 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 02 (number)
        /// </summary>
        public Nullable<double> PropertyNumber02
        {
            get { return propertyNumber02; }
            set { propertyNumber02 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 03 (number)
        /// </summary>
        public Nullable<double> PropertyNumber03
        {
            get { return propertyNumber03; }
            set { propertyNumber03 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 04 (number)
        /// </summary>
        public Nullable<double> PropertyNumber04
        {
            get { return propertyNumber04; }
            set { propertyNumber04 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 01 (text)
        /// </summary>
        public string PropertyText01
        {
            get { return propertyText01; }
            set { propertyText01 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 02 (text)
        /// </summary>
        public string PropertyText02
        {
            get { return propertyText02; }
            set { propertyText02 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 03 (text)
        /// </summary>
        public string PropertyText03
        {
            get { return propertyText03; }
            set { propertyText03 = value; }
        }

        /// <summary>
        /// Gets or sets the user definable field 04 (text)
        /// </summary>
        public string PropertyText04
        {
            get { return propertyText04; }
            set { propertyText04 = value; }
        }

        /// <summary>
        /// Gets or sets the index number of the person ("from" for inbox, "to" for outbox)
        /// </summary>
        public Nullable<int> PersonID1
        {
            // PersonID1, PersonID2 and PersonID3 are all required together while
            // GlobalConfiguration.ReferToPerson is true. None of them is checked when the flag is
            // false.
            get { return personID1; }
            set { personID1 = value; }
        }

        /// <summary>
        /// Gets or sets the index/primary key of the person responsible
        /// </summary>
        public Nullable<int> PersonID2
        {
            get { return personID2; }
            set { personID2 = value; }
        }

        /// <summary>
        /// Gets or sets the redirection date of the mail in .NET's Date/Time format
        /// </summary>
        public Nullable<DateTime> RedirectionDate
        {
            get { return redirectionDate; }
            set { redirectionDate = value; }
        }

        /// <summary>
        /// Gets or sets the creation date of the record in .NET's Date/Time format
        /// </summary>
        public Nullable<DateTime> Created
        {
            get { return created; }
            set { created = value; }
        }

        /// <summary>
        /// Gets or sets the index/primary key of the status
        /// </summary>
        public short StatusID
        {
            // Zero counts as no status and fails validation. As a short, the value ranges from
            // -32768 to 32767.
            get { return statusID; }
            set { statusID = value; }
        }

        /// <summary>
        /// Gets or sets the index/primary key of the person whose mailbox is related to this mail entry cause, e.g. in a vacation case the substitute teacher is responsible, but personID1 contains the related mailbox with regard to the "address to" list (accordingly for mail outbox)
        /// </summary>
        public Nullable<int> PersonID3
        {
            get { return personID3; }
            set { personID3 = value; }
        }

        /// <summary>
        /// Gets or sets the timestamp of the editing process
        /// </summary>
        public Nullable<DateTime> TimeStamp
        {
            // The constructor fills this value, so validation fails on it only if a caller
            // explicitly assigns null.
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        /// <summary>
        /// Gets the result of the validation process
        /// </summary>
        public ReturnValue ValidationResult
        {
            // Recomputed on every read from the current field values and the current
            // GlobalConfiguration flags, so an unchanged item can switch between valid and invalid
            // when configuration changes. Only required fields are checked here and no database
            // lookup is made, so a duplicate is never reported by this property.
            get
            {
                ReturnValue checkResult = ReturnValue.NoError;

                // The || chain stops at the first failing condition, and every failure maps to the
                // same RequiredFieldEmpty, so the result does not say which field is missing.
                // Compared with MailItem.ValidationResult, this also demands a non-zero mailID, a
                // timestamp and, under ReferToPerson, personID3.
                if (this.mailID == 0 ||
                    this.inboxSentID == 0 ||
                    (this.mode != Mode.Inbox && this.mode != Mode.Sent) ||
                    (this.internal_ != Internal.External && this.internal_ != Internal.Internal) ||
                    (GlobalConfiguration.EnforceMedium && !this.mediumID.HasValue) ||
                    !this.entryDate.HasValue ||
                    string.IsNullOrEmpty(lastName) ||
                    (GlobalConfiguration.EnforceStreet && string.IsNullOrEmpty(street)) ||
                    (GlobalConfiguration.EnforcePostalCode && string.IsNullOrEmpty(postalCode)) ||
                    (GlobalConfiguration.EnforceCity && string.IsNullOrEmpty(city)) ||
                    string.IsNullOrEmpty(subject) ||
                    (GlobalConfiguration.EnforceCategory && !this.categoryID.HasValue) ||
                    (this.resubmission && !this.resubmissionDate.HasValue) ||
                    (GlobalConfiguration.ReferToPerson && !this.personID1.HasValue) ||
                    (GlobalConfiguration.ReferToPerson && !this.personID2.HasValue) ||
                    this.statusID == 0 ||
                    (GlobalConfiguration.ReferToPerson && !this.personID3.HasValue) ||
                    !this.timeStamp.HasValue)
                {
                    // This is the only non-success outcome here. A caller waiting for
                    // RecordNotUnique will never get it from a log item.
                    checkResult = ReturnValue.RequiredFieldEmpty;
                }

                return checkResult;
            }
        }

        /// <summary>
        /// Generates a new instance of the MailEditingLogItem class 
        /// </summary>
        public MailEditingLogItem()
        {
            // DateTime.Now is local time, not UTC, so timestamps from machines in different time
            // zones are offset against each other. Because the value is set here, the timeStamp
            // check in ValidationResult passes unless a caller assigns null. The other fields keep
            // their defaults, so a new item fails validation on mailID, inboxSentID, statusID,
            // entryDate, lastName and subject until they are filled.
            timeStamp = DateTime.Now;
        }
    }
}
