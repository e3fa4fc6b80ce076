using System;
using System.Data;
using System.Data.Common;
using Xunit;

namespace Postbook.Tests
{
    /// <summary>The SQL Server replacement, through plain ADO.NET and the kind of T-SQL the program sends.</summary>
    public class SqlServerTests : IClassFixture<SqlServerFixture>
    {
        readonly DbProviderFactory factory = DbProviderFactories.GetFactory("System.Data.SqlClient");
        readonly SqlServerFixture fixture;

        public SqlServerTests(SqlServerFixture fixture)
        {
            this.fixture = fixture;
            Execute("DROP TABLE IF EXISTS T_NOTE\r\nGO\r\nCREATE TABLE T_NOTE ([ID] int IDENTITY(1,1) PRIMARY KEY, LASTNAME nvarchar(50), FIRSTNAME nvarchar(50), ENTRYDATE datetime, DONE bit)", null);
            foreach (var (last, day) in new[] { ("Bauer", 3), ("Adler", 1), ("Cramer", 2) })
                Execute("INSERT INTO T_NOTE (LASTNAME, FIRSTNAME, ENTRYDATE, DONE) VALUES (@PARAM01, @PARAM02, @PARAM03, @PARAM04)", last, "Eva", new DateTime(2024, 3, day, 15, 30, 0), day == 2);
        }

        object Execute(string sql, params object[] values)
        {
            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = fixture.ConnectionString;
                connection.Open();
                DbCommand command = factory.CreateCommand();
                command.Connection = connection;
                command.CommandText = sql;
                for (int i = 0; values != null && i < values.Length; i++)
                {
                    DbParameter parameter = factory.CreateParameter();
                    parameter.ParameterName = "@PARAM0" + (i + 1);
                    parameter.DbType = values[i] is DateTime ? DbType.Date : values[i] is bool ? DbType.Boolean : DbType.String;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                using (DbDataReader reader = command.ExecuteReader())
                    return reader.Read() ? new object[] { reader[0], reader.FieldCount > 1 ? reader[1] : null, reader.FieldCount > 2 ? reader[2] : null } : null;
            }
        }

        [Fact]
        public void TopOrderedRowComesWithSqlServerTypes()
        {
            var row = (object[])Execute("SELECT A.ID, A.DONE, A.ENTRYDATE FROM (SELECT TOP (2) ID, DONE, ENTRYDATE FROM T_NOTE ORDER BY ENTRYDATE DESC) AS A ORDER BY A.ENTRYDATE");

            Assert.Equal(3, (int)row[0]);
            Assert.True((bool)row[1]);
            Assert.Equal(new DateTime(2024, 3, 2), (DateTime)row[2]);
        }

        [Fact]
        public void DayFilterAndStringConcatenation()
        {
            var row = (object[])Execute("SELECT COUNT(1), MAX(LASTNAME + ', ' + FIRSTNAME), MIN(RIGHT('0000' + CAST(ID AS nvarchar), 3)) FROM T_NOTE WHERE DATEDIFF(day, CONVERT(datetime, @PARAM01, 101), ENTRYDATE) >= 0", "3/2/2024");

            Assert.Equal(2, Convert.ToInt32(row[0]));
            Assert.Equal("Cramer, Eva", row[1]);
            Assert.Equal("001", row[2]);
        }
    }
}
