/*
 * Exercises the DBAccess connection getters and DBFunctions against database files that
 * NewDatabase creates empty in the test component's data folder. A connection is obtained either
 * by path or by component, data category and file name. It can be for a given user, the standard
 * user or the admin, and each is registered in Globals.ConnectionManager under a generated or a
 * given key. DBFunctions objects are then opened from a path, user, key or connection and run
 * statements, readers, tables, data sets, single values and the data dictionary over a small Kunde
 * table. NewDatabase, Open and Texts are internal so the grid tests can build their databases and
 * compare rows the same way.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using Torderel.Framework.Data;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    /// <summary>D1 (connections) and D4 (queries) on the SQL Server stand-in.</summary>
    public class DbAccessTests
    {
        /// <summary>
        /// Ordered by Nr, so Anna, Bernd and Clara come in that order.
        /// </summary>
        private const string Kunden = "SELECT [Nr], [Name], [Betrag] FROM [Kunde] ORDER BY [Nr]";
        /// <summary>
        /// 250 numbers padded to ten digits, for example "0000000007", give a 2500-character text
        /// for Anna's Notiz.
        /// </summary>
        private static readonly string Lang = string.Concat(Enumerable.Range(0, 250).Select(i => i.ToString("D10")));

        [Fact]
        public void GetConnectionRegistersTheUsersConnectionUnderAGeneratedOrGivenKey()
        {
            using (TestHost host = new TestHost())
            {
                // With a file name the standard user is made from it without the extension, so
                // Abc.mdb gives D_A_ABC.
                string path = NewDatabase(host, "Abc.mdb");
                // By component the file goes without extension: the standard user is made from it.
                string lohn = NewDatabase(host, "Lohn");
                string c = TestHost.ComponentId, k1, k2, k3, k4, k5, k6;
                // The entries come in pairs, one handing out a generated key and one taking a
                // given key, for each of given user, standard user and admin, first by path and
                // then by component.
                ITorderelSqlConnection[] cons =
                {
                    DBAccess.GetConnection(path, "U1", out k1),
                    DBAccess.GetConnection(path, "U2", "g1"),
                    DBAccess.GetConnection(c, "Data", "Lohn", "U3", out k2),
                    DBAccess.GetConnection(c, "Data", "Lohn", "U4", "g2"),
                    DBAccess.GetConnectionStandardUser(path, out k3),
                    DBAccess.GetConnectionStandardUser(path, "g3"),
                    DBAccess.GetConnectionStandardUser(c, "Data", "Lohn", out k4),
                    DBAccess.GetConnectionStandardUser(c, "Data", "Lohn", "g4"),
                    DBAccess.GetConnectionAdmin(path, out k5),
                    DBAccess.GetConnectionAdmin(path, "g5"),
                    DBAccess.GetConnectionAdmin(c, "Data", "Lohn", out k6),
                    DBAccess.GetConnectionAdmin(c, "Data", "Lohn", "g6"),
                };
                string[] keys = { k1, "g1", k2, "g2", k3, "g3", k4, "g4", k5, "g5", k6, "g6" };
                // The six generated keys differ from each other and from the six given ones.
                Assert.Equal(12, keys.Distinct().Count());
                // Admin connections use D_PCDB_ADMIN whatever the database.
                Assert.Equal(new[] { "U1", "U2", "U3", "U4", "D_A_ABC", "D_A_ABC", "D_A_LOHN", "D_A_LOHN", "D_PCDB_ADMIN", "D_PCDB_ADMIN", "D_PCDB_ADMIN", "D_PCDB_ADMIN" },
                    cons.Select(User));
                for (int i = 0; i < cons.Length; i++)
                {
                    Assert.Same(cons[i], Globals.ConnectionManager.Get(keys[i]));
                    // i / 2 % 2 alternates every two entries: 0 and 1 give path, 2 and 3 give
                    // lohn, 4 and 5 path again, and so on.
                    Assert.Equal(i / 2 % 2 == 0 ? path : lohn, cons[i].DatabasePathName);
                    // Each connection must really open.
                    cons[i].Connection.Open();
                    cons[i].Connection.Close();
                }

                // A given key already in use is bound to the new connection.
                ITorderelSqlConnection again = DBAccess.GetConnectionStandardUser(lohn, "g5");
                // g5 belonged to an admin connection on Abc.mdb and now names a standard-user
                // connection on Lohn; g1 likewise moves from U2 to an admin connection.
                Assert.Same(again, Globals.ConnectionManager.Get("g5"));
                Assert.Equal("D_A_LOHN", User(again));
                Assert.Same(DBAccess.GetConnectionAdmin(c, "Data", "Lohn", "g1"), Globals.ConnectionManager.Get("g1"));
            }
        }

        [Fact]
        public void DBFunctionsOpensByPathUserKeyOrConnectionAndClosesReopensAndDisposes()
        {
            using (TestHost host = new TestHost())
            {
                string path = NewDatabase(host, "Abc.mdb"), key, adminKey;
                // Opened as the standard user, with a generated key that later finds the same
                // connection again.
                DBFunctions db = new DBFunctions(path, out key);
                DBFunctions[] others =
                {
                    new DBFunctions(path, "k1"),
                    new DBFunctions(path, "D_PCDB_ADMIN", out adminKey),
                    new DBFunctions(path, "D_PCDB_ADMIN", "k2"),
                    new DBFunctions(DBAccess.GetConnectionAdmin(path, "k3")),
                };
                // A path with a key also gives the standard user, while a user name passed as text
                // is used as given.
                Assert.Equal(new[] { "D_A_ABC", "D_PCDB_ADMIN", "D_PCDB_ADMIN", "D_PCDB_ADMIN" }, others.Select(o => User(o.Connection)));
                // The table is created through db so that all the others insert into it, one row
                // each, four rows in all.
                Assert.True(db.ExecuteStmt("CREATE TABLE [T] ([Nr] INT NULL)").OpSucceeded);
                foreach (DBFunctions other in others)
                {
                    Assert.True(other.CheckDBConnection().OpSucceeded);
                    Assert.True(other.ExecuteStmt("INSERT INTO [T] ([Nr]) VALUES (1)").OpSucceeded);
                    other.Dispose();
                }

                // After CloseConnection the check reports the closed state, yet the count query
                // still runs and the check passes afterwards, so a query opens the connection
                // again.
                Assert.True(db.CloseConnection().OpSucceeded);
                Result closed = db.CheckDBConnection();
                Assert.False(closed.OpSucceeded);
                Assert.Equal("CheckConnection: Error connection is closed.", closed.ErrMsg);
                Assert.Equal(4, Convert.ToInt32(db.GetResultScalar("SELECT COUNT(*) FROM [T]")));
                Assert.True(db.CheckDBConnection().OpSucceeded);

                DBFunctions byKey = new DBFunctions(key);
                // A DBFunctions built from the key shares db's connection object.
                Assert.Same(db.Connection, byKey.Connection);
                SqlConnection con = db.Connection.Connection;
                byKey.Dispose();
                // Disposing byKey closes the connection it shares with db, and byKey has no
                // connection afterwards.
                Assert.Equal(ConnectionState.Closed, con.State);
                Assert.Equal("CheckConnection: Error connection not set.", byKey.CheckDBConnection().ErrMsg);

                // For a missing file the constructor throws instead of returning a failed Result.
                DBFunctionsException missing = Assert.Throws<DBFunctionsException>(() => new DBFunctions(Path.Combine(host.Root, "Fehlt.mdb"), out key));
                Assert.Contains("Cannot open database", missing.Message);
            }
        }

        [Fact]
        public void QueriesGiveReadersTablesRowsAndValues()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = OpenKunden(host))
            {
                DataTable filled = new DataTable();
                using (SqlDataAdapter adapter = db.GetDataAdapter(Kunden))
                {
                    adapter.Fill(filled);
                }
                Assert.Equal(3, filled.Rows.Count);
                using (SqlDataReader reader = db.GetDataReader(Kunden))
                {
                    // Anna comes first because the query orders by Nr, and her Betrag is 10.5.
                    Assert.True(reader.Read());
                    Assert.Equal("Anna", reader.GetString(1));
                    Assert.Equal(10.5m, reader.GetDecimal(2));
                }
                // With CommandBehavior.CloseConnection, disposing the reader closes db's
                // connection, as the check below confirms; GetDataTable still works afterwards.
                using (SqlDataReader reader = db.GetDataReader(Kunden, CommandBehavior.CloseConnection))
                {
                    Assert.True(reader.Read());
                }
                Assert.False(db.CheckDBConnection().OpSucceeded);

                DataTable table = db.GetDataTable(Kunden);
                DataTable named = db.GetDataTable(Kunden, "Kunde");
                // Betrag keeps the column's two places, "10.50", and Bernd's NULL becomes an empty
                // text after the blank.
                Assert.Equal(new[] { "1 Anna 10.50", "2 Bernd ", "3 Clara 7.25" }, Texts(table));
                Assert.Equal("Kunde", named.TableName);
                DataSet ds = new DataSet();
                // The named table goes into a DataSet so that the overloads that look it up by
                // name or by index can find it.
                ds.Tables.Add(named);
                // The filter uses DataTable expression syntax; an empty filter returns every row.
                Assert.Equal(new[] { "3 Clara 7.25" }, Texts(db.GetDataRows("[Betrag] < 10", table)));
                Assert.Equal(2, db.GetDataRows("[Betrag] IS NOT NULL", ds, "Kunde").Length);
                Assert.Equal(3, db.GetDataRows("", ds, 0).Length);

                Assert.Equal(new[] { "Anna", "Bernd", "Clara" }, db.GetResultColumn("SELECT [Name] FROM [Kunde] ORDER BY [Nr]"));
                // The values come back as text, with NULL as an empty string.
                Assert.Equal(new[] { "2", "Bernd", "" }, db.GetResultRow("SELECT [Nr], [Name], [Betrag] FROM [Kunde] WHERE [Nr] = 2"));
                Assert.Equal(7.25m, db.GetResultScalar("SELECT [Betrag] FROM [Kunde] WHERE [Nr] = 3"));
                // The Notiz values of all rows are joined in order: Lang, nothing for Bernd's
                // NULL, then "kurz".
                Assert.Equal(Lang + "kurz", db.GetBLOBString("SELECT [Notiz] FROM [Kunde] ORDER BY [Nr]"));
                Assert.Equal(new[] { "Kunde" }, db.GetTableNames("dbo"));

                DBFunctionsException failed = Assert.Throws<DBFunctionsException>(() => db.GetDataTable("SELECT * FROM [Fehlt]"));
                // The message names the failing methods, the outermost first, and then the
                // server's error text.
                Assert.StartsWith("GetDataTable: GetDataReader: Invalid object name 'Fehlt'.", failed.Message);
            }
        }

        [Fact]
        public void DataSetsAndAddedTablesCarryThePrimaryKey()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = OpenKunden(host))
            {
                SqlDataAdapter adapter, named;
                DataSet[] sets =
                {
                    db.GetDataSet(Kunden),
                    db.GetDataSet(Kunden, "Kunde"),
                    db.GetDataSet(Kunden, out adapter),
                    db.GetDataSet(Kunden, "Kunde", out named),
                    db.GetDataSet(adapter),
                    db.GetDataSet("Kunde", named),
                };
                for (int i = 0; i < sets.Length; i++)
                {
                    // Even indexes were filled without a table name and hold "Table"; odd ones
                    // hold "Kunde". Every set carries Nr as its key.
                    DataTable table = sets[i].Tables[i % 2 == 0 ? "Table" : "Kunde"];
                    Assert.Equal(3, table.Rows.Count);
                    Assert.Equal("Nr", table.PrimaryKey.Single().ColumnName);
                }

                DataSet ds = new DataSet();
                // The two calls add "Table" and "Kunde" to the same data set.
                Assert.True(db.AddTableToDataSet(ref ds, Kunden).OpSucceeded);
                Assert.True(db.AddTableToDataSet(ref ds, Kunden, "Kunde").OpSucceeded);
                Assert.True(db.ExecuteStmt("UPDATE [Kunde] SET [Name] = N'Anne' WHERE [Nr] = 1").OpSucceeded);
                // Filled again, the tables take the changed row by its key instead of adding it.
                Assert.True(db.AddTableToDataSet(ref adapter, ref ds, Kunden).OpSucceeded);
                // Only row 1 is fetched here, yet the table keeps all three rows and only takes
                // Anne.
                Assert.True(db.AddTableToDataSet(ref named, ref ds, "SELECT [Nr], [Name], [Betrag] FROM [Kunde] WHERE [Nr] = 1", "Kunde").OpSucceeded);
                foreach (DataTable table in new[] { ds.Tables["Table"], ds.Tables["Kunde"] })
                {
                    Assert.Equal("Nr", table.PrimaryKey.Single().ColumnName);
                    Assert.Equal(new[] { "1 Anne 10.50", "2 Bernd ", "3 Clara 7.25" }, Texts(table));
                }
            }
        }

        [Fact]
        public void DataDictionaryComputesKeyOrderSupplyAndDatatype()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = OpenKunden(host))
            {
                DataTable dictionary = db.GetDataDictionary("Kunde", "dbo");
                // PK_ORDER is the position in the key and is empty for other columns. supply is
                // MANDATORY for NOT NULL columns. datatype adds the length, or the precision and
                // scale, with -1 standing for max.
                Assert.Equal(new[] { "Nr 1 MANDATORY int", "Name  OPTIONAL nvarchar(40)", "Betrag  OPTIONAL decimal(10,2)", "Notiz  OPTIONAL nvarchar(-1)" },
                    dictionary.Rows.Cast<DataRow>().Select(r => r["COLUMN_NAME"] + " " + r["PK_ORDER"] + " " + r["supply"] + " " + r["datatype"]));
            }
        }

        /// <summary>An empty database (an empty file) in the test component's data folder.</summary>
        internal static string NewDatabase(TestHost host, string name)
        {
            string path = Path.Combine(host.Config.CurrentActiveDataDir, name);
            // The folder may not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // An existing file is overwritten, so each call with the same name starts from an
            // empty database.
            File.WriteAllBytes(path, new byte[0]);
            return path;
        }

        /// <summary>A new database opened as its standard user, after the given statements ran on it.</summary>
        internal static DBFunctions Open(TestHost host, params string[] statements)
        {
            string key;
            // The file is always Abc.mdb, so the user is D_A_ABC; disposing the returned object is
            // up to the caller.
            DBFunctions db = new DBFunctions(NewDatabase(host, "Abc.mdb"), out key);
            foreach (string sql in statements)
            {
                Result result = db.ExecuteStmt(sql);
                // A failing statement stops the test with the server's message.
                Assert.True(result.OpSucceeded, result.ErrMsg);
            }
            return db;
        }

        /// <summary>Each row's values, culture-invariant and separated by blanks.</summary>
        internal static string[] Texts(DataTable table)
        {
            return Texts(table.Select());
        }

        internal static string[] Texts(DataRow[] rows)
        {
            // Convert.ToString turns DBNull into an empty string and writes decimals with a dot.
            return rows.Select(r => string.Join(" ", r.ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))).ToArray();
        }

        private static DBFunctions OpenKunden(TestHost host)
        {
            // Bernd's Betrag and Notiz are NULL, and Anna's Notiz is the long text Lang.
            return Open(host,
                "CREATE TABLE [Kunde] ([Nr] INT NOT NULL, [Name] NVARCHAR(40) NULL, [Betrag] DECIMAL(10,2) NULL, [Notiz] NVARCHAR(max) NULL, "
                    + "CONSTRAINT [PK_Kunde] PRIMARY KEY CLUSTERED ([Nr]))",
                "INSERT INTO [Kunde] VALUES (1, N'Anna', 10.5, N'" + Lang + "'), (2, N'Bernd', NULL, NULL), (3, N'Clara', 7.25, N'kurz')");
        }

        private static string User(ITorderelSqlConnection con)
        {
            // Reads the user id from the connection string, not from the server.
            return new SqlConnectionStringBuilder(con.Connection.ConnectionString).UserID;
        }
    }
}
