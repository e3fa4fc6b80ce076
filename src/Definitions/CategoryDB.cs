/*
 * Persists categories in T_CATEGORY. CategoryItem holds one row with a title, a code and a numeric
 * priority, and CategoryDB inserts, loads, updates, deletes, lists and counts these rows.
 * ValidationResult runs a duplicate check against the database and gates AddNew and Update. Delete
 * first refuses while mails with status 1, 2 or 3 still reference the category. GetItems reads the
 * category IDs in title order and then loads each row through Open.
 */
using System;
using System.Data;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Definitions
{
	public class CategoryItem : IBasicItem
	{
		#region Members
		
		private int categoryID;
		private string title;
		private string categoryCode;
		private short priority;
		
		#endregion
		
		#region Properties
		
		public int CategoryID
		{
			get {return categoryID;}
			set {categoryID = value;}
		}
		public string Title
		{
			get {return title;}
			set {title = value;}
		}
		public string CategoryCode
		{
			get {return categoryCode;}
			set {categoryCode = value;}
		}
		public short Priority
		{
			get {return priority;}
			set {priority = value;}
		}
		/// <summary>
		/// Maps priorities 1 to 5 to German labels running from very high to very low; any other
		/// value, 0 included, gives an empty string.
		/// </summary>
		public string PriorityTitle
		{
			get
			{
				string rv = string.Empty;
				switch (priority)
				{
					case 1:
						rv = "1 - sehr hoch";
						break;
					case 2:
						rv = "2 - hoch";
						break;
					case 3:
						rv = "3 - normal";
						break;
					case 4:
						rv = "4 - niedrig";
						break;
					case 5:
						rv = "5 - sehr niedrig";
						break;
				}
				return rv;
			}
		}
		#endregion
		
		#region IBasicItem Members
		
		// Properties
		
		public string ID
		{
			get { return Convert.ToString(this.CategoryID); }
		}
		
		/// <summary>
		/// Shortens titles longer than the DisplayStringLengthMax app setting to exactly that
		/// length, ellipsis included. With a setting of 20, a 25-character title becomes its first
		/// 17 characters plus "...". The setting is read from configuration on every call.
		/// </summary>
		public string DisplayString
		{
			get
			{
				// Texteintrag holen
				string displayString = this.title;
				
				// Laenge auf den konfigurierten Maximalwert reduzieren
				if (displayString.Length > Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
				{
					displayString = displayString.Substring(0, (Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3)) + "...";
				}
				
				return displayString;
			}
		}
		
		#endregion
		
		#region Validation
		
		/// <summary>
		/// Required fields are checked first, without touching the database; only when all are
		/// present does each read run a COUNT query. A clash on either the title or the code with
		/// another row is enough for RecordNotUnique.
		/// </summary>
		public ReturnValue ValidationResult
		{
			get
			{
				ReturnValue rv = ReturnValue.NoError;
				if (string.IsNullOrEmpty(this.title) || string.IsNullOrEmpty(this.categoryCode) || this.priority == 0)
				{
					rv = ReturnValue.RequiredFieldEmpty;
				}
				else
				{
					// Command-Parameter-Liste aufbauen
					var commandParameterList = new System.Collections.Generic.List<CommandParameter>();
					
					// SQL-Statement kreieren
					string commandText = "SELECT COUNT(1) AS ANZAHL FROM T_CATEGORY WHERE CATEGORYID <> @PARAM01 AND (TITLE = @PARAM02 OR CATEGORYCODE = @PARAM03)";
					
					// SELECT-Command-Parameter einfuegen
					commandParameterList.Add(new CommandParameter("@PARAM01", DbType.Int32, this.categoryID));
					// The CATEGORYID <> @PARAM01 clause keeps an existing category from matching
					// itself on Update. A new item still has ID 0, so it is checked against every
					// row whose ID differs from 0.
					commandParameterList.Add(new CommandParameter("@PARAM02", DbType.String, this.title));
					commandParameterList.Add(new CommandParameter("@PARAM03", DbType.String, this.categoryCode));
					
					// Duplikat-Pruefung
					if (Convert.ToInt32(SqlManager.GetScalarCommandResult(commandText, commandParameterList)) > 0)
					{
						rv = ReturnValue.RecordNotUnique;
					}
				}
				return rv;
			}
		}
		
		#endregion
		
		#region Constructors
		
		public CategoryItem()
		{
		}
		
		#endregion
	}
	
	public static class CategoryDB
	{
		/// <summary>
		/// Validation, including its duplicate query, runs before the try block, so a database
		/// error there is not turned into UndefinedError. The new row's ID is not written back to
		/// Item.
		/// </summary>
		public static ReturnValue AddNew(CategoryItem Item)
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
				string commandText = "INSERT INTO T_CATEGORY (" +
															"TITLE, " +
															"CATEGORYCODE, " +
															"PRIORITY" +
															") VALUES (" +
															"@PARAM01, " + 
															"@PARAM02, " + 
															"@PARAM03" + 
															")";
				
				// INSERT-Command-Parameter einfuegen
				commandParameterList.Add(new CommandParameter("@PARAM01", DbType.String, Item.Title));
				commandParameterList.Add(new CommandParameter("@PARAM02", DbType.String, Item.CategoryCode));
				commandParameterList.Add(new CommandParameter("@PARAM03", DbType.Int16, Item.Priority));
				
				#endregion
				
				// Only exactly one inserted row counts as success; any other count goes through
				// the throw into UndefinedError.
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
		/// Returns null for ID 0, a missing row or any read error.
		/// </summary>
		public static CategoryItem Open(int CategoryID)
		{
			try
			{
				// Parameter pruefen
				if (CategoryID == 0)
				{
					throw new Exception();
				}
				
				#region SQL Select-Statement
				
				// Command-Parameter-Liste aufbauen
				var commandParameterList = new System.Collections.Generic.List<CommandParameter>();
				
				// SQL-Statement kreieren
				string commandText = "SELECT * FROM T_CATEGORY WHERE CATEGORYID = @PARAM01";
				
				// SELECT-Command-Parameter einfuegen
				commandParameterList.Add(new CommandParameter("@PARAM01", DbType.Int32, CategoryID));
				
				#endregion
				
				// DataReader anfordern
				using (DbDataReader dataReader = SqlManager.GetDataReader(commandText, commandParameterList))
				
				// DataReader pruefen
				if (dataReader.HasRows)
				{
					// Datensatz lesen
					dataReader.Read();
					
					// Newestes Element kreieren
					CategoryItem returnItem = new CategoryItem();
					
					// Newestes Element fuellen
					returnItem.CategoryID = Convert.ToInt32(dataReader["CATEGORYID"]);
					// ToString turns a NULL column into an empty string rather than null.
					returnItem.Title = dataReader["TITLE"].ToString();
					returnItem.CategoryCode = dataReader["CATEGORYCODE"].ToString();
					returnItem.Priority = Convert.ToInt16(dataReader["PRIORITY"]);
					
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
		/// Uses the same validation gate as AddNew. The row is matched by CategoryID, and a missing
		/// match leads to UndefinedError.
		/// </summary>
		public static ReturnValue Update(CategoryItem Item)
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
				string commandText = "UPDATE T_CATEGORY SET " +
										 "TITLE = @PARAM01, " +
										 "CATEGORYCODE = @PARAM02, " +
										 "PRIORITY = @PARAM03" +
										 " WHERE CATEGORYID = @PARAM04";
				
				// UPDATE-Command-Parameter einfuegen
				commandParameterList.Add(new CommandParameter("@PARAM01", DbType.String, Item.Title));
				commandParameterList.Add(new CommandParameter("@PARAM02", DbType.String, Item.CategoryCode));
				commandParameterList.Add(new CommandParameter("@PARAM03", DbType.Int16, Item.Priority));
				commandParameterList.Add(new CommandParameter("@PARAM04", DbType.Int32, Item.CategoryID));
				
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
		/// Refuses with ProcessingDenied while any mail with status 1, 2 or 3 still uses the
		/// category; mails with other statuses do not block the delete. This count query runs
		/// before the try block, so its exceptions reach the caller.
		/// </summary>
		public static ReturnValue Delete(CategoryItem Item)
		{
			if (Item == null)
			{
				return ReturnValue.UndefinedError;
			}
			
			// Command-Parameter-Liste aufbauen
			var commandParameterList = new System.Collections.Generic.List<CommandParameter>();
			
			// SQL-Statement kreieren
			string commandText = "SELECT COUNT(1) AS ANZAHL FROM T_MAIL WHERE CATEGORYID = @PARAM01 AND (STATUSID = 1 OR STATUSID = 2 OR STATUSID = 3)";
			
			// SELECT-Command-Parameter einfuegen
			commandParameterList.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.CategoryID));
			
			// Pruefen ob es noch Dependencies auf diese Category gibt
			if (Convert.ToInt32(SqlManager.GetScalarCommandResult(commandText, commandParameterList)) > 0)
			{
				return ReturnValue.ProcessingDenied;
			}
			
			// SQL ausfuehren
			try
			{
				#region SQL Delete-Statement
				
				// Command-Parameter-Liste aufbauen
				var commandParameterList2 = new System.Collections.Generic.List<CommandParameter>();
				
				// SQL-Statement kreieren
				string commandText2 = "DELETE FROM T_CATEGORY WHERE CATEGORYID = @PARAM01";
				
				// DELETE-Command-Parameter einfuegen
				commandParameterList2.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.CategoryID));
				
				#endregion
				
				// Unlike CarbonCopyDB.Delete, this removes the row itself; success requires
				// exactly one deleted row.
				if (SqlManager.GetNonQueryCommandResult(commandText2, commandParameterList2) == 1)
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
		/// Reads only the IDs in title order and loads each one through Open, which costs one extra
		/// query per category. An ID that Open cannot load adds a null entry. An exception ends the
		/// loop, and whatever was collected so far is returned, possibly an empty list.
		/// </summary>
		public static System.Collections.Generic.List<IBasicItem> GetItems()
		{
			// Liste kreieren
			System.Collections.Generic.List<IBasicItem> Items = new System.Collections.Generic.List<IBasicItem>();
			
			try
			{
				// DataReader anfordern
				DbDataReader dataReader = SqlManager.GetDataReader("SELECT CATEGORYID FROM T_CATEGORY ORDER BY TITLE");
				
				// DataReader pruefen
				if (dataReader.HasRows)
				{
					while(dataReader.Read())
					{
						// Element holen
						IBasicItem c = CategoryDB.Open(Convert.ToInt32(dataReader["CATEGORYID"]));
						
						// Element zur Liste hinzufuegen
						Items.Add(c);
						
						// Element zuruecksetzen
						c = null;
					}
				}
				
				// DataReader schliessen
				dataReader.Close();
			}
			catch
			{
			}
			
			return Items;
		}
		
		/// <summary>
		/// A return of -1 signals a failed query, distinct from a real count of 0.
		/// </summary>
		public static int GetItemsCount()
		{
			int count = -1;
			
			try
			{
				// SQL-Statement kreieren
				string commandText = "SELECT COUNT(1) AS ANZAHL FROM T_CATEGORY";
				
				// Anzahl der Elemente holen
				count = Convert.ToInt32(SqlManager.GetScalarCommandResult(commandText));
			}
			catch
			{
			}
			
			return count;
		}
		
		/// <summary>
		/// Returns the highest CATEGORYID. The call is not wrapped in try, so query errors reach
		/// the caller.
		/// </summary>
		public static int GetLatestCategoryID()
		{
			// SQL-Statement kreieren
			string commandText = "SELECT MAX(CATEGORYID) AS MAXIMUM FROM T_CATEGORY";
			
			return Convert.ToInt32(SqlManager.GetScalarCommandResult(commandText));
		}
	}
}
