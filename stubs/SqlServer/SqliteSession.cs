/*
 * Stand-in for SQL Server's database engine: one session of the TDS endpoint on one database,
 * kept in SQLite (Mono.Data.Sqlite over the system libsqlite3). The database file stands for schema
 * dbo; every other schema is a SQLite file beside it, "<database file>.<Schema>.schema", attached
 * under the schema's name. T-SQL batches run statement by statement (TSql splits and rewrites them);
 * INFORMATION_SCHEMA and sys are in-memory databases filled from the SQLite catalog when a statement
 * reads them; stored procedures are kept in the hidden table __tsql_procedures of the database file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Torderel.Framework.Data.SqlServerStandIn
{
    /// <summary>One column of a result set, as the TDS side sends it in COLMETADATA (and TABNAME/COLINFO).</summary>
    public class SqlColumn
    {
        public string Name;
        /// <summary>int, smallint, tinyint, bigint, bit, decimal, float, real, datetime, nvarchar.</summary>
        public string SqlType;
        /// <summary>nvarchar length in characters, -1 for nvarchar(max).</summary>
        public int Length;
        public byte Precision;
        public byte Scale;
        public bool Nullable = true;
        public bool Identity;
        public bool IsKey;
        /// <summary>Base table info (null for an expression column).</summary>
        public string BaseSchema;
        public string BaseTable;
        public string BaseColumn;
    }

    /// <summary>Rows hold CLR values matching SqlType (int, short, byte, long, bool, decimal, double, float, DateTime, string) or DBNull.Value.</summary>
    public class SqlResultSet
    {
        public List<SqlColumn> Columns = new List<SqlColumn>();
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>One statement's outcome: a result set (or null) and the rows affected (-1 when not counted).</summary>
    public class StatementOutcome
    {
        public SqlResultSet ResultSet;
        public int RowsAffected = -1;
    }

    /// <summary>A batch's outcomes up to the first error; Error is that error's message, or null.</summary>
    public class BatchResult
    {
        public List<StatementOutcome> Outcomes = new List<StatementOutcome>();
        public string Error;
        /// <summary>Output parameter values (name with @) and return status, for procedure calls.</summary>
        public Dictionary<string, object> OutputValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public int ReturnStatus;
    }

    public class SqlProcParameter
    {
        public string Name;
        public object Value;
        public bool IsOutput;
    }

    /// <summary>The collation of date columns: dates kept as text compare as the dates they name, whether
    /// written as a literal (with or without time or milliseconds) or bound as a parameter.</summary>
    [SqliteFunction(Name = "DATETIME", FuncType = FunctionType.Collation)]
    public class DateTimeCollation : SqliteFunction
    {
        public override int Compare(string a, string b)
        {
            DateTime x, y;
            return DateTime.TryParse(a, CultureInfo.InvariantCulture, DateTimeStyles.None, out x) && DateTime.TryParse(b, CultureInfo.InvariantCulture, DateTimeStyles.None, out y)
                ? x.CompareTo(y) : string.CompareOrdinal(a, b);
        }
    }

    public class SqliteSession : IDisposable
    {
        const string SchemaSuffix = ".schema", Procs = "main.__tsql_procedures";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly StringComparer Ci = StringComparer.OrdinalIgnoreCase;
        static readonly string[] Reserved = { "dbo", "guest", "INFORMATION_SCHEMA", "sys", "main", "temp" };
        readonly SqliteConnection _con;
        readonly List<string> _schemas = new List<string>();
        bool _fmtOnly, _browse, _noCount;
        int _tranCount;

        /// <summary>Variables of a batch or procedure call (name with @), their declared types and the RETURN status.</summary>
        class Ctx
        {
            public BatchResult Res;
            public Dictionary<string, object> Vars = new Dictionary<string, object>(Ci);
            public Dictionary<string, string> Types = new Dictionary<string, string>(Ci);
            public int Status;
        }

        /// <summary>True when the database file exists.</summary>
        public static bool Exists(string dbPath) { return !string.IsNullOrEmpty(dbPath) && File.Exists(dbPath); }

        /// <summary>The database file and its schema files (for delete, backup and restore).</summary>
        public static IList<string> DatabaseFiles(string dbPath)
        {
            var r = new List<string>();
            if (Exists(dbPath)) r.Add(dbPath);
            r.AddRange(SchemaFiles(dbPath).Values);
            return r;
        }

        static Dictionary<string, string> SchemaFiles(string dbPath)
        {
            var r = new Dictionary<string, string>(Ci);
            string dir = Path.GetDirectoryName(Path.GetFullPath(dbPath)), prefix = Path.GetFileName(dbPath) + ".";
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir))
                {
                    string n = Path.GetFileName(f);
                    if (n.Length > prefix.Length + SchemaSuffix.Length && n.StartsWith(prefix, StringComparison.Ordinal) && n.EndsWith(SchemaSuffix, StringComparison.Ordinal))
                        r[n.Substring(prefix.Length, n.Length - prefix.Length - SchemaSuffix.Length)] = f;
                }
            return r;
        }

        static SqliteSession() { SqliteFunction.RegisterFunction(typeof(DateTimeCollation)); }

        /// <summary>Opens a database; throws an exception with SQL Server's message when the file is missing.</summary>
        public SqliteSession(string dbPath)
        {
            if (!Exists(dbPath)) throw new InvalidOperationException("Cannot open database \"" + dbPath + "\" requested by the login. The login failed.");
            DatabasePath = dbPath;
            _con = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = dbPath }.ConnectionString);
            _con.Open();
            const string N = " NVARCHAR(128) COLLATE NOCASE", T = "TABLE_CATALOG" + N + ", TABLE_SCHEMA" + N + ", TABLE_NAME" + N;
            foreach (var sql in new[] { "PRAGMA busy_timeout = 30000", "ATTACH ':memory:' AS INFORMATION_SCHEMA", "ATTACH ':memory:' AS sys",
                "CREATE TABLE INFORMATION_SCHEMA.TABLES (" + T + ", TABLE_TYPE NVARCHAR(10))",
                "CREATE TABLE INFORMATION_SCHEMA.COLUMNS (" + T + ", COLUMN_NAME" + N + ", ORDINAL_POSITION INT, COLUMN_DEFAULT NVARCHAR(4000), IS_NULLABLE NVARCHAR(3), DATA_TYPE" + N
                    + ", CHARACTER_MAXIMUM_LENGTH INT, CHARACTER_OCTET_LENGTH INT, NUMERIC_PRECISION TINYINT, NUMERIC_PRECISION_RADIX SMALLINT, NUMERIC_SCALE INT, DATETIME_PRECISION SMALLINT)",
                "CREATE TABLE INFORMATION_SCHEMA.KEY_COLUMN_USAGE (CONSTRAINT_CATALOG" + N + ", CONSTRAINT_SCHEMA" + N + ", CONSTRAINT_NAME" + N + ", " + T + ", COLUMN_NAME" + N + ", ORDINAL_POSITION INT)",
                "CREATE TABLE sys.schemas (name" + N + ", schema_id INT, principal_id INT)",
                "CREATE TABLE sys.objects (name" + N + ", object_id INT, principal_id INT, schema_id INT, parent_object_id INT, type NVARCHAR(2) COLLATE NOCASE, type_desc NVARCHAR(60), schema_name" + N + ")",
                "CREATE VIEW sys.tables AS SELECT name, object_id, principal_id, schema_id, parent_object_id, type, type_desc FROM objects WHERE type = 'U'" })
                Exec(sql);
            SyncSchemas();
        }

        public string DatabasePath { get; private set; }

        /// <summary>Set by SET NO_BROWSETABLE ON/OFF inside a batch: the TDS side then sends TABNAME and COLINFO.
        /// After a batch it is true when the option was on at the batch's start or when one of its result sets was made under it.</summary>
        public bool NoBrowseTable { get; private set; }

        /// <summary>Runs a T-SQL batch statement by statement; parameters by name with @ (sp_executesql).</summary>
        public BatchResult ExecuteBatch(string sql, IDictionary<string, object> parameters)
        {
            var ctx = new Ctx { Res = new BatchResult() };
            NoBrowseTable = _browse;
            if (parameters != null)
                foreach (var p in parameters) ctx.Vars[At(p.Key)] = p.Value ?? DBNull.Value;
            try
            {
                SyncSchemas();
                RunBatch(sql ?? "", ctx);
            }
            catch (Exception e)
            {
                // A failed batch does not leave the session answering only column lists.
                ctx.Res.Error = Message(e);
                _fmtOnly = false;
            }
            return ctx.Res;
        }

        /// <summary>Runs a stored procedure created by CREATE PROCEDURE (and the system procedures the client calls).</summary>
        public BatchResult ExecuteProcedure(string name, IList<SqlProcParameter> parameters)
        {
            var res = new BatchResult();
            NoBrowseTable = _browse;
            try
            {
                SyncSchemas();
                Dictionary<string, object> outs;
                res.ReturnStatus = CallProcedure(TSql.ParseName(name), parameters ?? new List<SqlProcParameter>(), res, out outs);
                foreach (var o in outs) res.OutputValues[o.Key] = o.Value;
            }
            catch (Exception e) { res.Error = Message(e); }
            return res;
        }

        /// <summary>Inserts bulk-copied rows (from "insert bulk" and BULK LOAD).</summary>
        public int BulkInsert(string table, IList<string> columns, IList<object[]> rows)
        {
            try
            {
                SyncSchemas();
                var parts = TSql.ParseName(table);
                string schema = TSql.SchemaOf(parts), sql = "INSERT INTO " + (schema.Length > 0 ? TSql.QName(DbOf(schema)) + "." : "") + TSql.QName(parts[parts.Count - 1])
                    + " (" + string.Join(", ", columns.Select(c => TSql.QName(c.StartsWith("[") && c.EndsWith("]") ? c.Substring(1, c.Length - 2).Replace("]]", "]") : c)))
                    + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
                int n = 0;
                using (var tx = _tranCount == 0 ? _con.BeginTransaction() : null)
                using (var cmd = new SqliteCommand(sql, _con) { CommandTimeout = 30 })
                {
                    foreach (var row in rows)
                    {
                        cmd.Parameters.Clear();
                        for (int i = 0; i < columns.Count; i++) cmd.Parameters.Add(new SqliteParameter("@p" + i, Bindable(i < row.Length ? row[i] : null)));
                        n += cmd.ExecuteNonQuery();
                    }
                    if (tx != null) tx.Commit();
                }
                return n;
            }
            catch (Exception e) { throw new InvalidOperationException(Message(e), e); }
        }

        public void Dispose() { _con.Dispose(); }

        // ---- batches and statements ----

        void RunBatch(string sql, Ctx ctx)
        {
            var t = TSql.Lex(sql);
            int i = 0;
            foreach (var s in TSql.ParseList(t, ref i, sql, false))
                if (!Run(s, ctx)) break;
        }

        /// <summary>Runs one statement; false after RETURN.</summary>
        bool Run(Stmt s, Ctx ctx)
        {
            if (s.Block != null)
            {
                foreach (var b in s.Block) if (!Run(b, ctx)) return false;
                return true;
            }
            if (s.Cond != null)
            {
                var q = TSql.Lex("SELECT CASE WHEN");
                q.AddRange(s.Cond);
                q.AddRange(TSql.Lex(" THEN 1 ELSE 0 END"));
                var next = Convert.ToInt64(Eval(q, ctx), Inv) == 1 ? s.Then : s.Else;
                return next == null || Run(next, ctx);
            }
            var t = s.T;
            string w = t[0].Val, w2 = TSql.Up(t, 1);
            if (w == "SET" && !(t.Count > 1 && t[1].IsVar))
            {
                // Any SET option other than FMTONLY, NO_BROWSETABLE and NOCOUNT is accepted and
                // has no effect, and no SET adds an outcome. SQL Server applies options such as
                // XACT_ABORT or ANSI_NULLS and rejects unknown ones.
                bool on = TSql.Up(t, 2) == "ON";
                if (w2 == "FMTONLY") _fmtOnly = on;
                else if (w2 == "NO_BROWSETABLE") _browse = on;
                else if (w2 == "NOCOUNT") _noCount = on;
                return true;
            }
            if (_fmtOnly && w != "SELECT") return true;
            switch (w)
            {
                case "SET":
                    if (t.Count < 4 || t[2].Text != "=") throw new Exception("Incorrect syntax near '" + t[1].Text + "'.");
                    Assign(ctx, t[1].Text, Eval(Select(t.Skip(3)), ctx));
                    return true;
                case "DECLARE": Declare(t, ctx); return true;
                // PRINT neither evaluates its argument nor sends anything, unlike SQL Server,
                // which returns the text to the client as an informational message.
                case "PRINT": return true;
                case "RETURN":
                    ctx.Status = t.Count > 1 ? Convert.ToInt32(Eval(Select(t.Skip(1)), ctx), Inv) : 0;
                    return false;
                case "EXEC": case "EXECUTE": Execute(t, ctx); return true;
                case "BEGIN": case "COMMIT": case "ROLLBACK": Transaction(w); break;
                case "TRUNCATE": Truncate(t); break;
                case "CREATE":
                    // CREATE USER is accepted and only adds an empty outcome, unlike SQL Server,
                    // which creates a database user.
                    if (w2 == "SCHEMA") { int j = 2; CreateSchema(TSql.ReadName(t, ref j).Last()); }
                    else if (w2 == "PROC" || w2 == "PROCEDURE") SaveProcedure(s, false);
                    else if (w2 != "USER") goto default;
                    break;
                case "ALTER":
                    if (w2 == "PROC" || w2 == "PROCEDURE") SaveProcedure(s, true);
                    else goto default;
                    break;
                case "DROP":
                    if (w2 == "PROC" || w2 == "PROCEDURE") DropProcedure(t);
                    else goto default;
                    break;
                default:
                    if (w == "SELECT" && t.Count > 2 && t[1].IsVar && t[2].Text == "=") { AssignSelect(t, ctx); return true; }
                    if (w == "CREATE" && w2 == "TABLE") t = TSql.CreateTable(t);
                    if (w == "ALTER") t = TSql.AlterDrop(t);
                    ctx.Res.Outcomes.Add(RunSql(t, ctx, w == "INSERT" || w == "UPDATE" || w == "DELETE"));
                    return true;
            }
            ctx.Res.Outcomes.Add(new StatementOutcome());
            return true;
        }

        static List<Tok> Select(IEnumerable<Tok> expr)
        {
            var q = TSql.Lex("SELECT");
            q.AddRange(expr);
            return q;
        }

        /// <summary>The rewritten statement as a command, with the variables it names bound.</summary>
        SqliteCommand Prepare(List<Tok> t, Ctx ctx)
        {
            if (t.Any(k => k.Is("INFORMATION_SCHEMA") || k.Is("SYS") || k.Is("OBJECT_ID"))) RefreshCatalog();
            var cmd = new SqliteCommand(TSql.Rewrite(t, _tranCount), _con) { CommandTimeout = 30 };
            foreach (var name in t.Where(k => k.IsVar).Select(k => k.Text).Distinct())
            {
                object v;
                if (!ctx.Vars.TryGetValue(name, out v)) throw new Exception("Must declare the scalar variable \"" + name + "\".");
                cmd.Parameters.Add(new SqliteParameter(name, Bindable(v)));
            }
            return cmd;
        }

        object Eval(List<Tok> t, Ctx ctx)
        {
            using (var cmd = Prepare(t, ctx)) return cmd.ExecuteScalar() ?? DBNull.Value;
        }

        StatementOutcome RunSql(List<Tok> t, Ctx ctx, bool dml)
        {
            var o = new StatementOutcome();
            using (var cmd = Prepare(t, ctx))
            using (var r = cmd.ExecuteReader())
            {
                if (r.FieldCount > 0) o.ResultSet = ReadResult(r, t);
                else if (dml && !_noCount) o.RowsAffected = r.RecordsAffected;
            }
            return o;
        }

        SqlResultSet ReadResult(SqliteDataReader r, List<Tok> t)
        {
            var rs = new SqlResultSet();
            var st = r.GetSchemaTable();
            var keys = new Dictionary<string, List<string>>();
            for (int i = 0; i < r.FieldCount; i++)
            {
                var row = st.Rows[i];
                var c = new SqlColumn { Name = r.GetName(i) };
                string table = row["BaseTableName"] as string, db = row["BaseCatalogName"] as string;
                if (!string.IsNullOrEmpty(table) && !string.IsNullOrEmpty(db))
                {
                    List<string> kc;
                    if (!keys.TryGetValue(db + "." + table, out kc)) keys[db + "." + table] = kc = KeyColumns(db, table);
                    c.BaseSchema = db == "main" ? "dbo" : db;
                    c.BaseTable = table;
                    c.BaseColumn = row["BaseColumnName"] as string;
                    c.Identity = true.Equals(row["IsAutoIncrement"]);
                    c.IsKey = kc.Contains(c.BaseColumn, Ci);
                    c.Nullable = !c.IsKey && !false.Equals(row["AllowDBNull"]);
                    ApplyType(c, r.GetDataTypeName(i));
                }
                else if (!Regex.IsMatch(c.Name, @"^[A-Za-z_#@][\w#@$]*$") && !t.Any(k => (k.K == 'i' || k.K == 's') && k.Val == c.Name))
                    c.Name = "";
                rs.Columns.Add(c);
            }
            NoBrowseTable |= _browse;
            while (!_fmtOnly && r.Read())
            {
                var v = new object[r.FieldCount];
                for (int i = 0; i < v.Length; i++) v[i] = r.IsDBNull(i) ? DBNull.Value : r.GetValue(i);
                rs.Rows.Add(v);
            }
            for (int i = 0; i < rs.Columns.Count; i++)
            {
                var c = rs.Columns[i];
                if (c.SqlType == null)
                {
                    // An expression column follows its values: text, real, date or integer.
                    var v = rs.Rows.Select(x => x[i]).Where(x => x != DBNull.Value).ToList();
                    // An expression column's type comes only from its returned values. With no
                    // rows, or only NULLs, it becomes int, unlike SQL Server, which types the
                    // column from the expression whatever the rows are.
                    ApplyType(c, v.Any(x => x is string || x is byte[]) ? (v.Any(x => x.ToString().Length > 4000) ? "nvarchar(max)" : "nvarchar(4000)")
                        : v.Any(x => x is double || x is float) ? "float" : v.Any(x => x is DateTime) ? "datetime"
                        : v.Any(x => Math.Abs(Convert.ToDecimal(x, Inv)) > int.MaxValue) ? "bigint" : "int");
                }
                foreach (var row in rs.Rows)
                    if ((row[i] = ToClr(row[i], c)) == DBNull.Value) c.Nullable = true;
            }
            return rs;
        }

        void Declare(List<Tok> t, Ctx ctx)
        {
            foreach (var it in TSql.SplitCommas(t.Skip(1).ToList()))
            {
                if (it.Count < 2 || !it[0].IsVar) throw new Exception("Incorrect syntax near 'DECLARE'.");
                int eq = it.FindIndex(k => k.Text == "=");
                ctx.Vars[it[0].Text] = DBNull.Value;
                ctx.Types[it[0].Text] = string.Concat(it.Skip(1).Take((eq < 0 ? it.Count : eq) - 1).Where(k => !k.Is("AS")).Select(k => k.Text));
                if (eq > 0) Assign(ctx, it[0].Text, Eval(Select(it.Skip(eq + 1)), ctx));
            }
        }

        void Assign(Ctx ctx, string name, object v)
        {
            string type;
            if (!ctx.Vars.ContainsKey(name)) throw new Exception("Must declare the scalar variable \"" + name + "\".");
            if (ctx.Types.TryGetValue(name, out type))
            {
                var c = new SqlColumn();
                ApplyType(c, type);
                v = ToClr(v, c);
            }
            ctx.Vars[name] = v ?? DBNull.Value;
        }

        /// <summary>SELECT @a = expr, @b = expr [FROM …]: the last row's values go to the variables.</summary>
        void AssignSelect(List<Tok> t, Ctx ctx)
        {
            int end = 1, depth = 0;
            for (; end < t.Count; end++)
            {
                if (t[end].Text == "(") depth++;
                else if (t[end].Text == ")") depth--;
                else if (depth == 0 && new[] { "FROM", "WHERE", "GROUP", "ORDER", "HAVING", "UNION" }.Any(t[end].Is)) break;
            }
            var q = TSql.Lex("SELECT");
            var names = new List<string>();
            foreach (var it in TSql.SplitCommas(t.GetRange(1, end - 1)))
            {
                if (it.Count < 3 || !it[0].IsVar || it[1].Text != "=")
                    throw new Exception("A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
                if (names.Count > 0) q.AddRange(TSql.Lex(","));
                names.Add(it[0].Text);
                q.AddRange(it.Skip(2));
            }
            q.AddRange(t.Skip(end));
            object[] last = null;
            using (var cmd = Prepare(q, ctx))
            using (var r = cmd.ExecuteReader())
                while (r.Read()) { last = new object[r.FieldCount]; r.GetValues(last); }
            for (int i = 0; last != null && i < names.Count; i++) Assign(ctx, names[i], last[i]);
        }

        void Transaction(string w)
        {
            if (w == "BEGIN") { if (_tranCount++ == 0) Exec("BEGIN"); return; }
            if (_tranCount == 0) throw new Exception("The " + w + " TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (w == "ROLLBACK" || --_tranCount == 0) { Exec(w); _tranCount = 0; }
        }

        /// <summary>TRUNCATE TABLE: deletes the rows and restarts the identity.</summary>
        void Truncate(List<Tok> t)
        {
            int i = 2;
            var parts = TSql.ReadName(t, ref i);
            var at = Resolve(parts);
            if (at == null) throw new Exception("Cannot find the object \"" + parts[parts.Count - 1] + "\" because it does not exist or you do not have permissions.");
            string db = TSql.QName(at[0]);
            Exec("DELETE FROM " + db + "." + TSql.QName(at[1]));
            if (Query("SELECT 1 FROM " + db + ".sqlite_master WHERE name = 'sqlite_sequence'").Count > 0) Exec("DELETE FROM " + db + ".sqlite_sequence WHERE name = @p0", at[1]);
        }

        // ---- schemas and catalog ----

        void CreateSchema(string name)
        {
            if (Reserved.Contains(name, Ci) || _schemas.Contains(name, Ci)) throw new Exception("There is already an object named '" + name + "' in the database.");
            if (name.Length == 0 || name.Contains(".") || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) throw new Exception("Invalid schema name '" + name + "'.");
            string file = DatabasePath + "." + name + SchemaSuffix;
            if (!File.Exists(file)) File.WriteAllBytes(file, new byte[0]);
            Attach(name, file);
        }

        void Attach(string name, string file)
        {
            Exec("ATTACH DATABASE @p0 AS " + TSql.QName(name), file);
            _schemas.Add(name);
        }

        /// <summary>Attaches schema files another session created.</summary>
        void SyncSchemas()
        {
            foreach (var f in SchemaFiles(DatabasePath))
                if (!_schemas.Contains(f.Key, Ci)) Attach(f.Key, f.Value);
        }

        string DbOf(string schema)
        {
            if (schema.Equals("dbo", StringComparison.OrdinalIgnoreCase)) return "main";
            return _schemas.FirstOrDefault(s => Ci.Equals(s, schema)) ?? schema;
        }

        /// <summary>The attached database and the table's stored name, or null; an unqualified name is looked up in dbo first.</summary>
        string[] Resolve(List<string> parts)
        {
            string schema = TSql.SchemaOf(parts);
            foreach (var db in schema.Length == 0 ? new[] { "main" }.Concat(_schemas) : new[] { DbOf(schema) })
            {
                if (db != "main" && !_schemas.Contains(db)) return null;
                var r = Query("SELECT name FROM " + TSql.QName(db) + ".sqlite_master WHERE type = 'table' AND name = @p0 COLLATE NOCASE", parts[parts.Count - 1]);
                if (r.Count > 0) return new[] { db, (string)r[0][0] };
            }
            return null;
        }

        List<string> Tables(string db)
        {
            return Query("SELECT name FROM " + TSql.QName(db) + ".sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite~_%' ESCAPE '~' AND name NOT LIKE '~_~_tsql%' ESCAPE '~' ORDER BY name")
                .Select(r => (string)r[0]).ToList();
        }

        /// <summary>The primary key's columns; for an identity table the declared key kept as a UNIQUE constraint.</summary>
        List<string> KeyColumns(string db, string table)
        {
            string pragma = "PRAGMA " + TSql.QName(db) + ".";
            var info = Query(pragma + "table_info(" + TSql.QStr(table) + ")");
            var keys = info.Where(r => Convert.ToInt64(r[5]) > 0).OrderBy(r => Convert.ToInt64(r[5])).Select(r => (string)r[1]).ToList();
            if (keys.Count == 1 && info.Any(r => Convert.ToInt64(r[5]) == 1 && Ci.Equals(r[2], "INTEGER")))
                foreach (var ix in Query(pragma + "index_list(" + TSql.QStr(table) + ")").Where(r => (string)r[3] == "u"))
                {
                    var cols = Query(pragma + "index_info(" + TSql.QStr((string)ix[1]) + ")").Select(r => (string)r[2]).ToList();
                    if (cols.Contains(keys[0], Ci)) return cols;
                }
            return keys;
        }

        /// <summary>Fills INFORMATION_SCHEMA.TABLES, COLUMNS, KEY_COLUMN_USAGE and sys.schemas, sys.objects from the SQLite catalog.</summary>
        void RefreshCatalog()
        {
            foreach (var tb in new[] { "INFORMATION_SCHEMA.TABLES", "INFORMATION_SCHEMA.COLUMNS", "INFORMATION_SCHEMA.KEY_COLUMN_USAGE", "sys.schemas", "sys.objects" })
                Exec("DELETE FROM " + tb);
            string cat = Path.GetFileNameWithoutExtension(DatabasePath);
            var schemas = new[] { "dbo", "guest", "INFORMATION_SCHEMA", "sys" }.Concat(_schemas).ToList();
            for (int s = 0; s < schemas.Count; s++) Exec("INSERT INTO sys.schemas VALUES (@p0, @p1, 1)", schemas[s], s + 1);
            int id = 0;
            foreach (var sch in schemas.Where(x => x == "dbo" || _schemas.Contains(x)))
            {
                string db = DbOf(sch);
                foreach (var tbl in Tables(db))
                {
                    var keys = KeyColumns(db, tbl);
                    Exec("INSERT INTO INFORMATION_SCHEMA.TABLES VALUES (@p0, @p1, @p2, 'BASE TABLE')", cat, sch, tbl);
                    // object_id is a counter restarted at 1 on every refresh, so a table's id can
                    // change when other tables are added. In SQL Server an object keeps its
                    // object_id for as long as it exists.
                    Exec("INSERT INTO sys.objects VALUES (@p0, @p1, NULL, @p2, 0, 'U', 'USER_TABLE', @p3)", tbl, ++id, schemas.IndexOf(sch) + 1, sch);
                    foreach (var r in Query("PRAGMA " + TSql.QName(db) + ".table_info(" + TSql.QStr(tbl) + ")"))
                    {
                        var c = new SqlColumn();
                        ApplyType(c, (string)r[2]);
                        bool chr = c.SqlType == "nvarchar", num = !chr && c.SqlType != "datetime" && c.SqlType != "bit";
                        int prec = c.SqlType == "decimal" ? c.Precision : new[] { 10, 5, 3, 19, 53, 24 }[Math.Max(0, Array.IndexOf(new[] { "int", "smallint", "tinyint", "bigint", "float", "real" }, c.SqlType))];
                        Exec("INSERT INTO INFORMATION_SCHEMA.COLUMNS VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13)",
                            cat, sch, tbl, r[1], Convert.ToInt32(r[0]) + 1, r[4], Convert.ToInt64(r[3]) != 0 || keys.Contains((string)r[1], Ci) ? "NO" : "YES", c.SqlType,
                            chr ? (object)c.Length : null, chr ? (object)(c.Length < 0 ? -1 : 2 * c.Length) : null, num ? (object)prec : null,
                            num ? (object)(c.SqlType == "float" || c.SqlType == "real" ? 2 : 10) : null, num && c.SqlType != "float" && c.SqlType != "real" ? (object)c.Scale : null,
                            c.SqlType == "datetime" ? (object)3 : null);
                    }
                    for (int k = 0; k < keys.Count; k++)
                        Exec("INSERT INTO INFORMATION_SCHEMA.KEY_COLUMN_USAGE VALUES (@p0, @p1, @p2, @p0, @p1, @p3, @p4, @p5)", cat, sch, "PK_" + tbl, tbl, keys[k], k + 1);
                }
            }
            if (HasProcedures())
                foreach (var r in Query("SELECT name FROM " + Procs))
                {
                    string n = (string)r[0], sch = n.Substring(0, n.IndexOf('.'));
                    Exec("INSERT INTO sys.objects VALUES (@p0, @p1, NULL, @p2, 0, 'P', 'SQL_STORED_PROCEDURE', @p3)", n.Substring(sch.Length + 1), ++id, schemas.FindIndex(x => Ci.Equals(x, sch)) + 1, sch);
                }
        }

        // ---- stored procedures ----

        bool HasProcedures() { return Query("SELECT 1 FROM main.sqlite_master WHERE name = '__tsql_procedures'").Count > 0; }

        string ProcKey(List<string> parts)
        {
            string schema = TSql.SchemaOf(parts);
            if (schema.Length > 0 && DbOf(schema) != "main" && !_schemas.Contains(DbOf(schema)))
                throw new Exception("The specified schema name \"" + schema + "\" either does not exist or you do not have permission to use it.");
            return (schema.Length == 0 || DbOf(schema) == "main" ? "dbo" : DbOf(schema)) + "." + parts[parts.Count - 1];
        }

        void SaveProcedure(Stmt s, bool alter)
        {
            int i = 2;
            var parts = TSql.ReadName(s.T, ref i);
            string key = ProcKey(parts);
            if (!s.T.Skip(i).Any(k => k.Is("AS"))) throw new Exception("Incorrect syntax near '" + parts[parts.Count - 1] + "'.");
            Exec("CREATE TABLE IF NOT EXISTS " + Procs + " (name TEXT PRIMARY KEY COLLATE NOCASE, definition TEXT)");
            if ((Query("SELECT 1 FROM " + Procs + " WHERE name = @p0", key).Count > 0) != alter)
                throw new Exception(alter ? "Invalid object name '" + key + "'." : "There is already an object named '" + parts[parts.Count - 1] + "' in the database.");
            Exec("INSERT OR REPLACE INTO " + Procs + " VALUES (@p0, @p1)", key, s.Text);
        }

        void DropProcedure(List<Tok> t)
        {
            int i = 2;
            var parts = TSql.ReadName(t, ref i);
            if (!HasProcedures() || Query("DELETE FROM " + Procs + " WHERE name = @p0 RETURNING 1", ProcKey(parts)).Count == 0)
                throw new Exception("Cannot drop the procedure '" + parts[parts.Count - 1] + "', because it does not exist or you do not have permission.");
        }

        /// <summary>EXEC [@r =] name args | EXEC ('sql') inside a batch; OUTPUT arguments write back to their variables.</summary>
        void Execute(List<Tok> t, Ctx ctx)
        {
            int i = 1;
            string ret = null;
            if (t.Count > 3 && t[1].IsVar && t[2].Text == "=") { ret = t[1].Text; i = 3; }
            if (i < t.Count && t[i].Text == "(")
            {
                RunBatch(Convert.ToString(Eval(Select(t.Skip(i)), ctx), Inv), new Ctx { Res = ctx.Res });
                return;
            }
            var parts = TSql.ReadName(t, ref i);
            var args = new List<SqlProcParameter>();
            var back = new Dictionary<SqlProcParameter, string>();
            if (i < t.Count)
                foreach (var a in TSql.SplitCommas(t.Skip(i).ToList()))
                {
                    var e = a;
                    var p = new SqlProcParameter();
                    if (e.Count > 2 && e[0].IsVar && e[1].Text == "=") { p.Name = e[0].Text; e = e.Skip(2).ToList(); }
                    if (e.Count > 1 && (e[e.Count - 1].Is("OUTPUT") || e[e.Count - 1].Is("OUT"))) { p.IsOutput = true; e.RemoveAt(e.Count - 1); }
                    if (p.IsOutput && e.Count == 1 && e[0].IsVar) back[p] = e[0].Text;
                    p.Value = Eval(Select(e), ctx);
                    args.Add(p);
                }
            Dictionary<string, object> outs;
            int status = CallProcedure(parts, args, ctx.Res, out outs);
            foreach (var b in back) if (outs.ContainsKey(At(b.Key.Name))) Assign(ctx, b.Value, outs[At(b.Key.Name)]);
            if (ret != null) Assign(ctx, ret, status);
        }

        /// <summary>Runs a kept procedure: binds the arguments (by name, else by position, else the default), runs the body, gives the output values and the status.</summary>
        int CallProcedure(List<string> parts, IList<SqlProcParameter> args, BatchResult res, out Dictionary<string, object> outs)
        {
            outs = new Dictionary<string, object>(Ci);
            string name = parts[parts.Count - 1];
            if (name.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase))
            {
                res.Outcomes.Add(new StatementOutcome { ResultSet = TableCollations(args.Count > 0 ? Convert.ToString(args[0].Value, Inv) : "") });
                return 0;
            }
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && args.Count > 0)
            {
                var c = new Ctx { Res = res };
                // The second argument, the parameter declaration list, is skipped, so the values
                // bind untyped, and no output value ever comes back from sp_executesql. SQL Server
                // declares the parameters with their types and returns OUTPUT values.
                foreach (var a in args.Skip(2)) c.Vars[At(a.Name)] = a.Value ?? DBNull.Value;
                RunBatch(Convert.ToString(args[0].Value, Inv), c);
                return 0;
            }
            var def = HasProcedures() ? Query("SELECT definition FROM " + Procs + " WHERE name = @p0 OR (@p1 = '' AND substr(name, instr(name, '.') + 1) = @p2 COLLATE NOCASE) ORDER BY name NOT LIKE 'dbo.%' LIMIT 1",
                ProcKey(parts), TSql.SchemaOf(parts), name) : new List<object[]>();
            if (def.Count == 0) throw new Exception("Could not find stored procedure '" + string.Join(".", parts.Where(p => p.Length > 0)) + "'.");
            string src = (string)def[0][0];
            var t = TSql.Lex(src);
            int i = 2;
            TSql.ReadName(t, ref i);
            var ctx = new Ctx { Res = res };
            var declared = new List<string>();
            var output = new HashSet<string>(Ci);
            while (i < t.Count && !t[i].Is("AS"))
            {
                if (!t[i].IsVar) { i++; continue; }
                string p = t[i++].Text;
                int st = i, depth = 0;
                for (; i < t.Count && !(depth == 0 && (t[i].Text == "," || t[i].Text == "=" || t[i].Text == ")" || new[] { "OUTPUT", "OUT", "READONLY", "AS" }.Any(t[i].Is))); i++)
                    depth += t[i].Text == "(" ? 1 : t[i].Text == ")" ? -1 : 0;
                ctx.Types[p] = string.Concat(t.Skip(st).Take(i - st).Select(k => k.Text));
                List<Tok> dflt = null;
                if (i < t.Count && t[i].Text == "=")
                {
                    int ds = ++i;
                    while (i < t.Count && t[i].Text != "," && !new[] { "OUTPUT", "OUT", "READONLY", "AS" }.Any(t[i].Is)) i++;
                    dflt = t.GetRange(ds, i - ds);
                }
                for (; i < t.Count && new[] { "OUTPUT", "OUT", "READONLY" }.Any(t[i].Is); i++) if (!t[i].Is("READONLY")) output.Add(p);
                declared.Add(p);
                var a = args.FirstOrDefault(x => !string.IsNullOrEmpty(x.Name) && Ci.Equals(At(x.Name), p));
                if (a == null && declared.Count <= args.Count && string.IsNullOrEmpty(args[declared.Count - 1].Name)) (a = args[declared.Count - 1]).Name = p;
                ctx.Vars[p] = DBNull.Value;
                if (a != null) Assign(ctx, p, a.Value);
                else if (dflt != null) Assign(ctx, p, Eval(Select(dflt), ctx));
                else throw new Exception("Procedure or function '" + name + "' expects parameter '" + p + "', which was not supplied.");
            }
            var extra = args.FirstOrDefault(x => string.IsNullOrEmpty(x.Name) || !declared.Contains(At(x.Name), Ci));
            if (extra != null) throw new Exception(string.IsNullOrEmpty(extra.Name) ? "Procedure or function " + name + " has too many arguments specified." : At(extra.Name) + " is not a parameter for procedure " + name + ".");
            i++;
            bool noCount = _noCount;
            try
            {
                foreach (var s in TSql.ParseList(t, ref i, src, false))
                    if (!Run(s, ctx)) break;
            }
            finally { _noCount = noCount; }
            foreach (var a in args)
                if (a.IsOutput && output.Contains(At(a.Name))) outs[At(a.Name)] = ctx.Vars[At(a.Name)];
            return ctx.Status;
        }

        /// <summary>sp_tablecollations_100 as SqlBulkCopy reads it: colid, name, tds_collation, collation_name per column.</summary>
        SqlResultSet TableCollations(string table)
        {
            var rs = new SqlResultSet();
            foreach (var c in new[] { "colid smallint", "name nvarchar(128)", "tds_collation nvarchar(5)", "collation_name nvarchar(128)" })
            {
                var col = new SqlColumn { Name = c.Split(' ')[0] };
                ApplyType(col, c.Split(' ')[1]);
                rs.Columns.Add(col);
            }
            var at = Resolve(TSql.ParseName(table));
            if (at != null)
                foreach (var r in Query("PRAGMA " + TSql.QName(at[0]) + ".table_info(" + TSql.QStr(at[1]) + ")"))
                    rs.Rows.Add(new object[] { (short)(Convert.ToInt32(r[0]) + 1), r[1], DBNull.Value, DBNull.Value });
            return rs;
        }

        // ---- helpers ----

        static string At(string name) { return name == null || name.StartsWith("@") ? name : "@" + name; }

        void Exec(string sql, params object[] args) { using (var c = Command(sql, args)) c.ExecuteNonQuery(); }

        List<object[]> Query(string sql, params object[] args)
        {
            var l = new List<object[]>();
            using (var c = Command(sql, args))
            using (var r = c.ExecuteReader())
                while (r.Read()) { var v = new object[r.FieldCount]; r.GetValues(v); l.Add(v); }
            return l;
        }

        SqliteCommand Command(string sql, object[] args)
        {
            var c = new SqliteCommand(sql, _con) { CommandTimeout = 30 };
            for (int i = 0; i < args.Length; i++) c.Parameters.Add(new SqliteParameter("@p" + i, Bindable(args[i])));
            return c;
        }

        /// <summary>A SQLite error's last line; "no such table" worded as SQL Server does.</summary>
        static string Message(Exception e)
        {
            var m = e.Message.Replace("\r", "").Split('\n').Where(l => l.Trim().Length > 0).Select(l => l.Trim()).LastOrDefault() ?? e.GetType().Name;
            return m.StartsWith("no such table: ") ? "Invalid object name '" + m.Substring(15) + "'." : m;
        }

        /// <summary>Sets SqlType, Length, Precision and Scale from a declared type (INTEGER, the identity column, is int).</summary>
        static void ApplyType(SqlColumn c, string decl)
        {
            decl = (decl ?? "").Trim().ToLowerInvariant();
            int p = decl.IndexOf('(');
            string b = (p < 0 ? decl : decl.Substring(0, p)).Trim();
            var a = p < 0 ? new string[0] : decl.Substring(p + 1).TrimEnd(')', ' ').Split(',').Select(x => x.Trim()).ToArray();
            Func<int, int, int> arg = (i, d) => { int v; return i >= a.Length ? d : a[i] == "max" ? -1 : int.TryParse(a[i], out v) ? v : d; };
            c.Length = 0;
            c.Precision = c.Scale = 0;
            switch (b)
            {
                case "int": case "integer": c.SqlType = "int"; break;
                case "smallint": case "tinyint": case "bigint": case "bit": case "real": c.SqlType = b; break;
                case "decimal": case "numeric": c.SqlType = "decimal"; c.Precision = (byte)arg(0, 18); c.Scale = (byte)arg(1, 0); break;
                // money is reported as decimal(19,4), unlike SQL Server, where money is a type of
                // its own.
                case "money": c.SqlType = "decimal"; c.Precision = 19; c.Scale = 4; break;
                case "float": case "double": c.SqlType = arg(0, 53) <= 24 ? "real" : "float"; break;
                // date, datetime2 and smalldatetime are all reported and converted as datetime,
                // unlike SQL Server, where each is a distinct type.
                case "datetime": case "datetime2": case "smalldatetime": case "date": c.SqlType = "datetime"; break;
                // Any other declared type, binary and uniqueidentifier included, is reported as
                // nvarchar (4000 characters unless a length is given), unlike SQL Server, which
                // keeps the declared type.
                default: c.SqlType = "nvarchar"; c.Length = b == "" || b == "text" || b == "ntext" ? -1 : arg(0, 4000); break;
            }
        }

        static object ToClr(object v, SqlColumn c)
        {
            if (v == null || v == DBNull.Value) return DBNull.Value;
            switch (c.SqlType)
            {
                case "int": return Convert.ToInt32(v, Inv);
                case "smallint": return Convert.ToInt16(v, Inv);
                case "tinyint": return Convert.ToByte(v, Inv);
                case "bigint": return Convert.ToInt64(v, Inv);
                case "bit": return v is string ? (string)v == "1" || Ci.Equals(v, "true") : Convert.ToBoolean(v, Inv);
                case "decimal": return Math.Round(Convert.ToDecimal(v, Inv), c.Scale, MidpointRounding.AwayFromZero);
                case "float": return Convert.ToDouble(v, Inv);
                case "real": return Convert.ToSingle(v, Inv);
                case "datetime": return Convert.ToDateTime(v, Inv);
                // Binary values come back as Base64 text in an nvarchar column, unlike SQL Server,
                // which returns binary data as bytes.
                default: return v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", Inv) : v is byte[] ? Convert.ToBase64String((byte[])v) : Convert.ToString(v, Inv);
            }
        }

        /// <summary>A CLR value as SQLite stores it: dates as text to the millisecond, bit as 0/1, decimals as real.</summary>
        static object Bindable(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            // Dates are rounded to the nearest millisecond, for example 12:00:00.0004 becomes
            // 12:00:00.000. SQL Server's datetime instead rounds to steps of about 1/300 second
            // (.000, .003, .007).
            if (v is DateTime) return new DateTime((((DateTime)v).Ticks + 5000) / 10000 * 10000).ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
            if (v is bool) return (bool)v ? 1L : 0L;
            // Decimals are stored as double, so digits beyond a double's precision are lost,
            // unlike SQL Server's exact decimal storage.
            if (v is decimal || v is float) return Convert.ToDouble(v, Inv);
            if (v is byte || v is sbyte || v is short || v is ushort || v is int || v is uint) return Convert.ToInt64(v, Inv);
            if (v is Guid || v is char || v is TimeSpan || v is DateTimeOffset) return Convert.ToString(v, Inv);
            return v;
        }
    }
}
