// Job D7 and the statement builders DBFunctions runs for jobs D5 and D6, called with the
// arguments DBFunctions passes them (CreateTable without keys passes (int[])null).
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    public class DBSQLStatementsTests
    {
        /// <summary>
        /// Expected where GetCreateTableSQL, called with a decimal-places dictionary or with no key
        /// argument, writes a key constraint: a line break then comes before the closing
        /// parenthesis.
        /// </summary>
        static readonly string NL = Environment.NewLine;
        /// <summary>
        /// The common start of the guarded TRUNCATE, DELETE and DROP statements; the double blank
        /// after IF is part of the generated text and must match exactly.
        /// </summary>
        const string Exists = "IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'";

        /// <summary>Nr (the table's key), Na]me (40 characters) and Notiz (unlimited).</summary>
        static DataTable Kunde()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Nr", typeof(int));
            // The ']' in the name checks that builders double it inside brackets. MaxLength 40
            // gives NVARCHAR(40), while Notiz keeps the default MaxLength of -1 and becomes
            // NVARCHAR(max).
            dt.Columns.Add("Na]me", typeof(string)).MaxLength = 40;
            dt.Columns.Add("Notiz", typeof(string));
            // Builders use this key whenever no key indexes are given.
            dt.PrimaryKey = new[] { dt.Columns[0] };
            return dt;
        }

        [Fact]
        public void IsSchemaTableKnowsAReadersSchemaTable()
        {
            DataTable dt = Kunde();
            // A reader's schema table has one row per column; IsSchemaTable accepts it and rejects
            // the data table it was made from.
            Assert.True(DBFunctions.IsSchemaTable(new DataTableReader(dt).GetSchemaTable()).OpSucceeded);
            Result result = DBFunctions.IsSchemaTable(dt);
            Assert.False(result.OpSucceeded);
            // The rejection carries an empty ErrMsg, not an error text.
            Assert.Equal("", result.ErrMsg);
        }

        [Fact]
        public void CreateSchemaAndUserEscapeTheirNames()
        {
            // Inside brackets a ']' is doubled, so TOR]DEREL becomes [TOR]]DEREL].
            Assert.Equal("CREATE SCHEMA [TOR]]DEREL] AUTHORIZATION [dbo]", DBSQLStatements.GetCreateSchemaSQL("TOR]DEREL", "dbo"));
            Assert.Equal("CREATE USER [D_A_X] FOR LOGIN [lo]]gin] WITH DEFAULT_SCHEMA=[TORDEREL]", DBSQLStatements.GetCreateUserSQL("D_A_X", "lo]gin", "TORDEREL"));
        }

        /// <summary>
        /// Key columns are written without NULL and every other column with NULL. With the schema
        /// inside the name as "TORDEREL.Kunde", the name is split into [TORDEREL].[Kunde] but the
        /// constraint keeps the dotted whole, PK_TORDEREL.Kunde; with the schema passed apart it is
        /// PK_Kunde. Key columns here are joined by a comma and a blank.
        /// </summary>
        [Fact]
        public void CreateTableTakesTheTablesKeyOrTheGivenOnes()
        {
            // The table's own key: its column gets no NULL, the constraint names it.
            Assert.Equal("CREATE TABLE [TORDEREL].[Kunde] ([Nr] INT,[Na]]me] NVARCHAR(40) NULL,[Notiz] NVARCHAR(max) NULL CONSTRAINT [PK_TORDEREL.Kunde] PRIMARY KEY CLUSTERED ([Nr]))",
                DBSQLStatements.GetCreateTableSQL("TORDEREL.Kunde", Kunde(), (int[])null));
            // Given key indexes replace it; the schema comes as its own argument.
            Assert.Equal("CREATE TABLE [TORDEREL].[Kunde] ([Nr] INT,[Na]]me] NVARCHAR(40),[Notiz] NVARCHAR(max) NULL CONSTRAINT [PK_Kunde] PRIMARY KEY CLUSTERED ([Nr], [Na]]me]))",
                DBSQLStatements.GetCreateTableSQL("Kunde", "TORDEREL", Kunde(), new[] { 0, 1 }));
            // Without any key there is no constraint.
            DataTable noKey = Kunde();
            noKey.PrimaryKey = null;
            // With neither a table key nor key indexes, even Nr gets NULL and no CONSTRAINT clause
            // follows.
            Assert.Equal("CREATE TABLE [TORDEREL].[Kunde] ([Nr] INT NULL,[Na]]me] NVARCHAR(40) NULL,[Notiz] NVARCHAR(max) NULL)",
                DBSQLStatements.GetCreateTableSQL("Kunde", "TORDEREL", noKey, (int[])null));
        }

        [Fact]
        public void CreateTablePrefixesEveryColumnAndTheKey()
        {
            DataTable dt = Kunde();
            // The renamed column already starts with "kd" and stays kdNotiz, so a prefix present
            // in any letter case is not added again. Nr and Na]me become KdNr and KdNa]me, and the
            // table name takes no prefix.
            dt.Columns[2].ColumnName = "kdNotiz";
            // Key index 1 makes KdNa]me the only key column, so KdNr, no longer a key, gets NULL.
            Assert.Equal("CREATE TABLE [Kunde] ([KdNr] INT NULL,[KdNa]]me] NVARCHAR(40),[kdNotiz] NVARCHAR(max) NULL CONSTRAINT [PK_Kunde] PRIMARY KEY CLUSTERED ([KdNa]]me]))",
                DBSQLStatements.GetCreateTableSQL("Kunde", dt, new[] { 1 }, "Kd"));
            Assert.Equal("CREATE TABLE [S].[Kunde] ([KdNr] INT,[KdNa]]me] NVARCHAR(40) NULL,[kdNotiz] NVARCHAR(max) NULL CONSTRAINT [PK_Kunde] PRIMARY KEY CLUSTERED ([KdNr]))",
                DBSQLStatements.GetCreateTableSQL("Kunde", "S", dt, (int[])null, "Kd"));
            // An empty places dictionary still falls back to the table's own key.
            Assert.Equal("CREATE TABLE [Kunde] ([KdNr] INT,[KdNa]]me] NVARCHAR(40) NULL,[kdNotiz] NVARCHAR(max) NULL CONSTRAINT [PK_Kunde] PRIMARY KEY CLUSTERED ([KdNr])" + NL + ")",
                DBSQLStatements.GetCreateTableSQL("Kunde", dt, new Dictionary<string, int>(), "Kd"));
            Assert.Equal("CREATE TABLE [Kunde] ([KdNr] INT,[KdNa]]me] NVARCHAR(40) NULL,[kdNotiz] NVARCHAR(max) NULL CONSTRAINT [PK_Kunde] PRIMARY KEY CLUSTERED ([KdNr])" + NL + ")",
                DBSQLStatements.GetCreateTableSQL("Kunde", dt, "Kd"));
            // The identity column, the prefix plus "_ID", goes first and leads the key, followed
            // by the table's own key; this key list is joined by a comma without a blank.
            Assert.Equal("CREATE TABLE [Kunde] ([Kd_ID] int NOT NULL IDENTITY (1, 1),[KdNr] INT,[KdNa]]me] NVARCHAR(40) NULL,[kdNotiz] NVARCHAR(max) NULL CONSTRAINT [PK_Kunde] PRIMARY KEY CLUSTERED ([Kd_ID],[KdNr]))",
                DBSQLStatements.GetCreateTableWithIDColumnSQL("Kunde", dt, (int[])null, "Kd"));
        }

        [Fact]
        public void CreateTableLeavesOutHiddenColumns()
        {
            // When given a schema table instead of a data table, the builder reads one column per
            // row; IsHidden set only on Notiz's row makes the statement leave that column out.
            DataTable schema = new DataTableReader(Kunde()).GetSchemaTable();
            schema.Columns.Add("IsHidden", typeof(bool));
            foreach (DataRow column in schema.Rows)
                column["IsHidden"] = column["ColumnName"].Equals("Notiz");
            Assert.Equal("CREATE TABLE [Kunde] ([Nr] INT,[Na]]me] NVARCHAR(40) NULL CONSTRAINT [PK_Kunde] PRIMARY KEY CLUSTERED ([Nr]))",
                DBSQLStatements.GetCreateTableSQL("Kunde", schema, (int[])null));
        }

        [Fact]
        public void CreateTableMapsTypesAndDecimalPlaces()
        {
            DataTable dt = new DataTable();
            // Every column is named after its type's short name, for example Int64 for long, and
            // none is a key, so all get NULL.
            foreach (Type t in new[] { typeof(decimal), typeof(double), typeof(long), typeof(short), typeof(byte), typeof(bool), typeof(DateTime) })
            {
                dt.Columns.Add(t.Name, t);
            }
            // A MaxLength of 4000 gives NVARCHAR(max), not NVARCHAR(4000).
            dt.Columns.Add("Lang", typeof(string)).MaxLength = 4000;
            // Decimal takes its scale from the dictionary entry 3, Double has no entry and gets
            // DECIMAL(18,0), and short widens to INT.
            Assert.Equal("CREATE TABLE [S].[Werte] ([Decimal] DECIMAL(18,3) NULL,[Double] DECIMAL(18,0) NULL,[Int64] BIGINT NULL,[Int16] INT NULL,"
                + "[Byte] TINYINT NULL,[Boolean] BIT NULL,[DateTime] DATETIME NULL,[Lang] NVARCHAR(max) NULL)",
                DBSQLStatements.GetCreateTableSQL("Werte", "S", dt, new Dictionary<string, int> { { "Decimal", 3 } }));

            dt.Columns.Add("Id", typeof(Guid));
            // A type without a mapping, here Guid, throws a plain Exception whose message starts
            // with the type's full name.
            Assert.Equal("System.Guid not implemented.",
                Assert.Throws<Exception>(() => DBSQLStatements.GetCreateTableSQL("Werte", dt, new Dictionary<string, int>())).Message);
        }

        [Fact]
        public void CreateTableAddIdColumnPutsAnIdentityKeyFirst()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Betrag", typeof(decimal));
            Dictionary<string, int> places = new Dictionary<string, int> { { "Betrag", 2 } };
            // Without a prefix the identity column is just "_ID", and as the table has no key it
            // is the only key column; the places entry 2 gives DECIMAL(18,2).
            Assert.Equal("CREATE TABLE [Buchung] ([_ID] int NOT NULL IDENTITY (1, 1),[Betrag] DECIMAL(18,2) NULL CONSTRAINT [PK_Buchung] PRIMARY KEY CLUSTERED ([_ID]))",
                DBSQLStatements.GetCreateTableWithIDColumnSQL("Buchung", dt, places));
            // The prefix "Bu" names both the identity column Bu_ID and the data column BuBetrag.
            Assert.Equal("CREATE TABLE [S].[Buchung] ([Bu_ID] int NOT NULL IDENTITY (1, 1),[BuBetrag] DECIMAL(18,2) NULL CONSTRAINT [PK_Buchung] PRIMARY KEY CLUSTERED ([Bu_ID]))",
                DBSQLStatements.GetCreateTableWithIDColumnSQL("Buchung", "S", dt, places, "Bu"));
        }

        [Fact]
        public void TableStatementsQuoteNamesAndLiterals()
        {
            // The existence check writes the name as a string literal, so the quote is doubled and
            // no brackets are added.
            Assert.Equal("SELECT 1 AS Expr FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_NAME = 'O''Neil')", DBSQLStatements.GetExistTableSQL("O'Neil"));
            // In the OBJECT_ID literal the name is first bracketed, doubling ']', and then quoted,
            // doubling the quote; in the TRUNCATE itself only ']' is doubled.
            Assert.Equal(Exists + "[TORDEREL].[O'']]Neil]') AND type in (N'U')) TRUNCATE TABLE [TORDEREL].[O']]Neil];",
                DBSQLStatements.GetTruncateTableSQL("TORDEREL.O']Neil"));
            Assert.Equal(Exists + "[S].[T]') AND type in (N'U')) TRUNCATE TABLE [S].[T];", DBSQLStatements.GetTruncateTableSQL("T", "S"));
            Assert.Equal(Exists + "[S].[T]') AND type in (N'U')) DELETE FROM [S].[T];", DBSQLStatements.GetDeleteTableSQL("S.T"));
            Assert.Equal(Exists + "[T]') AND type in (N'U')) DROP TABLE [T];", DBSQLStatements.GetDropTableSQL("T"));
            // This overload, with the schema apart, ends without the semicolon the others end
            // with.
            Assert.Equal(Exists + "[S].[T]') AND type in (N'U')) DROP TABLE [S].[T]", DBSQLStatements.GetDropTableSQL("T", "S"));
        }

        [Fact]
        public void ColumnStatementsTakeATypeTextOrADataColumn()
        {
            DataColumn betrag = new DataColumn("Be]trag", typeof(decimal));
            // The type text is copied into the statement as given.
            Assert.Equal("ALTER TABLE [S].[T] ADD [Neu] NVARCHAR(10)", DBSQLStatements.GetAddColumnSQL("S.T", "Neu", "NVARCHAR(10)"));
            // A decimal DataColumn with no places information becomes DECIMAL(18,2).
            Assert.Equal("ALTER TABLE [S].[T] ADD [Be]]trag] DECIMAL(18,2)", DBSQLStatements.GetAddColumnSQL("T", "S", betrag));
            // Both DROP statements name the column right after DROP, without the COLUMN keyword,
            // and end with a blank.
            Assert.Equal("ALTER TABLE [T] DROP [Neu] ", DBSQLStatements.GetDeleteColumnSQL("T", "Neu"));
            Assert.Equal("ALTER TABLE [S].[T] DROP [Be]]trag] ", DBSQLStatements.GetDeleteColumnSQL("T", "S", betrag));
        }

        /// <summary>
        /// Field names in these overloads are written without brackets, and INSERT ends with a
        /// blank after the value list.
        /// </summary>
        [Fact]
        public void UpdateAndInsertFromFieldsAndValues()
        {
            // The first iWherePos fields form the WHERE clause, the others the SET list.
            string[] fields = { "Nr", "Jahr", "Name", "Betrag" };
            // Values go in unchanged, so text must already carry its quotes, as "'a'" does; this
            // overload joins SET items with " , " and WHERE items with " AND ".
            Assert.Equal("UPDATE [T] SET Name = 'a' , Betrag = 5 WHERE Nr = 1 AND Jahr = 2024",
                DBSQLStatements.GetUpdateTableSQL("T", fields, new object[] { 1, 2024, "'a'", 5 }, 2));
            // The where text is appended as given, WHERE keyword included, and the SET items are
            // joined by ", ".
            Assert.Equal("UPDATE [S].[T] SET Name = 'b', Betrag = 6 WHERE Nr = 1",
                DBSQLStatements.GetUpdateTableSQL("T", "S", new Dictionary<string, object> { { "Name", "'b'" }, { "Betrag", 6 } }, "WHERE Nr = 1"));
            // Null values leave their field out; numbers are written culture-invariant.
            Assert.Equal("INSERT INTO [S].[T] (Nr, Betrag) VALUES (1, 1.5) ",
                DBSQLStatements.GetInsertRowsSQL("S.T", fields, new object[] { 1, null, null, 1.5m }));
        }

        [Fact]
        public void InsertFromARowAndValuesOfATypeWriteSqlLiterals()
        {
            DataTable dt = Kunde();
            dt.Columns.Add("Seit", typeof(DateTime));
            dt.Columns.Add("Betrag", typeof(decimal));
            dt.Rows.Add(1, "O'Neil", null, new DateTime(2024, 1, 10, 9, 0, 0), 1.5m);
            // From a DataRow the names are bracketed with ']' doubled, and text becomes N'…' with
            // the quote doubled. DBNull becomes NULL, and a DateTime is written ISO style with
            // milliseconds in quotes. Values are joined by a bare comma, names by a comma and a
            // blank.
            Assert.Equal("INSERT INTO [T] ([Nr], [Na]]me], [Notiz], [Seit], [Betrag]) VALUES (1,N'O''Neil',NULL,'2024-01-10T09:00:00.000',1.5) ",
                DBSQLStatements.GetInsertRowsSQL("T", dt.Rows[0]));

            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as decimal separator, so "1.5" shows that the literal ignores the
            // thread culture; the finally restores the culture for later tests on the same thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal("1.5", DBSQLStatements.GetStringSQL(1.5m, "decimal"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            // A uniqueidentifier value is written as the Guid's text in single quotes.
            Assert.Equal("'00000000-0000-0000-0000-000000000000'", DBSQLStatements.GetStringSQL(Guid.Empty, "uniqueidentifier"));
        }
    }
}
