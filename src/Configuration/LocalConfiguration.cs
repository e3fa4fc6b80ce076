/*
 * Holds the application's local settings in static properties and moves them to and from an XML
 * file in the application data folder. Open reads each child element under the LocalConfiguration
 * root into its property and sets IsInitialized to report whether every read succeeded. Update
 * loads the same file again, overwrites each element's text from the properties and saves it. Both
 * methods resolve the file from the name Open stored, falling back to postbook.ini, so Open should
 * run first. Setting DatabaseType also resets the SQL provider and wildcard, and the
 * connection-string getter adds an Access database password that Update removes before writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;


namespace Postbook.Configuration {
  /// <summary>
  /// Every member is static, so there is one shared set of settings per process, and any code that
  /// reads or sets a property sees the same values Open loaded and Update saves.
  /// </summary>
  public static class LocalConfiguration {
    #region Properties

    /// <summary>
    /// Set by Open before the file is loaded, so it keeps the requested name even when loading
    /// fails; Update reuses it to find the file. Null or empty here selects postbook.ini.
    /// </summary>
    private static string fileName;
    public static string FileName {
      get {
        return fileName;
      }
    }


    /// <summary>
    /// Parsed with new Guid(string) in Open, so malformed text makes Open fail; Update writes it
    /// back with Guid.ToString(), the hyphenated 32-digit form that the same constructor accepts.
    /// </summary>
    public static Guid ClientID { get; set; }


    public static string Title { get; set; }


    public static string AddressLabelDefaultFontName { get; set; }


    public static int AddressLabelDefaultFontSize { get; set; }


    public static double AddressLabelDefaultHeight { get; set; }


    public static double AddressLabelDefaultMarginBottom { get; set; }


    public static double AddressLabelDefaultMarginLeft { get; set; }


    public static double AddressLabelDefaultMarginRight { get; set; }


    public static double AddressLabelDefaultMarginTop { get; set; }


    public static double AddressLabelDefaultWidth { get; set; }


    public static bool AllowMultipleInstances { get; set; }


    /// <summary>
    /// The colour parts are nullable: empty element text reads as null, and Update writes null back
    /// as empty text, so an unset part survives a round trip, while a value such as 240 is stored
    /// as "240".
    /// </summary>
    public static int? AlternatingRowsBackgroundColorBlue { get; set; }


    public static int? AlternatingRowsBackgroundColorGreen { get; set; }


    public static int? AlternatingRowsBackgroundColorRed { get; set; }


    /// <summary>
    /// Backing field, also read directly by the connection-string getter and by Update's password
    /// step, which both bypass the property.
    /// </summary>
    private static DatabaseType databaseType;
    public static DatabaseType DatabaseType {
      get {
        return databaseType;
      }
      // Assigning Access or SQL Server also resets SqlManagerProvider and DBSqlWildcard; any other
      // value, such as Undefined, only stores the type and leaves those two as they were.
      set {
        databaseType = value;
        switch (value) {
          case DatabaseType.MSAccess:
            SqlManagerProvider = Data.Provider.OleDb;
            DBSqlWildcard = "%";
            break;

          case DatabaseType.MSSqlServer:
            SqlManagerProvider = Data.Provider.SqlClient;
            DBSqlWildcard = "%";
            break;
        }
      }
    }


    /// <summary>
    /// Open first gets "%" from the DatabaseType setter and then overwrites it with the file's
    /// DBSqlWildcard text, so the stored value is the one kept, even when it is empty.
    /// </summary>
    public static string DBSqlWildcard { get; set; }


    public static bool DebugMode { get; set; }


    public static string DefaultLabelPrinterName { get; set; }


    public static int? InboxAccentColorBlue { get; set; }


    public static int? InboxAccentColorGreen { get; set; }


    public static int? InboxAccentColorRed { get; set; }


    public static string LastUserName { get; set; }


    public static string LicenseKey { get; set; }


    /// <summary>
    /// Null when the stored element is empty; otherwise Open decodes the element's Base64 text to
    /// ASCII and hands it to Common.Deserialize to build the list.
    /// </summary>
    public static List<ColumnInfo> MailListColumnInfosInbox { get; set; }


    public static List<ColumnInfo> MailListColumnInfosSent { get; set; }


    /// <summary>
    /// Stored as "1" for Inbox and "2" for Sent; any other stored text makes Open fail, and any
    /// other enum value makes Update fail.
    /// </summary>
    public static WindowMailListMode MailListDefaultMode { get; set; }


    /// <summary>
    /// The four mail list bounds are nullable: empty element text reads as null, and Update writes
    /// them with the general ToString format rather than N1, so they keep their full precision.
    /// </summary>
    public static double? MailListHeight { get; set; }


    public static double? MailListLeft { get; set; }


    public static double? MailListTop { get; set; }


    public static double? MailListWidth { get; set; }


    /// <summary>
    /// After a successful Open this is never empty: empty element text becomes the Documents folder
    /// under the application data path, and Update writes that same default back as empty text.
    /// </summary>
    public static string PathDocuments { get; set; }


    public static string ReceiptLabelDefaultFont1Name { get; set; }


    public static int ReceiptLabelDefaultFont1Size { get; set; }


    public static string ReceiptLabelDefaultFont1TextQualifier { get; set; }


    public static string ReceiptLabelDefaultFont2Name { get; set; }


    public static int ReceiptLabelDefaultFont2Size { get; set; }


    public static double ReceiptLabelDefaultHeight { get; set; }


    public static double ReceiptLabelDefaultMarginBottom { get; set; }


    public static double ReceiptLabelDefaultMarginLeft { get; set; }


    public static double ReceiptLabelDefaultMarginRight { get; set; }


    public static double ReceiptLabelDefaultMarginTop { get; set; }


    public static double ReceiptLabelDefaultWidth { get; set; }


    public static bool ReceiptLabelPrintAutomatically { get; set; }


    public static bool RestoreLastUserName { get; set; }


    public static int ScanBrightness { get; set; }


    public static int ScanColorMode { get; set; }


    public static int ScanContrast { get; set; }


    public static double ScanHorizontalExtent { get; set; }


    public static double ScanHorizontalStartPosition { get; set; }


    public static int ScanResolution { get; set; }


    public static double ScanVerticalExtent { get; set; }


    public static double ScanVerticalStartPosition { get; set; }


    public static int? SentAccentColorBlue { get; set; }


    public static int? SentAccentColorGreen { get; set; }


    public static int? SentAccentColorRed { get; set; }


    /// <summary>
    /// For Access the getter returns the stored string after
    /// Common.MSJetConnectionStringSetDatabasePassword processes it with a value built from the
    /// product name and the major version number, e.g. name "X" and major version 3 give "X3"; for
    /// any other type the stored string comes back unchanged.
    /// </summary>
    public static string SqlManagerConnectionString {
      get {
        string result = string.Empty;
        try {
          // Assigned before the password step, so if any Common call throws, the caller still gets
          // the stored string as it was rather than empty text.
          result = sqlManagerConnectionString;
          if (databaseType == DatabaseType.MSAccess) {
            string password = Common.GetProductName() + Common.GetProductVersionMajor().ToString();
            result = Common.MSJetConnectionStringSetDatabasePassword(result, password);
          }
        }
        catch { }
        return result;
      }
      // Stores the text as given; for Access the getter adds the password on every read, and
      // Update removes any password part before writing.
      set {
        sqlManagerConnectionString = value;
      }
    }
    private static string sqlManagerConnectionString;


    /// <summary>
    /// Set first by the DatabaseType setter and then by Open from SqlManager_Provider; the file
    /// value is read later, so it is the one kept.
    /// </summary>
    public static Data.Provider SqlManagerProvider { get; set; }


    public static bool WindowMailItemShowDedicatedMessage { get; set; }


    /// <summary>
    /// True only after Open has read and parsed every element without an exception; Update never
    /// changes it.
    /// </summary>
    private static bool isInitialized;
    public static bool IsInitialized {
      get {
        return isInitialized;
      }
    }

    #endregion Properties

    /// <summary>
    /// Reads the elements in a fixed order into the properties and rethrows nothing: a missing
    /// file, bad XML, an absent element, unparsable text or an unknown code all land in the catch.
    /// Properties set before the failing element keep their new values, and those after it keep
    /// what they held before.
    /// </summary>
    public static void Open(string filename_) {
      try {
        fileName = filename_;
        XmlDocument configuration = new XmlDocument();
        // Path.Combine returns filename_ itself when it is an absolute path, so callers may pass a
        // bare name under the application data folder or a full path; null or empty selects
        // postbook.ini.
        configuration.Load(Path.Combine(Common.GetApplicationDataPath(), string.IsNullOrEmpty(filename_) ? "postbook.ini" : filename_));

        // Each lookup uses an absolute XPath, so the root must be named LocalConfiguration and
        // each setting must be its direct child; when a path matches nothing, SelectSingleNode
        // returns null and reading InnerText throws, ending Open.
        ClientID = new Guid(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ClientID").InnerText);
        Title = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Title").InnerText;
        AddressLabelDefaultFontName = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultFontName").InnerText;
        AddressLabelDefaultFontSize = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultFontSize").InnerText);
        AddressLabelDefaultHeight = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultHeight").InnerText);
        AddressLabelDefaultMarginBottom = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultMarginBottom").InnerText);
        AddressLabelDefaultMarginLeft = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultMarginLeft").InnerText);
        AddressLabelDefaultMarginRight = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultMarginRight").InnerText);
        AddressLabelDefaultMarginTop = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultMarginTop").InnerText);
        AddressLabelDefaultWidth = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultWidth").InnerText);
        // Convert.ToBoolean accepts True or False in any letter case, which matches the
        // bool.ToString output Update writes; any other text, including empty text, throws.
        AllowMultipleInstances = Convert.ToBoolean(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AllowMultipleInstances").InnerText);
        // Empty element text means the colour part is unset; anything else must parse as an Int32
        // or Open fails.
        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorBlue").InnerText != string.Empty) {
          AlternatingRowsBackgroundColorBlue = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorBlue").InnerText);
        }
        else {
          AlternatingRowsBackgroundColorBlue = null;
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorGreen").InnerText != string.Empty) {
          AlternatingRowsBackgroundColorGreen = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorGreen").InnerText);
        }
        else {
          AlternatingRowsBackgroundColorGreen = null;
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorRed").InnerText != string.Empty) {
          AlternatingRowsBackgroundColorRed = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorRed").InnerText);
        }
        else {
          AlternatingRowsBackgroundColorRed = null;
        }

        // Stored codes map "1" to Access and "2" to SQL Server; going through the property setter
        // also resets the provider and wildcard, which the values read further down then
        // overwrite.
        switch (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/DatabaseType").InnerText) {
          case "1":
            DatabaseType = DatabaseType.MSAccess;
            break;
          case "2":
            DatabaseType = DatabaseType.MSSqlServer;
            break;
          // Undefined goes through the setter, which leaves provider and wildcard untouched, and
          // the throw ends Open with IsInitialized false.
          default:
            DatabaseType = DatabaseType.Undefined;
            throw new Exception();
        }
        // Read after DatabaseType so that the stored wildcard replaces the "%" the setter just
        // assigned; reading it before DatabaseType would let the setter overwrite the file value.
        DBSqlWildcard = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/DBSqlWildcard").InnerText;
        DebugMode = Convert.ToBoolean(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/DebugMode").InnerText);
        DefaultLabelPrinterName = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/DefaultLabelPrinterName").InnerText;

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorBlue").InnerText != string.Empty) {
          InboxAccentColorBlue = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorBlue").InnerText);
        }
        else {
          InboxAccentColorBlue = null;
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorGreen").InnerText != string.Empty) {
          InboxAccentColorGreen = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorGreen").InnerText);
        }
        else {
          InboxAccentColorGreen = null;
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorRed").InnerText != string.Empty) {
          InboxAccentColorRed = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorRed").InnerText);
        }
        else {
          InboxAccentColorRed = null;
        }

        LastUserName = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/LastUserName").InnerText;
        LicenseKey = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/LicenseKey").InnerText;

        // Empty text means no saved column layout; otherwise the text must be valid Base64. Base64
        // keeps the serialized text free of XML markup inside the element.
        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_ColumnInfos_Inbox").InnerText != string.Empty) {
          byte[] b = Convert.FromBase64String(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_ColumnInfos_Inbox").InnerText);
          // The bytes are read as ASCII, the same encoding Update writes with; invalid Base64 or
          // any exception from Common.Deserialize ends Open.
          MailListColumnInfosInbox = Common.Deserialize<List<ColumnInfo>>(Encoding.ASCII.GetString(b));
        }
        else {
          MailListColumnInfosInbox = null;
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_ColumnInfos_Sent").InnerText != string.Empty) {
          byte[] b = Convert.FromBase64String(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_ColumnInfos_Sent").InnerText);
          MailListColumnInfosSent = Common.Deserialize<List<ColumnInfo>>(Encoding.ASCII.GetString(b));
        }
        else {
          MailListColumnInfosSent = null;
        }

        switch (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_DefaultMode").InnerText) {
          case "1":
            MailListDefaultMode = WindowMailListMode.Inbox;
            break;
          case "2":
            MailListDefaultMode = WindowMailListMode.Sent;
            break;
          // Unlike the DatabaseType and provider switches, this default throws without assigning,
          // so MailListDefaultMode keeps its previous value.
          default:
            throw new Exception();
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Height").InnerText != string.Empty) {
          MailListHeight = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Height").InnerText);
        }
        else {
          MailListHeight = null;
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Left").InnerText != string.Empty) {
          MailListLeft = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Left").InnerText);
        }
        else {
          MailListLeft = null;
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Top").InnerText != string.Empty) {
          MailListTop = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Top").InnerText);
        }
        else {
          MailListTop = null;
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Width").InnerText != string.Empty) {
          MailListWidth = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Width").InnerText);
        }
        else {
          MailListWidth = null;
        }

        // Any non-empty text is taken as it stands, whether it is a relative or an absolute path.
        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/PathDocuments").InnerText != string.Empty) {
          PathDocuments = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/PathDocuments").InnerText;
        }
        else {
          // The default is derived on every Open rather than stored, so it follows the current
          // application data path; Update compares against this same value to decide what to
          // write.
          PathDocuments = Path.Combine(Common.GetApplicationDataPath(), "Documents");
        }

        ReceiptLabelDefaultFont1Name = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultFont1Name").InnerText;
        ReceiptLabelDefaultFont1Size = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultFont1Size").InnerText);
        ReceiptLabelDefaultFont1TextQualifier = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultFont1TextQualifier").InnerText;
        ReceiptLabelDefaultFont2Name = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultFont2Name").InnerText;
        ReceiptLabelDefaultFont2Size = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultFont2Size").InnerText);
        ReceiptLabelDefaultHeight = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultHeight").InnerText);
        ReceiptLabelDefaultMarginBottom = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultMarginBottom").InnerText);
        ReceiptLabelDefaultMarginLeft = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultMarginLeft").InnerText);
        ReceiptLabelDefaultMarginRight = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultMarginRight").InnerText);
        ReceiptLabelDefaultMarginTop = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultMarginTop").InnerText);
        ReceiptLabelDefaultWidth = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultWidth").InnerText);
        ReceiptLabelPrintAutomatically = Convert.ToBoolean(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_PrintAutomatically").InnerText);
        RestoreLastUserName = Convert.ToBoolean(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/RestoreLastUserName").InnerText);
        // The scanner settings are taken as plain integers and doubles with no range checks here;
        // whatever the file holds becomes the property value.
        ScanBrightness = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanBrightness").InnerText);
        ScanColorMode = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanColorMode").InnerText);
        ScanContrast = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanContrast").InnerText);
        ScanHorizontalExtent = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanHorizontalExtent").InnerText);
        ScanHorizontalStartPosition = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanHorizontalStartPosition").InnerText);
        ScanResolution = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanResolution").InnerText);
        ScanVerticalExtent = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanVerticalExtent").InnerText);
        ScanVerticalStartPosition = Convert.ToDouble(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanVerticalStartPosition").InnerText);

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorBlue").InnerText != string.Empty) {
          SentAccentColorBlue = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorBlue").InnerText);
        }
        else {
          SentAccentColorBlue = null;
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorGreen").InnerText != string.Empty) {
          SentAccentColorGreen = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorGreen").InnerText);
        }
        else {
          SentAccentColorGreen = null;
        }

        if (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorRed").InnerText != string.Empty) {
          SentAccentColorRed = Convert.ToInt32(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorRed").InnerText);
        }
        else {
          SentAccentColorRed = null;
        }

        // Written to the backing field, bypassing the setter; the getter adds the Access password
        // on later reads.
        sqlManagerConnectionString = configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/SqlManager_ConnectionString").InnerText;
        // Provider codes are "1" Odbc, "2" OleDb and "3" SqlClient. This runs after DatabaseType,
        // so the stored provider replaces the one the setter chose; e.g. type "1" with provider
        // "1" ends as Access over Odbc.
        switch (configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/SqlManager_Provider").InnerText) {
          case "1":
            SqlManagerProvider = Data.Provider.Odbc;
            break;
          case "2":
            SqlManagerProvider = Data.Provider.OleDb;
            break;
          case "3":
            SqlManagerProvider = Data.Provider.SqlClient;
            break;
          // Records Undefined before throwing, so after this failure SqlManagerProvider no longer
          // holds its earlier value.
          default:
            SqlManagerProvider = Data.Provider.Undefined;
            throw new Exception();
        }
        WindowMailItemShowDedicatedMessage = Convert.ToBoolean(configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/WindowMailItem_ShowDedicatedMessage").InnerText);

        // Reached only when every element above was read and parsed.
        isInitialized = true;
      }
      catch {
        // Every exception is swallowed and its detail is not kept; callers learn that Open failed
        // only by checking IsInitialized.
        isInitialized = false;
      }
    }


    /// <summary>
    /// Updates configuration from memory to file
    /// </summary>
    public static bool Update() {
      // Starts true and turns false only in the catch, so the return value is the only failure
      // signal and Update never throws.
      bool result = true;
      try {
        XmlDocument configuration = new XmlDocument();
        // Loads the existing file rather than building a new document, so every element written
        // below must already exist; other content in the file is kept and saved back as it was.
        configuration.Load(Path.Combine(Common.GetApplicationDataPath(), string.IsNullOrEmpty(fileName) ? "postbook.ini" : fileName));

        // Each assignment changes only the in-memory document; nothing reaches disk until Save at
        // the end, so a throw before Save leaves the file untouched.
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ClientID").InnerText = ClientID.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Title").InnerText = Title;
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultFontName").InnerText = AddressLabelDefaultFontName;
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultFontSize").InnerText = AddressLabelDefaultFontSize.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultHeight").InnerText = AddressLabelDefaultHeight.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultMarginBottom").InnerText = AddressLabelDefaultMarginBottom.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultMarginLeft").InnerText = AddressLabelDefaultMarginLeft.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultMarginRight").InnerText = AddressLabelDefaultMarginRight.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultMarginTop").InnerText = AddressLabelDefaultMarginTop.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AddressLabel_DefaultWidth").InnerText = AddressLabelDefaultWidth.ToString("N1");
        // bool.ToString writes "True" or "False", which Convert.ToBoolean in Open accepts.
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AllowMultipleInstances").InnerText = AllowMultipleInstances.ToString();

        // A null colour part is written as empty text, which Open turns back into null.
        if (AlternatingRowsBackgroundColorBlue.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorBlue").InnerText = AlternatingRowsBackgroundColorBlue.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorBlue").InnerText = string.Empty;
        }

        if (AlternatingRowsBackgroundColorGreen.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorGreen").InnerText = AlternatingRowsBackgroundColorGreen.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorGreen").InnerText = string.Empty;
        }

        if (AlternatingRowsBackgroundColorRed.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorRed").InnerText = AlternatingRowsBackgroundColorRed.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/AlternatingRows_BackgroundColorRed").InnerText = string.Empty;
        }

        // Writes the same codes Open maps; Undefined or any other value throws, so Update returns
        // false and the file stays as it was.
        switch (DatabaseType) {
          case DatabaseType.MSAccess:
            configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/DatabaseType").InnerText = "1";
            break;
          case DatabaseType.MSSqlServer:
            configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/DatabaseType").InnerText = "2";
            break;
          default:
            throw new Exception();
        }
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/DBSqlWildcard").InnerText = DBSqlWildcard;
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/DebugMode").InnerText = DebugMode.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/DefaultLabelPrinterName").InnerText = DefaultLabelPrinterName;

        if (InboxAccentColorBlue.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorBlue").InnerText = InboxAccentColorBlue.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorBlue").InnerText = string.Empty;
        }

        if (InboxAccentColorGreen.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorGreen").InnerText = InboxAccentColorGreen.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorGreen").InnerText = string.Empty;
        }

        if (InboxAccentColorRed.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorRed").InnerText = InboxAccentColorRed.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Inbox_AccentColorRed").InnerText = string.Empty;
        }

        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/LastUserName").InnerText = LastUserName;
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/LicenseKey").InnerText = LicenseKey;

        // Reverses the steps in Open: Common.Serialize produces text, which is turned into ASCII
        // bytes and then Base64; a null list is stored as empty text.
        if (MailListColumnInfosInbox != null) {
          string s = Convert.ToBase64String(Encoding.ASCII.GetBytes(Common.Serialize(MailListColumnInfosInbox)));
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_ColumnInfos_Inbox").InnerText = s;
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_ColumnInfos_Inbox").InnerText = string.Empty;
        }

        if (MailListColumnInfosSent != null) {
          string s = Convert.ToBase64String(Encoding.ASCII.GetBytes(Common.Serialize(MailListColumnInfosSent)));
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_ColumnInfos_Sent").InnerText = s;
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_ColumnInfos_Sent").InnerText = string.Empty;
        }

        // Inbox is written as "1" and Sent as "2"; any other enum value throws before Save.
        switch (MailListDefaultMode) {
          case WindowMailListMode.Inbox:
            configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_DefaultMode").InnerText = "1";
            break;
          case WindowMailListMode.Sent:
            configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_DefaultMode").InnerText = "2";
            break;
          default:
            throw new Exception();
        }

        // Written with the default ToString, not N1, so e.g. 812.25 is stored as "812.25" rather
        // than rounded to one decimal place.
        if (MailListHeight.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Height").InnerText = MailListHeight.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Height").InnerText = string.Empty;
        }

        if (MailListLeft.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Left").InnerText = MailListLeft.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Left").InnerText = string.Empty;
        }

        if (MailListTop.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Top").InnerText = MailListTop.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Top").InnerText = string.Empty;
        }

        if (MailListWidth.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Width").InnerText = MailListWidth.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/MailList_Width").InnerText = string.Empty;
        }

        // The comparison ignores case; when the path equals the application data folder plus
        // Documents, empty text is stored so the next Open derives the default again from the
        // current application data path.
        if (!string.Equals(PathDocuments, Path.Combine(Common.GetApplicationDataPath(), "Documents"), StringComparison.OrdinalIgnoreCase)) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/PathDocuments").InnerText = PathDocuments;
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/PathDocuments").InnerText = string.Empty;
        }

        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultFont1Name").InnerText = ReceiptLabelDefaultFont1Name;
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultFont1Size").InnerText = ReceiptLabelDefaultFont1Size.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultFont1TextQualifier").InnerText = ReceiptLabelDefaultFont1TextQualifier;
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultFont2Name").InnerText = ReceiptLabelDefaultFont2Name;
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultFont2Size").InnerText = ReceiptLabelDefaultFont2Size.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultHeight").InnerText = ReceiptLabelDefaultHeight.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultMarginBottom").InnerText = ReceiptLabelDefaultMarginBottom.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultMarginLeft").InnerText = ReceiptLabelDefaultMarginLeft.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultMarginRight").InnerText = ReceiptLabelDefaultMarginRight.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultMarginTop").InnerText = ReceiptLabelDefaultMarginTop.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_DefaultWidth").InnerText = ReceiptLabelDefaultWidth.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ReceiptLabel_PrintAutomatically").InnerText = ReceiptLabelPrintAutomatically.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/RestoreLastUserName").InnerText = RestoreLastUserName.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanBrightness").InnerText = ScanBrightness.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanColorMode").InnerText = ScanColorMode.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanContrast").InnerText = ScanContrast.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanHorizontalExtent").InnerText = ScanHorizontalExtent.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanHorizontalStartPosition").InnerText = ScanHorizontalStartPosition.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanResolution").InnerText = ScanResolution.ToString();
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanVerticalExtent").InnerText = ScanVerticalExtent.ToString("N1");
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/ScanVerticalStartPosition").InnerText = ScanVerticalStartPosition.ToString("N1");

        if (SentAccentColorBlue.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorBlue").InnerText = SentAccentColorBlue.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorBlue").InnerText = string.Empty;
        }

        if (SentAccentColorGreen.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorGreen").InnerText = SentAccentColorGreen.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorGreen").InnerText = string.Empty;
        }

        if (SentAccentColorRed.HasValue) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorRed").InnerText = SentAccentColorRed.ToString();
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/Sent_AccentColorRed").InnerText = string.Empty;
        }

        // Reads the backing field, not the getter, so the added password is never written. For
        // Access, everything from the Jet password key onward is cut off, e.g. "Data
        // Source=a.mdb;Jet OLEDB:Database Password=x;Mode=1" is stored as "Data Source=a.mdb;",
        // and any keys after the password go with it.
        if (databaseType == DatabaseType.MSAccess && sqlManagerConnectionString.IndexOf("Jet OLEDB:Database Password=") >= 0) {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/SqlManager_ConnectionString").InnerText = sqlManagerConnectionString.Substring(0, sqlManagerConnectionString.IndexOf("Jet OLEDB:Database Password="));
        }
        else {
          configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/SqlManager_ConnectionString").InnerText = sqlManagerConnectionString;
        }
        // Writes the same provider codes Open reads; Undefined or any other value throws before
        // Save.
        switch (SqlManagerProvider) {
          case Data.Provider.Odbc:
            configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/SqlManager_Provider").InnerText = "1";
            break;
          case Data.Provider.OleDb:
            configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/SqlManager_Provider").InnerText = "2";
            break;
          case Data.Provider.SqlClient:
            configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/SqlManager_Provider").InnerText = "3";
            break;
          default:
            throw new Exception();
        }
        configuration.DocumentElement.SelectSingleNode(@"/LocalConfiguration/WindowMailItem_ShowDedicatedMessage").InnerText = WindowMailItemShowDedicatedMessage.ToString();

        // Saves to the same resolved path it loaded from, replacing the file's contents with the
        // updated document.
        configuration.Save(Path.Combine(Common.GetApplicationDataPath(), string.IsNullOrEmpty(fileName) ? "postbook.ini" : fileName));
      }
      catch {
        // Any failure, whether in loading, a missing element, an unmapped enum value or saving, is
        // reported only by returning false.
        result = false;
      }

      return result;
    }
  }
}
