/*
 * Holds the program-wide settings in static fields, loads them from the T_GLOBAL_CONFIGURATION
 * table as TITLE/S_VALUE pairs, and writes them back the same way. Open clears the string fields,
 * reads every row for the given license level or with no level, and routes each TITLE to its
 * field. It marks the class initialized only if every TITLE was recognised and IsValid accepts the
 * values. Callers then read or change values through the static properties, whose setters store
 * without checks. Update runs IsValid again, then issues one UPDATE per setting, and succeeds only
 * if each statement touched exactly one row.
 */
using Postbook.Data;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Postbook.Configuration
{
    /// <summary>
    /// Static holder for the configuration, so one set of values is shared by the whole process.
    /// Nothing here locks, so values set through one property are seen by every later reader. Open
    /// must have succeeded (IsInitialized true) before the values are meaningful; before that the
    /// strings are null and the numbers and flags are at their type defaults.
    /// </summary>
    public static class GlobalConfiguration
    {
        #region Globale Felder

        /// <summary>
        /// Open sets this and every other string field to string.Empty before reading, so a setting
        /// whose row is missing stays empty rather than keeping an older value. IsValid does not
        /// check this field or activeDirectorySearchPath, so both may stay empty.
        /// </summary>
        private static string activeDirectorySearchFilter;
        private static string activeDirectorySearchPath;
        /// <summary>
        /// Must be non-empty, or IsValid fails; an empty value therefore blocks both a successful
        /// Open and any Update.
        /// </summary>
        private static string csvDelimiter;
        /// <summary>
        /// Loaded with Convert.ToInt32 and written back with ToString, so the stored S_VALUE must
        /// be an integer string. IsValid puts no range on it, so any int passes.
        /// </summary>
        private static int csvEncoding;
        /// <summary>
        /// Unlike csvDelimiter, this field is not checked by IsValid, so an empty qualifier is
        /// accepted.
        /// </summary>
        private static string csvQualifier;
        /// <summary>
        /// Not checked by IsValid; an empty or absent CustomerName row still allows initialization.
        /// </summary>
        private static string customerName;
        /// <summary>
        /// IsValid accepts only 30 through 365. Because Open does not reset int fields, a missing
        /// DaysEvaluation row on the first call leaves it at 0, and 0 &lt; 30 makes IsValid return
        /// false.
        /// </summary>
        private static int daysEvaluation;
        /// <summary>
        /// IsValid accepts 0 through 365, so zero is allowed here, unlike daysResubmission.
        /// </summary>
        private static int daysMailEditing;
        /// <summary>
        /// IsValid accepts 1 through 365; 0 or a negative value is rejected.
        /// </summary>
        private static int daysResubmission;
        /// <summary>
        /// Required by IsValid to be non-empty.
        /// </summary>
        private static string defaultCurrencySymbol;
        /// <summary>
        /// Returned by InboxSentIDFormatString while enableExtendedInboxSentID is false. IsValid
        /// requires it to be non-empty even when the extended format is in use.
        /// </summary>
        private static string defaultInboxSentIDFormatString;
        /// <summary>
        /// Flag loaded through Common.Convert01ObjectToBoolean and written back by Update as "1"
        /// for true and "0" for false. The same load and save path applies to every bool field
        /// here. Open does not reset bools, so before a load they are false.
        /// </summary>
        private static bool enableAdditionalResource01;
        private static bool enableAdditionalResource02;
        private static bool enableAdditionalResource03;
        private static bool enableAdditionalResource04;
        private static bool enableAdditionalResource05;
        private static bool enableAddressExportImport;
        private static bool enableAddressPropertyBoolean01;
        private static bool enableAddressPropertyBoolean02;
        private static bool enableAddressPropertyDate01;
        private static bool enableAddressPropertyDate02;
        private static bool enableAddressPropertyNumber01;
        private static bool enableAddressPropertyNumber02;
        private static bool enableAddressPropertyText01;
        private static bool enableAddressPropertyText02;
        private static bool enableBingMaps;
        private static bool enableDocumentsByCustomer;
        private static bool enableDocumentsByLicenseLevel;
        private static bool enableExport;
        /// <summary>
        /// Switches two things. InboxSentIDFormatString returns extendedInboxSentIDFormatString
        /// instead of the default format. IsValid also raises the upper bound for firstInboxID and
        /// firstSentID from 500001 to 2100500001.
        /// </summary>
        private static bool enableExtendedInboxSentID;
        private static bool enableLabelPrinting;
        private static bool enableMailEditingLogging;
        private static bool enableMailPropertyBoolean01;
        private static bool enableMailPropertyBoolean02;
        private static bool enableMailPropertyDate01;
        private static bool enableMailPropertyDate02;
        private static bool enableMailPropertyNumber01;
        private static bool enableMailPropertyNumber02;
        private static bool enableMailPropertyText01;
        private static bool enableMailPropertyText02;
        private static bool enableMailRedirectionHistory;
        private static bool enableMailRedirectionPropertyBoolean01;
        private static bool enableMailRedirectionPropertyBoolean02;
        private static bool enableMailRedirectionPropertyDate01;
        private static bool enableMailRedirectionPropertyDate02;
        private static bool enableMailRedirectionPropertyNumber01;
        private static bool enableMailRedirectionPropertyNumber02;
        private static bool enableMailRedirectionPropertyText01;
        private static bool enableMailRedirectionPropertyText02;
        /// <summary>
        /// Loaded and saved like the other flags; nothing in this class reads it beyond its
        /// property.
        /// </summary>
        private static bool enablePasswordEncryption;
        private static bool enablePostageCalculator;
        private static bool enableUserSwitching;
        private static bool enableWindowsAuthentication;
        private static bool enforceCategory;
        private static bool enforceCity;
        private static bool enforceMedium;
        private static bool enforcePostalCode;
        private static bool enforceStreet;
        private static bool enforceUniqueInboxSentID;
        /// <summary>
        /// IsValid accepts 10 through 1000; 5 or 1001 would make initialization and Update fail.
        /// </summary>
        private static int evalMailsMax;
        /// <summary>
        /// Used only when enableExtendedInboxSentID is true, yet IsValid rejects an empty value
        /// regardless of that flag.
        /// </summary>
        private static string extendedInboxSentIDFormatString;
        /// <summary>
        /// IsValid requires at least 1. The upper bound is 500001 without extended IDs, and
        /// 2100500001 with them; the latter still fits below int.MaxValue (2147483647).
        /// </summary>
        private static int firstInboxID;
        private static int firstSentID;
        /// <summary>
        /// IsValid accepts 2000 through 2100.
        /// </summary>
        private static int firstYear;
        /// <summary>
        /// InputMode settings are parsed with Enum.Parse from the S_VALUE text on load, and saved
        /// as the numeric value via Convert.ToInt16. A saved row therefore holds a number such as
        /// "1", which Enum.Parse accepts on the next load.
        /// </summary>
        private static InputMode inputModeAddressPropertyText01;
        private static InputMode inputModeAddressPropertyText02;
        private static InputMode inputModeMailPropertyText01;
        private static InputMode inputModeMailPropertyText02;
        private static InputMode inputModeMailRedirectionPropertyText01;
        private static InputMode inputModeMailRedirectionPropertyText02;
        /// <summary>
        /// Flags loaded and saved like the enable flags. IsValid places no constraint on them.
        /// </summary>
        private static bool isSearchableMailPropertyBoolean01;
        private static bool isSearchableMailPropertyBoolean02;
        private static bool isSearchableMailPropertyText01;
        private static bool isSearchableMailPropertyText02;
        /// <summary>
        /// IsValid rejects values below -1, so -1 and every non-negative int are accepted.
        /// </summary>
        private static int itemsMax;
        /// <summary>
        /// IsValid accepts 1 through 60; zero is rejected.
        /// </summary>
        private static int monthsAutoArchiving;
        /// <summary>
        /// Same 1 through 60 range as monthsAutoArchiving.
        /// </summary>
        private static int monthsAutoDeletingPresetMail;
        /// <summary>
        /// Must be non-empty for IsValid.
        /// </summary>
        private static string noValueString;
        /// <summary>
        /// This and the other two prefix fields must each be non-empty for IsValid.
        /// </summary>
        private static string prefixInboxID;
        private static string prefixRe;
        private static string prefixSentID;
        private static bool referToPerson;
        private static bool refreshOnChange;
        /// <summary>
        /// IsValid does not check this one, so it may be empty, while resubmissionTrueSymbol must
        /// not be.
        /// </summary>
        private static string resubmissionFalseSymbol;
        /// <summary>
        /// Required non-empty by IsValid.
        /// </summary>
        private static string resubmissionTrueSymbol;
        private static bool suggestOnlyMondayToFriday;
        /// <summary>
        /// Every title field from here through titleRedirector is checked by IsValid and must be
        /// non-empty. A single missing title row therefore leaves its field as the empty string set
        /// by Open, and makes initialization fail.
        /// </summary>
        private static string titleAdditionalResource01;
        private static string titleAdditionalResource02;
        private static string titleAdditionalResource03;
        private static string titleAdditionalResource04;
        private static string titleAdditionalResource05;
        private static string titleAddressPropertyBoolean01;
        private static string titleAddressPropertyBoolean02;
        private static string titleAddressPropertyDate01;
        private static string titleAddressPropertyDate02;
        private static string titleAddressPropertyNumber01;
        private static string titleAddressPropertyNumber02;
        private static string titleAddressPropertyText01;
        private static string titleAddressPropertyText02;
        private static string titleDepartment;
        private static string titleDepartments;
        private static string titleEntryDateInbox;
        private static string titleEntryDateSent;
        private static string titleFiling;
        private static string titleInternalDate;
        private static string titleMailPropertyBoolean01;
        private static string titleMailPropertyBoolean02;
        private static string titleMailPropertyDate01;
        private static string titleMailPropertyDate02;
        private static string titleMailPropertyNumber01;
        private static string titleMailPropertyNumber02;
        private static string titleMailPropertyText01;
        private static string titleMailPropertyText02;
        private static string titleMailRedirectionPropertyBoolean01;
        private static string titleMailRedirectionPropertyBoolean02;
        private static string titleMailRedirectionPropertyDate01;
        private static string titleMailRedirectionPropertyDate02;
        private static string titleMailRedirectionPropertyNumber01;
        private static string titleMailRedirectionPropertyNumber02;
        private static string titleMailRedirectionPropertyText01;
        private static string titleMailRedirectionPropertyText02;
        private static string titleProcess;
        private static string titleRedirect;
        private static string titleRedirection;
        private static string titleRedirections;
        private static string titleRedirector;
        /// <summary>
        /// The five additional resource URLs are not checked by IsValid and may stay empty, unlike
        /// their titles.
        /// </summary>
        private static string urlAdditionalResource01;
        private static string urlAdditionalResource02;
        private static string urlAdditionalResource03;
        private static string urlAdditionalResource04;
        private static string urlAdditionalResource05;
        /// <summary>
        /// urlEMail, urlHomePage and urlOrderPage are each required to be non-empty by IsValid.
        /// </summary>
        private static string urlEMail;
        private static string urlHomePage;
        private static string urlOrderPage;
        /// <summary>
        /// Written only by Open, true after a complete, valid load and false after any failure
        /// inside it. Update and the property setters never change it.
        /// </summary>
        private static bool isInitialized;

        #endregion Globale Felder

        #region Eigenschaften
        
        /// <summary>
        /// Like every property in this region, the getter returns the backing field and the setter
        /// stores the value as given. Nothing checks the value until IsValid runs, which Update
        /// does before writing anything.
        /// </summary>
        public static string ActiveDirectorySearchFilter
        {
            get
            {
                return activeDirectorySearchFilter;
            }
            set
            {
                activeDirectorySearchFilter = value;
            }
        }

        /// <summary>
        /// Pass-through to activeDirectorySearchPath; the value is written to the database
        /// unchanged by Update.
        /// </summary>
        public static string ActiveDirectorySearchPath
        {
            get
            {
                return activeDirectorySearchPath;
            }
            set
            {
                activeDirectorySearchPath = value;
            }
        }

        /// <summary>
        /// Assigning null or an empty string is accepted here, but it makes IsValid false, so a
        /// later Update returns false and writes nothing.
        /// </summary>
        public static string CsvDelimiter
        {
            get
            {
                return csvDelimiter;
            }
            set
            {
                csvDelimiter = value;
            }
        }

        /// <summary>
        /// Update stores this as csvEncoding.ToString(), and Open reads it back with
        /// Convert.ToInt32, so any int round-trips.
        /// </summary>
        public static int CsvEncoding
        {
            get
            {
                return csvEncoding;
            }
            set
            {
                csvEncoding = value;
            }
        }

        /// <summary>
        /// Any string, including empty, is accepted and survives Update because IsValid ignores it.
        /// </summary>
        public static string CsvQualifier
        {
            get
            {
                return csvQualifier;
            }
            set
            {
                csvQualifier = value;
            }
        }

        /// <summary>
        /// Round-trips through Update as plain text; no check applies.
        /// </summary>
        public static string CustomerName
        {
            get
            {
                return customerName;
            }
            set
            {
                customerName = value;
            }
        }

        /// <summary>
        /// Setting 400 here is accepted by the setter, but IsValid then fails (400 &gt; 365), so
        /// Update returns false before issuing any statement.
        /// </summary>
        public static int DaysEvaluation
        {
            get
            {
                return daysEvaluation;
            }
            set
            {
                daysEvaluation = value;
            }
        }

        /// <summary>
        /// Valid range 0 to 365 under IsValid; the setter itself enforces nothing.
        /// </summary>
        public static int DaysMailEditing
        {
            get
            {
                return daysMailEditing;
            }
            set
            {
                daysMailEditing = value;
            }
        }

        /// <summary>
        /// Valid range 1 to 365 under IsValid; setting 0 makes Update fail.
        /// </summary>
        public static int DaysResubmission
        {
            get
            {
                return daysResubmission;
            }
            set
            {
                daysResubmission = value;
            }
        }

        /// <summary>
        /// Must stay non-empty for Update to succeed.
        /// </summary>
        public static string DefaultCurrencySymbol
        {
            get
            {
                return defaultCurrencySymbol;
            }
            set
            {
                defaultCurrencySymbol = value;
            }
        }
        
        /// <summary>
        /// Read indirectly by InboxSentIDFormatString when extended IDs are off.
        /// </summary>
        public static string DefaultInboxSentIDFormatString
        {
            get
            {
                return defaultInboxSentIDFormatString;
            }
            set
            {
                defaultInboxSentIDFormatString = value;
            }
        }

        /// <summary>
        /// The five additional resource switches each pair with a Title and a Url property of the
        /// same number. Only the titles are required by IsValid; the switch and URL are stored
        /// without checks.
        /// </summary>
        public static bool EnableAdditionalResource01
        {
            get
            {
                return enableAdditionalResource01;
            }
            set
            {
                enableAdditionalResource01 = value;
            }
        }

        public static bool EnableAdditionalResource02
        {
            get
            {
                return enableAdditionalResource02;
            }
            set
            {
                enableAdditionalResource02 = value;
            }
        }

        public static bool EnableAdditionalResource03
        {
            get
            {
                return enableAdditionalResource03;
            }
            set
            {
                enableAdditionalResource03 = value;
            }
        }

        public static bool EnableAdditionalResource04
        {
            get
            {
                return enableAdditionalResource04;
            }
            set
            {
                enableAdditionalResource04 = value;
            }
        }

        public static bool EnableAdditionalResource05
        {
            get
            {
                return enableAdditionalResource05;
            }
            set
            {
                enableAdditionalResource05 = value;
            }
        }

        /// <summary>
        /// Flag stored as "1" or "0" by Update and read back through
        /// Common.Convert01ObjectToBoolean by Open.
        /// </summary>
        public static bool EnableAddressExportImport
        {
            get
            {
                return enableAddressExportImport;
            }
            set
            {
                enableAddressExportImport = value;
            }
        }

        /// <summary>
        /// The address property switches come in Boolean, Date, Number and Text pairs. Their
        /// matching titles must all be non-empty for IsValid, whatever these switches are set to.
        /// </summary>
        public static bool EnableAddressPropertyBoolean01
        {
            get
            {
                return enableAddressPropertyBoolean01;
            }
            set
            {
                enableAddressPropertyBoolean01 = value;
            }
        }

        public static bool EnableAddressPropertyBoolean02
        {
            get
            {
                return enableAddressPropertyBoolean02;
            }
            set
            {
                enableAddressPropertyBoolean02 = value;
            }
        }

        public static bool EnableAddressPropertyDate01
        {
            get
            {
                return enableAddressPropertyDate01;
            }
            set
            {
                enableAddressPropertyDate01 = value;
            }
        }

        public static bool EnableAddressPropertyDate02
        {
            get
            {
                return enableAddressPropertyDate02;
            }
            set
            {
                enableAddressPropertyDate02 = value;
            }
        }

        public static bool EnableAddressPropertyNumber01
        {
            get
            {
                return enableAddressPropertyNumber01;
            }
            set
            {
                enableAddressPropertyNumber01 = value;
            }
        }

        public static bool EnableAddressPropertyNumber02
        {
            get
            {
                return enableAddressPropertyNumber02;
            }
            set
            {
                enableAddressPropertyNumber02 = value;
            }
        }

        public static bool EnableAddressPropertyText01
        {
            get
            {
                return enableAddressPropertyText01;
            }
            set
            {
                enableAddressPropertyText01 = value;
            }
        }

        public static bool EnableAddressPropertyText02
        {
            get
            {
                return enableAddressPropertyText02;
            }
            set
            {
                enableAddressPropertyText02 = value;
            }
        }

        /// <summary>
        /// Plain flag with no dependency on any other setting in this class.
        /// </summary>
        public static bool EnableBingMaps
        {
            get
            {
                return enableBingMaps;
            }
            set
            {
                enableBingMaps = value;
            }
        }

        /// <summary>
        /// Plain flag; saved under the TITLE "EnableDocumentsByCustomer".
        /// </summary>
        public static bool EnableDocumentsByCustomer
        {
            get
            {
                return enableDocumentsByCustomer;
            }
            set
            {
                enableDocumentsByCustomer = value;
            }
        }

        /// <summary>
        /// Plain flag; saved under the TITLE "EnableDocumentsByLicenseLevel".
        /// </summary>
        public static bool EnableDocumentsByLicenseLevel
        {
            get
            {
                return enableDocumentsByLicenseLevel;
            }
            set
            {
                enableDocumentsByLicenseLevel = value;
            }
        }

        public static bool EnableExport
        {
            get
            {
                return enableExport;
            }
            set
            {
                enableExport = value;
            }
        }

        /// <summary>
        /// Changing this at run time immediately changes what InboxSentIDFormatString returns and
        /// which ID limits IsValid applies. For example, with firstInboxID at 600000, IsValid is
        /// false while this is false and true once it is set.
        /// </summary>
        public static bool EnableExtendedInboxSentID
        {
            get
            {
                return enableExtendedInboxSentID;
            }
            set
            {
                enableExtendedInboxSentID = value;
            }
        }

        public static bool EnableLabelPrinting
        {
            get
            {
                return enableLabelPrinting;
            }
            set
            {
                enableLabelPrinting = value;
            }
        }

        public static bool EnableMailEditingLogging
        {
            get
            {
                return enableMailEditingLogging;
            }
            set
            {
                enableMailEditingLogging = value;
            }
        }

        /// <summary>
        /// The mail property switches mirror the address ones in Boolean, Date, Number and Text
        /// pairs. Their titles are required by IsValid regardless of whether the switch is on.
        /// </summary>
        public static bool EnableMailPropertyBoolean01
        {
            get
            {
                return enableMailPropertyBoolean01;
            }
            set
            {
                enableMailPropertyBoolean01 = value;
            }
        }

        public static bool EnableMailPropertyBoolean02
        {
            get
            {
                return enableMailPropertyBoolean02;
            }
            set
            {
                enableMailPropertyBoolean02 = value;
            }
        }

        public static bool EnableMailPropertyDate01
        {
            get
            {
                return enableMailPropertyDate01;
            }
            set
            {
                enableMailPropertyDate01 = value;
            }
        }

        public static bool EnableMailPropertyDate02
        {
            get
            {
                return enableMailPropertyDate02;
            }
            set
            {
                enableMailPropertyDate02 = value;
            }
        }

        public static bool EnableMailPropertyNumber01
        {
            get
            {
                return enableMailPropertyNumber01;
            }
            set
            {
                enableMailPropertyNumber01 = value;
            }
        }

        public static bool EnableMailPropertyNumber02
        {
            get
            {
                return enableMailPropertyNumber02;
            }
            set
            {
                enableMailPropertyNumber02 = value;
            }
        }

        public static bool EnableMailPropertyText01
        {
            get
            {
                return enableMailPropertyText01;
            }
            set
            {
                enableMailPropertyText01 = value;
            }
        }

        public static bool EnableMailPropertyText02
        {
            get
            {
                return enableMailPropertyText02;
            }
            set
            {
                enableMailPropertyText02 = value;
            }
        }

        /// <summary>
        /// Plain flag, saved as "1" or "0" like the others.
        /// </summary>
        public static bool EnableMailRedirectionHistory
        {
            get
            {
                return enableMailRedirectionHistory;
            }
            set
            {
                enableMailRedirectionHistory = value;
            }
        }

        /// <summary>
        /// Redirection property switches, again in Boolean, Date, Number and Text pairs. Their
        /// titles are all checked by IsValid.
        /// </summary>
        public static bool EnableMailRedirectionPropertyBoolean01
        {
            get
            {
                return enableMailRedirectionPropertyBoolean01;
            }
            set
            {
                enableMailRedirectionPropertyBoolean01 = value;
            }
        }

        public static bool EnableMailRedirectionPropertyBoolean02
        {
            get
            {
                return enableMailRedirectionPropertyBoolean02;
            }
            set
            {
                enableMailRedirectionPropertyBoolean02 = value;
            }
        }

        public static bool EnableMailRedirectionPropertyDate01
        {
            get
            {
                return enableMailRedirectionPropertyDate01;
            }
            set
            {
                enableMailRedirectionPropertyDate01 = value;
            }
        }

        public static bool EnableMailRedirectionPropertyDate02
        {
            get
            {
                return enableMailRedirectionPropertyDate02;
            }
            set
            {
                enableMailRedirectionPropertyDate02 = value;
            }
        }

        public static bool EnableMailRedirectionPropertyNumber01
        {
            get
            {
                return enableMailRedirectionPropertyNumber01;
            }
            set
            {
                enableMailRedirectionPropertyNumber01 = value;
            }
        }

        public static bool EnableMailRedirectionPropertyNumber02
        {
            get
            {
                return enableMailRedirectionPropertyNumber02;
            }
            set
            {
                enableMailRedirectionPropertyNumber02 = value;
            }
        }

        public static bool EnableMailRedirectionPropertyText01
        {
            get
            {
                return enableMailRedirectionPropertyText01;
            }
            set
            {
                enableMailRedirectionPropertyText01 = value;
            }
        }

        public static bool EnableMailRedirectionPropertyText02
        {
            get
            {
                return enableMailRedirectionPropertyText02;
            }
            set
            {
                enableMailRedirectionPropertyText02 = value;
            }
        }

        /// <summary>
        /// Plain flag; this class only loads and saves it.
        /// </summary>
        public static bool EnablePasswordEncryption
        {
            get
            {
                return enablePasswordEncryption;
            }
            set
            {
                enablePasswordEncryption = value;
            }
        }

        public static bool EnablePostageCalculator
        {
            get
            {
                return enablePostageCalculator;
            }
            set
            {
                enablePostageCalculator = value;
            }
        }

        /// <summary>
        /// Plain flag with no checks in IsValid.
        /// </summary>
        public static bool EnableUserSwitching
        {
            get
            {
                return enableUserSwitching;
            }
            set
            {
                enableUserSwitching = value;
            }
        }

        public static bool EnableWindowsAuthentication
        {
            get
            {
                return enableWindowsAuthentication;
            }
            set
            {
                enableWindowsAuthentication = value;
            }
        }

        /// <summary>
        /// Erzwingt die Eingabe des jeweiligen Merkmals.
        /// </summary>
        public static bool EnforceCategory
        {
            // Loaded from the EnforceCategory row through Common.Convert01ObjectToBoolean and
            // saved as "1"/"0".
            get
            {
                return enforceCategory;
            }
            set
            {
                enforceCategory = value;
            }
        }

        /// <summary>
        /// Erzwingt die Eingabe des jeweiligen Merkmals.
        /// </summary>
        public static bool EnforceCity
        {
            // Loaded from the EnforceCity row; IsValid does not depend on it.
            get
            {
                return enforceCity;
            }
            set
            {
                enforceCity = value;
            }
        }

        /// <summary>
        /// Erzwingt die Eingabe des jeweiligen Merkmals.
        /// </summary>
        public static bool EnforceMedium
        {
            // Loaded from the EnforceMedium row and saved back under the same TITLE.
            get
            {
                return enforceMedium;
            }
            set
            {
                enforceMedium = value;
            }
        }

        /// <summary>
        /// Erzwingt die Eingabe des jeweiligen Merkmals.
        /// </summary>
        public static bool EnforcePostalCode
        {
            // Loaded from the EnforcePostalCode row and saved back under the same TITLE.
            get
            {
                return enforcePostalCode;
            }
            set
            {
                enforcePostalCode = value;
            }
        }

        /// <summary>
        /// Erzwingt die Eingabe des jeweiligen Merkmals.
        /// </summary>
        public static bool EnforceStreet
        {
            // Loaded from the EnforceStreet row and saved back under the same TITLE.
            get
            {
                return enforceStreet;
            }
            set
            {
                enforceStreet = value;
            }
        }

        /// <summary>
        /// Plain flag; IsValid ignores it.
        /// </summary>
        public static bool EnforceUniqueInboxSentID
        {
            get
            {
                return enforceUniqueInboxSentID;
            }
            set
            {
                enforceUniqueInboxSentID = value;
            }
        }

        /// <summary>
        /// Setter accepts any int; only 10 to 1000 pass IsValid.
        /// </summary>
        public static int EvalMailsMax
        {
            get
            {
                return evalMailsMax;
            }
            set
            {
                evalMailsMax = value;
            }
        }

        /// <summary>
        /// Must be non-empty for IsValid even while extended IDs are off.
        /// </summary>
        public static string ExtendedInboxSentIDFormatString
        {
            get
            {
                return extendedInboxSentIDFormatString;
            }
            set
            {
                extendedInboxSentIDFormatString = value;
            }
        }

        /// <summary>
        /// Worked limits without extended IDs: 1 and 500001 pass, 0 and 500002 fail. With extended
        /// IDs the top becomes 2100500001.
        /// </summary>
        public static int FirstInboxID
        {
            get
            {
                return firstInboxID;
            }
            set
            {
                firstInboxID = value;
            }
        }

        /// <summary>
        /// Same limits as FirstInboxID, chosen by the same switch.
        /// </summary>
        public static int FirstSentID
        {
            get
            {
                return firstSentID;
            }
            set
            {
                firstSentID = value;
            }
        }

        /// <summary>
        /// Accepted range under IsValid is 2000 to 2100 inclusive.
        /// </summary>
        public static int FirstYear
        {
            get
            {
                return firstYear;
            }
            set
            {
                firstYear = value;
            }
        }

        /// <summary>
        /// Any InputMode value can be assigned. Update converts it with Convert.ToInt16, so the
        /// enum's numeric value is what lands in S_VALUE.
        /// </summary>
        public static InputMode InputModeAddressPropertyText01
        {
            get
            {
                return inputModeAddressPropertyText01;
            }
            set
            {
                inputModeAddressPropertyText01 = value;
            }
        }

        public static InputMode InputModeAddressPropertyText02
        {
            get
            {
                return inputModeAddressPropertyText02;
            }
            set
            {
                inputModeAddressPropertyText02 = value;
            }
        }

        public static InputMode InputModeMailPropertyText01
        {
            get
            {
                return inputModeMailPropertyText01;
            }
            set
            {
                inputModeMailPropertyText01 = value;
            }
        }

        public static InputMode InputModeMailPropertyText02
        {
            get
            {
                return inputModeMailPropertyText02;
            }
            set
            {
                inputModeMailPropertyText02 = value;
            }
        }

        public static InputMode InputModeMailRedirectionPropertyText01
        {
            get
            {
                return inputModeMailRedirectionPropertyText01;
            }
            set
            {
                inputModeMailRedirectionPropertyText01 = value;
            }
        }

        public static InputMode InputModeMailRedirectionPropertyText02
        {
            get
            {
                return inputModeMailRedirectionPropertyText02;
            }
            set
            {
                inputModeMailRedirectionPropertyText02 = value;
            }
        }
        
        /// <summary>
        /// The four IsSearchable flags are loaded and saved like the enable flags and carry no
        /// constraints.
        /// </summary>
        public static bool IsSearchableMailPropertyBoolean01
        {
            get
            {
                return isSearchableMailPropertyBoolean01;
            }
            set
            {
                isSearchableMailPropertyBoolean01 = value;
            }
        }

        public static bool IsSearchableMailPropertyBoolean02
        {
            get
            {
                return isSearchableMailPropertyBoolean02;
            }
            set
            {
                isSearchableMailPropertyBoolean02 = value;
            }
        }

        public static bool IsSearchableMailPropertyText01
        {
            get
            {
                return isSearchableMailPropertyText01;
            }
            set
            {
                isSearchableMailPropertyText01 = value;
            }
        }

        public static bool IsSearchableMailPropertyText02
        {
            get
            {
                return isSearchableMailPropertyText02;
            }
            set
            {
                isSearchableMailPropertyText02 = value;
            }
        }

        /// <summary>
        /// Hier kann die Anzahl der anzuzeigenden Ergebnisse angegen werden. Möglich sind Zahlen ab -1, wobei -1 unendlich viele Einträge (plus 100.000 technische Einträge) bedeutet.
        /// </summary>
        public static int ItemsMax
        {
            // IsValid enforces the lower bound of -1 described above, so -2 makes it fail.
            get
            {
                return itemsMax;
            }
            set
            {
                itemsMax = value;
            }
        }

        public static int MonthsAutoArchiving
        {
            // Valid range 1 to 60 under IsValid.
            get
            {
                return monthsAutoArchiving;
            }
            set
            {
                monthsAutoArchiving = value;
            }
        }

        public static int MonthsAutoDeletingPresetMail
        {
            // Valid range 1 to 60 under IsValid.
            get
            {
                return monthsAutoDeletingPresetMail;
            }
            set
            {
                monthsAutoDeletingPresetMail = value;
            }
        }

        /// <summary>
        /// Dies ist der Testwert der gesetzt wird, wenn der Schalter "EnforceCity" "EnforceStreet" usw. nicht aktiviert wurde.
        /// </summary>
        public static string NoValueString
        {
            // Must be non-empty for IsValid.
            get
            {
                return noValueString;
            }
            set
            {
                noValueString = value;
            }
        }

        /// <summary>
        /// Präfix der Eingangsnummer.
        /// </summary>
        public static string PrefixInboxID
        {
            // Must be non-empty for IsValid.
            get
            {
                return prefixInboxID;
            }
            set
            {
                prefixInboxID = value;
            }
        }

        /// <summary>
        /// Präfix einer Antwortsendung.
        /// </summary>
        public static string PrefixRe
        {
            // Must be non-empty for IsValid.
            get
            {
                return prefixRe;
            }
            set
            {
                prefixRe = value;
            }
        }

        /// <summary>
        /// Präfix der Ausgangsnummer.
        /// </summary>
        public static string PrefixSentID
        {
            // Must be non-empty for IsValid.
            get
            {
                return prefixSentID;
            }
            set
            {
                prefixSentID = value;
            }
        }

        /// <summary>
        /// Mit diesem Schalter lässt es sich festlegen, ob die Empfängeranschrift mit dem Zusatz "zu Hd. " eingeleitet werden soll.
        /// </summary>
        public static bool ReferToPerson
        {
            // Loaded and saved as a "1"/"0" flag.
            get
            {
                return referToPerson;
            }
            set
            {
                referToPerson = value;
            }
        }

        /// <summary>
        /// Plain flag; this class only loads and saves it.
        /// </summary>
        public static bool RefreshOnChange
        {
            get
            {
                return refreshOnChange;
            }
            set
            {
                refreshOnChange = value;
            }
        }

        /// <summary>
        /// Bezeichner im Report, wenn keine Wiedervorlage angezeigt wird.
        /// </summary>
        public static string ResubmissionFalseSymbol
        {
            // May be empty; IsValid does not check it.
            get
            {
                return resubmissionFalseSymbol;
            }
            set
            {
                resubmissionFalseSymbol = value;
            }
        }

        /// <summary>
        /// Bezeichner im Report, wenn eine Wiedervorlage angezeigt wird.
        /// </summary>
        public static string ResubmissionTrueSymbol
        {
            // Must be non-empty for IsValid.
            get
            {
                return resubmissionTrueSymbol;
            }
            set
            {
                resubmissionTrueSymbol = value;
            }
        }

        /// <summary>
        /// Schaltet die Berechnung ein/aus, auf Arbeitstage (Montag bis Freitag) angewandt werden soll, i.e. wenn die der errechnete Fälligkeitstermin auf einen Samstag oder einen Sonntag fällt, wird auf einen Montag zugerechnet.
        /// </summary>
        public static bool SuggestOnlyMondayToFriday
        {
            // Loaded and saved as a "1"/"0" flag; the adjustment described above is not performed
            // in this class.
            get
            {
                return suggestOnlyMondayToFriday;
            }
            set
            {
                suggestOnlyMondayToFriday = value;
            }
        }

        /// <summary>
        /// Required non-empty by IsValid even when EnableAdditionalResource01 is false; the same
        /// holds for the other four resource titles.
        /// </summary>
        public static string TitleAdditionalResource01
        {
            get
            {
                return titleAdditionalResource01;
            }
            set
            {
                titleAdditionalResource01 = value;
            }
        }

        public static string TitleAdditionalResource02
        {
            get
            {
                return titleAdditionalResource02;
            }
            set
            {
                titleAdditionalResource02 = value;
            }
        }

        public static string TitleAdditionalResource03
        {
            get
            {
                return titleAdditionalResource03;
            }
            set
            {
                titleAdditionalResource03 = value;
            }
        }

        public static string TitleAdditionalResource04
        {
            get
            {
                return titleAdditionalResource04;
            }
            set
            {
                titleAdditionalResource04 = value;
            }
        }

        public static string TitleAdditionalResource05
        {
            get
            {
                return titleAdditionalResource05;
            }
            set
            {
                titleAdditionalResource05 = value;
            }
        }

        /// <summary>
        /// Every address, mail and redirection property title is required non-empty by IsValid,
        /// independent of its enable switch.
        /// </summary>
        public static string TitleAddressPropertyBoolean01
        {
            get
            {
                return titleAddressPropertyBoolean01;
            }
            set
            {
                titleAddressPropertyBoolean01 = value;
            }
        }

        public static string TitleAddressPropertyBoolean02
        {
            get
            {
                return titleAddressPropertyBoolean02;
            }
            set
            {
                titleAddressPropertyBoolean02 = value;
            }
        }

        public static string TitleAddressPropertyDate01
        {
            get
            {
                return titleAddressPropertyDate01;
            }
            set
            {
                titleAddressPropertyDate01 = value;
            }
        }

        public static string TitleAddressPropertyDate02
        {
            get
            {
                return titleAddressPropertyDate02;
            }
            set
            {
                titleAddressPropertyDate02 = value;
            }
        }

        public static string TitleAddressPropertyNumber01
        {
            get
            {
                return titleAddressPropertyNumber01;
            }
            set
            {
                titleAddressPropertyNumber01 = value;
            }
        }

        public static string TitleAddressPropertyNumber02
        {
            get
            {
                return titleAddressPropertyNumber02;
            }
            set
            {
                titleAddressPropertyNumber02 = value;
            }
        }

        public static string TitleAddressPropertyText01
        {
            get
            {
                return titleAddressPropertyText01;
            }
            set
            {
                titleAddressPropertyText01 = value;
            }
        }

        public static string TitleAddressPropertyText02
        {
            get
            {
                return titleAddressPropertyText02;
            }
            set
            {
                titleAddressPropertyText02 = value;
            }
        }

        /// <summary>
        /// Required non-empty by IsValid, as is its plural counterpart TitleDepartments.
        /// </summary>
        public static string TitleDepartment
        {
            get
            {
                return titleDepartment;
            }
            set
            {
                titleDepartment = value;
            }
        }

        public static string TitleDepartments
        {
            get
            {
                return titleDepartments;
            }
            set
            {
                titleDepartments = value;
            }
        }

        /// <summary>
        /// The entry date titles for inbox and sent, and TitleFiling and TitleInternalDate, are all
        /// required non-empty by IsValid.
        /// </summary>
        public static string TitleEntryDateInbox
        {
            get
            {
                return titleEntryDateInbox;
            }
            set
            {
                titleEntryDateInbox = value;
            }
        }

        public static string TitleEntryDateSent
        {
            get
            {
                return titleEntryDateSent;
            }
            set
            {
                titleEntryDateSent = value;
            }
        }

        public static string TitleFiling
        {
            get
            {
                return titleFiling;
            }
            set
            {
                titleFiling = value;
            }
        }

        public static string TitleInternalDate
        {
            get
            {
                return titleInternalDate;
            }
            set
            {
                titleInternalDate = value;
            }
        }

        /// <summary>
        /// Mail property titles are required non-empty by IsValid.
        /// </summary>
        public static string TitleMailPropertyBoolean01
        {
            get
            {
                return titleMailPropertyBoolean01;
            }
            set
            {
                titleMailPropertyBoolean01 = value;
            }
        }

        public static string TitleMailPropertyBoolean02
        {
            get
            {
                return titleMailPropertyBoolean02;
            }
            set
            {
                titleMailPropertyBoolean02 = value;
            }
        }

        public static string TitleMailPropertyDate01
        {
            get
            {
                return titleMailPropertyDate01;
            }
            set
            {
                titleMailPropertyDate01 = value;
            }
        }

        public static string TitleMailPropertyDate02
        {
            get
            {
                return titleMailPropertyDate02;
            }
            set
            {
                titleMailPropertyDate02 = value;
            }
        }

        public static string TitleMailPropertyNumber01
        {
            get
            {
                return titleMailPropertyNumber01;
            }
            set
            {
                titleMailPropertyNumber01 = value;
            }
        }

        public static string TitleMailPropertyNumber02
        {
            get
            {
                return titleMailPropertyNumber02;
            }
            set
            {
                titleMailPropertyNumber02 = value;
            }
        }

        public static string TitleMailPropertyText01
        {
            get
            {
                return titleMailPropertyText01;
            }
            set
            {
                titleMailPropertyText01 = value;
            }
        }

        public static string TitleMailPropertyText02
        {
            get
            {
                return titleMailPropertyText02;
            }
            set
            {
                titleMailPropertyText02 = value;
            }
        }

        /// <summary>
        /// Redirection property titles are required non-empty by IsValid.
        /// </summary>
        public static string TitleMailRedirectionPropertyBoolean01
        {
            get
            {
                return titleMailRedirectionPropertyBoolean01;
            }
            set
            {
                titleMailRedirectionPropertyBoolean01 = value;
            }
        }

        public static string TitleMailRedirectionPropertyBoolean02
        {
            get
            {
                return titleMailRedirectionPropertyBoolean02;
            }
            set
            {
                titleMailRedirectionPropertyBoolean02 = value;
            }
        }

        public static string TitleMailRedirectionPropertyDate01
        {
            get
            {
                return titleMailRedirectionPropertyDate01;
            }
            set
            {
                titleMailRedirectionPropertyDate01 = value;
            }
        }

        public static string TitleMailRedirectionPropertyDate02
        {
            get
            {
                return titleMailRedirectionPropertyDate02;
            }
            set
            {
                titleMailRedirectionPropertyDate02 = value;
            }
        }

        public static string TitleMailRedirectionPropertyNumber01
        {
            get
            {
                return titleMailRedirectionPropertyNumber01;
            }
            set
            {
                titleMailRedirectionPropertyNumber01 = value;
            }
        }

        public static string TitleMailRedirectionPropertyNumber02
        {
            get
            {
                return titleMailRedirectionPropertyNumber02;
            }
            set
            {
                titleMailRedirectionPropertyNumber02 = value;
            }
        }

        public static string TitleMailRedirectionPropertyText01
        {
            get
            {
                return titleMailRedirectionPropertyText01;
            }
            set
            {
                titleMailRedirectionPropertyText01 = value;
            }
        }

        public static string TitleMailRedirectionPropertyText02
        {
            get
            {
                return titleMailRedirectionPropertyText02;
            }
            set
            {
                titleMailRedirectionPropertyText02 = value;
            }
        }

        /// <summary>
        /// Update reads this and the four redirection titles through their properties rather than
        /// the fields; the getters return the same fields, so the saved values are identical.
        /// </summary>
        public static string TitleProcess
        {
            get
            {
                return titleProcess;
            }
            set
            {
                titleProcess = value;
            }
        }

        public static string TitleRedirect
        {
            get
            {
                return titleRedirect;
            }
            set
            {
                titleRedirect = value;
            }
        }

        public static string TitleRedirection
        {
            get
            {
                return titleRedirection;
            }
            set
            {
                titleRedirection = value;
            }
        }

        public static string TitleRedirections
        {
            get
            {
                return titleRedirections;
            }
            set
            {
                titleRedirections = value;
            }
        }

        public static string TitleRedirector
        {
            get
            {
                return titleRedirector;
            }
            set
            {
                titleRedirector = value;
            }
        }

        /// <summary>
        /// None of the five additional resource URLs is checked by IsValid, so they may be left
        /// empty.
        /// </summary>
        public static string UrlAdditionalResource01
        {
            get
            {
                return urlAdditionalResource01;
            }
            set
            {
                urlAdditionalResource01 = value;
            }
        }
        
        public static string UrlAdditionalResource02
        {
            get
            {
                return urlAdditionalResource02;
            }
            set
            {
                urlAdditionalResource02 = value;
            }
        }
        
        public static string UrlAdditionalResource03
        {
            get
            {
                return urlAdditionalResource03;
            }
            set
            {
                urlAdditionalResource03 = value;
            }
        }
        
        public static string UrlAdditionalResource04
        {
            get
            {
                return urlAdditionalResource04;
            }
            set
            {
                urlAdditionalResource04 = value;
            }
        }
        
        public static string UrlAdditionalResource05
        {
            get
            {
                return urlAdditionalResource05;
            }
            set
            {
                urlAdditionalResource05 = value;
            }
        }

        /// <summary>
        /// Required non-empty by IsValid, together with UrlHomePage and UrlOrderPage.
        /// </summary>
        public static string UrlEMail
        {
            get
            {
                return urlEMail;
            }
            set
            {
                urlEMail = value;
            }
        }

        public static string UrlHomePage
        {
            get
            {
                return urlHomePage;
            }
            set
            {
                urlHomePage = value;
            }
        }

        public static string UrlOrderPage
        {
            get
            {
                return urlOrderPage;
            }
            set
            {
                urlOrderPage = value;
            }
        }

        #endregion Eigenschaften
                
        #region Indikatoren

        /// <summary>
        /// Derived value with no setter: it picks one of the two stored format strings according to
        /// enableExtendedInboxSentID. Both candidates are guaranteed non-empty only after IsValid
        /// has passed.
        /// </summary>
        public static string InboxSentIDFormatString
        {
            get
            {
                // With the switch off, the default format is returned; otherwise the extended one
                // is.
                if (!enableExtendedInboxSentID)
                {
                    return defaultInboxSentIDFormatString;
                }
                else
                {
                    return extendedInboxSentIDFormatString;
                }
            }
        }

        /// <summary>
        /// Read-only to callers; reflects the outcome of the last Open call. It stays false if Open
        /// was never called.
        /// </summary>
        public static bool IsInitialized
        {
            get
            {
                return isInitialized;
            }
        }

        /// <summary>
        /// Recomputed on every read from the current field values, so it reflects any changes made
        /// through the setters since Open. It returns false on the first failing condition in the
        /// chain; otherwise it returns true.
        /// </summary>
        public static bool IsValid
        {
            get
            {
                // The ID ceilings depend on the extended-ID switch, so they are chosen before the
                // checks.
                int firstInboxIDMax;
                int firstSentIDMax;

                // Without extended IDs both counters may start at most at 500001; with them, at
                // most at 2100500001.
                if (!enableExtendedInboxSentID)
                {
                    firstInboxIDMax = 500001;
                    firstSentIDMax = 500001;
                }
                else
                {
                    firstInboxIDMax = 2100500001;
                    firstSentIDMax = 2100500001;
                }

                // One short-circuiting chain of checks. It covers non-empty required strings, day
                // ranges, evalMailsMax, the first IDs and year, itemsMax, the month ranges, the
                // prefixes, the true symbol, all titles, and three URLs. Fields left out of this
                // chain, such as csvQualifier, customerName, resubmissionFalseSymbol and the
                // resource URLs, are never checked.
                if (string.IsNullOrEmpty(csvDelimiter) ||

                    daysEvaluation < 30 || daysEvaluation > 365 ||
                    daysMailEditing < 0 || daysMailEditing > 365 ||
                    daysResubmission < 1 || daysResubmission > 365 ||

                    string.IsNullOrEmpty(defaultCurrencySymbol) ||
                    string.IsNullOrEmpty(defaultInboxSentIDFormatString) ||

                    evalMailsMax < 10 || evalMailsMax > 1000 ||

                    string.IsNullOrEmpty(extendedInboxSentIDFormatString) ||

                    firstInboxID < 1 || firstInboxID > firstInboxIDMax ||
                    firstSentID < 1 || firstSentID > firstSentIDMax ||
                    firstYear < 2000 || firstYear > 2100 ||

                    itemsMax < -1 || itemsMax > int.MaxValue ||
                    monthsAutoArchiving < 1 || monthsAutoArchiving > 60 ||
                    monthsAutoDeletingPresetMail < 1 || monthsAutoDeletingPresetMail > 60 ||

                    string.IsNullOrEmpty(noValueString) ||
                    
                    string.IsNullOrEmpty(prefixInboxID) ||
                    string.IsNullOrEmpty(prefixRe) ||
                    string.IsNullOrEmpty(prefixSentID) ||

                    string.IsNullOrEmpty(resubmissionTrueSymbol) ||

                    string.IsNullOrEmpty(titleAdditionalResource01) ||
                    string.IsNullOrEmpty(titleAdditionalResource02) ||
                    string.IsNullOrEmpty(titleAdditionalResource03) ||
                    string.IsNullOrEmpty(titleAdditionalResource04) ||
                    string.IsNullOrEmpty(titleAdditionalResource05) ||
                    string.IsNullOrEmpty(titleAddressPropertyBoolean01) ||
                    string.IsNullOrEmpty(titleAddressPropertyBoolean02) ||
                    string.IsNullOrEmpty(titleAddressPropertyDate01) ||
                    string.IsNullOrEmpty(titleAddressPropertyDate02) ||
                    string.IsNullOrEmpty(titleAddressPropertyNumber01) ||
                    string.IsNullOrEmpty(titleAddressPropertyNumber02) ||
                    string.IsNullOrEmpty(titleAddressPropertyText01) ||
                    string.IsNullOrEmpty(titleAddressPropertyText02) ||
                    string.IsNullOrEmpty(titleDepartment) ||
                    string.IsNullOrEmpty(titleDepartments) ||
                    string.IsNullOrEmpty(titleEntryDateInbox) ||
                    string.IsNullOrEmpty(titleEntryDateSent) ||
                    string.IsNullOrEmpty(titleFiling) ||
                    string.IsNullOrEmpty(titleInternalDate) ||
                    string.IsNullOrEmpty(titleMailPropertyBoolean01) ||
                    string.IsNullOrEmpty(titleMailPropertyBoolean02) ||
                    string.IsNullOrEmpty(titleMailPropertyDate01) ||
                    string.IsNullOrEmpty(titleMailPropertyDate02) ||
                    string.IsNullOrEmpty(titleMailPropertyNumber01) ||
                    string.IsNullOrEmpty(titleMailPropertyNumber02) ||
                    string.IsNullOrEmpty(titleMailPropertyText01) ||
                    string.IsNullOrEmpty(titleMailPropertyText02) ||
                    string.IsNullOrEmpty(titleMailRedirectionPropertyBoolean01) ||
                    string.IsNullOrEmpty(titleMailRedirectionPropertyBoolean02) ||
                    string.IsNullOrEmpty(titleMailRedirectionPropertyDate01) ||
                    string.IsNullOrEmpty(titleMailRedirectionPropertyDate02) ||
                    string.IsNullOrEmpty(titleMailRedirectionPropertyNumber01) ||
                    string.IsNullOrEmpty(titleMailRedirectionPropertyNumber02) ||
                    string.IsNullOrEmpty(titleMailRedirectionPropertyText01) ||
                    string.IsNullOrEmpty(titleMailRedirectionPropertyText02) || 
                    string.IsNullOrEmpty(titleProcess) ||
                    string.IsNullOrEmpty(titleRedirect) ||
                    string.IsNullOrEmpty(titleRedirection) ||
                    string.IsNullOrEmpty(titleRedirections) ||
                    string.IsNullOrEmpty(titleRedirector) ||

                    string.IsNullOrEmpty(urlEMail) ||
                    string.IsNullOrEmpty(urlHomePage) ||
                    string.IsNullOrEmpty(urlOrderPage))
                {
                    // Any single violated condition makes the whole configuration invalid. For
                    // example, monthsAutoArchiving = 0 alone returns false.
                    return false;
                }

                // Reached only when every required string is non-empty and every number is inside
                // its range.
                return true;
            }
        }

        #endregion Indikatoren

        #region Methoden

        /// <summary>
        /// Loads the configuration for the given license level. Every failure is caught, including
        /// a database error, a non-numeric value, an unknown enum name, an unknown TITLE or an
        /// IsValid failure. In that case isInitialized is set to false instead of an exception
        /// reaching the caller. Fields assigned before the failure keep their new values. Check
        /// IsInitialized afterwards.
        /// </summary>
        public static void Open(LicenseLevel LicenseLevel)
        {
            try
            {
                // Werte initialisieren
                activeDirectorySearchFilter = string.Empty;
                // Only the string fields are reset. The bool, int and InputMode fields keep what
                // they held before, which is their type default on the first call. So a missing
                // numeric row leaves 0 or the previous value, and a missing string row leaves "".
                activeDirectorySearchPath = string.Empty;
                csvDelimiter = string.Empty;
                csvQualifier = string.Empty;
                customerName = string.Empty;
                defaultCurrencySymbol = string.Empty;
                defaultInboxSentIDFormatString = string.Empty;
                extendedInboxSentIDFormatString = string.Empty;
                noValueString = string.Empty;
                prefixInboxID = string.Empty;
                prefixRe = string.Empty;
                prefixSentID = string.Empty;
                resubmissionFalseSymbol = string.Empty;
                resubmissionTrueSymbol = string.Empty;
                titleAdditionalResource01 = string.Empty;
                titleAdditionalResource02 = string.Empty;
                titleAdditionalResource03 = string.Empty;
                titleAdditionalResource04 = string.Empty;
                titleAdditionalResource05 = string.Empty;
                titleAddressPropertyBoolean01 = string.Empty;
                titleAddressPropertyBoolean02 = string.Empty;
                titleAddressPropertyDate01 = string.Empty;
                titleAddressPropertyDate02 = string.Empty;
                titleAddressPropertyNumber01 = string.Empty;
                titleAddressPropertyNumber02 = string.Empty;
                titleAddressPropertyText01 = string.Empty;
                titleAddressPropertyText02 = string.Empty;
                titleDepartment = string.Empty;
                titleDepartments = string.Empty;
                titleEntryDateInbox = string.Empty;
                titleEntryDateSent = string.Empty;
                titleFiling = string.Empty;
                titleInternalDate = string.Empty;
                titleMailPropertyBoolean01 = string.Empty;
                titleMailPropertyBoolean02 = string.Empty;
                titleMailPropertyDate01 = string.Empty;
                titleMailPropertyDate02 = string.Empty;
                titleMailPropertyNumber01 = string.Empty;
                titleMailPropertyNumber02 = string.Empty;
                titleMailPropertyText01 = string.Empty;
                titleMailPropertyText02 = string.Empty;
                titleMailRedirectionPropertyBoolean01 = string.Empty;
                titleMailRedirectionPropertyBoolean02 = string.Empty;
                titleMailRedirectionPropertyDate01 = string.Empty;
                titleMailRedirectionPropertyDate02 = string.Empty;
                titleMailRedirectionPropertyNumber01 = string.Empty;
                titleMailRedirectionPropertyNumber02 = string.Empty;
                titleMailRedirectionPropertyText01 = string.Empty;
                titleMailRedirectionPropertyText02 = string.Empty;
                titleProcess = string.Empty;
                titleRedirect = string.Empty;
                titleRedirection = string.Empty;
                titleRedirections = string.Empty;
                titleRedirector = string.Empty;
                urlAdditionalResource01 = string.Empty;
                urlAdditionalResource02 = string.Empty;
                urlAdditionalResource03 = string.Empty;
                urlAdditionalResource04 = string.Empty;
                urlAdditionalResource05 = string.Empty;
                urlEMail = string.Empty;
                urlHomePage = string.Empty;
                urlOrderPage = string.Empty;

                // Datenbankabfrage absetzen
                string sqlCommand = "SELECT TITLE, S_VALUE FROM T_GLOBAL_CONFIGURATION WHERE (LICENSE_LEVEL IS NULL OR LICENSE_LEVEL = @PARAM01)";

                // The license level is passed as an Int16 parameter. Rows whose LICENSE_LEVEL is
                // NULL apply to every level, and rows with a matching level are added to them.
                List<CommandParameter> sqlParameters = new List<CommandParameter>();
                // Convert.ToInt16 on the enum yields its numeric value, which is compared with
                // LICENSE_LEVEL in the query.
                sqlParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.Int16, Convert.ToInt16(LicenseLevel)));
                
                // The reader is consumed row by row below and closed after the loop.
                DbDataReader sqlResult = SqlManager.GetDataReader(sqlCommand, sqlParameters);

                // Both counters grow by one per row, and only the default branch takes one back
                // from validation. They end up equal exactly when every TITLE read was recognised.
                // For example, 130 rows with one unknown TITLE give correlation 130 and validation
                // 129.
                int correlation = 0;
                int validation = 0;

                // The query has no ORDER BY. If a TITLE appears both in a NULL-level row and in a
                // matching-level row, both are assigned in turn, and which value remains is not
                // fixed by this code.
                while (sqlResult.Read())
                {
                    correlation++;
                    validation++;

                    // Matching is exact and case-sensitive, so "csvdelimiter" would fall to the
                    // default branch and fail the load.
                    switch (sqlResult["TITLE"].ToString())
                    {
                        case "ActiveDirectorySearchFilter":
                            // String settings take S_VALUE through ToString; a database NULL
                            // arrives as DBNull, whose ToString gives an empty string.
                            activeDirectorySearchFilter = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "ActiveDirectorySearchPath":
                            activeDirectorySearchPath = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "CsvDelimiter":
                            csvDelimiter = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "CsvEncoding":
                            // Numeric settings use Convert.ToInt32. Text that is not an integer,
                            // or a DBNull value, throws, and the catch then marks the class
                            // uninitialized.
                            csvEncoding = Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "CsvQualifier":
                            csvQualifier = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "CustomerName":
                            customerName = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "DaysEvaluation":
                            daysEvaluation = Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "DaysMailEditing":
                            daysMailEditing = Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "DaysResubmission":
                            daysResubmission = Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "DefaultCurrencySymbol":
                            defaultCurrencySymbol = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "DefaultInboxSentIDFormatString":
                            defaultInboxSentIDFormatString = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "EnableAdditionalResource01":
                            // Flags go through Common.Convert01ObjectToBoolean, the counterpart of
                            // the "1"/"0" strings that Update writes.
                            enableAdditionalResource01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAdditionalResource02":
                            enableAdditionalResource02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAdditionalResource03":
                            enableAdditionalResource03 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAdditionalResource04":
                            enableAdditionalResource04 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAdditionalResource05":
                            enableAdditionalResource05 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAddressExportImport":
                            enableAddressExportImport = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAddressPropertyBoolean01":
                            enableAddressPropertyBoolean01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAddressPropertyBoolean02":
                            enableAddressPropertyBoolean02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAddressPropertyDate01":
                            enableAddressPropertyDate01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAddressPropertyDate02":
                            enableAddressPropertyDate02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAddressPropertyNumber01":
                            enableAddressPropertyNumber01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAddressPropertyNumber02":
                            enableAddressPropertyNumber02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAddressPropertyText01":
                            enableAddressPropertyText01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableAddressPropertyText02":
                            enableAddressPropertyText02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableBingMaps":
                            enableBingMaps = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableDocumentsByCustomer":
                            enableDocumentsByCustomer = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableDocumentsByLicenseLevel":
                            enableDocumentsByLicenseLevel = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableExport":
                            enableExport = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableExtendedInboxSentID":
                            // Loading order does not matter for this switch, because IsValid and
                            // InboxSentIDFormatString read it only after the loop.
                            enableExtendedInboxSentID = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableLabelPrinting":
                            enableLabelPrinting = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailEditingLogging":
                            enableMailEditingLogging = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailPropertyBoolean01":
                            enableMailPropertyBoolean01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailPropertyBoolean02":
                            enableMailPropertyBoolean02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailPropertyDate01":
                            enableMailPropertyDate01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailPropertyDate02":
                            enableMailPropertyDate02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailPropertyNumber01":
                            enableMailPropertyNumber01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailPropertyNumber02":
                            enableMailPropertyNumber02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailPropertyText01":
                            enableMailPropertyText01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailPropertyText02":
                            enableMailPropertyText02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailRedirectionHistory":
                            enableMailRedirectionHistory = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailRedirectionPropertyBoolean01":
                            enableMailRedirectionPropertyBoolean01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailRedirectionPropertyBoolean02":
                            enableMailRedirectionPropertyBoolean02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailRedirectionPropertyDate01":
                            enableMailRedirectionPropertyDate01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailRedirectionPropertyDate02":
                            enableMailRedirectionPropertyDate02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailRedirectionPropertyNumber01":
                            enableMailRedirectionPropertyNumber01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailRedirectionPropertyNumber02":
                            enableMailRedirectionPropertyNumber02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailRedirectionPropertyText01":
                            enableMailRedirectionPropertyText01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableMailRedirectionPropertyText02":
                            enableMailRedirectionPropertyText02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnablePasswordEncryption":
                            enablePasswordEncryption = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnablePostageCalculator":
                            enablePostageCalculator = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableUserSwitching":
                            enableUserSwitching = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnableWindowsAuthentication":
                            enableWindowsAuthentication = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnforceCategory":
                            enforceCategory = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnforceCity":
                            enforceCity = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnforceMedium":
                            enforceMedium = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnforcePostalCode":
                            enforcePostalCode = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnforceStreet":
                            enforceStreet = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EnforceUniqueInboxSentID":
                            enforceUniqueInboxSentID = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "EvalMailsMax":
                            evalMailsMax = Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "ExtendedInboxSentIDFormatString":
                            extendedInboxSentIDFormatString = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "FirstInboxID":
                            // The range check for this ID depends on enableExtendedInboxSentID,
                            // which IsValid reads after all rows are in.
                            firstInboxID = Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "FirstSentID":
                            firstSentID = Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "FirstYear":
                            firstYear= Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "InputModeAddressPropertyText01":
                            // Enum.Parse accepts a member name or a numeric string, so the numbers
                            // written by Update load back. An empty or unknown name throws and
                            // ends the load.
                            inputModeAddressPropertyText01 = (InputMode)Enum.Parse(typeof(InputMode), sqlResult["S_VALUE"].ToString());
                            continue;
                        case "InputModeAddressPropertyText02":
                            inputModeAddressPropertyText02 = (InputMode)Enum.Parse(typeof(InputMode), sqlResult["S_VALUE"].ToString());
                            continue;
                        case "InputModeMailPropertyText01":
                            inputModeMailPropertyText01 = (InputMode)Enum.Parse(typeof(InputMode), sqlResult["S_VALUE"].ToString());
                            continue;
                        case "InputModeMailPropertyText02":
                            inputModeMailPropertyText02 = (InputMode)Enum.Parse(typeof(InputMode), sqlResult["S_VALUE"].ToString());
                            continue;
                        case "InputModeMailRedirectionPropertyText01":
                            inputModeMailRedirectionPropertyText01 = (InputMode)Enum.Parse(typeof(InputMode), sqlResult["S_VALUE"].ToString());
                            continue;
                        case "InputModeMailRedirectionPropertyText02":
                            inputModeMailRedirectionPropertyText02 = (InputMode)Enum.Parse(typeof(InputMode), sqlResult["S_VALUE"].ToString());
                            continue;
                        case "IsSearchableMailPropertyBoolean01":
                            isSearchableMailPropertyBoolean01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "IsSearchableMailPropertyBoolean02":
                            isSearchableMailPropertyBoolean02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "IsSearchableMailPropertyText01":
                            isSearchableMailPropertyText01 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "IsSearchableMailPropertyText02":
                            isSearchableMailPropertyText02 = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "ItemsMax":
                            itemsMax = Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "MonthsAutoArchiving":
                            monthsAutoArchiving = Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "MonthsAutoDeletingPresetMail":
                            monthsAutoDeletingPresetMail = Convert.ToInt32(sqlResult["S_VALUE"]);
                            continue;
                        case "NoValueString":
                            noValueString = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "PrefixInboxID":
                            prefixInboxID = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "PrefixRe":
                            prefixRe = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "PrefixSentID":
                            prefixSentID = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "ReferToPerson":
                            referToPerson = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "RefreshOnChange":
                            refreshOnChange = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "ResubmissionFalseSymbol":
                            resubmissionFalseSymbol = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "ResubmissionTrueSymbol":
                            resubmissionTrueSymbol = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "SuggestOnlyMondayToFriday":
                            suggestOnlyMondayToFriday = Common.Convert01ObjectToBoolean(sqlResult["S_VALUE"]);
                            continue;
                        case "TitleAdditionalResource01":
                            titleAdditionalResource01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAdditionalResource02":
                            titleAdditionalResource02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAdditionalResource03":
                            titleAdditionalResource03 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAdditionalResource04":
                            titleAdditionalResource04 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAdditionalResource05":
                            titleAdditionalResource05 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAddressPropertyBoolean01":
                            titleAddressPropertyBoolean01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAddressPropertyBoolean02":
                            titleAddressPropertyBoolean02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAddressPropertyDate01":
                            titleAddressPropertyDate01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAddressPropertyDate02":
                            titleAddressPropertyDate02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAddressPropertyNumber01":
                            titleAddressPropertyNumber01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAddressPropertyNumber02":
                            titleAddressPropertyNumber02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAddressPropertyText01":
                            titleAddressPropertyText01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleAddressPropertyText02":
                            titleAddressPropertyText02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleDepartment":
                            titleDepartment = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleDepartments":
                            titleDepartments = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleEntryDateInbox":
                            titleEntryDateInbox = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleEntryDateSent":
                            titleEntryDateSent = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleFiling":
                            titleFiling = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleInternalDate":
                            titleInternalDate = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailPropertyBoolean01":
                            titleMailPropertyBoolean01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailPropertyBoolean02":
                            titleMailPropertyBoolean02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailPropertyDate01":
                            titleMailPropertyDate01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailPropertyDate02":
                            titleMailPropertyDate02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailPropertyNumber01":
                            titleMailPropertyNumber01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailPropertyNumber02":
                            titleMailPropertyNumber02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailPropertyText01":
                            titleMailPropertyText01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailPropertyText02":
                            titleMailPropertyText02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailRedirectionPropertyBoolean01":
                            titleMailRedirectionPropertyBoolean01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailRedirectionPropertyBoolean02":
                            titleMailRedirectionPropertyBoolean02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailRedirectionPropertyDate01":
                            titleMailRedirectionPropertyDate01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailRedirectionPropertyDate02":
                            titleMailRedirectionPropertyDate02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailRedirectionPropertyNumber01":
                            titleMailRedirectionPropertyNumber01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailRedirectionPropertyNumber02":
                            titleMailRedirectionPropertyNumber02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailRedirectionPropertyText01":
                            titleMailRedirectionPropertyText01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleMailRedirectionPropertyText02":
                            titleMailRedirectionPropertyText02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleProcess":
                            titleProcess = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleRedirect":
                            titleRedirect = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleRedirection":
                            titleRedirection = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleRedirections":
                            titleRedirections = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "TitleRedirector":
                            titleRedirector = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "UrlAdditionalResource01":
                            urlAdditionalResource01 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "UrlAdditionalResource02":
                            urlAdditionalResource02 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "UrlAdditionalResource03":
                            urlAdditionalResource03 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "UrlAdditionalResource04":
                            urlAdditionalResource04 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "UrlAdditionalResource05":
                            urlAdditionalResource05 = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "UrlEMail":
                            urlEMail = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "UrlHomePage":
                            urlHomePage = sqlResult["S_VALUE"].ToString();
                            continue;
                        case "UrlOrderPage":
                            urlOrderPage = sqlResult["S_VALUE"].ToString();
                            continue;
                        // An unrecognised TITLE is not an error by itself here; it only lowers
                        // validation, so the mismatch check after the loop rejects the load.
                        default:
                            validation--;
                            continue;
                    }
                }

                // Closing before the checks releases the reader even when a check then throws. An
                // exception inside the loop skips this line.
                sqlResult.Close();

                // Unequal counters mean at least one row had a TITLE with no matching case; the
                // throw is caught below and leaves isInitialized false.
                if (correlation != validation)
                {
                    throw new Exception();
                }

                // Even with every TITLE known, the values must pass IsValid before the class
                // counts as initialized.
                if (!IsValid)
                {
                    throw new Exception();
                }

                // Set only after both the TITLE check and IsValid have passed.
                isInitialized = true;
            }
            catch
            {
                // Any exception from the query, a conversion or either explicit throw lands here;
                // the caller sees no exception, only IsInitialized false.
                isInitialized = false;
            }
        }

        /// <summary>
        /// Writes every setting back for the given license level and returns true only if all of
        /// them were written. Validation happens first, so invalid values or an Undefined level
        /// return false before any statement runs. Every exception is caught and turned into false.
        /// </summary>
        public static bool Update(LicenseLevel LicenseLevel)
        {
            try
            {
                // Indikatorprüfung (Fehlbedienung oder Datenmanipulation)
                if (!IsValid)
                {
                    // Stops a save of values that Open would later refuse, such as DaysEvaluation
                    // 20 set through the property.
                    throw new Exception();
                }

                // Undefined is refused because the level is part of each UPDATE's WHERE clause.
                if (LicenseLevel == LicenseLevel.Undefined)
                {
                    throw new Exception();
                }
                
                // Datenbankabfrage anlegen
                Dictionary<string, string> configItems = new Dictionary<string, string>()
                {
                    { "ActiveDirectorySearchFilter", activeDirectorySearchFilter },
                    { "ActiveDirectorySearchPath", activeDirectorySearchPath },
                    { "CsvDelimiter", csvDelimiter },
                    { "CsvEncoding", csvEncoding.ToString() },
                    { "CsvQualifier", csvQualifier },
                    { "CustomerName", customerName },
                    { "DaysEvaluation", daysEvaluation.ToString() },
                    { "DaysMailEditing", daysMailEditing.ToString() },
                    { "DaysResubmission", daysResubmission.ToString() },
                    { "DefaultCurrencySymbol", defaultCurrencySymbol },
                    { "DefaultInboxSentIDFormatString", defaultInboxSentIDFormatString },
                    { "EnableAdditionalResource01", enableAdditionalResource01 ? "1" : "0" },
                    { "EnableAdditionalResource02", enableAdditionalResource02 ? "1" : "0" },
                    { "EnableAdditionalResource03", enableAdditionalResource03 ? "1" : "0" },
                    { "EnableAdditionalResource04", enableAdditionalResource04 ? "1" : "0" },
                    { "EnableAdditionalResource05", enableAdditionalResource05 ? "1" : "0" },
                    { "EnableAddressExportImport", enableAddressExportImport ? "1" : "0" },
                    { "EnableAddressPropertyBoolean01", enableAddressPropertyBoolean01 ? "1" : "0" },
                    { "EnableAddressPropertyBoolean02", enableAddressPropertyBoolean02 ? "1" : "0" },
                    { "EnableAddressPropertyDate01", enableAddressPropertyDate01 ? "1" : "0" },
                    { "EnableAddressPropertyDate02", enableAddressPropertyDate02 ? "1" : "0" },
                    { "EnableAddressPropertyNumber01", enableAddressPropertyNumber01 ? "1" : "0" },
                    { "EnableAddressPropertyNumber02", enableAddressPropertyNumber02 ? "1" : "0" },
                    { "EnableAddressPropertyText01", enableAddressPropertyText01 ? "1" : "0" },
                    { "EnableAddressPropertyText02", enableAddressPropertyText02 ? "1" : "0" },
                    { "EnableBingMaps", enableBingMaps ? "1" : "0" },
                    { "EnableDocumentsByCustomer", enableDocumentsByCustomer ? "1" : "0" },
                    { "EnableDocumentsByLicenseLevel", enableDocumentsByLicenseLevel ? "1" : "0" },
                    { "EnableExport", enableExport ? "1" : "0" },
                    { "EnableExtendedInboxSentID", enableExtendedInboxSentID ? "1" : "0" },
                    { "EnableLabelPrinting", enableLabelPrinting ? "1" : "0" },
                    { "EnableMailEditingLogging", enableMailEditingLogging ? "1" : "0" },
                    { "EnableMailPropertyBoolean01", enableMailPropertyBoolean01 ? "1" : "0" },
                    { "EnableMailPropertyBoolean02", enableMailPropertyBoolean02 ? "1" : "0" },
                    { "EnableMailPropertyDate01", enableMailPropertyDate01 ? "1" : "0" },
                    { "EnableMailPropertyDate02", enableMailPropertyDate02 ? "1" : "0" },
                    { "EnableMailPropertyNumber01", enableMailPropertyNumber01 ? "1" : "0" },
                    { "EnableMailPropertyNumber02", enableMailPropertyNumber02 ? "1" : "0" },
                    { "EnableMailPropertyText01", enableMailPropertyText01 ? "1" : "0" },
                    { "EnableMailPropertyText02", enableMailPropertyText02 ? "1" : "0" },
                    { "EnableMailRedirectionHistory", enableMailRedirectionHistory ? "1" : "0" },
                    { "EnableMailRedirectionPropertyBoolean01", enableMailRedirectionPropertyBoolean01 ? "1" : "0" },
                    { "EnableMailRedirectionPropertyBoolean02", enableMailRedirectionPropertyBoolean02 ? "1" : "0" },
                    { "EnableMailRedirectionPropertyDate01", enableMailRedirectionPropertyDate01 ? "1" : "0" },
                    { "EnableMailRedirectionPropertyDate02", enableMailRedirectionPropertyDate02 ? "1" : "0" },
                    { "EnableMailRedirectionPropertyNumber01", enableMailRedirectionPropertyNumber01 ? "1" : "0" },
                    { "EnableMailRedirectionPropertyNumber02", enableMailRedirectionPropertyNumber02 ? "1" : "0" },
                    { "EnableMailRedirectionPropertyText01", enableMailRedirectionPropertyText01 ? "1" : "0" },
                    { "EnableMailRedirectionPropertyText02", enableMailRedirectionPropertyText02 ? "1" : "0" },
                    { "EnablePasswordEncryption", enablePasswordEncryption ? "1" : "0" },
                    { "EnablePostageCalculator", enablePostageCalculator ? "1" : "0" },
                    { "EnableUserSwitching", enableUserSwitching ? "1" : "0" },
                    { "EnableWindowsAuthentication", enableWindowsAuthentication ? "1" : "0" },
                    { "EnforceCategory", enforceCategory ? "1" : "0" },
                    { "EnforceCity", enforceCity ? "1" : "0" },
                    { "EnforceMedium", enforceMedium ? "1" : "0" },
                    { "EnforcePostalCode", enforcePostalCode ? "1" : "0" },
                    { "EnforceStreet", enforceStreet ? "1" : "0" },
                    { "EnforceUniqueInboxSentID", enforceUniqueInboxSentID ? "1" : "0" },
                    { "EvalMailsMax", evalMailsMax.ToString() },
                    { "ExtendedInboxSentIDFormatString", extendedInboxSentIDFormatString },
                    { "FirstInboxID", firstInboxID.ToString() },
                    { "FirstSentID", firstSentID.ToString() },
                    { "FirstYear", firstYear.ToString() },
                    { "InputModeAddressPropertyText01", Convert.ToInt16(inputModeAddressPropertyText01).ToString() },
                    { "InputModeAddressPropertyText02", Convert.ToInt16(inputModeAddressPropertyText02).ToString() },
                    { "InputModeMailPropertyText01", Convert.ToInt16(inputModeMailPropertyText01).ToString() },
                    { "InputModeMailPropertyText02", Convert.ToInt16(inputModeMailPropertyText02).ToString() },
                    { "InputModeMailRedirectionPropertyText01", Convert.ToInt16(inputModeMailRedirectionPropertyText01).ToString() },
                    { "InputModeMailRedirectionPropertyText02", Convert.ToInt16(inputModeMailRedirectionPropertyText02).ToString() },
                    { "IsSearchableMailPropertyBoolean01", isSearchableMailPropertyBoolean01 ? "1" : "0"},
                    { "IsSearchableMailPropertyBoolean02", isSearchableMailPropertyBoolean02 ? "1" : "0"},
                    { "IsSearchableMailPropertyText01", isSearchableMailPropertyText01 ? "1" : "0"},
                    { "IsSearchableMailPropertyText02", isSearchableMailPropertyText02 ? "1" : "0"},
                    { "ItemsMax", itemsMax.ToString() },
                    { "MonthsAutoArchiving", monthsAutoArchiving.ToString() },
                    { "MonthsAutoDeletingPresetMail", monthsAutoDeletingPresetMail.ToString() },
                    { "NoValueString", noValueString },
                    { "PrefixInboxID", prefixInboxID },
                    { "PrefixRe", prefixRe },
                    { "PrefixSentID", prefixSentID },
                    { "ReferToPerson", referToPerson ? "1" : "0" },
                    { "RefreshOnChange", refreshOnChange ? "1" : "0" },
                    { "ResubmissionFalseSymbol", resubmissionFalseSymbol },
                    { "ResubmissionTrueSymbol", resubmissionTrueSymbol },
                    { "SuggestOnlyMondayToFriday", suggestOnlyMondayToFriday ? "1" : "0" },
                    { "TitleAdditionalResource01", titleAdditionalResource01 },
                    { "TitleAdditionalResource02", titleAdditionalResource02 },
                    { "TitleAdditionalResource03", titleAdditionalResource03 },
                    { "TitleAdditionalResource04", titleAdditionalResource04 },
                    { "TitleAdditionalResource05", titleAdditionalResource05 },
                    { "TitleAddressPropertyBoolean01", titleAddressPropertyBoolean01 },
                    { "TitleAddressPropertyBoolean02", titleAddressPropertyBoolean02 },
                    { "TitleAddressPropertyDate01", titleAddressPropertyDate01 },
                    { "TitleAddressPropertyDate02", titleAddressPropertyDate02 },
                    { "TitleAddressPropertyNumber01", titleAddressPropertyNumber01 },
                    { "TitleAddressPropertyNumber02", titleAddressPropertyNumber02 },
                    { "TitleAddressPropertyText01", titleAddressPropertyText01 },
                    { "TitleAddressPropertyText02", titleAddressPropertyText02 },
                    { "TitleDepartment", titleDepartment },
                    { "TitleDepartments", titleDepartments },
                    { "TitleEntryDateInbox", titleEntryDateInbox },
                    { "TitleEntryDateSent", titleEntryDateSent },
                    { "TitleFiling", titleFiling },
                    { "TitleInternalDate", titleInternalDate },
                    { "TitleMailPropertyBoolean01", titleMailPropertyBoolean01 },
                    { "TitleMailPropertyBoolean02", titleMailPropertyBoolean02 },
                    { "TitleMailPropertyDate01", titleMailPropertyDate01 },
                    { "TitleMailPropertyDate02", titleMailPropertyDate02 },
                    { "TitleMailPropertyNumber01", titleMailPropertyNumber01 },
                    { "TitleMailPropertyNumber02", titleMailPropertyNumber02 },
                    { "TitleMailPropertyText01", titleMailPropertyText01 },
                    { "TitleMailPropertyText02", titleMailPropertyText02 },
                    { "TitleMailRedirectionPropertyBoolean01", titleMailRedirectionPropertyBoolean01 },
                    { "TitleMailRedirectionPropertyBoolean02", titleMailRedirectionPropertyBoolean02 },
                    { "TitleMailRedirectionPropertyDate01", titleMailRedirectionPropertyDate01 },
                    { "TitleMailRedirectionPropertyDate02", titleMailRedirectionPropertyDate02 },
                    { "TitleMailRedirectionPropertyNumber01", titleMailRedirectionPropertyNumber01 },
                    { "TitleMailRedirectionPropertyNumber02", titleMailRedirectionPropertyNumber02 },
                    { "TitleMailRedirectionPropertyText01", titleMailRedirectionPropertyText01 },
                    { "TitleMailRedirectionPropertyText02", titleMailRedirectionPropertyText02 },
                    { "TitleProcess", TitleProcess },
                    { "TitleRedirect", TitleRedirect },
                    { "TitleRedirection", TitleRedirection },
                    { "TitleRedirections", TitleRedirections },
                    { "TitleRedirector", TitleRedirector },
                    { "UrlAdditionalResource01", urlAdditionalResource01 },
                    { "UrlAdditionalResource02", urlAdditionalResource02 },
                    { "UrlAdditionalResource03", urlAdditionalResource03 },
                    { "UrlAdditionalResource04", urlAdditionalResource04 },
                    { "UrlAdditionalResource05", urlAdditionalResource05 },
                    { "UrlEMail", urlEMail },
                    { "UrlHomePage", urlHomePage },
                    { "UrlOrderPage", urlOrderPage }
                };

                // Datenbankabfrage absetzen
                foreach (KeyValuePair<string, string> keyValuePair in configItems)
                {
                    // Every key is a non-empty literal from the initializer above. Adding a
                    // duplicate key there would make the initializer itself throw, which the catch
                    // turns into false.
                    if (string.IsNullOrEmpty(keyValuePair.Key))
                    {
                        throw new Exception();
                    }

                    // Only existing rows are changed, never inserted, and the same
                    // NULL-or-matching license rule as in Open selects the row.
                    string sqlCommand = "UPDATE T_GLOBAL_CONFIGURATION SET S_VALUE = @PARAM01 WHERE TITLE = @PARAM02 AND (LICENSE_LEVEL IS NULL OR LICENSE_LEVEL = @PARAM03)";

                    List<CommandParameter> sqlParameters = new List<CommandParameter>();
                    // All values go out as strings: flags as "1"/"0", numbers and InputMode values
                    // as decimal text, and text settings as they are.
                    sqlParameters.Add(new CommandParameter("@PARAM01", System.Data.DbType.String, keyValuePair.Value));
                    sqlParameters.Add(new CommandParameter("@PARAM02", System.Data.DbType.String, keyValuePair.Key));
                    // Same Int16 conversion of the level as in Open, so both methods address the
                    // same set of rows.
                    sqlParameters.Add(new CommandParameter("@PARAM03", System.Data.DbType.Int16, Convert.ToInt16(LicenseLevel)));
                                        
                    // Exactly one affected row is required per setting. If a TITLE has no row, the
                    // count is 0; if it has both a NULL-level and a matching-level row, the count
                    // is 2. Either way the loop stops and Update returns false.
                    if (SqlManager.GetNonQueryCommandResult(sqlCommand, sqlParameters) != 1)
                    {
                        throw new Exception();
                    }
                }

                // Reached only after every setting in the dictionary has updated exactly one row.
                return true;
            }
            catch
            {
                // Covers IsValid failures, an Undefined level, a bad row count and any database or
                // conversion exception alike; callers cannot tell these apart from the return
                // value.
                return false;
            }
        }

        #endregion Methoden
    }
}
