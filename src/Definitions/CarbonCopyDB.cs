/*
 * Stores and loads carbon-copy records that link a mail to a person in T_CARBON_COPY, and moves
 * them to archived status in bulk. CarbonCopyItem holds one row, and its ValidationResult gates
 * AddNew and Update. Archive and Delete only change the status and time stamp before handing the
 * item to Update, so no method here removes a row. Each Open reads a single row into a fresh item.
 * The two GetAutoArchivingResult overloads build one UPDATE whose date filter depends on
 * LocalConfiguration.DatabaseType. The database methods turn failures into
 * ReturnValue.UndefinedError, null or -1 rather than exceptions.
 */
using System;
using System.Data;
using System.Data.Common;
using Postbook.Data;
using Postbook.Configuration;

namespace Postbook.Definitions
{
	/// <summary>
	/// One T_CARBON_COPY row held in memory; sorting goes by the recipient's display string, which
	/// is looked up again on every access.
	/// </summary>
	public class CarbonCopyItem : IComparable
	{
		#region Members
		
		private int carbonCopyID;
		private int mailID;
		private int personID;
		/// <summary>
		/// Nullable because the TIME_STAMP column may hold NULL; Open maps DBNull to null, and
		/// AddNew and Update pass null back.
		/// </summary>
		private DateTime? timeStamp;
		private short statusID;
		
		#endregion
		
		#region Properties
		
		public int CarbonCopyID
		{
			get {return carbonCopyID;}
			set {carbonCopyID = value;}
		}
		public int MailID
		{
			get {return mailID;}
			set {mailID = value;}
		}
		public int PersonID
		{
			get {return personID;}
			set {personID = value;}
		}
		public DateTime? TimeStamp
		{
			get {return timeStamp;}
			set {timeStamp = value;}
		}
		public short StatusID
		{
			get {return statusID;}
			set {statusID = value;}
		}
		
		#endregion

		#region IComparable Members

		/// <summary>
		/// Orders items by recipient display string, so every comparison performs two PersonDB.Open
		/// lookups. Anything that is not a CarbonCopyItem, null included, raises ArgumentException.
		/// </summary>
		public int CompareTo(object obj) 
		{
			if (obj is CarbonCopyItem) 
			{
				CarbonCopyItem temp = (CarbonCopyItem)obj;
				return this.RecipientDisplayString.CompareTo(temp.RecipientDisplayString);
			}
			throw new ArgumentException("Object is not CarbonCopyItem");
		}

		#endregion
		
		#region Constructors
		
		/// <summary>
		/// New items carry their creation time, so a caller that sets nothing else still stores a
		/// time stamp; Open overwrites it with the stored value or null.
		/// </summary>
		public CarbonCopyItem()
		{
			this.timeStamp = DateTime.Now;
		}
		
		#endregion
		
		#region Additional Properties For WPF DataGrids
		
		public string RecipientDisplayString
		{
			get
			{
				// Fetched afresh from the person table on every read, with no caching.
				return PersonDB.Open(this.personID).DisplayString;
			}
		}
		
		#endregion
		
		#region Validation
		
		/// <summary>
		/// Only checks that MailID, PersonID and StatusID are non-zero. CarbonCopyID is not checked
		/// because the insert leaves that column to the database, and no duplicate check against
		/// existing rows is made.
		/// </summary>
		public ReturnValue ValidationResult
		{
			get
			{
				ReturnValue rv = ReturnValue.NoError;
				if (mailID == 0 || personID == 0 || statusID == 0)
				{
					rv = ReturnValue.RequiredFieldEmpty;
				}
				return rv;
			}
		}
		
		#endregion
	}
	
	public static class CarbonCopyDB
	{
		/// <summary>
		/// Validation failures are returned before the database is touched. After that, any
		/// exception or an affected-row count other than exactly 1 becomes UndefinedError.
		/// Item.CarbonCopyID is not filled in from the new row.
		/// </summary>
		public static ReturnValue AddNew(CarbonCopyItem Item)
		{
			if (Item == null)
			{
				return ReturnValue.UndefinedError;
			}
			
			// Validation pruefen
			ReturnValue rv = Item.ValidationResult;
			if (rv != ReturnValue.NoError)
			{
				return rv;
			}
			
			// SQL ausfuehren
			try
			{
				#region SQL Insert-Statement
				
				// Command-Parameter-Liste aufbauen
				var commandParameterList = new System.Collections.Generic.List<CommandParameter>();
				
				// SQL-Statement kreieren
				string commandText = "INSERT INTO T_CARBON_COPY (" +
															"MAILID, " +
															"PERSONID, " +
															"TIME_STAMP, " +
															"STATUSID" +
															") VALUES (" +
															"@PARAM01, " + 
															"@PARAM02, " + 
															"@PARAM03, " + 
															"@PARAM04" + 
															")";
				
				// INSERT-Command-Parameter einfuegen
				commandParameterList.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailID));
				commandParameterList.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.PersonID));
				if (Item.TimeStamp != null)
				{
					// Rebuilding the DateTime drops the sub-second part, so 14:05:09.731 is stored
					// as 14:05:09; the rebuilt value's Kind is Unspecified.
					commandParameterList.Add(new CommandParameter("@PARAM03", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
				}
				else
				{
					commandParameterList.Add(new CommandParameter("@PARAM03", DbType.DateTime, null));
				}
				commandParameterList.Add(new CommandParameter("@PARAM04", DbType.Int16, Item.StatusID));
				
				#endregion
				
				if (SqlManager.GetNonQueryCommandResult(commandText, commandParameterList) == 1)
				{
					return ReturnValue.NoError;
				}
				else
				{
					// Throwing into the catch below is how a count of 0 or more than 1 becomes
					// UndefinedError.
					throw new Exception();
				}
			}
			catch
			{
				return ReturnValue.UndefinedError;
			}
		}
		
		/// <summary>
		/// Returns null, not an exception, for ID 0, a missing row or any read error.
		/// </summary>
		public static CarbonCopyItem Open(int CarbonCopyID)
		{
			try
			{
				// Parameter pruefen
				if (CarbonCopyID == 0)
				{
					throw new Exception();
				}
				
				#region SQL Select-Statement
				
				// Command-Parameter-Liste aufbauen
				var commandParameterList = new System.Collections.Generic.List<CommandParameter>();
				
				// SQL-Statement kreieren
				string commandText = "SELECT * FROM T_CARBON_COPY WHERE CARBON_COPYID = @PARAM01";
				
				// SELECT-Command-Parameter einfuegen
				commandParameterList.Add(new CommandParameter("@PARAM01", DbType.Int32, CarbonCopyID));
				
				#endregion
				
				// DataReader anfordern
				using (DbDataReader dataReader = SqlManager.GetDataReader(commandText, commandParameterList))
				
				// DataReader pruefen
				if (dataReader.HasRows)
				{
					// Datensatz lesen
					dataReader.Read();
					
					// Newestes Element kreieren
					CarbonCopyItem returnItem = new CarbonCopyItem();
					
					// Newestes Element fuellen
					returnItem.CarbonCopyID = Convert.ToInt32(dataReader["CARBON_COPYID"]);
					returnItem.MailID = Convert.ToInt32(dataReader["MAILID"]);
					returnItem.PersonID = Convert.ToInt32(dataReader["PERSONID"]);
					// The explicit null branch matters because the constructor preset TimeStamp to
					// DateTime.Now; without it, a NULL column would show up as the load time.
					if (dataReader["TIME_STAMP"] != DBNull.Value)
					{
						returnItem.TimeStamp = Convert.ToDateTime(dataReader["TIME_STAMP"]);
					}
					else
					{
						returnItem.TimeStamp = null;
					}
					returnItem.StatusID = Convert.ToInt16(dataReader["STATUSID"]);
					
					// DataReader schliessen
					dataReader.Close();
					
					// The using statement covers only the if statement, so the reader is disposed
					// on both the return path and the throw path.
					return returnItem;
				}
				else
				{
					throw new Exception();
				}
			}
			catch
			{
				return null;
			}
		}
		
		/// <summary>
		/// Looks up the copy of one mail sent to one person. When several rows match, only the
		/// first row returned by the database is read. Either ID being 0 yields null.
		/// </summary>
		public static CarbonCopyItem Open(int MailID, int PersonID)
		{
			try
			{
				// Parameter pruefen
				if (MailID == 0 || PersonID == 0)
				{
					throw new Exception();
				}
				
				#region SQL Select-Statement
				
				// Command-Parameter-Liste aufbauen
				var commandParameterList = new System.Collections.Generic.List<CommandParameter>();
				
				// SQL-Statement kreieren
				string commandText = "SELECT * FROM T_CARBON_COPY WHERE MAILID = @PARAM01 AND PERSONID = @PARAM02";
				
				// SELECT-Command-Parameter einfuegen
				commandParameterList.Add(new CommandParameter("@PARAM01", DbType.Int32, MailID));
				commandParameterList.Add(new CommandParameter("@PARAM02", DbType.Int32, PersonID));
				
				#endregion
				
				// DataReader anfordern
				using (DbDataReader dataReader = SqlManager.GetDataReader(commandText, commandParameterList))
				
				// DataReader pruefen
				if (dataReader.HasRows)
				{
					// Datensatz lesen
					dataReader.Read();
					
					// Newestes Element kreieren
					CarbonCopyItem returnItem = new CarbonCopyItem();
					
					// Newestes Element fuellen
					returnItem.CarbonCopyID = Convert.ToInt32(dataReader["CARBON_COPYID"]);
					returnItem.MailID = Convert.ToInt32(dataReader["MAILID"]);
					returnItem.PersonID = Convert.ToInt32(dataReader["PERSONID"]);
					if (dataReader["TIME_STAMP"] != DBNull.Value)
					{
						returnItem.TimeStamp = Convert.ToDateTime(dataReader["TIME_STAMP"]);
					}
					else
					{
						returnItem.TimeStamp = null;
					}
					returnItem.StatusID = Convert.ToInt16(dataReader["STATUSID"]);
					
					// DataReader schliessen
					dataReader.Close();
					
					return returnItem;
				}
				else
				{
					throw new Exception();
				}
			}
			catch
			{
				return null;
			}
		}
		
		/// <summary>
		/// Overwrites all four data columns of the row whose CARBON_COPYID equals
		/// Item.CarbonCopyID. An ID with no matching row updates 0 rows and yields UndefinedError.
		/// </summary>
		public static ReturnValue Update(CarbonCopyItem Item)
		{
			if (Item == null)
			{
				return ReturnValue.UndefinedError;
			}
			
			// Validation pruefen
			ReturnValue rv = Item.ValidationResult;
			if (rv != ReturnValue.NoError)
			{
				return rv;
			}
			
			// SQL ausfuehren
			try
			{
				#region SQL Update-Statement
				
				// Command-Parameter-Liste aufbauen
				var commandParameterList = new System.Collections.Generic.List<CommandParameter>();
				
				// SQL-Statement kreieren
				string commandText = "UPDATE T_CARBON_COPY SET " +
															"MAILID = @PARAM01, " +
															"PERSONID = @PARAM02, " +
															"TIME_STAMP = @PARAM03, " +
															"STATUSID = @PARAM04" +
															" WHERE CARBON_COPYID = @PARAM05";
				
				// UPDATE-Command-Parameter einfuegen
				commandParameterList.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailID));
				commandParameterList.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.PersonID));
				if (Item.TimeStamp != null)
				{
					// Same second-precision truncation as in AddNew.
					commandParameterList.Add(new CommandParameter("@PARAM03", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
				}
				else
				{
					commandParameterList.Add(new CommandParameter("@PARAM03", DbType.DateTime, null));
				}
				commandParameterList.Add(new CommandParameter("@PARAM04", DbType.Int16, Item.StatusID));
				commandParameterList.Add(new CommandParameter("@PARAM05", DbType.Int32, Item.CarbonCopyID));
				
				#endregion
				
				if (SqlManager.GetNonQueryCommandResult(commandText, commandParameterList) == 1)
				{
					return ReturnValue.NoError;
				}
				else
				{
					throw new Exception();
				}
			}
			catch
			{
				return ReturnValue.UndefinedError;
			}
		}
		
		/// <summary>
		/// Stamps the item with the current time and the archived status, then persists it through
		/// Update. The passed item keeps these new values even when Update fails.
		/// </summary>
		public static ReturnValue Archive(CarbonCopyItem Item)
		{
			try
			{
				// Parameter pruefen
				if (Item == null)
				{
					throw new Exception();
				}
				
				Item.TimeStamp = DateTime.Now;
				Item.StatusID = Convert.ToInt16(Postbook.Status.Archived);
				return Postbook.Definitions.CarbonCopyDB.Update(Item);
			}
			catch
			{
				return ReturnValue.UndefinedError;
			}
		}
		
		/// <summary>
		/// Marks the row as deleted by status only, through the same path as Archive; the row stays
		/// in T_CARBON_COPY.
		/// </summary>
		public static ReturnValue Delete(CarbonCopyItem Item)
		{
			try
			{
				// Parameter pruefen
				if (Item == null)
				{
					throw new Exception();
				}
				
				Item.TimeStamp = DateTime.Now;
				Item.StatusID = Convert.ToInt16(Postbook.Status.Deleted);
				return Postbook.Definitions.CarbonCopyDB.Update(Item);
			}
			catch
			{
				return ReturnValue.UndefinedError;
			}
		}
		
		public enum ListStatus : short
		{
			AllItems = 0,
			OnlineItems = 1,
			OfflineItems = 2,
			ArchivedItems = 3,
			DeletedItems = 4,
			OnlineAndArchivedItems = 5
		}
		
		/// <summary>
		/// Sets STATUSID to 3 on every carbon copy with a status below 3 whose mail's ENTRYDATE
		/// lies before now minus GlobalConfiguration.MonthsAutoArchiving months, across all
		/// persons. Returns the number of rows changed, or -1 when anything throws.
		/// </summary>
		public static int GetAutoArchivingResult()
		{
			int returnValue;
			
			try
			{
				#region SQL Update-Statement
				
				// Command-Parameter-Liste aufbauen
				var commandParameterList = new System.Collections.Generic.List<CommandParameter>();
				
				// SQL-Statement kreieren
				string commandText = "UPDATE T_CARBON_COPY SET STATUSID = 3";
				// The subquery's parenthesis is left open here; each database branch below appends
				// its date condition together with the closing parenthesis.
				commandText += " WHERE MAILID IN (SELECT MAILID FROM T_MAIL";
				
				// UPDATE-Command-Parameter einfuegen - Fallunterscheidung Datenbanktiyp
				string val;
				switch (LocalConfiguration.DatabaseType)
				{
					// Microsoft Jet 4.0 OLE-DB N/A
					case DatabaseType.MSAccess:
						// Jet receives the cut-off as a DateTime parameter, which includes the
						// time of day.
						commandText += " WHERE (ENTRYDATE < @PARAM01))";
						commandParameterList.Add(new CommandParameter("@PARAM01", DbType.DateTime, System.DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving)));
						break;
					
					// Microsoft SQL .NET Framework-Datenanbieter N/A
					case DatabaseType.MSSqlServer:
						// Builds the cut-off as month/day/year without zero padding, the order
						// that CONVERT style 101 reads. For example, a cut-off on day 5 of month 3
						// gives a val that starts with "3/5/", followed by the four-digit year.
						// DATEDIFF(day, cutoff, ENTRYDATE) < 0 then selects mails entered on a
						// calendar day before the cut-off day, whatever their time of day.
						val = System.DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Month.ToString() + "/" + System.DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Day.ToString() + "/" + System.DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Year.ToString();
						commandText += " WHERE (DATEDIFF(day, CONVERT(datetime, @PARAM01, 101), ENTRYDATE) < 0))";
						commandParameterList.Add(new CommandParameter("@PARAM01", DbType.String, val));
						break;
				}
				
				// UPDATE-Command-Parameter einfuegen - Archiving Status
				commandText += " AND (STATUSID < 3)";
				
				#endregion
				
				// The STATUSID < 3 filter sits outside the subquery and applies to the carbon-copy
				// rows. Rows already set to 3 or above are therefore not changed or counted again
				// on a repeat run.
				returnValue = SqlManager.GetNonQueryCommandResult(commandText, commandParameterList);
			}
			catch
			{
				returnValue = -1;
			}
			
			return returnValue;
		}

		/// <summary>
		/// Per-person variant: limits the mails to SUBTYPE 1 for Mode.Inbox or SUBTYPE 2 for
		/// Mode.Sent, and the carbon copies to those whose PERSONID equals PersonID. Returns the
		/// changed row count, or -1.
		/// </summary>
		public static int GetAutoArchivingResult(Mode Mode, int PersonID)
		{
			int returnValue;
			
			try
			{
				#region SQL Update-Statement
				
				// Command-Parameter-Liste aufbauen
				var commandParameterList = new System.Collections.Generic.List<CommandParameter>();
				
				// SQL-Statement kreieren
				string commandText = "UPDATE T_CARBON_COPY SET STATUSID = 3";
				if (Mode == Postbook.Definitions.Mode.Inbox)
				{
					commandText += " WHERE MAILID IN (SELECT MAILID FROM T_MAIL WHERE (SUBTYPE = 1)";
				}
				else if (Mode == Postbook.Definitions.Mode.Sent)
				{
					commandText += " WHERE MAILID IN (SELECT MAILID FROM T_MAIL WHERE (SUBTYPE = 2)";
				}
				
				// UPDATE-Command-Parameter einfuegen - Fallunterscheidung Datenbanktiyp
				string val;
				switch (LocalConfiguration.DatabaseType)
				{
					// Microsoft Jet 4.0 OLE-DB N/A
					case DatabaseType.MSAccess:
						// Here the date condition joins the SUBTYPE filter with AND and closes the
						// subquery. The PERSONID condition added later therefore applies to
						// T_CARBON_COPY, not to T_MAIL.
						commandText += " AND (ENTRYDATE < @PARAM01))";
						commandParameterList.Add(new CommandParameter("@PARAM01", DbType.DateTime, System.DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving)));
						break;
					
					// Microsoft SQL .NET Framework-Datenanbieter N/A
					case DatabaseType.MSSqlServer:
						val = System.DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Month.ToString() + "/" + System.DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Day.ToString() + "/" + System.DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Year.ToString();
						commandText += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM01, 101), ENTRYDATE) < 0))";
						commandParameterList.Add(new CommandParameter("@PARAM01", DbType.String, val));
						break;
				}
				
				// UPDATE-Command-Parameter einfuegen - Person
				commandText += " AND (PERSONID = @PARAM02)";
				commandParameterList.Add(new CommandParameter("@PARAM02", DbType.Int32, PersonID));
				
				// UPDATE-Command-Parameter einfuegen - Archiving Status
				commandText += " AND (STATUSID < 3)";
				
				#endregion
				
				returnValue = SqlManager.GetNonQueryCommandResult(commandText, commandParameterList);
			}
			catch
			{
				returnValue = -1;
			}
			
			return returnValue;
		}
	}
}
