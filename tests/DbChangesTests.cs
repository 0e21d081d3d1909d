/*
 * These xUnit tests check schema work and data changes through DBFunctions on a database opened by
 * DbAccessTests.Open, which can run setup statements first. The schema tests create schemas, users
 * and tables from a DataTable, then read the result back through the Columns helper, which renders
 * GetDataDictionary rows as "name keyposition type". The change tests cover adapter round trips
 * with UpdateTable, concurrency failure, statements built from field and value lists, bulk inserts
 * and stored procedures. Failures are checked through Result.ErrMsg, whose text starts with the
 * name of the failing DBFunctions method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    /// <summary>D5 (schema) and D6 (changes) on the SQL Server stand-in.</summary>
    public class DbChangesTests
    {
        /// <summary>
        /// Nr is the primary key; the tests call Rows.Find on the filled table and rely on the
        /// adapter writing changes back, and both of these need that key.
        /// </summary>
        private const string KundeTabelle = "CREATE TABLE [Kunde] ([Nr] INT NOT NULL, [Name] NVARCHAR(20) NULL, CONSTRAINT [PK_Kunde] PRIMARY KEY CLUSTERED ([Nr]))";
        private const string Kunden = "SELECT [Nr], [Name] FROM [Kunde] ORDER BY [Nr]";

        [Fact]
        public void CreateSchemaUserAndTablesInEveryForm()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = DbAccessTests.Open(host))
            {
                // Lohn must exist before CreateUser names it and before the tables created in it.
                Assert.True(db.CreateSchema("Lohn", "dbo").OpSucceeded);
                Assert.True(db.CreateUser("D_A_ABC", "D_A_ABC", "Lohn").OpSucceeded);
                DataTable dt = new DataTable();
                dt.Columns.Add("Nr", typeof(int));
                dt.Columns.Add("Preis", typeof(decimal));
                // MaxLength 20 is what shows up later as nvarchar(20); the primary key on Nr gives
                // Nr key position 1 in the plain forms.
                dt.Columns.Add("Text", typeof(string)).MaxLength = 20;
                dt.PrimaryKey = new[] { dt.Columns[0] };
                // Key indexes 0 and 2 make Nr and Text the key columns, at key positions 1 and 2.
                int[] keys = { 0, 2 };
                // Gives Preis 3 decimal places, turning the default decimal(18,2) into
                // decimal(18,3); the prefix "a" is put in front of every column name.
                Dictionary<string, int> places = new Dictionary<string, int> { { "Preis", 3 } };
                Result[] results =
                {
                    db.CreateTable("T1", dt), db.CreateTable("T2", "Lohn", dt),
                    db.CreateTable("T3", dt, "a"), db.CreateTable("T4", "Lohn", dt, "a"),
                    db.CreateTable("T5", dt, keys), db.CreateTable("T6", "Lohn", dt, keys),
                    db.CreateTable("T7", dt, keys, "a"), db.CreateTable("T8", "Lohn", dt, keys, "a"),
                    db.CreateTable("T9", dt, places), db.CreateTable("T10", "Lohn", dt, places),
                    db.CreateTable("T11", dt, places, "a"), db.CreateTable("T12", "Lohn", dt, places, "a"),
                    db.CreateTableAddIdColumn("I1", dt, places), db.CreateTableAddIdColumn("I2", dt, places, "a"),
                    db.CreateTableAddIdColumn("Lohn", "I3", dt, places), db.CreateTableAddIdColumn("Lohn", "I4", dt, places, "a"),
                };
                Assert.All(results, r => Assert.True(r.OpSucceeded, r.ErrMsg));
                const string Plain = "Nr 1 int, Preis  decimal(18,2), Text  nvarchar(20)", Prefixed = "aNr 1 int, aPreis  decimal(18,2), aText  nvarchar(20)";
                const string Keys = "Nr 1 int, Preis  decimal(18,2), Text 2 nvarchar(20)", PrefixedKeys = "aNr 1 int, aPreis  decimal(18,2), aText 2 nvarchar(20)";
                const string Places = "Nr 1 int, Preis  decimal(18,3), Text  nvarchar(20)", PrefixedPlaces = "aNr 1 int, aPreis  decimal(18,3), aText  nvarchar(20)";
                const string Id = "_ID 1 int, Nr  int, Preis  decimal(18,3), Text  nvarchar(20)", PrefixedId = "a_ID 1 int, aNr  int, aPreis  decimal(18,3), aText  nvarchar(20)";
                string[] expected = { Plain, Prefixed, Keys, PrefixedKeys, Places, PrefixedPlaces };
                // Tables come in pairs: an even i is the dbo form and an odd i the Lohn form of
                // the same variant, so i/2 picks the expected text; for i = 5 this is T6 in Lohn
                // with Keys.
                for (int i = 0; i < 12; i++)
                {
                    Assert.Equal(expected[i / 2], Columns(db, "T" + (i + 1), i % 2 == 0 ? "dbo" : "Lohn"));
                }
                // The IdColumn forms add an _ID column as the only key in front of the other
                // columns, so Nr loses its key position; for I3 and I4 the schema comes first in
                // the argument list.
                Assert.Equal(new[] { Id, PrefixedId, Id, PrefixedId }, new[] { "dbo.I1", "dbo.I2", "Lohn.I3", "Lohn.I4" }.Select(t => Columns(db, t.Split('.')[1], t.Split('.')[0])));
                Assert.True(db.ExecuteStmt("INSERT INTO [Lohn].[I4] ([aNr]) VALUES (7), (8)").OpSucceeded);
                // Only aNr is inserted, yet a_ID comes back as 1 and 2, so the added column
                // numbers rows by itself.
                Assert.Equal(new[] { "1", "2" }, db.GetResultColumn("SELECT [a_ID] FROM [Lohn].[I4] ORDER BY [a_ID]"));
            }
        }

        [Fact]
        public void TablesAreEmptiedDroppedAndGetAndLoseColumns()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = DbAccessTests.Open(host, "CREATE SCHEMA [Lohn] AUTHORIZATION [dbo]", "CREATE TABLE [A] ([Nr] INT NULL)",
                "CREATE TABLE [Lohn].[B] ([Nr] INT NULL)", "INSERT INTO [A] VALUES (1)", "INSERT INTO [Lohn].[B] VALUES (1)"))
            {
                // B exists only in Lohn, yet it is found without naming the schema.
                Assert.True(db.ExistTable("B"));
                Assert.False(db.ExistTable("Fehlt"));
                Assert.True(db.AddColumn("A", "Text", "NVARCHAR(10)").OpSucceeded);
                Assert.True(db.AddColumn("B", "Lohn", "Text", "NVARCHAR(10)").OpSucceeded);
                // A DataColumn of type decimal becomes decimal(18,2), the same default seen in the
                // CreateTable tests.
                Assert.True(db.AddColumn("A", new DataColumn("Betrag", typeof(decimal))).OpSucceeded);
                Assert.True(db.AddColumn("B", "Lohn", new DataColumn("Betrag", typeof(decimal))).OpSucceeded);
                Assert.Equal("Nr  int, Text  nvarchar(10), Betrag  decimal(18,2)", Columns(db, "A", "dbo"));
                Assert.Equal("Nr  int, Text  nvarchar(10), Betrag  decimal(18,2)", Columns(db, "B", "Lohn"));
                Assert.True(db.DeleteColumn("A", "Text").OpSucceeded);
                Assert.True(db.DeleteColumn("B", "Lohn", "Text").OpSucceeded);
                // Only the column's name is needed here; the DataColumn has no type set.
                Assert.True(db.DeleteColumn("A", new DataColumn("Betrag")).OpSucceeded);
                Assert.True(db.DeleteColumn("B", "Lohn", new DataColumn("Betrag")).OpSucceeded);
                Assert.Equal("Nr  int", Columns(db, "A", "dbo"));
                Assert.Equal("Nr  int", Columns(db, "B", "Lohn"));

                Assert.True(db.TruncateTable("A").OpSucceeded);
                Assert.True(db.TruncateTable("B", "Lohn").OpSucceeded);
                Assert.Empty(db.GetResultColumn("SELECT [Nr] FROM [A] UNION ALL SELECT [Nr] FROM [Lohn].[B]"));
                Assert.True(db.ExecuteStmt("INSERT INTO [Lohn].[B] VALUES (2)").OpSucceeded);
                // DeleteTable takes the schema inside a dotted name and removes the row just
                // inserted, leaving the table in place.
                Assert.True(db.DeleteTable("Lohn.B").OpSucceeded);
                Assert.Empty(db.GetResultColumn("SELECT [Nr] FROM [Lohn].[B]"));

                Assert.True(db.DropTable("A").OpSucceeded);
                Assert.True(db.DropTable("B", "Lohn").OpSucceeded);
                // Dropping a table that does not exist still succeeds.
                Assert.True(db.DropTable("Fehlt").OpSucceeded);
                Assert.Empty(db.GetTableNames("dbo").Concat(db.GetTableNames("Lohn")));
            }
        }

        [Fact]
        public void UpdateTableWritesAddedChangedAndDeletedRowsBack()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = DbAccessTests.Open(host, KundeTabelle, "INSERT INTO [Kunde] VALUES (1, N'Anna'), (2, N'Bernd')"))
            {
                SqlDataAdapter adapter;
                // The adapter comes back through the out parameter and is handed to UpdateTable to
                // write the DataSet's changes.
                DataSet ds = db.GetDataSet(Kunden, "Kunde", out adapter);
                DataTable table = ds.Tables["Kunde"];
                table.Rows.Find(1)["Name"] = "Anne";
                table.Rows.Find(2).Delete();
                table.Rows.Add(3, "Clara");
                // One row changed, one deleted and one added are all written back in a single
                // call, leaving Anne and Clara.
                Assert.True(db.UpdateTable(adapter, ds, "Kunde").OpSucceeded);
                Assert.Equal(new[] { "1 Anne", "3 Clara" }, DbAccessTests.Texts(db.GetDataTable(Kunden)));

                // Changed underneath, the row no longer matches what the update expects.
                Assert.True(db.ExecuteStmt("UPDATE [Kunde] SET [Name] = N'Anja' WHERE [Nr] = 1").OpSucceeded);
                // The row's original value is still Anne while the database now holds Anja, so the
                // generated update matches no row and affects 0 records.
                table.Rows.Find(1)["Name"] = "Anni";
                Result stale = db.UpdateTable(adapter, ds, "Kunde");
                Assert.False(stale.OpSucceeded);
                Assert.Equal("UpdateTable: Concurrency violation: the UpdateCommand affected 0 of the expected 1 records.", stale.ErrMsg);

                // Given commands run once for each row in the matching state.
                ds = db.GetDataSet(Kunden, "Kunde", out adapter);
                table = ds.Tables["Kunde"];
                table.Rows.Find(1).Delete();
                table.Rows.Find(3)["Name"] = "?";
                table.Rows.Add(4, "?");
                // The given update, insert and delete replace the generated ones, so the "?"
                // values never reach the database: row 3 becomes Carla, row 4 is inserted as Dora
                // and row 1 is deleted.
                Result given = db.UpdateTable(adapter, ds, "Kunde", "UPDATE [Kunde] SET [Name] = N'Carla' WHERE [Nr] = 3",
                    "INSERT INTO [Kunde] VALUES (4, N'Dora')", "DELETE FROM [Kunde] WHERE [Nr] = 1");
                Assert.True(given.OpSucceeded, given.ErrMsg);
                Assert.Equal(new[] { "3 Carla", "4 Dora" }, DbAccessTests.Texts(db.GetDataTable(Kunden)));
            }
        }

        [Fact]
        public void ARowWithALiteralDateIsChangedThroughTheCommandBuilder()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = DbAccessTests.Open(host, "CREATE TABLE [Artikel2] ([Nr] INT NOT NULL, [Bestand] INT NULL, [Datum] DATETIME NULL, CONSTRAINT [PK_Artikel2] PRIMARY KEY CLUSTERED ([Nr]))",
                "INSERT INTO [Artikel2] VALUES (1, 500, '2024-01-10 09:00:00')"))
            {
                SqlDataAdapter adapter;
                // The row has a DATETIME column, and the test expects the update of Bestand on the
                // same row to still succeed.
                DataSet ds = db.GetDataSet("SELECT [Nr], [Bestand], [Datum] FROM [Artikel2]", "Artikel2", out adapter);
                ds.Tables["Artikel2"].Rows.Find(1)["Bestand"] = 501;
                Result updated = db.UpdateTable(adapter, ds, "Artikel2");
                Assert.True(updated.OpSucceeded, updated.ErrMsg);
                // The row is found again by its unchanged date, which shows the update changed
                // only Bestand.
                Assert.Equal(501, Convert.ToInt32(db.GetResultScalar("SELECT [Bestand] FROM [Artikel2] WHERE [Datum] = '2024-01-10T09:00:00.000'")));
            }
        }

        [Fact]
        public void StatementsFromFieldsValuesAndSetListsChangeRows()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = DbAccessTests.Open(host, "CREATE SCHEMA [Lohn] AUTHORIZATION [dbo]",
                "CREATE TABLE [Kunde] ([Nr] INT NULL, [Name] NVARCHAR(20) NULL, [Betrag] INT NULL)", "CREATE TABLE [Lohn].[Kunde] ([Nr] INT NULL, [Name] NVARCHAR(20) NULL, [Betrag] INT NULL)"))
            {
                string[] fields = { "[Nr]", "[Name]", "[Betrag]" };
                // The values are inserted as SQL text, so strings carry their own N'...' quotes
                // and null is accepted for a column.
                Assert.True(db.InsertRows("Kunde", fields, new object[] { 1, "N'Anna'", 5 }).OpSucceeded);
                Assert.True(db.InsertRows("Kunde", "Lohn", fields, new object[] { 2, "N'Bernd'", null }).OpSucceeded);
                // In both UpdateTable calls the last argument equals the Nr of the row being
                // changed.
                Assert.True(db.UpdateTable("Kunde", fields, new object[] { 1, "N'Anne'", 6 }, 1).OpSucceeded);
                Assert.True(db.UpdateTable("Kunde", "Lohn", fields, new object[] { 2, "N'Bernd'", 7 }, 2).OpSucceeded);
                // The dictionary value is an SQL expression, so Betrag goes from 6 to 16.
                Assert.True(db.UpdateTable("Kunde", new Dictionary<string, object> { { "[Betrag]", "[Betrag] + 10" } }, "WHERE [Nr] = 1").OpSucceeded);
                Assert.True(db.UpdateTable("Kunde", "Lohn", new Dictionary<string, object> { { "[Name]", "N'Berta'" } }, "WHERE [Nr] = 2").OpSucceeded);
                Assert.Equal(new[] { "1 Anne 16" }, DbAccessTests.Texts(db.GetDataTable("SELECT * FROM [Kunde]")));
                Assert.Equal(new[] { "2 Berta 7" }, DbAccessTests.Texts(db.GetDataTable("SELECT * FROM [Lohn].[Kunde]")));

                Result failed = db.ExecuteStmt("INSERT INTO [Fehlt] ([Nr]) VALUES (1)");
                Assert.False(failed.OpSucceeded);
                // The failure message is the method name followed by the server's error text.
                Assert.StartsWith("ExecuteStmt: Invalid object name 'Fehlt'.", failed.ErrMsg);
            }
        }

        [Fact]
        public void InsertRowsBulkCopiesRowsTablesAndReaders()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = DbAccessTests.Open(host, "CREATE SCHEMA [Lohn] AUTHORIZATION [dbo]",
                "CREATE TABLE [Kunde] ([Nr] INT NULL, [Name] NVARCHAR(20) NULL)", "CREATE TABLE [Lohn].[Kunde] ([Nr] INT NULL, [Name] NVARCHAR(20) NULL)"))
            {
                DataTable source = new DataTable();
                // The source columns are in the reverse order of the table's, and the expected
                // rows show they are still matched by name.
                source.Columns.Add("Name", typeof(string));
                source.Columns.Add("Nr", typeof(int));
                source.Rows.Add("Anna", 1);
                source.Rows.Add("Bernd", 2);
                Result[] results =
                {
                    db.InsertRows("Kunde", new[] { source.Rows[0] }),
                    db.InsertRows("Kunde", "Lohn", new[] { source.Rows[1] }),
                    db.InsertRows("Kunde", source),
                    db.InsertRows("Kunde", "Lohn", source),
                    db.InsertRows("Kunde", source.CreateDataReader()),
                    db.InsertRows("Kunde", "Lohn", source.CreateDataReader()),
                };
                Assert.All(results, r => Assert.True(r.OpSucceeded, r.ErrMsg));
                // dbo gets Anna from the single row, then Anna and Bernd from both the table and
                // the reader: Anna 3 times and Bernd twice; Lohn starts with Bernd, giving Anna
                // twice and Bernd 3 times.
                Assert.Equal(new[] { "1 Anna", "1 Anna", "1 Anna", "2 Bernd", "2 Bernd" }, DbAccessTests.Texts(db.GetDataTable(Kunden)));
                Assert.Equal(new[] { "1 Anna", "1 Anna", "2 Bernd", "2 Bernd", "2 Bernd" }, DbAccessTests.Texts(db.GetDataTable("SELECT [Nr], [Name] FROM [Lohn].[Kunde] ORDER BY [Nr]")));

                // A source column with no counterpart in the table makes the bulk copy fail before
                // any row is written, so the count stays at 5.
                source.Columns.Add("Fehlt", typeof(int));
                Result failed = db.InsertRows("Kunde", source);
                Assert.False(failed.OpSucceeded);
                Assert.Equal("InsertRows: The given ColumnMapping does not match up with any column in the source or destination.", failed.ErrMsg);
                Assert.Equal(5, db.GetResultColumn(Kunden).Length);
            }
        }

        [Fact]
        public void StoredProceduresRunWithParametersAndGiveOutputValuesBack()
        {
            using (TestHost host = new TestHost())
            using (DBFunctions db = DbAccessTests.Open(host, "CREATE TABLE [Log] ([Nr] INT NULL)",
                "CREATE PROCEDURE [Eins] AS INSERT INTO [Log] ([Nr]) VALUES (1)",
                "CREATE PROCEDURE [Neu] @Nr INT AS INSERT INTO [Log] ([Nr]) VALUES (@Nr)",
                "CREATE PROCEDURE [Buche] @Nr INT, @Anzahl INT OUTPUT AS BEGIN INSERT INTO [Log] ([Nr]) VALUES (@Nr); SELECT @Anzahl = COUNT(*) FROM [Log] END"))
            {
                // The same output parameter object is reused in both calls to Buche and holds the
                // count after each one.
                SqlParameter anzahl = new SqlParameter("@Anzahl", SqlDbType.Int) { Direction = ParameterDirection.Output };
                Assert.True(db.ExecuteStoredProc("Eins").OpSucceeded);
                Assert.True(db.ExecuteStoredProc("Neu", new SqlParameter("@Nr", 2)).OpSucceeded);
                Assert.True(db.ExecuteStoredProc("Buche", new[] { new SqlParameter("@Nr", 3), anzahl }).OpSucceeded);
                // Eins, Neu and Buche have written 1, 2 and 3, so the count is 3; the call with an
                // ArrayList adds 4, and the count becomes 4.
                Assert.Equal(3, anzahl.Value);
                Assert.True(db.ExecuteStoredProc("Buche", new ArrayList { new SqlParameter("@Nr", 4), anzahl }).OpSucceeded);
                Assert.Equal(4, anzahl.Value);
                Assert.Equal(new[] { "1", "2", "3", "4" }, db.GetResultColumn("SELECT [Nr] FROM [Log] ORDER BY [Nr]"));

                Result missing = db.ExecuteStoredProc("Fehlt");
                Assert.False(missing.OpSucceeded);
                Assert.StartsWith("ExecuteStoredProc: Could not find stored procedure 'Fehlt'.", missing.ErrMsg);
            }
        }

        /// <summary>The table's columns as the data dictionary gives them: name, key position and type.</summary>
        private static string Columns(DBFunctions db, string table, string schema)
        {
            // A column that is not part of the key has an empty PK_ORDER, which leaves two spaces,
            // as in "Preis  decimal(18,2)".
            return string.Join(", ", db.GetDataDictionary(table, schema).Rows.Cast<DataRow>().Select(r => r["COLUMN_NAME"] + " " + r["PK_ORDER"] + " " + r["datatype"]));
        }
    }
}
