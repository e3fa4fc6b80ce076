using System;


namespace Postbook.Definitions
{
    /// <summary>
    /// Address record used as an IBasicItem. ID and DisplayString are derived from addressID and
    /// lastName, and ValidationResult checks the required fields against the global configuration
    /// each time it is read.
    /// </summary>
    public class AddressItem : IBasicItem
    {
        #region "Fields"

        /// <summary>
        /// This is the key behind both AddressID and ID, so the two always agree.
        /// </summary>
        private int addressID;
        private Internal internal_;
        private string salutation;
        private string lastName;
        private string firstName;
        private string contactPerson;
        private string street;
        private string district;
        private string postalCode;
        private string city;
        private string country;
        private string phone1;
        private string phone2;
        private string fax;
        private string email;
        private string matchCode;
        private string remarks;
        private bool propertyBoolean01;
        private bool propertyBoolean02;
        private bool propertyBoolean03;
        private bool propertyBoolean04;
        /// <summary>
        /// Null means no date was stored for this user property; scripts must check HasValue before
        /// reading Value.
        /// </summary>
        private Nullable<DateTime> propertyDate01;
        private Nullable<DateTime> propertyDate02;
        private Nullable<DateTime> propertyDate03;
        private Nullable<DateTime> propertyDate04;
        /// <summary>
        /// Null means no number was stored, which is kept distinct from 0.
        /// </summary>
        private Nullable<double> propertyNumber01;
        private Nullable<double> propertyNumber02;
        private Nullable<double> propertyNumber03;
        private Nullable<double> propertyNumber04;
        private string propertyText01;
        private string propertyText02;
        private string propertyText03;
        private string propertyText04;
        #endregion

        public AddressItem()
        {
            // External is one of the two values ValidationResult accepts, so a new item passes the
            // Internal part of the check without further setup.
            internal_ = Internal.External;

            // The bool user properties start false, unlike the date, number and text ones, which
            // start as null meaning "not set".
            propertyBoolean01 = false;
            propertyBoolean02 = false;
            propertyBoolean03 = false;
            propertyBoolean04 = false;
        }

        #region "Properties"

        /// <summary>
        /// AddressID of item
        /// </summary>
        public int AddressID
        {
            get { return this.addressID; }
            set { this.addressID = value; }
        }

        public Internal Internal
        {
            get { return this.internal_; }
            set { this.internal_ = value; }
        }

        public string Salutation
        {
            get { return this.salutation; }
            set { this.salutation = value; }
        }

        public string LastName
        {
            get { return this.lastName; }
            set { this.lastName = value; }
        }

        public string FirstName
        {
            get { return this.firstName; }
            set { this.firstName = value; }
        }

        public string ContactPerson
        {
            get { return this.contactPerson; }
            set { this.contactPerson = value; }
        }

        public string Street
        {
            get { return this.street; }
            set { this.street = value; }
        }

        public string District
        {
            get { return this.district; }
            set { this.district = value; }
        }

        public string PostalCode
        {
            get { return this.postalCode; }
            set { this.postalCode = value; }
        }

        public string City
        {
            get { return this.city; }
            set { this.city = value; }
        }

        public string Country
        {
            get { return this.country; }
            set { this.country = value; }
        }

        public string Phone1
        {
            get { return this.phone1; }
            set { this.phone1 = value; }
        }

        public string Phone2
        {
            get { return this.phone2; }
            set { this.phone2 = value; }
        }

        public string Fax
        {
            get { return this.fax; }
            set { this.fax = value; }
        }

        public string Email
        {
            get { return this.email; }
            set { this.email = value; }
        }

        public string MatchCode
        {
            get { return this.matchCode; }
            set { this.matchCode = value; }
        }

        public string Remarks
        {
            get { return this.remarks; }
            set { this.remarks = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public bool PropertyBoolean01
        {
            get { return propertyBoolean01; }
            set { propertyBoolean01 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public bool PropertyBoolean02
        {
            get { return propertyBoolean02; }
            set { propertyBoolean02 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public bool PropertyBoolean03
        {
            get { return propertyBoolean03; }
            set { propertyBoolean03 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public bool PropertyBoolean04
        {
            get { return propertyBoolean04; }
            set { propertyBoolean04 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public Nullable<DateTime> PropertyDate01
        {
            get { return this.propertyDate01; }
            set { this.propertyDate01 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public Nullable<DateTime> PropertyDate02
        {
            get { return this.propertyDate02; }
            set { this.propertyDate02 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public Nullable<DateTime> PropertyDate03
        {
            get { return this.propertyDate03; }
            set { this.propertyDate03 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public Nullable<DateTime> PropertyDate04
        {
            get { return this.propertyDate04; }
            set { this.propertyDate04 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public Nullable<double> PropertyNumber01
        {
            get { return this.propertyNumber01; }
            set { this.propertyNumber01 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public Nullable<double> PropertyNumber02
        {
            get { return this.propertyNumber02; }
            set { this.propertyNumber02 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public Nullable<double> PropertyNumber03
        {
            get { return this.propertyNumber03; }
            set { this.propertyNumber03 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public Nullable<double> PropertyNumber04
        {
            get { return this.propertyNumber04; }
            set { this.propertyNumber04 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public string PropertyText01
        {
            get { return this.propertyText01; }
            set { this.propertyText01 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public string PropertyText02
        {
            get { return this.propertyText02; }
            set { this.propertyText02 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public string PropertyText03
        {
            get { return this.propertyText03; }
            set { this.propertyText03 = value; }
        }

        /// <summary>
        /// Defines user properties to be used by scripts WITHOUT being a part of the basic interface
        /// </summary>
        public string PropertyText04
        {
            get { return this.propertyText04; }
            set { this.propertyText04 = value; }
        }
        #endregion

        #region "IBasicItem Implementation"

        /// <summary>
        /// ID of item
        /// </summary>
        public string ID
        {
            // This is the plain decimal form of addressID, so an AddressID of 42 gives "42". It
            // has no setter; change AddressID instead.
            get { return this.addressID.ToString(); }
        }

        /// <summary>
        /// Display string
        /// </summary>
        public string DisplayString
        {
            get
            {
                string resultString = this.lastName;

                // DisplayStringLengthMax is read from the app settings on every access, so a
                // changed setting takes effect without rebuilding the item. Names no longer than
                // the limit are returned unchanged.
                if (resultString.Length > Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
                {
                    // The cut leaves room for the three-character ellipsis, so the result is
                    // exactly the limit long. With a limit of 20, a 25-character last name keeps
                    // its first 17 characters plus "...", giving 20 characters.
                    resultString = resultString.Substring(0, Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";
                }

                return resultString;
            }
        }

        /// <summary>
        /// Checks whether all required fields have been set
        /// </summary>
        public ReturnValue ValidationResult
        {
            // The EnforceStreet, EnforcePostalCode and EnforceCity switches are read on each call,
            // so the same item can pass or fail as the configuration changes.
            get
            {
                // Because && binds tighter than ||, the check fails the item if any one of these
                // holds. Internal is neither Internal nor External, which is possible when a value
                // is cast into the enum. LastName is null or empty. Or an enforced street, postal
                // code or city is null or empty. Fields whose switch is off are never checked.
                ReturnValue result = ReturnValue.NoError;

                // Check whether all required fields have been set
                if (this.internal_ != Internal.Internal && this.internal_ != Internal.External || string.IsNullOrEmpty(this.lastName) || (Postbook.Configuration.GlobalConfiguration.EnforceStreet && string.IsNullOrEmpty(this.street)) || (Postbook.Configuration.GlobalConfiguration.EnforcePostalCode && string.IsNullOrEmpty(this.postalCode)) || (Postbook.Configuration.GlobalConfiguration.EnforceCity && string.IsNullOrEmpty(this.city)))
                {
                    // Only one code is returned whichever field is missing, so callers cannot tell
                    // which one failed.
                    result = ReturnValue.RequiredFieldEmpty;
                }

                return result;
            }
        }
        #endregion
    }
}
