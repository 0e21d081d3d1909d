/*
 * Stand-in for SQL Server's T-SQL parser: splits a batch into statements (with or without
 * semicolons, IF/ELSE and BEGIN/END) and rewrites the T-SQL the library writes that SQLite does
 * not take into SQLite SQL. Used by SqliteSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Torderel.Framework.Data.SqlServerStandIn
{
    /// <summary>A token: w word (keyword, name, @variable), i quoted name, s string, n number, o operator.</summary>
    internal sealed class Tok
    {
        public char K;
        public string Text, Val;
        public bool Sp;
        public int Pos, End;
        public bool Is(string upper) { return K == 'w' && Val == upper; }
        public bool IsVar { get { return K == 'w' && Text.StartsWith("@") && !Text.StartsWith("@@"); } }
    }

    /// <summary>A statement: plain tokens, an IF with its branches, or a BEGIN … END block.</summary>
    internal sealed class Stmt
    {
        public List<Tok> T, Cond;
        public Stmt Then, Else;
        public List<Stmt> Block;
        public string Text;
    }

    internal static class TSql
    {
        static readonly HashSet<string> Starts = new HashSet<string> { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP",
            "TRUNCATE", "SET", "IF", "ELSE", "EXEC", "EXECUTE", "DECLARE", "RETURN", "BEGIN", "END", "PRINT", "COMMIT", "ROLLBACK" };
        static readonly HashSet<string> CharTypes = new HashSet<string> { "NVARCHAR", "VARCHAR", "NCHAR", "CHAR", "VARBINARY" };
        static readonly HashSet<string> DateTypes = new HashSet<string> { "DATETIME", "DATETIME2", "SMALLDATETIME", "DATE" };

        public static List<Tok> Lex(string s)
        {
            var r = new List<Tok>();
            int i = 0;
            bool sp = false;
            while (i < s.Length)
            {
                char c = s[i], d = i + 1 < s.Length ? s[i + 1] : '\0';
                if (char.IsWhiteSpace(c)) { sp = true; i++; continue; }
                if (c == '-' && d == '-') { while (i < s.Length && s[i] != '\n') i++; sp = true; continue; }
                if (c == '/' && d == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; sp = true; continue; }
                var t = new Tok { Pos = i, Sp = sp };
                if (c == '\'' || ((c == 'N' || c == 'n') && d == '\''))
                {
                    if (c != '\'') i++;
                    t.K = 's'; t.Val = Quoted(s, ref i, '\'');
                }
                else if (c == '[') { t.K = 'i'; t.Val = Quoted(s, ref i, ']'); }
                else if (c == '"') { t.K = 'i'; t.Val = Quoted(s, ref i, '"'); }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || "_@#$".IndexOf(s[i]) >= 0)) i++;
                    t.K = 'w';
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(d)))
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.'
                        || ((s[i] == '+' || s[i] == '-') && (s[i - 1] == 'e' || s[i - 1] == 'E')))) i++;
                    t.K = 'n';
                }
                else
                {
                    t.K = 'o';
                    i += Array.IndexOf(new[] { "<=", ">=", "<>", "!=", "||", "==", "+=", "-=" }, s.Substring(i, Math.Min(2, s.Length - i))) >= 0 ? 2 : 1;
                }
                t.End = i;
                t.Text = s.Substring(t.Pos, i - t.Pos);
                if (t.K == 'w') t.Val = t.Text.ToUpperInvariant();
                else if (t.Val == null) t.Val = t.Text;
                r.Add(t);
                sp = false;
            }
            return r;
        }

        static string Quoted(string s, ref int i, char close)
        {
            var sb = new StringBuilder();
            for (i++; i < s.Length; i++)
            {
                if (s[i] != close) { sb.Append(s[i]); continue; }
                if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i++; continue; }
                i++;
                break;
            }
            return sb.ToString();
        }

        public static string Up(List<Tok> t, int i) { return i < t.Count && t[i].K == 'w' ? t[i].Val : ""; }

        /// <summary>Statements up to the end of the batch, or up to END when parsing a BEGIN block.</summary>
        public static List<Stmt> ParseList(List<Tok> t, ref int i, string src, bool block)
        {
            var list = new List<Stmt>();
            while (true)
            {
                while (i < t.Count && t[i].Text == ";") i++;
                if (i >= t.Count)
                {
                    if (block) throw new Exception("Incorrect syntax: BEGIN without END.");
                    return list;
                }
                if (block && Up(t, i) == "END") { i++; return list; }
                list.Add(ParseOne(t, ref i, src));
            }
        }

        static Stmt ParseOne(List<Tok> t, ref int i, string src)
        {
            while (i < t.Count && t[i].Text == ";") i++;
            if (i >= t.Count) throw new Exception("Incorrect syntax near the end of the batch.");
            string w = Up(t, i);
            var s = new Stmt();
            if (w == "IF")
            {
                int c = ++i;
                Scan(t, ref i, "IF");
                s.Cond = t.GetRange(c, i - c);
                s.Then = ParseOne(t, ref i, src);
                int j = i;
                while (j < t.Count && t[j].Text == ";") j++;
                if (Up(t, j) == "ELSE") { i = j + 1; s.Else = ParseOne(t, ref i, src); }
                return s;
            }
            if (w == "BEGIN" && Up(t, i + 1) != "TRAN" && Up(t, i + 1) != "TRANSACTION")
            {
                i++;
                s.Block = ParseList(t, ref i, src, true);
                return s;
            }
            if (w == "ELSE" || w == "END" || (t[i].K != 'w' && t[i].Text != "(")) throw new Exception("Incorrect syntax near '" + t[i].Text + "'.");
            int st = i;
            if ((w == "CREATE" || w == "ALTER") && (Up(t, i + 1) == "PROC" || Up(t, i + 1) == "PROCEDURE")) i = t.Count;
            else { i++; Scan(t, ref i, w); }
            s.T = t.GetRange(st, i - st);
            s.Text = src.Substring(t[st].Pos, t[i - 1].End - t[st].Pos);
            return s;
        }

        /// <summary>Moves past one statement's tokens (or an IF condition): up to a semicolon or the next statement's keyword.</summary>
        static void Scan(List<Tok> t, ref int i, string first)
        {
            int depth = 0, cases = 0;
            bool seenSet = false, seenValues = false, seenSelect = false;
            string prev = "";
            for (; i < t.Count; i++)
            {
                var k = t[i];
                if (k.Text == "(") depth++;
                else if (k.Text == ")") depth--;
                else if (k.Text == ";" && depth <= 0) return;
                else if (k.K == 'w')
                {
                    if (k.Val == "CASE") cases++;
                    else if (k.Val == "END" && cases > 0) cases--;
                    else if (depth <= 0 && cases == 0 && Starts.Contains(k.Val))
                    {
                        bool cont = k.Val == "SELECT" ? (prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT"
                                || (first == "INSERT" && !seenValues && !seenSelect))
                            : k.Val == "SET" ? first == "UPDATE" && !seenSet
                            : k.Val == "DROP" && first == "ALTER";
                        if (!cont) return;
                        seenSelect |= k.Val == "SELECT";
                        seenSet |= k.Val == "SET";
                    }
                    seenValues |= k.Val == "VALUES";
                }
                prev = k.K == 'w' ? k.Val : "";
            }
        }

        /// <summary>A dotted name (a.b.c, [a].[b], ..c); empty parts stay empty. Stops after the name.</summary>
        public static List<string> ReadName(List<Tok> t, ref int i)
        {
            var parts = new List<string>();
            while (true)
            {
                if (i < t.Count && (t[i].K == 'i' || (t[i].K == 'w' && !t[i].Text.StartsWith("@")))) parts.Add(t[i++].K == 'i' ? t[i - 1].Val : t[i - 1].Text);
                else parts.Add("");
                if (i < t.Count && t[i].Text == ".") { i++; continue; }
                return parts;
            }
        }

        public static List<string> ParseName(string name) { int i = 0; return ReadName(Lex(name ?? ""), ref i); }

        /// <summary>Schema part of a dotted name ("" when none).</summary>
        public static string SchemaOf(List<string> parts) { return parts.Count > 1 ? parts[parts.Count - 2] : ""; }

        public static string QName(string s) { return "\"" + s.Replace("\"", "\"\"") + "\""; }
        public static string QStr(string s) { return "'" + s.Replace("'", "''") + "'"; }

        /// <summary>Splits tokens at top-level commas.</summary>
        public static List<List<Tok>> SplitCommas(List<Tok> t)
        {
            var r = new List<List<Tok>> { new List<Tok>() };
            int depth = 0;
            foreach (var k in t)
            {
                if (k.Text == "(") depth++;
                if (k.Text == ")") depth--;
                if (k.Text == "," && depth == 0) r.Add(new List<Tok>());
                else r[r.Count - 1].Add(k);
            }
            return r;
        }

        /// <summary>ALTER TABLE … DROP [c] -> DROP COLUMN [c].</summary>
        public static List<Tok> AlterDrop(List<Tok> t)
        {
            var r = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                r.Add(t[i]);
                // A bare DROP name becomes DROP COLUMN here, whereas SQL Server reads ALTER TABLE
                // … DROP name as dropping a constraint, since the CONSTRAINT keyword is optional
                // there.
                if (i > 0 && t[i].Is("DROP") && i + 1 < t.Count && !t[i + 1].Is("COLUMN") && !t[i + 1].Is("CONSTRAINT")) r.Add(W("COLUMN"));
            }
            return r;
        }

        static Tok W(string text) { return new Tok { K = 'w', Text = text, Val = text.ToUpperInvariant(), Sp = true }; }

        /// <summary>CREATE TABLE: IDENTITY column -> INTEGER PRIMARY KEY AUTOINCREMENT; the PRIMARY KEY constraint
        /// listing it is dropped (or kept as UNIQUE when it lists more columns); a missing comma before a
        /// table constraint is added; what follows the column list (ON [PRIMARY]) is dropped; date columns
        /// get the collation DATETIME (SqliteSession), so that they compare as dates however they were written.</summary>
        public static List<Tok> CreateTable(List<Tok> t)
        {
            int open = t.FindIndex(k => k.Text == "("), depth = 0, close = -1;
            if (open < 0) return t;
            for (int j = open; j < t.Count && close < 0; j++)
            {
                if (t[j].Text == "(") depth++;
                if (t[j].Text == ")" && --depth == 0) close = j;
            }
            if (close < 0) return t;
            var items = new List<List<Tok>>();
            foreach (var item in SplitCommas(t.GetRange(open + 1, close - open - 1)))
            {
                int cut = -1;
                for (int j = 1; j < item.Count && cut < 0; j++) if (IsTableConstraint(item, j)) cut = j;
                if (cut > 0) { items.Add(item.GetRange(0, cut)); items.Add(item.GetRange(cut, item.Count - cut)); }
                else items.Add(item);
            }
            var ident = items.FirstOrDefault(it => it.Count > 0 && it.Any(k => k.Is("IDENTITY")));
            var r = t.GetRange(0, open + 1);
            bool first = true;
            foreach (var item in items)
            {
                var it = item;
                if (it == ident) it = new List<Tok> { it[0], W("INTEGER"), W("PRIMARY"), W("KEY"), W("AUTOINCREMENT") };
                else if (it.Count > 1 && DateTypes.Contains(it[1].Val.ToUpperInvariant())) it = it.Concat(new[] { W("COLLATE"), W("DATETIME") }).ToList();
                else if (ident != null && IsTableConstraint(it, 0) && it.Any(k => k.Is("PRIMARY")))
                {
                    int lp = it.FindIndex(k => k.Text == "(");
                    var cols = it.Skip(lp + 1).Where(k => k.K == 'i' || k.K == 'w').Select(k => k.Val).ToList();
                    if (cols.Count == 1 && string.Equals(cols[0], ident[0].Val, StringComparison.OrdinalIgnoreCase)) continue;
                    int pk = it.FindIndex(k => k.Is("PRIMARY"));
                    it = it.Take(pk).Concat(new[] { W("UNIQUE") }).Concat(it.Skip(pk + 2)).ToList();
                }
                if (!first) r.Add(new Tok { K = 'o', Text = ",", Val = "," });
                r.AddRange(it);
                first = false;
            }
            r.Add(t[close]);
            return r;
        }

        static bool IsTableConstraint(List<Tok> it, int j)
        {
            if (j < 0 || j >= it.Count) return false;
            if (it[j].Is("CONSTRAINT")) j += 2;
            if (j < it.Count && it[j].Is("PRIMARY")) j += 2;
            else if (j < it.Count && it[j].Is("UNIQUE")) j++;
            else return false;
            while (j < it.Count && (it[j].Is("CLUSTERED") || it[j].Is("NONCLUSTERED"))) j++;
            return j < it.Count && it[j].Text == "(";
        }

        /// <summary>The token-level rewrites: N'…', [dbo]. -> main., (max) -> (-1), + between strings -> ||,
        /// CLUSTERED dropped, @@TRANCOUNT/@@IDENTITY/@@ROWCOUNT/SCOPE_IDENTITY(), OBJECT_ID('name') -> a sys.objects lookup.</summary>
        public static string Rewrite(List<Tok> t, int tranCount)
        {
            bool concat = Enumerable.Range(0, t.Count).Any(j => t[j].Text == "+"
                && ((j > 0 && t[j - 1].K == 's') || (j + 1 < t.Count && t[j + 1].K == 's')));
            var sb = new StringBuilder();
            for (int i = 0; i < t.Count; i++)
            {
                var k = t[i];
                string o = k.Text;
                bool dotNext = i + 1 < t.Count && t[i + 1].Text == ".";
                if (k.K == 's') o = QStr(k.Val);
                else if ((k.K == 'i' || k.K == 'w') && dotNext && k.Val.Equals("dbo", StringComparison.OrdinalIgnoreCase)) o = "main";
                else if (k.K == 'i') o = k.Val.Contains("]") ? QName(k.Val) : "[" + k.Val + "]";
                else if (k.Is("CLUSTERED") || k.Is("NONCLUSTERED")) continue;
                else if (k.Is("@@TRANCOUNT")) o = tranCount.ToString();
                else if (k.Is("@@IDENTITY")) o = "last_insert_rowid()";
                else if (k.Is("@@ROWCOUNT")) o = "changes()";
                else if (k.Is("SCOPE_IDENTITY") && i + 2 < t.Count && t[i + 2].Text == ")") { o = "last_insert_rowid()"; i += 2; }
                else if (k.Is("OBJECT_ID") && i + 3 < t.Count && t[i + 2].K == 's' && t[i + 3].Text == ")")
                {
                    var n = ParseName(t[i + 2].Val);
                    string sch = SchemaOf(n);
                    o = "(SELECT object_id FROM sys.objects WHERE name = " + QStr(n[n.Count - 1])
                        + (sch.Length > 0 ? " AND schema_name = " + QStr(sch) : "") + " ORDER BY schema_id LIMIT 1)";
                    i += 3;
                }
                else if (k.Is("MAX") && i > 1 && t[i - 1].Text == "(" && i + 1 < t.Count && t[i + 1].Text == ")" && CharTypes.Contains(t[i - 2].Val)) o = "-1";
                else if (k.Text == "+" && concat) o = "||";
                if (k.Sp && sb.Length > 0) sb.Append(' ');
                sb.Append(o);
            }
            return sb.ToString();
        }
    }
}
