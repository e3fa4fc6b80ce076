/*
 * Holds one T_DEPARTMENT row, made of a title, a default person and a hidden flag, and exposes it
 * as an IBasicItem for lists and grids. ValidationResult requires a title and a person, then
 * queries the table to make sure no other department uses the same title.
 */
using System;
using System.Data;
using Postbook.Data;

namespace Postbook.Definitions
{
	public class DepartmentItem : IBasicItem
	{
		#region Members
		
		private int departmentID;
		private string title;
		private int personID;
		private bool hidden;
		
		#endregion
		
		#region Properties
		
		public int DepartmentID
		{
			get {return departmentID;}
			set {departmentID = value;}
		}
		public string Title
		{
			get {return title;}
			set {title = value;}
		}
		public int PersonID
		{
			get {return this.personID;}
			set {this.personID = value;}
		}
		public bool Hidden
		{
			get {return this.hidden;}
			set {this.hidden = value;}
		}
		
		#endregion
		
		#region IBasicItem Members
		
		// Properties
		
		public string ID
		{
			get { return Convert.ToString(this.DepartmentID); }
		}
		
		/// <summary>
		/// Same truncation as CategoryItem.DisplayString, driven by the DisplayStringLengthMax
		/// setting, which is read on each call.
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
		
		#region Additional Properties For WPF DataGrids & ListViews
		
		/// <summary>
		/// Loads the default person on every read to get its display string.
		/// </summary>
		public string DefaultPersonDisplayString
		{
			get
			{
				return PersonDB.Open(this.personID).DisplayString;
			}
		}
		
		#endregion

		#region Validation
		
		/// <summary>
		/// Hidden plays no part in the check. A missing title or a PersonID of 0 returns
		/// RequiredFieldEmpty without a query. Otherwise, a title already used by a row with
		/// another DEPARTMENTID gives RecordNotUnique.
		/// </summary>
		public ReturnValue ValidationResult
		{
			get
			{
				ReturnValue rv = ReturnValue.NoError;
				if (string.IsNullOrEmpty(title) || personID == 0)
				{
					rv = ReturnValue.RequiredFieldEmpty;
				}
				else
				{
					// Command-Parameter-Liste aufbauen
					var commandParameterList = new System.Collections.Generic.List<CommandParameter>();
					
					// SQL-Statement kreieren
					string commandText = "SELECT COUNT(1) AS ANZAHL FROM T_DEPARTMENT WHERE DEPARTMENTID <> @PARAM01 AND TITLE = @PARAM02";
					
					// SELECT-Command-Parameter einfuegen
					commandParameterList.Add(new CommandParameter("@PARAM01", DbType.Int32, this.departmentID));
					commandParameterList.Add(new CommandParameter("@PARAM02", DbType.String, this.title));
					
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
		
		public DepartmentItem()
		{
			this.hidden = false;
		}
		
		#endregion
	}
}
