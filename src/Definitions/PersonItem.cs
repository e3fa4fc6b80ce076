/*
 * Holds one person record: name and contact data, login credentials, permission flags, mail list
 * layout and default modes, preset values, and four generic slots each of boolean, date, number
 * and text. The properties are plain field wrappers. The constructor gives a new instance
 * permission defaults, default modes, an online status and a fresh UID. Through IBasicItem it
 * exposes the key as a string and a display name cut to a configured length. Its validation result
 * first checks required fields in memory, then queries T_PERSON through SqlManager to reject
 * logins or Windows SIDs already held by other persons.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Postbook.Configuration;
using Postbook.Data;

namespace Postbook.Definitions
{
	public class PersonItem : IBasicItem
	{
		#region private Variables zone ...

		/// <summary>
		/// Key of the T_PERSON row; ValidationResult leaves the row with this ID out of its
		/// duplicate counts, and ID returns it as text.
		/// </summary>
		private int personID;
		private string lastName;
		private string firstName;
		private string phone;
		private string email;
		private string userName;
		/// <summary>
		/// The uniqueness query compares this value with the stored PASSWORD column both as is and
		/// as returned by Common.EncryptRijndael, so a row matches whichever of the two forms it
		/// holds.
		/// </summary>
		private string password;
		private string windowsUserName;
		/// <summary>
		/// Checked for duplicates only when it is neither null nor empty, so an empty SID never
		/// blocks saving.
		/// </summary>
		private string windowsSID;
		private bool systemAdministration;
		private bool addItems;
		private bool redirectItems;
		private bool editItems;
		private bool deleteItems;
		private bool addDocuments;
		private bool deleteDocuments;
		private bool viewDocuments;
		private bool advancedView;
		private bool editForeignItems;
		private bool deleteForeignItems;
		private bool hidden;
		private short? defaultZoomLevel;
		private double? mailListWidth;
		private double? mailListHeight;
		private double? mailListLeft;
		private double? mailListTop;
		/// <summary>
		/// ValidationResult treats 0 in this field as missing, as it does for the user mode, the
		/// assignment mode and statusID.
		/// </summary>
		private short mailListDefaultMode;
		private short mailListDefaultUserMode;
		/// <summary>
		/// The constructor creates neither list, so both stay null until assigned.
		/// </summary>
		private List<ColumnInfo> mailListColumnInfosInbox;
		private List<ColumnInfo> mailListColumnInfosSent;
		private short mailItemDefaultAssignmentMode;
		private bool presetEntrydate;
		private string presetvaluePostalCode;
		private string presetvalueCity;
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
		private short statusID;
		/// <summary>
		/// Every constructed instance gets a new Guid here; a loader can overwrite it through UID.
		/// </summary>
		private Guid uID;

		#endregion private Variables zone ...
		#region Properties zone ...

		public int PersonID
		{
			get { return personID; }
			set { personID = value; }
		}

		public string LastName
		{
			get { return lastName; }
			set { lastName = value; }
		}

		public string FirstName
		{
			get { return firstName; }
			set { firstName = value; }
		}

		public string Phone
		{
			get { return phone; }
			set { phone = value; }
		}

		public string Email
		{
			get { return email; }
			set { email = value; }
		}

		public string UserName
		{
			get { return userName; }
			set { userName = value; }
		}

		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		public string WindowsUserName
		{
			get { return windowsUserName; }
			set { windowsUserName = value; }
		}

		public string WindowsSID
		{
			get { return windowsSID; }
			set { windowsSID = value; }
		}

		public bool SystemAdministration
		{
			get { return systemAdministration; }
			set { systemAdministration = value; }
		}

		public bool AddItems
		{
			get { return addItems; }
			set { addItems = value; }
		}

		public bool RedirectItems
		{
			get { return redirectItems; }
			set { redirectItems = value; }
		}

		public bool EditItems
		{
			get { return editItems; }
			set { editItems = value; }
		}

		public bool DeleteItems
		{
			get { return deleteItems; }
			set { deleteItems = value; }
		}

		public bool AddDocuments
		{
			get { return addDocuments; }
			set { addDocuments = value; }
		}

		public bool DeleteDocuments
		{
			get { return deleteDocuments; }
			set { deleteDocuments = value; }
		}

		public bool ViewDocuments
		{
			get { return viewDocuments; }
			set { viewDocuments = value; }
		}

		public bool AdvancedView
		{
			get { return advancedView; }
			set { advancedView = value; }
		}

		public bool EditForeignItems
		{
			get { return editForeignItems; }
			set { editForeignItems = value; }
		}

		public bool DeleteForeignItems
		{
			get { return deleteForeignItems; }
			set { deleteForeignItems = value; }
		}

		public bool Hidden
		{
			get { return hidden; }
			set { hidden = value; }
		}

		public short? DefaultZoomLevel
		{
			get { return defaultZoomLevel; }
			set { defaultZoomLevel = value; }
		}

		public double? MailListWidth
		{
			get { return mailListWidth; }
			set { mailListWidth = value; }
		}

		public double? MailListHeight
		{
			get { return mailListHeight; }
			set { mailListHeight = value; }
		}

		public double? MailListLeft
		{
			get { return mailListLeft; }
			set { mailListLeft = value; }
		}

		public double? MailListTop
		{
			get { return mailListTop; }
			set { mailListTop = value; }
		}

		public short MailListDefaultMode
		{
			get { return mailListDefaultMode; }
			set { mailListDefaultMode = value; }
		}

		public short MailListDefaultUserMode
		{
			get { return mailListDefaultUserMode; }
			set { mailListDefaultUserMode = value; }
		}

		public List<ColumnInfo> MailListColumnInfosInbox
		{
			get { return mailListColumnInfosInbox; }
			set { mailListColumnInfosInbox = value; }
		}

		public List<ColumnInfo> MailListColumnInfosSent
		{
			get { return mailListColumnInfosSent; }
			set { mailListColumnInfosSent = value; }
		}

		public short MailItemDefaultAssignmentMode
		{
			get { return mailItemDefaultAssignmentMode; }
			set { mailItemDefaultAssignmentMode = value; }
		}

		public bool PresetEntrydate
		{
			get { return presetEntrydate; }
			set { presetEntrydate = value; }
		}

		public string PresetvaluePostalCode
		{
			get { return presetvaluePostalCode; }
			set { presetvaluePostalCode = value; }
		}

		public string PresetvalueCity
		{
			get { return presetvalueCity; }
			set { presetvalueCity = value; }
		}

		public bool PropertyBoolean01
		{
			get { return propertyBoolean01; }
			set { propertyBoolean01 = value; }
		}

		public bool PropertyBoolean02
		{
			get { return propertyBoolean02; }
			set { propertyBoolean02 = value; }
		}

		public bool PropertyBoolean03
		{
			get { return propertyBoolean03; }
			set { propertyBoolean03 = value; }
		}

		public bool PropertyBoolean04
		{
			get { return propertyBoolean04; }
			set { propertyBoolean04 = value; }
		}

		public DateTime? PropertyDate01
		{
			get { return propertyDate01; }
			set { propertyDate01 = value; }
		}

		public DateTime? PropertyDate02
		{
			get { return propertyDate02; }
			set { propertyDate02 = value; }
		}

		public DateTime? PropertyDate03
		{
			get { return propertyDate03; }
			set { propertyDate03 = value; }
		}

		public DateTime? PropertyDate04
		{
			get { return propertyDate04; }
			set { propertyDate04 = value; }
		}

		public double? PropertyNumber01
		{
			get { return propertyNumber01; }
			set { propertyNumber01 = value; }
		}

		public double? PropertyNumber02
		{
			get { return propertyNumber02; }
			set { propertyNumber02 = value; }
		}

		public double? PropertyNumber03
		{
			get { return propertyNumber03; }
			set { propertyNumber03 = value; }
		}

		public double? PropertyNumber04
		{
			get { return propertyNumber04; }
			set { propertyNumber04 = value; }
		}

		public string PropertyText01
		{
			get { return propertyText01; }
			set { propertyText01 = value; }
		}

		public string PropertyText02
		{
			get { return propertyText02; }
			set { propertyText02 = value; }
		}

		public string PropertyText03
		{
			get { return propertyText03; }
			set { propertyText03 = value; }
		}

		public string PropertyText04
		{
			get { return propertyText04; }
			set { propertyText04 = value; }
		}

		public short StatusID
		{
			get { return statusID; }
			set { statusID = value; }
		}

		public Guid UID
		{
			get { return uID; }
			set { uID = value; }
		}

		#endregion Properties zone ...
		#region Constructors zone ...

		/// <summary>
		/// Turns the everyday item and document rights on, and turns administration, advanced view
		/// and the rights on foreign items off. Strings and nullable values keep their null
		/// defaults.
		/// </summary>
		public PersonItem()
			: base()
		{
			this.systemAdministration = false;
			this.addItems = true;
			this.redirectItems = true;
			this.editItems = true;
			this.deleteItems = true;
			this.addDocuments = true;
			this.deleteDocuments = true;
			this.viewDocuments = true;
			this.advancedView = false;
			this.editForeignItems = false;
			this.deleteForeignItems = false;
			this.hidden = false;
			// The mode and status fields hold shorts, so each enum member is converted here;
			// ValidationResult treats 0 in these fields as empty.
			this.mailListDefaultMode = Convert.ToInt16(Mode.Inbox);
			this.mailListDefaultUserMode = Convert.ToInt16(UserMode.RecipientSender);
			this.mailItemDefaultAssignmentMode = Convert.ToInt16(MailItemAssignmentMode.Person);
			this.presetEntrydate = false;
			this.statusID = Convert.ToInt16(Status.Online);
			this.uID = Guid.NewGuid();
		}

		#endregion Constructors zone ...

		#region Interface IBasicItem zone ...

		#region Propertys

		/// <summary>
		/// Returns the numeric key as a string, for example 42 becomes "42"; an item whose PersonID
		/// was never set yields "0".
		/// </summary>
		public string ID
		{
			get { return Convert.ToString(personID); }
		}

		public string DisplayString
		{
			get
			{
				// Null names are concatenated as empty text, so the result is at least ", ".
				string temp = this.lastName + ", " + this.firstName;
				// The limit is read from the DisplayStringLengthMax app setting on every call and
				// must parse as an integer. Example with a limit of 10: "Miller, Alexandra" has 17
				// characters, so the first 7 ("Miller,") are kept and "..." is appended, giving
				// exactly 10. Text at or under the limit is returned unchanged. A limit below 3
				// makes the Substring length negative and throws ArgumentOutOfRangeException when
				// truncation is needed.
				if (temp.Length > Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
				{
					temp = temp.Substring(0, Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";
				}
				return temp;
			}
		}

		/// <summary>
		/// Returns NoError, RequiredFieldEmpty or RecordNotUnique. The in-memory checks run first,
		/// so no query is sent for an incomplete item. The login check runs before the SID check,
		/// and the SID query runs only when the login is unique.
		/// </summary>
		public ReturnValue ValidationResult
		{
			get
			{
				ReturnValue returnValue = ReturnValue.NoError;
				// The last name, first name, user name and password must be non-empty, and the
				// three modes and the status must be non-zero.
				if (
						String.IsNullOrEmpty(this.lastName) || String.IsNullOrEmpty(this.firstName) || String.IsNullOrEmpty(this.userName) ||
						String.IsNullOrEmpty(this.password) || this.mailListDefaultMode == 0 || this.mailListDefaultUserMode == 0 ||
						this.mailItemDefaultAssignmentMode == 0 || this.statusID == 0
					)
				{
					returnValue = ReturnValue.RequiredFieldEmpty;
				}
				else
				{
					string sqlText = String.Empty;
					List<CommandParameter> parameters = new List<CommandParameter>();

					// Both branches ask the same question in each database dialect: how many other
					// persons in status 1, 2 or 3 have this user name and a password equal to the
					// given one or to its encrypted form. Rows with any other status value are
					// ignored, so they never cause a conflict.
					switch (LocalConfiguration.DatabaseType)
					{
						case DatabaseType.MSAccess:
							// StrComp with compare mode 0 is a binary comparison, so the password
							// match is case-sensitive in Access.
							sqlText = @"SELECT COUNT(1) AS ANZAHL FROM T_PERSON WHERE PERSONID <> @PARAM01 AND USERNAME = @PARAM02 AND (StrComp([PASSWORD], @PARAM03, 0) = 0 OR StrComp([PASSWORD], @PARAM04, 0) = 0) AND (STATUSID = 1 OR STATUSID = 2 OR STATUSID = 3)";
							parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, personID));
							parameters.Add(new CommandParameter("@PARAM02", DbType.String, userName));
							parameters.Add(new CommandParameter("@PARAM03", DbType.String, password));
							parameters.Add(new CommandParameter("@PARAM04", DbType.String, Common.EncryptRijndael(password)));
							break;
						case DatabaseType.MSSqlServer:
							// Casting both sides to varbinary compares raw bytes, which makes the
							// password match case-sensitive whatever collation the column uses.
							sqlText = @"SELECT COUNT(1) AS ANZAHL FROM T_PERSON WHERE PERSONID <> @PARAM01 AND USERNAME = @PARAM02 AND (CAST(PASSWORD AS varbinary(max)) = CAST(CAST(@PARAM03 AS nvarchar(max)) AS varbinary(max)) OR CAST(PASSWORD AS varbinary(max)) = CAST(CAST(@PARAM04 AS nvarchar(max)) AS varbinary(max))) AND (STATUSID = 1 OR STATUSID = 2 OR STATUSID = 3)";
							parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, personID));
							parameters.Add(new CommandParameter("@PARAM02", DbType.String, userName));
							parameters.Add(new CommandParameter("@PARAM03", DbType.String, password));
							parameters.Add(new CommandParameter("@PARAM04", DbType.String, Common.EncryptRijndael(password)));
							break;
					}

					// The uniqueness rule covers the pair of user name and password: two persons
					// may share a user name if their passwords differ in both forms. Example:
					// another row in status 1 to 3 with the same user name and the same password
					// gives a count of 1, which yields RecordNotUnique.
					if (Convert.ToInt32(SqlManager.GetScalarCommandResult(sqlText, parameters)) > 0)
					{
						returnValue = ReturnValue.RecordNotUnique;
					}
					else if (!String.IsNullOrEmpty(this.windowsSID))
					{
						// This query text is the same for both database types, and it uses its own
						// parameter list instead of reusing the login parameters.
						sqlText = "SELECT COUNT(1) AS ANZAHL FROM T_PERSON WHERE PERSONID <> @PARAM01 AND WIN_SID = @PARAM02 AND (STATUSID = 1 OR STATUSID = 2 OR STATUSID = 3)";
						List<CommandParameter> parameters2 = new List<CommandParameter>();
						parameters2.Add(new CommandParameter("@PARAM01", DbType.Int32, personID));
						parameters2.Add(new CommandParameter("@PARAM02", DbType.String, this.windowsSID));

						if (Convert.ToInt32(SqlManager.GetScalarCommandResult(sqlText, parameters2)) > 0)
						{
							returnValue = ReturnValue.RecordNotUnique;
						}
					}
				}
				return returnValue;
			}
		}

		#endregion Propterys

		#endregion Interface IBasicItem zone ...
	}
}
