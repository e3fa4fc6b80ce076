// Stand-in for the ADODB and ADOX COM libraries (ADO, ADO Extensions; not served by NuGet here): only what
// Common.MSJetCreateView calls. The connection goes through System.Data.OleDb; a view is made with Jet's CREATE VIEW.
using System.Data;
using System.Data.OleDb;

namespace ADODB
{
    public enum ConnectOptionEnum { adConnectUnspecified = -1 }

    public enum ObjectStateEnum { adStateClosed = 0, adStateOpen = 1 }

    public class Connection
    {
        internal OleDbConnection DbConnection;

        public int State => DbConnection?.State == ConnectionState.Open ? (int)ObjectStateEnum.adStateOpen : (int)ObjectStateEnum.adStateClosed;

        public void Open(string ConnectionString, string UserID, string Password, int Options)
        {
            DbConnection = new OleDbConnection(ConnectionString);
            DbConnection.Open();
        }

        public void Close() => DbConnection.Close();
    }

    public class Command
    {
        public string CommandText { get; set; }
    }
}

namespace ADOX
{
    public class Catalog
    {
        public object ActiveConnection { get; set; }

        public Views Views => new Views(this);
    }

    public class Views
    {
        private readonly Catalog catalog;

        internal Views(Catalog catalog) => this.catalog = catalog;

        public void Append(string Name, object Command)
        {
            var connection = ((ADODB.Connection)catalog.ActiveConnection).DbConnection;
            using (var command = new OleDbCommand($"CREATE VIEW [{Name}] AS {((ADODB.Command)Command).CommandText}", connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
