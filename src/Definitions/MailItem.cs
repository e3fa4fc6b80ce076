/*
 * Holds one mail record as plain fields with property wrappers. Computed members turn the stored
 * foreign-key IDs into related items by opening them through MailDB, MediumDB, CategoryDB and
 * PersonDB each time they are read. DisplayString builds a prefixed, formatted label from the mode
 * and the inbox/sent number. ValidationResult first checks required fields, some of them only when
 * a GlobalConfiguration switch is on, and runs a COUNT query through SqlManager for duplicate
 * numbers only if every check passes. The constructor sets defaults, including zero postage and
 * creation and timestamp values from the current local time.
 */
using System;
using System.Collections.Generic;
using System.Data;


using Postbook.Configuration;
using Postbook.Data;

namespace Postbook.Definitions
{
    /// <summary>
    /// ID exposes the numeric mail ID as text, and DisplayString gives the readable label built
    /// from mode and number.
    /// </summary>
    public class MailItem : IBasicItem
    {
        /// <summary>
        /// Record key; ID returns it as text, and the uniqueness query excludes rows with this ID
        /// so a saved record never counts as its own duplicate.
        /// </summary>
        private int mailID;
        /// <summary>
        /// Number shown in DisplayString and checked for duplicates in ValidationResult; the
        /// default 0 counts as a missing required value.
        /// </summary>
        private int inboxSentID;
        /// <summary>
        /// Picks the prefix in DisplayString; validation accepts only Inbox or Sent, and its
        /// numeric value is matched against SUBTYPE when numbers only need to be unique per mode.
        /// </summary>
        private Mode mode;
        /// <summary>
        /// The trailing underscore keeps the field apart from the Internal property and type;
        /// validation accepts only External or Internal.
        /// </summary>
        private Internal internal_;
        /// <summary>
        /// Null means no related mail, in which case RelatedMail returns null and
        /// RelatedMailDisplayString returns an empty string.
        /// </summary>
        private int? relatedMailID;
        /// <summary>
        /// Null means no medium; required only when GlobalConfiguration.EnforceMedium is on.
        /// </summary>
        private int? mediumID;
        /// <summary>
        /// Always required: a null entry date fails validation.
        /// </summary>
        private DateTime? entryDate;
        private string salutation;
        /// <summary>
        /// Always required: null or empty fails validation, unlike first name.
        /// </summary>
        private string lastName;
        private string firstName;
        private string contactPerson;
        /// <summary>
        /// Street, postal code and city are each required only when their matching Enforce switch
        /// in GlobalConfiguration is on.
        /// </summary>
        private string street;
        private string district;
        private string postalCode;
        private string city;
        private string country;
        /// <summary>
        /// Always required: null or empty fails validation.
        /// </summary>
        private string subject;
        private DateTime? internalDate;
        private bool attachments;
        private string attachmentDescription;
        /// <summary>
        /// Null means no category; required only when GlobalConfiguration.EnforceCategory is on.
        /// </summary>
        private int? categoryID;
        private string filing;
        private string process;
        /// <summary>
        /// Nullable, but the constructor starts it at 0 rather than null.
        /// </summary>
        private double? postage;
        /// <summary>
        /// When true, validation also requires resubmissionDate to be set.
        /// </summary>
        private bool resubmission;
        private DateTime? resubmissionDate;
        private string remarks;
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
        /// <summary>
        /// Resolves to Postman; required when GlobalConfiguration.ReferToPerson is on.
        /// </summary>
        private int? personID1;
        /// <summary>
        /// Resolves to RecipientSender; required under the same ReferToPerson switch as personID1.
        /// </summary>
        private int? personID2;
        private DateTime? redirectionDate;
        private DateTime? created;
        private DateTime? timeStamp;
        /// <summary>
        /// A value of 0 fails validation, and a new item starts at 0, so a status must be set
        /// before it can pass.
        /// </summary>
        private short statusID;

        public int MailID { get { return this.mailID; } set { this.mailID = value; } }
        public int InboxSentID { get { return this.inboxSentID; } set { this.inboxSentID = value; } }
        public Mode Mode { get { return this.mode; } set { this.mode = value; } }
        public Internal Internal { get { return this.internal_; } set { this.internal_ = value; } }
        public int? RelatedMailID { get { return this.relatedMailID; } set { this.relatedMailID = value; } }
        public int? MediumID { get { return this.mediumID; } set { this.mediumID = value; } }
        public DateTime? EntryDate { get { return this.entryDate; } set { this.entryDate = value; } }
        public string Salutation { get { return this.salutation; } set { this.salutation = value; } }
        public string LastName { get { return this.lastName; } set { this.lastName = value; } }
        public string FirstName { get { return this.firstName; } set { this.firstName = value; } }
        public string ContactPerson { get { return this.contactPerson; } set { this.contactPerson = value; } }
        public string Street { get { return this.street; } set { this.street = value; } }
        public string District { get { return this.district; } set { this.district = value; } }
        public string PostalCode { get { return this.postalCode; } set { this.postalCode = value; } }
        public string City { get { return this.city; } set { this.city = value; } }
        public string Country { get { return this.country; } set { this.country = value; } }
        public string Subject { get { return this.subject; } set { this.subject = value; } }
        public DateTime? InternalDate { get { return this.internalDate; } set { this.internalDate = value; } }
        public bool Attachments { get { return this.attachments; } set { this.attachments = value; } }
        public string AttachmentDescription { get { return this.attachmentDescription; } set { this.attachmentDescription = value; } }
        public int? CategoryID { get { return this.categoryID; } set { this.categoryID = value; } }
        public string Filing { get { return this.filing; } set { this.filing = value; } }
        public string Process { get { return this.process; } set { this.process = value; } }
        public double? Postage { get { return this.postage; } set { this.postage = value; } }
        public bool Resubmission { get { return this.resubmission; } set { this.resubmission = value; } }
        public DateTime? ResubmissionDate { get { return this.resubmissionDate; } set { this.resubmissionDate = value; } }
        public string Remarks { get { return this.remarks; } set { this.remarks = value; } }
        public bool PropertyBoolean01 { get { return this.propertyBoolean01; } set { this.propertyBoolean01 = value; } }
        public bool PropertyBoolean02 { get { return this.propertyBoolean02; } set { this.propertyBoolean02 = value; } }
        public bool PropertyBoolean03 { get { return this.propertyBoolean03; } set { this.propertyBoolean03 = value; } }
        public bool PropertyBoolean04 { get { return this.propertyBoolean04; } set { this.propertyBoolean04 = value; } }
        public DateTime? PropertyDate01 { get { return this.propertyDate01; } set { this.propertyDate01 = value; } }
        public DateTime? PropertyDate02 { get { return this.propertyDate02; } set { this.propertyDate02 = value; } }
        public DateTime? PropertyDate03 { get { return this.propertyDate03; } set { this.propertyDate03 = value; } }
        public DateTime? PropertyDate04 { get { return this.propertyDate04; } set { this.propertyDate04 = value; } }
        public double? PropertyNumber01 { get { return this.propertyNumber01; } set { this.propertyNumber01 = value; } }
        public double? PropertyNumber02 { get { return this.propertyNumber02; } set { this.propertyNumber02 = value; } }
        public double? PropertyNumber03 { get { return this.propertyNumber03; } set { this.propertyNumber03 = value; } }
        public double? PropertyNumber04 { get { return this.propertyNumber04; } set { this.propertyNumber04 = value; } }
        public string PropertyText01 { get { return this.propertyText01; } set { this.propertyText01 = value; } }
        public string PropertyText02 { get { return this.propertyText02; } set { this.propertyText02 = value; } }
        public string PropertyText03 { get { return this.propertyText03; } set { this.propertyText03 = value; } }
        public string PropertyText04 { get { return this.propertyText04; } set { this.propertyText04 = value; } }
        public int? PersonID1 { get { return this.personID1; } set { this.personID1 = value; } }
        public int? PersonID2 { get { return this.personID2; } set { this.personID2 = value; } }
        public DateTime? RedirectionDate { get { return this.redirectionDate; } set { this.redirectionDate = value; } }
        public DateTime? Created { get { return this.created; } set { this.created = value; } }
        public DateTime? TimeStamp { get { return this.timeStamp; } set { this.timeStamp = value; } }
        public short StatusID { get { return this.statusID; } set { this.statusID = value; } }

        public string ID { get { return this.mailID.ToString(); } }
        public string DisplayString
        {
            get
            {
                // Stays empty when the mode is neither Inbox nor Sent.
                string displayString = string.Empty;
                if (this.mode == Definitions.Mode.Inbox)
                {
                    // With a prefix P and a format string of 0000, inbox number 42 renders as
                    // P0042; the sent branch differs only in the prefix.
                    displayString = GlobalConfiguration.PrefixInboxID + this.inboxSentID.ToString(GlobalConfiguration.InboxSentIDFormatString);
                }
                else if (this.mode == Definitions.Mode.Sent)
                {
                    displayString = GlobalConfiguration.PrefixSentID + this.inboxSentID.ToString(GlobalConfiguration.InboxSentIDFormatString);
                }
                return displayString;
            }
        }

        public MailItem RelatedMail
        {
            get
            {
                // Nothing is cached, so every read of this property opens the related mail from
                // the database again.
                MailItem relatedMail = null;
                if (this.relatedMailID != null)
                {
                    // The null check above guarantees a value, so the conversion just unwraps the
                    // nullable ID.
                    relatedMail = MailDB.Open(Convert.ToInt32(this.relatedMailID));
                }
                return relatedMail;
            }
        }
        public string RelatedMailDisplayString
        {
            get
            {
                // Returns an empty string when no related mail is set, otherwise the DisplayString
                // of a freshly opened mail item.
                string relatedMailDisplayString = string.Empty;
                if (this.relatedMailID != null)
                {
                    relatedMailDisplayString = MailDB.Open(Convert.ToInt32(this.relatedMailID)).DisplayString;
                }
                return relatedMailDisplayString;
            }
        }
        public MediumItem Medium
        {
            get
            {
                // Returns null without a database call when no medium ID is set.
                MediumItem medium = null;
                if (this.mediumID != null)
                {
                    medium = MediumDB.Open(Convert.ToInt32(mediumID));
                }
                return medium;
            }
        }
        public string MediumCode
        {
            get
            {
                // Each of the Medium, MediumCode and MediumDisplayString members opens the medium
                // separately, so reading all three costs three lookups.
                string mediumCode = string.Empty;
                if (this.mediumID != null)
                {
                    mediumCode = MediumDB.Open(Convert.ToInt32(this.mediumID)).MediumCode;
                }
                return mediumCode;
            }
        }
        public string MediumDisplayString
        {
            get
            {
                string mediumDisplayString = string.Empty;
                if (this.mediumID != null)
                {
                    mediumDisplayString = MediumDB.Open(Convert.ToInt32(this.mediumID)).DisplayString;
                }
                return mediumDisplayString;
            }
        }
        public CategoryItem Category
        {
            get
            {
                // Returns null without a database call when no category ID is set.
                CategoryItem category = null;
                if (this.categoryID != null)
                {
                    category = CategoryDB.Open(Convert.ToInt32(this.categoryID));
                }
                return category;
            }
        }
        public string CategoryCode
        {
            get
            {
                // Empty string when unset, otherwise the code of a freshly opened category.
                string categoryCode = string.Empty;
                if (this.categoryID != null)
                {
                    categoryCode = CategoryDB.Open(Convert.ToInt32(this.categoryID)).CategoryCode;
                }
                return categoryCode;
            }
        }
        public string CategoryDisplayString
        {
            get
            {
                string categoryDisplayString = string.Empty;
                if (this.categoryID != null)
                {
                    categoryDisplayString = CategoryDB.Open(Convert.ToInt32(this.categoryID)).DisplayString;
                }
                return categoryDisplayString;
            }
        }
        public PersonItem Postman
        {
            get
            {
                // The postman is the person stored in personID1.
                PersonItem postman = null;
                if (this.personID1 != null)
                {
                    postman = PersonDB.Open(Convert.ToInt32(this.personID1));
                }
                return postman;
            }
        }
        public string PostmanDisplayString
        {
            get
            {
                // Empty string when personID1 is null; otherwise one PersonDB lookup per read.
                string postmanDisplayString = string.Empty;
                if (this.personID1 != null)
                {
                    postmanDisplayString = PersonDB.Open(Convert.ToInt32(this.personID1)).DisplayString;
                }
                return postmanDisplayString;
            }
        }
        public PersonItem RecipientSender
        {
            get
            {
                // The recipient or sender is the person stored in personID2.
                PersonItem recipientSender = null;
                if (this.personID2 != null)
                {
                    recipientSender = PersonDB.Open(Convert.ToInt32(this.personID2));
                }
                return recipientSender;
            }
        }
        public string RecipientSenderDisplayString
        {
            get
            {
                // Empty string when personID2 is null; otherwise one PersonDB lookup per read.
                string recipientSenderDisplayString = string.Empty;
                if (this.personID2 != null)
                {
                    recipientSenderDisplayString = PersonDB.Open(Convert.ToInt32(this.personID2)).DisplayString;
                }
                return recipientSenderDisplayString;
            }
        }

        /// <summary>
        /// Evaluated from scratch on every read and may hit the database, so callers should read it
        /// once and keep the result.
        /// </summary>
        public ReturnValue ValidationResult
        {
            get
            {
                // Stays NoError unless a required field is empty or the duplicate query finds a
                // match.
                ReturnValue resultValue = ReturnValue.NoError;
                // The checks short-circuit in order; any single failure yields RequiredFieldEmpty,
                // and the database is queried only when none fails.
                if (this.InboxSentID == 0
                    || (this.Mode != Mode.Inbox && this.Mode != Mode.Sent)
                    || (this.Internal != Internal.External && this.Internal != Internal.Internal)
                    || (GlobalConfiguration.EnforceMedium && this.MediumID == null)
                    || (this.EntryDate == null)
                    || (string.IsNullOrEmpty(this.LastName))
                    || (GlobalConfiguration.EnforceStreet && string.IsNullOrEmpty(this.Street))
                    || (GlobalConfiguration.EnforcePostalCode && string.IsNullOrEmpty(this.PostalCode))
                    || (GlobalConfiguration.EnforceCity && string.IsNullOrEmpty(this.City))
                    || (string.IsNullOrEmpty(this.Subject))
                    || (GlobalConfiguration.EnforceCategory && this.CategoryID == null)
                    || (this.Resubmission && this.ResubmissionDate == null)
                    || (GlobalConfiguration.ReferToPerson && this.PersonID1 == null)
                    || (GlobalConfiguration.ReferToPerson && this.PersonID2 == null)
                    || (this.StatusID == 0)
                )
                {
                    resultValue = ReturnValue.RequiredFieldEmpty;
                }
                else
                {
                    string SQL;
                    List<CommandParameter> commandParameters = new List<CommandParameter>();

                    // The MAILID exclusion lets an existing record revalidate without matching
                    // itself; a new item whose mailID is still 0 is compared with every row whose
                    // MAILID isn't 0.
                    SQL = "SELECT COUNT(1) AS ANZAHL FROM T_MAIL WHERE MAILID <> @PARAM01 AND (INBOXSENTID = @PARAM02)";
                    commandParameters.Add(new CommandParameter("@PARAM01", DbType.Int32, this.mailID));
                    commandParameters.Add(new CommandParameter("@PARAM02", DbType.Int32, this.inboxSentID));

                    // With EnforceUniqueInboxSentID off, the count is limited to rows of the same
                    // mode, so inbox 5 and sent 5 can coexist; with it on, any row with the same
                    // number counts.
                    if (!GlobalConfiguration.EnforceUniqueInboxSentID)
                    {
                        SQL += " AND (SUBTYPE = @PARAM03)";
                        // Converting the enum gives its underlying numeric value, which is
                        // compared with the SUBTYPE column.
                        commandParameters.Add(new CommandParameter("@PARAM03", DbType.Int16, Convert.ToInt16(this.mode)));
                    }

                    // The scalar count is converted to an int; any value above zero means another
                    // record already uses this number in the checked scope.
                    if (Convert.ToInt32(SqlManager.GetScalarCommandResult(SQL, commandParameters)) > 0)
                    {
                        resultValue = ReturnValue.RecordNotUnique;
                    }
                }
                // The result is always one of NoError, RequiredFieldEmpty or RecordNotUnique.
                return resultValue;
            }
        }

        /// <summary>
        /// Sets explicit defaults; all other fields keep their type defaults, so IDs start at 0 and
        /// nullable values and strings start as null.
        /// </summary>
        public MailItem()
        {
            this.attachments = false;
            this.postage = 0;
            this.resubmission = false;
            this.propertyBoolean01 = false;
            this.propertyBoolean02 = false;
            this.propertyBoolean03 = false;
            this.propertyBoolean04 = false;
            // The two values come from separate DateTime.Now calls, so they can differ by a tiny
            // amount.
            this.created = DateTime.Now;
            this.timeStamp = DateTime.Now;
        }
    }
}
