/*
 * Opens connections, builds commands and data adapters, and runs queries against one of three
 * ADO.NET providers (Odbc, OleDb or SqlClient), chosen by the Provider value. Each instance takes
 * its provider and connection string from local configuration unless a constructor overrides them,
 * and resolves a matching DbProviderFactory once, in the constructor. Commands are built from that
 * factory: for OleDb, `@PARAM` placeholders are rewritten to positional `?` markers, and
 * CommandParameter entries are copied onto provider parameters. The instance execute methods open
 * a fresh connection per call, close and dispose it, and swallow failures, returning -1 or null.
 * The static helpers build a default-configured instance per call and forward to those methods.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace Postbook.Data
{
	public class SqlManager
	{
		/// <summary>
		/// Field initializers run before any constructor body, so this configured provider is the
		/// default that the two-argument constructor then overwrites.
		/// </summary>
		private Provider provider = Configuration.LocalConfiguration.SqlManagerProvider;
		public Provider Provider
		{
			get { return provider; }
			set { provider = value; }
		}

		/// <summary>
		/// The stored string always goes through UnmaskConnectionString, here and in the setter, so
		/// an application data path placeholder is expanded before any connection uses it.
		/// </summary>
		private string connectionString = UnmaskConnectionString(Configuration.LocalConfiguration.SqlManagerConnectionString);
		public string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = UnmaskConnectionString(value); }
		}

		/// <summary>
		/// Assigned by each constructor from InvariantProviderName; it is not re-resolved when
		/// Provider is set later, so the factory and the Provider switches must be kept on the same
		/// provider for the casts in the data adapter methods to succeed.
		/// </summary>
		public DbProviderFactory ProviderFactory { get; set; }

		/// <summary>
		/// Maps the Provider value to the ADO.NET invariant name that DbProviderFactories looks up;
		/// a value outside the three cases yields an empty string.
		/// </summary>
		public string InvariantProviderName
		{
			get
			{
				string invariantProviderName = string.Empty;

				switch (this.Provider)
				{
					case Provider.Odbc:
						invariantProviderName = "System.Data.Odbc";
						break;

					case Provider.OleDb:
						invariantProviderName = "System.Data.OleDb";
						break;

					case Provider.SqlClient:
						invariantProviderName = "System.Data.SqlClient";
						break;
				}

				return invariantProviderName;
			}
		}

		/// <summary>
		/// Uses both the configured provider and the configured connection string.
		/// </summary>
		public SqlManager()
		{
			this.ProviderFactory = DbProviderFactories.GetFactory(this.InvariantProviderName);
		}

		public SqlManager(string ConnectionString)
		{
			// Only the connection string is overridden; the factory still follows the configured
			// provider.
			this.ConnectionString = ConnectionString;
			this.ProviderFactory = DbProviderFactories.GetFactory(this.InvariantProviderName);
		}

		public SqlManager(Provider Provider, string ConnectionString)
		{
			// Provider must be assigned before GetFactory, because InvariantProviderName reads it.
			this.Provider = Provider;
			this.ConnectionString = ConnectionString;
			this.ProviderFactory = DbProviderFactories.GetFactory(this.InvariantProviderName);
		}

		/// <summary>
		/// Close is skipped on connections that are not open, but Dispose runs in every case; a
		/// null Connection throws here, which is why callers check for null first.
		/// </summary>
		public void CloseConnection(ref DbConnection Connection)
		{
			if (Connection.State == ConnectionState.Open)
			{
				Connection.Close();
			}

			Connection.Dispose();
		}

		/// <summary>
		/// Odbc and SqlClient text passes through unchanged; OleDb binds parameters by position, so
		/// each named placeholder becomes `?` and the parameter list order must match the order of
		/// appearance.
		/// </summary>
		public void ConvertCommandText(ref string CommandText)
		{
			switch (this.Provider)
			{
				case Provider.Odbc:
				case Provider.SqlClient:
					break;

				case Provider.OleDb:
					// Each pass searches again from the start and removes one placeholder; the
					// loop ends because the inserted `?` can never match `@PARAM`. Names not
					// starting with `@PARAM`, such as `@id`, are left as they are.
					while (CommandText.IndexOf("@PARAM", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						int paramIndex = CommandText.IndexOf("@PARAM", StringComparison.OrdinalIgnoreCase);
						// The 6 skips the six characters of `@PARAM` itself; the scan then
						// consumes the letters, digits and underscores that finish the name.
						int paramEnd = paramIndex + 6;
						while (paramEnd < CommandText.Length && (char.IsLetterOrDigit(CommandText[paramEnd]) || CommandText[paramEnd] == '_'))
						{
							paramEnd++;
						}
						// For "a=@PARAM1 AND b=@param_b", the first pass gives "a=? AND
						// b=@param_b" and the second gives "a=? AND b=?".
						CommandText = CommandText.Substring(0, paramIndex) + "?" + CommandText.Substring(paramEnd);
					}
					break;
			}
		}

		/// <summary>
		/// Returns a bare command with no text conversion, no connection and no parameters.
		/// </summary>
		public DbCommand GetNewCommand()
		{
			return this.ProviderFactory.CreateCommand();
		}

		public DbCommand GetNewCommand(string CommandText)
		{
			this.ConvertCommandText(ref CommandText);

			DbCommand command = this.ProviderFactory.CreateCommand();

			command.CommandText = CommandText;

			return command;
		}

		public DbCommand GetNewCommand(string CommandText, DbConnection Connection)
		{
			this.ConvertCommandText(ref CommandText);

			DbCommand command = this.ProviderFactory.CreateCommand();

			command.CommandText = CommandText;
			command.Connection = Connection;

			return command;
		}

		/// <summary>
		/// Each CommandParameter is copied into a new parameter created by the command itself, so
		/// it has the provider's concrete type; only the name, DbType and Value are carried over. A
		/// null list throws at the foreach.
		/// </summary>
		public DbCommand GetNewCommand(string CommandText, List<CommandParameter> CommandParameters)
		{
			this.ConvertCommandText(ref CommandText);

			DbCommand command = this.ProviderFactory.CreateCommand();
			command.CommandText = CommandText;

			foreach (CommandParameter commandParameter in CommandParameters)
			{
				DbParameter commandParameterClone = command.CreateParameter();
				commandParameterClone.ParameterName = commandParameter.ParameterName;
				commandParameterClone.DbType = commandParameter.DbType;
				commandParameterClone.Value = commandParameter.Value;
				command.Parameters.Add(commandParameterClone);
			}

			return command;
		}

		public DbCommand GetNewCommand(string CommandText, List<CommandParameter> CommandParameters, DbConnection Connection)
		{
			this.ConvertCommandText(ref CommandText);

			DbCommand command = this.ProviderFactory.CreateCommand();
			command.CommandText = CommandText;
			command.Connection = Connection;

			foreach (CommandParameter commandParameter in CommandParameters)
			{
				DbParameter commandParameterClone = command.CreateParameter();
				commandParameterClone.ParameterName = commandParameter.ParameterName;
				commandParameterClone.DbType = commandParameter.DbType;
				commandParameterClone.Value = commandParameter.Value;
				command.Parameters.Add(commandParameterClone);
			}

			return command;
		}

		/// <summary>
		/// Any failure, such as a malformed connection string rejected by the setter, yields null
		/// rather than an exception; the returned connection is not opened.
		/// </summary>
		public DbConnection GetNewConnection()
		{
			try
			{
				DbConnection connection = this.ProviderFactory.CreateConnection();
				connection.ConnectionString = this.ConnectionString;

				return connection;
			}
			catch
			{
				return null;
			}
		}

		public DbDataAdapter GetNewDataAdapter(string CommandText, DbConnection Connection)
		{
			DbDataAdapter dataAdapter = null;

			if (!string.IsNullOrEmpty(CommandText) && (Connection != null))
			{
				switch (this.Provider)
				{
					case Provider.Odbc:
						dataAdapter = new OdbcDataAdapter(CommandText, (OdbcConnection)Connection);
						break;

					case Provider.OleDb:
						dataAdapter = new OleDbDataAdapter(CommandText, (OleDbConnection)Connection);
						break;

					case Provider.SqlClient:
						dataAdapter = new SqlDataAdapter(CommandText, (SqlConnection)Connection);
						break;
				}
			}

			return dataAdapter;
		}

		/// <summary>
		/// Builds the converted, parameterised command and then wraps it in the provider's adapter,
		/// whose SelectCommand it becomes; it returns null under the same conditions as the
		/// two-argument overload.
		/// </summary>
		public DbDataAdapter GetNewDataAdapter(string CommandText, List<CommandParameter> CommandParameters, DbConnection Connection)
		{
			DbDataAdapter dataAdapter = null;

			if (!string.IsNullOrEmpty(CommandText) && (Connection != null))
			{
				this.ConvertCommandText(ref CommandText);

				DbCommand command = this.ProviderFactory.CreateCommand();

				command.CommandText = CommandText;
				command.Connection = Connection;

				foreach (CommandParameter commandParameter in CommandParameters)
				{
					DbParameter commandParameterClone = command.CreateParameter();
					commandParameterClone.ParameterName = commandParameter.ParameterName;
					commandParameterClone.DbType = commandParameter.DbType;
					commandParameterClone.Value = commandParameter.Value;
					command.Parameters.Add(commandParameterClone);
				}

				switch (this.Provider)
				{
					case Provider.Odbc:
						dataAdapter = new OdbcDataAdapter((OdbcCommand)command);
						break;

					case Provider.OleDb:
						dataAdapter = new OleDbDataAdapter((OleDbCommand)command);
						break;

					case Provider.SqlClient:
						dataAdapter = new SqlDataAdapter((SqlCommand)command);
						break;
				}
			}

			return dataAdapter;
		}

		/// <summary>
		/// No null check is made; the Provider switch picks the cast, so Command must come from the
		/// same provider.
		/// </summary>
		public DbDataAdapter GetNewDataAdapter(DbCommand Command)
		{
			DbDataAdapter dataAdapter = null;

			switch (this.Provider)
			{
				case Provider.Odbc:
					dataAdapter = new OdbcDataAdapter((OdbcCommand)Command);
					break;

				case Provider.OleDb:
					dataAdapter = new OleDbDataAdapter((OleDbCommand)Command);
					break;

				case Provider.SqlClient:
					dataAdapter = new SqlDataAdapter((SqlCommand)Command);
					break;
			}

			return dataAdapter;
		}

		/// <summary>
		/// Returns the count from ExecuteNonQuery, or -1 when the text is empty or any step fails.
		/// A failure and a statement that itself reports -1 therefore look the same.
		/// </summary>
		public int GetNewNonQueryCommandResult(string CommandText)
		{
			int returnValue = -1;

			if (!string.IsNullOrEmpty(CommandText))
			{
				this.ConvertCommandText(ref CommandText);

				DbConnection connection = this.GetNewConnection();
				DbCommand command = this.ProviderFactory.CreateCommand();
				command.CommandText = CommandText;
				command.Connection = connection;

				try
				{
					// If GetNewConnection returned null, this throws inside the try, and the catch
					// below then skips closing.
					connection.Open();
					returnValue = command.ExecuteNonQuery();
					this.CloseConnection(ref connection);
				}
				catch
				{
					// Null here means GetNewConnection failed, so there is nothing to close.
					if (connection != null)
					{
						this.CloseConnection(ref connection);
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Same flow as the one-argument overload, with the parameters copied before the connection
		/// is opened.
		/// </summary>
		public int GetNewNonQueryCommandResult(string CommandText, List<CommandParameter> CommandParameters)
		{
			int returnValue = -1;

			if (!string.IsNullOrEmpty(CommandText))
			{
				this.ConvertCommandText(ref CommandText);

				DbConnection connection = this.GetNewConnection();
				DbCommand command = this.ProviderFactory.CreateCommand();
				command.CommandText = CommandText;
				command.Connection = connection;

				foreach (CommandParameter commandParameter in CommandParameters)
				{
					DbParameter commandParameterClone = command.CreateParameter();
					commandParameterClone.ParameterName = commandParameter.ParameterName;
					commandParameterClone.DbType = commandParameter.DbType;
					commandParameterClone.Value = commandParameter.Value;
					command.Parameters.Add(commandParameterClone);
				}

				try
				{
					connection.Open();
					returnValue = command.ExecuteNonQuery();
					this.CloseConnection(ref connection);
				}
				catch
				{
					if (connection != null)
					{
						this.CloseConnection(ref connection);
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Returns null for empty text or any failure, which callers cannot tell apart from a query
		/// whose ExecuteScalar result is null.
		/// </summary>
		public object GetNewScalarCommandResult(string CommandText)
		{
			object returnValue = null;

			if (!string.IsNullOrEmpty(CommandText))
			{
				this.ConvertCommandText(ref CommandText);

				DbConnection connection = this.GetNewConnection();
				DbCommand command = this.ProviderFactory.CreateCommand();
				command.CommandText = CommandText;
				command.Connection = connection;

				try
				{
					connection.Open();
					returnValue = command.ExecuteScalar();
					this.CloseConnection(ref connection);
				}
				catch
				{
					if (connection != null)
					{
						this.CloseConnection(ref connection);
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Same as the one-argument scalar overload, with CommandParameter values bound to the
		/// command first.
		/// </summary>
		public object GetNewScalarCommandResult(string CommandText, List<CommandParameter> CommandParameters)
		{
			object returnValue = null;

			if (!string.IsNullOrEmpty(CommandText))
			{
				this.ConvertCommandText(ref CommandText);

				DbConnection connection = this.GetNewConnection();
				DbCommand command = this.ProviderFactory.CreateCommand();
				command.CommandText = CommandText;
				command.Connection = connection;

				foreach (CommandParameter commandParameter in CommandParameters)
				{
					DbParameter commandParameterClone = command.CreateParameter();
					commandParameterClone.ParameterName = commandParameter.ParameterName;
					commandParameterClone.DbType = commandParameter.DbType;
					commandParameterClone.Value = commandParameter.Value;
					command.Parameters.Add(commandParameterClone);
				}

				try
				{
					connection.Open();
					returnValue = command.ExecuteScalar();
					this.CloseConnection(ref connection);
				}
				catch
				{
					if (connection != null)
					{
						this.CloseConnection(ref connection);
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// With CommandType.StoredProcedure the text is the procedure name. It still passes through
		/// ConvertCommandText, and the result is the ExecuteNonQuery count, or -1 on empty text or
		/// failure.
		/// </summary>
		public int GetNewStoredProcedureExecutionResult(string CommandText)
		{
			int returnValue = -1;

			if (!string.IsNullOrEmpty(CommandText))
			{
				this.ConvertCommandText(ref CommandText);

				DbConnection connection = this.GetNewConnection();
				DbCommand command = this.ProviderFactory.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = CommandText;
				command.Connection = connection;

				try
				{
					connection.Open();
					returnValue = command.ExecuteNonQuery();
					this.CloseConnection(ref connection);
				}
				catch
				{
					if (connection != null)
					{
						this.CloseConnection(ref connection);
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Parameterised form of the stored procedure call; the parameters are bound by name for
		/// SqlClient and by position for the other providers.
		/// </summary>
		public int GetNewStoredProcedureExecutionResult(string CommandText, List<CommandParameter> CommandParameters)
		{
			int returnValue = -1;

			if (!string.IsNullOrEmpty(CommandText))
            {
                this.ConvertCommandText(ref CommandText);

                DbConnection connection = this.GetNewConnection();
				DbCommand command = this.ProviderFactory.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = CommandText;
				command.Connection = connection;

				foreach (CommandParameter commandParameter in CommandParameters)
				{
					DbParameter commandParameterClone = command.CreateParameter();
					commandParameterClone.ParameterName = commandParameter.ParameterName;
					commandParameterClone.DbType = commandParameter.DbType;
					commandParameterClone.Value = commandParameter.Value;
					command.Parameters.Add(commandParameterClone);
				}

				try
				{
					connection.Open();
					returnValue = command.ExecuteNonQuery();
					this.CloseConnection(ref connection);
				}
				catch
				{
					if (connection != null)
					{
						this.CloseConnection(ref connection);
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Same effect as the property setter, including unmasking.
		/// </summary>
		public void SetConnectionString(string ConnectionString)
		{
			this.ConnectionString = ConnectionString;
		}

		/// <summary>
		/// Returns 0 on success or -1 on any exception; the row count from Update is discarded, and
		/// neither ref argument is reassigned.
		/// </summary>
		public int UpdateDataAdapter(ref DbDataAdapter DataAdapter, ref DataTable DataTable)
		{
			int returnValue = -1;

			try
			{
				switch (this.Provider)
				{
					case Provider.Odbc:
						// Creating the builder attaches it to the adapter, so Update can generate
						// INSERT, UPDATE and DELETE commands from the adapter's SelectCommand; the
						// local variable itself is never read again.
						OdbcCommandBuilder commandBuilderOdbc = new OdbcCommandBuilder((OdbcDataAdapter)DataAdapter);
						((OdbcDataAdapter)DataAdapter).Update(DataTable);
						break;

					case Provider.OleDb:
						OleDbCommandBuilder commandBuilderOleDb = new OleDbCommandBuilder((OleDbDataAdapter)DataAdapter);
						((OleDbDataAdapter)DataAdapter).Update(DataTable);
						break;

					case Provider.SqlClient:
						SqlCommandBuilder commandBuilderSqlClient = new SqlCommandBuilder((SqlDataAdapter)DataAdapter);
						((SqlDataAdapter)DataAdapter).Update(DataTable);
						break;
				}

				returnValue = 0;
			}
			catch
			{
			}

			return returnValue;
		}

		/// <summary>
		/// Returns true only if a connection built from the configured settings opens. A null
		/// connection makes Open throw, which is caught and reported as false.
		/// </summary>
		public static bool ConnectionValid()
		{
			bool returnValue = true;

			SqlManager sqlLoader = new SqlManager();
			DbConnection connection = sqlLoader.GetNewConnection();

			try
			{
				connection.Open();
				sqlLoader.CloseConnection(ref connection);
			}
			catch
			{
				returnValue = false;

				if (connection != null)
				{
					sqlLoader.CloseConnection(ref connection);
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Tests the given connection string with the configured provider.
		/// </summary>
		public static bool ConnectionValid(string ConnectionString)
		{
			bool returnValue = true;

			SqlManager sqlLoader = new SqlManager(ConnectionString);
			DbConnection connection = sqlLoader.GetNewConnection();

			try
			{
				connection.Open();
				sqlLoader.CloseConnection(ref connection);
			}
			catch
			{
				returnValue = false;

				if (connection != null)
				{
					sqlLoader.CloseConnection(ref connection);
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Tests the given provider and connection string together.
		/// </summary>
		public static bool ConnectionValid(Provider Provider, string ConnectionString)
		{
			bool returnValue = true;

			SqlManager sqlLoader = new SqlManager(Provider, ConnectionString);
			DbConnection connection = sqlLoader.GetNewConnection();

			try
			{
				connection.Open();
				sqlLoader.CloseConnection(ref connection);
			}
			catch
			{
				returnValue = false;

				if (connection != null)
				{
					sqlLoader.CloseConnection(ref connection);
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Returns an unopened connection, or null when it cannot be created; the caller owns it
		/// and must close it, for example through CloseConnection.
		/// </summary>
		public static DbConnection GetConnection()
		{
			SqlManager sqlLoader = new SqlManager();
			return sqlLoader.GetNewConnection();
		}

		public static DbConnection GetConnection(string ConnectionString)
		{
			SqlManager sqlLoader = new SqlManager(ConnectionString);
			return sqlLoader.GetNewConnection();
		}

		public static DbConnection GetConnection(Provider Provider, string ConnectionString)
		{
			SqlManager sqlLoader = new SqlManager(Provider, ConnectionString);
			return sqlLoader.GetNewConnection();
		}

		/// <summary>
		/// CommandBehavior.CloseConnection ties the connection to the reader, so the caller must
		/// close or dispose the returned reader to release it. Empty text or any failure yields
		/// null.
		/// </summary>
		public static DbDataReader GetDataReader(string CommandText)
		{
			DbDataReader dataReader = null;

			if (!string.IsNullOrEmpty(CommandText))
			{
				SqlManager sqlLoader = new SqlManager();
				DbConnection connection = sqlLoader.GetNewConnection();

				try
				{
					connection.Open();
					dataReader = sqlLoader.GetNewCommand(CommandText, connection).ExecuteReader(CommandBehavior.CloseConnection);
				}
				catch
				{
					if (connection != null)
					{
						sqlLoader.CloseConnection(ref connection);
					}
				}
			}

			return dataReader;
		}

		/// <summary>
		/// Parameterised form; OleDb placeholders are converted inside GetNewCommand.
		/// </summary>
		public static DbDataReader GetDataReader(string CommandText, List<CommandParameter> CommandParameters)
		{
			DbDataReader dataReader = null;

			if (!string.IsNullOrEmpty(CommandText))
			{
				SqlManager sqlLoader = new SqlManager();
				DbConnection connection = sqlLoader.GetNewConnection();

				try
				{
					connection.Open();
					dataReader = sqlLoader.GetNewCommand(CommandText, CommandParameters, connection).ExecuteReader(CommandBehavior.CloseConnection);
				}
				catch
				{
					if (connection != null)
					{
						sqlLoader.CloseConnection(ref connection);
					}
				}
			}

			return dataReader;
		}

		/// <summary>
		/// Empty text gives an empty table. Unlike the other helpers, a failure is rethrown after
		/// the connection is closed, so callers see the exception.
		/// </summary>
		public static DataTable GetDataTable(string CommandText)
		{
			DataTable dataTable = new DataTable();

			if (!string.IsNullOrEmpty(CommandText))
			{
				SqlManager sqlLoader = new SqlManager();
				DbConnection connection = sqlLoader.GetNewConnection();

				try
				{
					connection.Open();
					dataTable.Load(sqlLoader.GetNewCommand(CommandText, connection).ExecuteReader(CommandBehavior.CloseConnection));
				}
				catch
				{
					if (connection != null)
					{
						sqlLoader.CloseConnection(ref connection);
					}

					throw;
				}
			}

			return dataTable;
		}

		/// <summary>
		/// Parameterised form of GetDataTable; it rethrows failures in the same way.
		/// </summary>
		public static DataTable GetDataTable(string CommandText, List<CommandParameter> CommandParameters)
		{
			DataTable dataTable = new DataTable();

			if (!string.IsNullOrEmpty(CommandText))
			{
				SqlManager sqlLoader = new SqlManager();
				DbConnection connection = sqlLoader.GetNewConnection();

				try
				{
					connection.Open();
					dataTable.Load(sqlLoader.GetNewCommand(CommandText, CommandParameters, connection).ExecuteReader(CommandBehavior.CloseConnection));
				}
				catch
				{
					if (connection != null)
					{
						sqlLoader.CloseConnection(ref connection);
					}

					throw;
				}
			}

			return dataTable;
		}

		/// <summary>
		/// Returns the configured string after unmasking, not the raw configuration value.
		/// </summary>
		public static string GetDefaultConnectionString()
		{
			SqlManager sqlLoader = new SqlManager();
			return sqlLoader.ConnectionString;
		}

		/// <summary>
		/// Each static execution helper builds a new default-configured instance, so it always uses
		/// the configured provider and connection string.
		/// </summary>
		public static int GetNonQueryCommandResult(string CommandText)
		{
			SqlManager sqlLoader = new SqlManager();
			return sqlLoader.GetNewNonQueryCommandResult(CommandText);
		}

		public static int GetNonQueryCommandResult(string CommandText, List<CommandParameter> CommandParameters)
		{
			SqlManager sqlLoader = new SqlManager();
			return sqlLoader.GetNewNonQueryCommandResult(CommandText, CommandParameters);
		}

		public static object GetScalarCommandResult(string CommandText)
		{
			SqlManager sqlLoader = new SqlManager();
			return sqlLoader.GetNewScalarCommandResult(CommandText);
		}

		public static object GetScalarCommandResult(string CommandText, List<CommandParameter> CommandParameters)
		{
			SqlManager sqlLoader = new SqlManager();
			return sqlLoader.GetNewScalarCommandResult(CommandText, CommandParameters);
		}

		public static int GetStoredProcedureExecutionResult(string CommandText)
		{
			SqlManager sqlLoader = new SqlManager();
			return sqlLoader.GetNewStoredProcedureExecutionResult(CommandText);
		}

		public static int GetStoredProcedureExecutionResult(string CommandText, List<CommandParameter> CommandParameters)
		{
			SqlManager sqlLoader = new SqlManager();
			return sqlLoader.GetNewStoredProcedureExecutionResult(CommandText, CommandParameters);
		}

		/// <summary>
		/// Replaces the application data path, with a trailing backslash added, by the placeholder.
		/// For a path "C:\Data", "Source=C:\Data\pb.db" becomes
		/// "Source=%COMMON_APP_DATA_PATH%\pb.db". string.Replace is case-sensitive, so the path is
		/// only masked when its case matches exactly.
		/// </summary>
		public static string MaskConnectionString(string ConnectionString)
		{
			string connectionString = ConnectionString;

			string commonAppDataPath = Common.GetApplicationDataPath();
			// Adding the separator ensures the match stops at a folder boundary, and that the
			// backslash is restored through the placeholder's own trailing backslash.
			if (!commonAppDataPath.EndsWith(@"\"))
			{
				commonAppDataPath += @"\";
			}
			connectionString = connectionString.Replace(commonAppDataPath, "%COMMON_APP_DATA_PATH%" + @"\");

			return connectionString;
		}

		/// <summary>
		/// Reverses MaskConnectionString. A null string throws at Replace, so the ConnectionString
		/// setter cannot take null.
		/// </summary>
		public static string UnmaskConnectionString(string ConnectionString)
		{
			string connectionString = ConnectionString;

			string commonAppDataPath = Common.GetApplicationDataPath();
			if (!commonAppDataPath.EndsWith(@"\"))
			{
				commonAppDataPath += @"\";
			}
			// The form with a backslash must be replaced first: "%COMMON_APP_DATA_PATH%\pb.db"
			// becomes "C:\Data\pb.db", whereas replacing the bare placeholder first would give
			// "C:\Data\\pb.db".
			connectionString = connectionString.Replace("%COMMON_APP_DATA_PATH%" + @"\", commonAppDataPath);
			// Handles a placeholder with no backslash after it, so "%COMMON_APP_DATA_PATH%pb.db"
			// also becomes "C:\Data\pb.db".
			connectionString = connectionString.Replace("%COMMON_APP_DATA_PATH%", commonAppDataPath);

			return connectionString;
		}
	}
}
