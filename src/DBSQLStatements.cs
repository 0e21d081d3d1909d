/*
 * Produces T-SQL statement text for SQL Server as plain strings and never runs anything itself.
 * The class has no fields, so each method depends only on its arguments and the helpers it calls.
 * The CREATE TABLE families read column definitions either from DataTable.Columns and PrimaryKey
 * or from a schema table that has one row per column. They map each .NET type to a SQL type
 * through GetSQLType and wrap identifiers in brackets via GetSaveTableName or GetEscapedName. The
 * INSERT builders turn row values into literals with GetValueSQL and splice them in through
 * composite format strings, while the UPDATE builders and the raw-field INSERT overloads paste
 * caller-supplied text unchanged. The remaining helpers format single values, dates and defaults,
 * and build catalog queries against sys.objects and the INFORMATION_SCHEMA views.
 */
namespace De.Torderel.CPWS.Framework.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Provides static methods for SQL statements.
    /// </summary>
    public static class DBSQLStatements
    {
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, DataTable dtTable)
        {
            // Builds the statement from dtTable.Columns in column order, so the CREATE TABLE
            // column order matches the DataTable. For a table Orders with Id (Int32, primary key)
            // and Name (String, MaxLength 50), the result is "CREATE TABLE [Orders] ([Id]
            // INT,[Name] NVARCHAR(50) NULL CONSTRAINT [PK_Orders] PRIMARY KEY CLUSTERED ([Id])",
            // followed by Environment.NewLine and ")".
            string strSQL;

            // A dotted name such as dbo.Orders becomes [dbo].[Orders], because GetSaveTableName
            // brackets each part separately.
            string strSaveTableName = GetSaveTableName(strTableName);

            strSQL = "CREATE TABLE " + strSaveTableName + " (";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // The column name is escaped and bracketed here. The type text comes from
                // GetSQLType(DataColumn), which uses precision 18 and scale 2 for floating and
                // decimal types, and NVARCHAR(max) for strings whose MaxLength is -1 or at least
                // 4000.
                strSQL += "[" + GetEscapedName(dc.ColumnName) + "] " + GetSQLType(dc);

                // Primary-key columns get no nullability clause and every other column gets an
                // explicit NULL. When the table has no primary key at all, every column falls to
                // the NULL branch.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    // Contains is LINQ over the DataColumn[] returned by PrimaryKey and compares
                    // column instances, not names.
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Removes the comma left by the last column so that the constraint or the closing
            // parenthesis can follow directly. An empty column collection leaves "CREATE TABLE [T]
            // (" untouched.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint clause is emitted only when the DataTable has a PrimaryKey. It is
            // appended right after the last column definition, with no separating comma.
            if (dtTable.PrimaryKey.Length > 0)
            {
                // The constraint name is PK_ plus the escaped table name as passed in. A dotted
                // input such as dbo.Orders therefore yields [PK_dbo.Orders], while the table
                // itself is written as [dbo].[Orders].
                strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";

                // Key columns are listed in PrimaryKey order, which may differ from column order;
                // PrimaryKey {B, A} gives ([B],[A]).
                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    strSQL = strSQL + "[" + GetEscapedName(dc.ColumnName) + "],";
                }

                // Trims the final comma of the key list, closes the list and adds
                // Environment.NewLine before the table's closing parenthesis.
                strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")" + System.Environment.NewLine;
            }

            // Closes the column list that was opened after the table name.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, DataTable dtTable, string strColPrefix)
        {
            // Assembles the text the same way as the two-argument overload, except that every
            // column name, including the key columns in the constraint, first passes through
            // HelperRoutines.EnsurePrefix with strColPrefix. The table name and the constraint
            // name do not go through it.
            string strSQL;

            string strSaveTableName = GetSaveTableName(strTableName);

            strSQL = "CREATE TABLE " + strSaveTableName + " (";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // The table receives the prefixed name, but the primary-key test below still
                // compares DataColumn objects, so prefixing has no bearing on which columns count
                // as keys.
                strSQL += "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "] " + GetSQLType(dc);

                // Non-key columns get NULL and key columns get only the separating comma, the same
                // as without a prefix.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Drops the trailing comma of the last column definition.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            if (dtTable.PrimaryKey.Length > 0)
            {
                // The constraint name uses the unprefixed table name; only column names carry
                // strColPrefix.
                strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";

                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    // Key columns go through the same EnsurePrefix call as in the column list, so
                    // the constraint names the same columns as the definitions above.
                    strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "],";
                }

                strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")" + System.Environment.NewLine;
            }

            // The final parenthesis closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, string strDBSchema, DataTable dtTable)
        {
            // Differs from the two-argument overload only in how the table is named. strDBSchema
            // and strTableName are escaped separately and written as [schema].[table], so a dot
            // inside strTableName stays inside one identifier instead of splitting it.
            string strSQL;

            // Schema sales and table Orders give "CREATE TABLE [sales].[Orders] (".
            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // Column types again come from GetSQLType(DataColumn), so a Decimal column becomes
                // DECIMAL(18,2).
                strSQL += "[" + GetEscapedName(dc.ColumnName) + "] " + GetSQLType(dc);

                // Key columns are detected by DataColumn identity in dtTable.PrimaryKey; all other
                // columns receive NULL.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Strips the trailing comma of the last column.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            if (dtTable.PrimaryKey.Length > 0)
            {
                // Only strTableName appears in the constraint name, without the schema, so
                // [sales].[Orders] gets [PK_Orders].
                strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";

                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    strSQL = strSQL + "[" + GetEscapedName(dc.ColumnName) + "],";
                }

                strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")" + System.Environment.NewLine;
            }

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>
        /// SQL to create a table.
        /// </returns>
        public static string GetCreateTableSQL(string strTableName, string strDBSchema, DataTable dtTable, string strColPrefix)
        {
            // Combines the schema-qualified table name of the previous overload with the column
            // prefixing of the strColPrefix overloads. The nullability and constraint logic is
            // unchanged.
            string strSQL;

            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // Each definition uses the name returned by
                // HelperRoutines.EnsurePrefix(strColPrefix, ColumnName).
                strSQL += "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "] " + GetSQLType(dc);

                // NULL is written for non-key columns and nothing for key columns, as in the other
                // DataColumn-based overloads.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Removes the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            if (dtTable.PrimaryKey.Length > 0)
            {
                // The constraint name comes from the bare table name, without the schema or the
                // prefix.
                strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";

                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    // Constraint columns carry the same prefix as their definitions.
                    strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "],";
                }

                strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")" + System.Environment.NewLine;
            }

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="primaryKeys">The primary keys.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, DataTable dtTable, Int32[] primaryKeys)
        {
            // Works from a schema table rather than from DataTable.Columns. Each schema row
            // describes one column through its ColumnName, DataType, ColumnSize, NumericPrecision
            // and NumericScale fields, and optionally IsHidden and IsKey. Keys come from
            // primaryKeys when that array is non-empty; otherwise they come from the rows flagged
            // IsKey, found through GetPrimaryKeys.
            string strSQL, strPrimaryColumns;
            DataTable dtColumns = null;
            bool blnPrimaryColumns;

            // When DBFunctions.IsSchemaTable reports OpSucceeded, dtTable itself is taken as the
            // schema table. Otherwise DataTableReader.GetSchemaTable derives one from dtTable's
            // columns.
            if (DBFunctions.IsSchemaTable(dtTable).OpSucceeded)
            {
                dtColumns = dtTable;
            }
            else
            {
                // The reader is needed only for its schema. It is closed and disposed right after
                // GetSchemaTable, and only the schema DataTable it returned is used afterwards.
                DataTableReader dtReader = new DataTableReader(dtTable);

                dtColumns = dtReader.GetSchemaTable();
                dtReader.Close();
                dtReader.Dispose();
            }
            string strSaveTableName = GetSaveTableName(strTableName);
            // A null or empty primaryKeys array switches key detection to the IsKey flags of the
            // schema rows.
            blnPrimaryColumns = (primaryKeys != null) && (primaryKeys.Length > 0);
            strSQL = "CREATE TABLE " + strSaveTableName + " (";

            // Rows are visited in schema order, so the column order in the statement follows the
            // rows of dtColumns.
            foreach (DataRow drColumn in dtColumns.Rows)
            {
                bool blnColIsPrimary;

                // With explicit keys this starts false, and the index loop below may set it.
                // Without explicit keys it reads the IsKey names through GetPrimaryKeys, which
                // builds the key list again for each row.
                blnColIsPrimary = !blnPrimaryColumns && GetPrimaryKeys(dtColumns).Contains(drColumn["ColumnName"].ToString());

                // Rows whose IsHidden value is true are left out entirely; when the schema table
                // has no IsHidden column, every row is written. Hidden rows leave the loop body
                // through continue, so they also get no NULL clause and no comma.
                if (!dtColumns.Columns.Contains("IsHidden") || (bool)drColumn["IsHidden"] == false)
                {
                    // The type comes from GetSQLType(DataRow). It reads size, precision and scale
                    // from the schema row and falls back to size -1, precision 18 and scale 2 when
                    // those fields are empty.
                    strSQL = strSQL + "[" + GetEscapedName(drColumn["ColumnName"].ToString()) + "] " + GetSQLType(drColumn);
                }
                else
                {
                    continue;
                }
                if (blnPrimaryColumns)
                {
                    // Each entry of primaryKeys is a row index into dtColumns, that is, a column
                    // ordinal, and is compared with the current row by ColumnName. primaryKeys {0,
                    // 2} marks the first and third schema rows as keys. An index outside the row
                    // range throws.
                    foreach (int index in primaryKeys)
                    {
                        if (dtColumns.Rows[index]["ColumnName"].ToString() == drColumn["ColumnName"].ToString())
                        {
                            blnColIsPrimary = true;
                            break;
                        }
                    }
                }

                // Key columns get no NULL clause; every other visible column gets NULL.
                if (blnColIsPrimary == false)
                {
                    strSQL += " NULL,";
                }
                else
                {
                    strSQL += ",";
                }
            }

            // Removes the trailing comma of the last visible column.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint text is prepared separately and appended only if at least one key
            // column turns up.
            strPrimaryColumns = " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            if (blnPrimaryColumns)
            {
                // Explicit keys are listed in primaryKeys order and separated by ", ". With
                // columns Id and Name, {1, 0} gives ([Name], [Id]); the surplus separator is
                // trimmed below.
                foreach (int index in primaryKeys)
                {
                    strPrimaryColumns = strPrimaryColumns + "[" + GetEscapedName(dtColumns.Rows[index]["ColumnName"].ToString()) + "], ";
                }
            }
            else
            {
                string strPKs;

                // Without explicit keys, the IsKey-flagged names are joined with ", ". An empty
                // result leaves blnPrimaryColumns false, so the constraint is left out.
                strPKs = string.Join(", ", GetPrimaryKeys(dtColumns).Select(strPK => "[" + GetEscapedName(strPK) + "]"));
                strPrimaryColumns += strPKs;
                blnPrimaryColumns = strPKs.Length > 0;
            }
            // Strips the trailing comma and space left by the explicit-key loop; the joined IsKey
            // names leave nothing to strip.
            strPrimaryColumns = strPrimaryColumns.TrimEnd(new char[] { ',', ' ', '\n' });

            // Columns Id and Name with primaryKeys {0} yield "...[Id] INT,[Name] ... NULL
            // CONSTRAINT [PK_T] PRIMARY KEY CLUSTERED ([Id]))". The first parenthesis closes the
            // key list and the second closes the column list.
            if (blnPrimaryColumns)
            {
                strSQL = strSQL + strPrimaryColumns + ")";
            }
            // Closes the column list whether or not a constraint was added.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="primaryKeys">The primary keys.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, DataTable dtTable, Int32[] primaryKeys, string strColPrefix)
        {
            // Follows the same schema-table steps as the overload without strColPrefix. Every
            // column name in the definitions and in the constraint passes through
            // HelperRoutines.EnsurePrefix, while the primaryKeys entries and the IsKey names are
            // still matched against the unprefixed ColumnName values.
            string strSQL, strPrimaryColumns;
            DataTable dtColumns = null;
            bool blnPrimaryColumns;

            // Uses dtTable directly if DBFunctions.IsSchemaTable reports OpSucceeded; otherwise
            // its schema table is read through a DataTableReader.
            if (DBFunctions.IsSchemaTable(dtTable).OpSucceeded)
            {
                dtColumns = dtTable;
            }
            else
            {
                DataTableReader dtReader = new DataTableReader(dtTable);

                dtColumns = dtReader.GetSchemaTable();
                dtReader.Close();
                dtReader.Dispose();
            }
            // Explicit keys take precedence over the IsKey flags whenever the array has at least
            // one entry.
            blnPrimaryColumns = (primaryKeys != null) && (primaryKeys.Length > 0);
            string strSaveTableName = GetSaveTableName(strTableName);
            strSQL = "CREATE TABLE " + strSaveTableName + " (";

            foreach (DataRow drColumn in dtColumns.Rows)
            {
                bool blnColIsPrimary;

                // IsKey-based detection, active only when primaryKeys is null or empty.
                blnColIsPrimary = !blnPrimaryColumns && GetPrimaryKeys(dtColumns).Contains(drColumn["ColumnName"].ToString());

                // Visible rows are written with the prefixed name, and rows with IsHidden true are
                // skipped.
                if (!dtColumns.Columns.Contains("IsHidden") || (bool)drColumn["IsHidden"] == false)
                {
                    strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, drColumn["ColumnName"].ToString())) + "] " + GetSQLType(drColumn);
                }
                else
                {
                    continue;
                }
                if (blnPrimaryColumns)
                {
                    // Compares the schema row at each listed index with the current row by
                    // unprefixed ColumnName.
                    foreach (int index in primaryKeys)
                    {
                        if (dtColumns.Rows[index]["ColumnName"].ToString() == drColumn["ColumnName"].ToString())
                        {
                            blnColIsPrimary = true;
                            break;
                        }
                    }
                }

                // Non-key columns are declared NULL, and key columns get no nullability clause.
                if (blnColIsPrimary == false)
                {
                    strSQL += " NULL,";
                }
                else
                {
                    strSQL += ",";
                }
            }

            // Drops the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint name is built from the table name without the prefix.
            strPrimaryColumns = " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            if (blnPrimaryColumns)
            {
                // The prefix is applied to constraint columns as well, so they match the prefixed
                // definitions.
                foreach (int index in primaryKeys)
                {
                    strPrimaryColumns = strPrimaryColumns + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dtColumns.Rows[index]["ColumnName"].ToString())) + "], ";
                }
            }
            else
            {
                string strPKs;

                // Each IsKey name is prefixed and bracketed before the names are joined.
                strPKs = string.Join(", ", GetPrimaryKeys(dtColumns).Select(strPK => "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, strPK)) + "]"));
                strPrimaryColumns += strPKs;
                blnPrimaryColumns = strPKs.Length > 0;
            }
            // Removes the ", " after the last explicit key.
            strPrimaryColumns = strPrimaryColumns.TrimEnd(new char[] { ',', ' ', '\n' });

            // The constraint and the closing parenthesis of the key list are added only when some
            // key was found.
            if (blnPrimaryColumns)
            {
                strSQL = strSQL + strPrimaryColumns + ")";
            }
            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="primaryKeys">The primary keys.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, string strDBSchema, DataTable dtTable, Int32[] primaryKeys)
        {
            // Schema-qualified variant of the int[] overload. The table is written as
            // [schema].[table] from separately escaped parts, and every other step is the same.
            string strSQL;
            DataTable dtColumns = null;

            // The schema table is either dtTable itself or one derived through DataTableReader.
            if (DBFunctions.IsSchemaTable(dtTable).OpSucceeded)
            {
                dtColumns = dtTable;
            }
            else
            {
                DataTableReader dtReader = new DataTableReader(dtTable);

                dtColumns = dtReader.GetSchemaTable();
                dtReader.Close();
                dtReader.Dispose();
            }
            // A non-empty primaryKeys array selects explicit keys; otherwise the IsKey flags
            // decide.
            bool blnPrimaryColumns = (primaryKeys != null) && (primaryKeys.Length > 0);

            // Schema sales and table T give "CREATE TABLE [sales].[T] (".
            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            foreach (DataRow drColumn in dtColumns.Rows)
            {
                bool blnColIsPrimary;

                // IsKey lookup, used only when no explicit keys are given.
                blnColIsPrimary = !blnPrimaryColumns && GetPrimaryKeys(dtColumns).Contains(drColumn["ColumnName"].ToString());

                // Skips rows flagged IsHidden; all rows are written if the schema has no IsHidden
                // column.
                if (!dtColumns.Columns.Contains("IsHidden") || (bool)drColumn["IsHidden"] == false)
                {
                    strSQL = strSQL + "[" + GetEscapedName(drColumn["ColumnName"].ToString()) + "] " + GetSQLType(drColumn);
                }
                else
                {
                    continue;
                }
                if (blnPrimaryColumns)
                {
                    // Marks the current column as a key when any listed schema row has the same
                    // ColumnName.
                    foreach (int index in primaryKeys)
                    {
                        if (dtColumns.Rows[index]["ColumnName"].ToString() == drColumn["ColumnName"].ToString())
                        {
                            blnColIsPrimary = true;
                            break;
                        }
                    }
                }

                // Key columns leave out NULL.
                if (blnColIsPrimary == false)
                {
                    strSQL += " NULL,";
                }
                else
                {
                    strSQL += ",";
                }
            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });
            // The constraint name uses strTableName only, not the schema.
            string strPrimaryColumns
                = " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            if (blnPrimaryColumns)
            {
                // Explicit keys are listed in array order.
                foreach (int index in primaryKeys)
                {
                    strPrimaryColumns = strPrimaryColumns + "[" + GetEscapedName(dtColumns.Rows[index]["ColumnName"].ToString()) + "], ";
                }
            }
            else
            {
                string strPKs;

                // Joins the IsKey names; blnPrimaryColumns becomes false when there are none.
                strPKs = string.Join(", ", GetPrimaryKeys(dtColumns).Select(strPK => "[" + GetEscapedName(strPK) + "]"));
                strPrimaryColumns += strPKs;
                blnPrimaryColumns = strPKs.Length > 0;
            }
            // Trims the trailing ", ".
            strPrimaryColumns = strPrimaryColumns.TrimEnd(new char[] { ',', ' ', '\n' });

            // Adds the constraint only when keys exist.
            if (blnPrimaryColumns)
            {
                strSQL = strSQL + strPrimaryColumns + ")";
            }
            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="primaryKeys">The primary keys.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, string strDBSchema, DataTable dtTable, Int32[] primaryKeys, string strColPrefix)
        {
            // Schema-qualified and prefixed variant. Here the key test and the NULL clause sit
            // inside the visible-row branch instead of following a continue. Hidden rows still
            // produce no output at all.
            string strSQL;
            DataTable dtColumns = null;

            // The schema table comes from dtTable or from a DataTableReader over it.
            if (DBFunctions.IsSchemaTable(dtTable).OpSucceeded)
            {
                dtColumns = dtTable;
            }
            else
            {
                DataTableReader dtReader = new DataTableReader(dtTable);

                dtColumns = dtReader.GetSchemaTable();
                dtReader.Close();
                dtReader.Dispose();
            }
            // Explicit keys apply when the array is non-empty; otherwise the IsKey flags decide.
            bool blnPrimaryColumns = (primaryKeys != null) && (primaryKeys.Length > 0);

            // The schema and the table are escaped separately and joined as [schema].[table].
            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            foreach (DataRow drColumn in dtColumns.Rows)
            {
                bool blnColIsPrimary;

                // IsKey detection is used only without explicit keys.
                blnColIsPrimary = !blnPrimaryColumns && GetPrimaryKeys(dtColumns).Contains(drColumn["ColumnName"].ToString());

                if (!dtColumns.Columns.Contains("IsHidden") || (bool)drColumn["IsHidden"] == false)
                {
                    // Only visible rows get a definition; a hidden row skips the whole if block
                    // and adds nothing.
                    strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, drColumn["ColumnName"].ToString())) + "] " + GetSQLType(drColumn);
                    if (blnPrimaryColumns)
                    {
                        // Explicit indexes are compared by unprefixed ColumnName.
                        foreach (int index in primaryKeys)
                        {
                            if (dtColumns.Rows[index]["ColumnName"].ToString() == drColumn["ColumnName"].ToString())
                            {
                                blnColIsPrimary = true;
                                break;
                            }
                        }
                    }

                    // Non-key columns get NULL.
                    if (blnColIsPrimary == false)
                    {
                        strSQL += " NULL,";
                    }
                    else
                    {
                        strSQL += ",";
                    }
                }
            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });
            // The constraint name uses the bare table name.
            string strPrimaryColumns
                = " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            if (blnPrimaryColumns)
            {
                // Explicit key columns are prefixed like their definitions.
                foreach (int index in primaryKeys)
                {
                    strPrimaryColumns = strPrimaryColumns + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dtColumns.Rows[index]["ColumnName"].ToString())) + "], ";
                }
            }
            else
            {
                string strPKs;

                // IsKey names are prefixed before they are joined.
                strPKs = string.Join(", ", GetPrimaryKeys(dtColumns).Select(strPK => "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, strPK)) + "]"));
                strPrimaryColumns += strPKs;
                blnPrimaryColumns = strPKs.Length > 0;
            }
            // Trims the trailing ", ".
            strPrimaryColumns = strPrimaryColumns.TrimEnd(new char[] { ',', ' ', '\n' });

            // The constraint is appended only when keys exist.
            if (blnPrimaryColumns == true)
            {
                strSQL = strSQL + strPrimaryColumns + ")";
            }
            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="fieldToDecimalPlace">The field to decimal place.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace)
        {
            // Follows the two-argument DataColumn overload but lets the caller set the numeric
            // scale per column. Each column's scale is looked up in fieldToDecimalPlace by its
            // ColumnName and defaults to 0, while the precision stays 18.
            string strSQL;
            int decimalPlace;
            string strSaveTableName = GetSaveTableName(strTableName);

            strSQL = "CREATE TABLE " + strSaveTableName + " (";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // Reset for every column so that a scale found for one column does not carry over
                // to the next.
                decimalPlace = 0;
                // With {"Price": 4}, a Decimal column Price becomes DECIMAL(18,4) and a Decimal
                // column Tax becomes DECIMAL(18,0), unlike the scale of 2 used by
                // GetSQLType(DataColumn). The lookup uses the dictionary's own key comparer, and a
                // null dictionary throws.
                if (fieldToDecimalPlace.ContainsKey(dc.ColumnName))
                {
                    decimalPlace = fieldToDecimalPlace[dc.ColumnName];
                }
                // Non-numeric types ignore the scale, so entries for string or integer columns
                // have no effect.
                strSQL += "[" + GetEscapedName(dc.ColumnName) + "] " + GetSQLType(dc, decimalPlace);

                // Key columns, found by DataColumn identity, get no NULL clause.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint is written only when dtTable has a PrimaryKey.
            if (dtTable.PrimaryKey.Length > 0)
            {
                strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";

                // Key order follows PrimaryKey.
                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    strSQL = strSQL + "[" + GetEscapedName(dc.ColumnName) + "],";
                }

                // Closes the key list and adds Environment.NewLine.
                strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")" + System.Environment.NewLine;
            }

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="fieldToDecimalPlace">The field to decimal place.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace, string strColPrefix)
        {
            // Per-column scale as in the previous overload, with column names prefixed. The
            // dictionary is keyed by the original ColumnName, not by the prefixed name.
            string strSQL;
            int decimalPlace;
            string strSaveTableName = GetSaveTableName(strTableName);

            strSQL = "CREATE TABLE " + strSaveTableName + " (";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // Reset so that a column without an entry gets scale 0.
                decimalPlace = 0;
                // Looked up with the unprefixed name; an entry under the prefixed name would not
                // match.
                if (fieldToDecimalPlace.ContainsKey(dc.ColumnName))
                {
                    decimalPlace = fieldToDecimalPlace[dc.ColumnName];
                }
                // Prefixed name, then the type with the chosen scale.
                strSQL += "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "] " + GetSQLType(dc, decimalPlace);

                // Key membership is tested on the DataColumn object, independent of the prefix.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint is emitted only when a PrimaryKey exists.
            if (dtTable.PrimaryKey.Length > 0)
            {
                // The constraint name uses the unprefixed table name.
                strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";

                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    // Key columns are prefixed to match their definitions.
                    strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "],";
                }

                // Closes the key list, followed by Environment.NewLine.
                strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")" + System.Environment.NewLine;
            }

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="fieldToDecimalPlace">The field to decimal place.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, string strDBSchema, DataTable dtTable,
            Dictionary<string, int> fieldToDecimalPlace)
        {
            // Schema-qualified table name with per-column scale; key handling is the same as in
            // the DataColumn overloads.
            string strSQL;
            int decimalPlace;
            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // Scale 0 unless the dictionary names this column.
                decimalPlace = 0;
                // ContainsKey followed by the indexer reads the stored scale for this ColumnName.
                if (fieldToDecimalPlace.ContainsKey(dc.ColumnName))
                {
                    decimalPlace = fieldToDecimalPlace[dc.ColumnName];
                }
                // DECIMAL types use precision 18 with the looked-up scale.
                strSQL += "[" + GetEscapedName(dc.ColumnName) + "] " + GetSQLType(dc, decimalPlace);

                // Key columns get no NULL clause, and the others get NULL.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint is written only for a table with a PrimaryKey.
            if (dtTable.PrimaryKey.Length > 0)
            {
                // The constraint name leaves out the schema.
                strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";

                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    // Key columns in PrimaryKey order.
                    strSQL = strSQL + "[" + GetEscapedName(dc.ColumnName) + "],";
                }

                // Closes the key list and adds Environment.NewLine.
                strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")" + System.Environment.NewLine;
            }

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="fieldToDecimalPlace">The field to decimal place.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table.</returns>
        public static string GetCreateTableSQL(string strTableName, string strDBSchema, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace, string strColPrefix)
        {
            // Schema-qualified, prefixed and with per-column scale; the dictionary is still keyed
            // by the unprefixed ColumnName.
            string strSQL;
            int decimalPlace;

            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // Default scale of 0 for columns missing from the dictionary.
                decimalPlace = 0;
                // The lookup uses the original column name.
                if (fieldToDecimalPlace.ContainsKey(dc.ColumnName))
                {
                    decimalPlace = fieldToDecimalPlace[dc.ColumnName];
                }
                // The definition uses the prefixed name and the looked-up scale.
                strSQL += "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "] " + GetSQLType(dc, decimalPlace);

                // Nullability follows PrimaryKey membership.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint is written only if a PrimaryKey exists.
            if (dtTable.PrimaryKey.Length > 0)
            {
                // The constraint name comes from the bare table name.
                strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";

                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    // Key columns carry the prefix.
                    strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "],";
                }

                // Closes the key list and adds Environment.NewLine.
                strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")" + System.Environment.NewLine;
            }

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, DataTable dtTable)
        {
            // Adds a surrogate column [_ID] of type int NOT NULL IDENTITY (1, 1) in front of the
            // DataTable's columns. It always creates a clustered primary key that starts with _ID,
            // followed by any DataTable.PrimaryKey columns.
            string strSQL;

            string strSaveTableName = GetSaveTableName(strTableName);

            strSQL = "CREATE TABLE " + strSaveTableName + " (";
            // The identity column is written before the loop, so it is the first column of the
            // table, with seed 1 and increment 1.
            strSQL += "[_ID] int NOT NULL IDENTITY (1, 1),";

            foreach (DataColumn dc in dtTable.Columns)
            {
                strSQL += "[" + GetEscapedName(dc.ColumnName) + "] " + GetSQLType(dc);

                // PrimaryKey columns get no nullability clause and the others get NULL, as in
                // GetCreateTableSQL.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Trims the trailing comma of the last data column.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // Unlike GetCreateTableSQL, the constraint is unconditional, since _ID is always
            // available as a key.
            strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            strSQL += "[_ID],";

            // PrimaryKey {Code} gives PRIMARY KEY CLUSTERED ([_ID],[Code]); with no PrimaryKey the
            // list is just ([_ID]).
            if (dtTable.PrimaryKey.Length > 0)
            {
                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    strSQL = strSQL + "[" + GetEscapedName(dc.ColumnName) + "],";
                }
            }

            // Trims the trailing comma of the key list and closes it; no newline is added here,
            // unlike GetCreateTableSQL.
            strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")";

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, DataTable dtTable, string strColPrefix)
        {
            // Same as the two-argument overload, but the identity column name passes through
            // EnsurePrefix too, as do all data columns and key columns.
            string strSQL;

            string strSaveTableName = GetSaveTableName(strTableName);

            strSQL = "CREATE TABLE " + strSaveTableName + " (";
            // The identity column's name is HelperRoutines.EnsurePrefix(strColPrefix, "_ID"), so
            // it follows the same prefixing as the data columns.
            strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "] int NOT NULL IDENTITY (1, 1),";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // Data columns follow the identity column with prefixed names.
                strSQL += "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "] " + GetSQLType(dc);

                // Key membership is decided by DataColumn identity, not by the prefixed name.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint is always present because of the identity column.
            strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            // Repeats the prefixed identity name so that the key names the same column as the
            // definition above.
            strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "],";

            // Any PrimaryKey columns follow the identity column in the clustered key.
            if (dtTable.PrimaryKey.Length > 0)
            {
                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "],";
                }
            }

            // Removes the last comma and closes the key list.
            strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")";

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, string strDBSchema, DataTable dtTable)
        {
            // Schema-qualified table name; the identity column stays [_ID] without any prefix.
            string strSQL;
            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            // The identity column leads the column list.
            strSQL += "[_ID] int NOT NULL IDENTITY (1, 1),";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // Each data column is bracketed, escaped and typed through GetSQLType(DataColumn).
                strSQL += "[" + GetEscapedName(dc.ColumnName) + "] " + GetSQLType(dc);

                // Key columns get no NULL clause; all others are nullable.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint name leaves out the schema.
            strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            // _ID is always the first key column.
            strSQL += "[_ID],";

            // PrimaryKey columns, if any, follow _ID.
            if (dtTable.PrimaryKey.Length > 0)
            {
                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    strSQL = strSQL + "[" + GetEscapedName(dc.ColumnName) + "],";
                }
            }

            // Removes the trailing comma and closes the key list.
            strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")";

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, string strDBSchema, DataTable dtTable, string strColPrefix)
        {
            // Schema-qualified and prefixed; the identity column name is prefixed too.
            string strSQL;
            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            // The prefixed identity column comes first.
            strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "] int NOT NULL IDENTITY (1, 1),";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // Data columns use prefixed names.
                strSQL += "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "] " + GetSQLType(dc);

                // Nullability follows PrimaryKey membership by column object.
                if (dtTable.PrimaryKey.Length > 0)
                {
                    if (dtTable.PrimaryKey.Contains(dc) == true)
                    {
                        strSQL += ",";
                    }
                    else
                    {
                        strSQL += " NULL,";
                    }
                }
                else
                {
                    strSQL += " NULL,";
                }

            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // Unconditional constraint named from the bare table name.
            strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            // The prefixed identity name leads the key list.
            strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "],";

            // PrimaryKey columns follow, prefixed.
            if (dtTable.PrimaryKey.Length > 0)
            {
                foreach (DataColumn dc in dtTable.PrimaryKey)
                {
                    strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "],";
                }
            }

            // Trims the last comma and closes the list.
            strSQL = strSQL.TrimEnd(new char[] { ',' }) + ")";

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="primaryKeys">The primary keys.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, DataTable dtTable, Int32[] primaryKeys)
        {
            // Schema-table version with an identity column. Visible schema rows become columns,
            // explicit primaryKeys or the IsKey flags decide which of them get no NULL clause, and
            // the clustered key is always [_ID] followed by those key columns.
            string strSQL, strPrimaryColumns;
            DataTable dtColumns = null;
            bool blnPrimaryColumns;

            // dtTable is used directly when DBFunctions.IsSchemaTable reports OpSucceeded;
            // otherwise a DataTableReader supplies its schema table.
            if (DBFunctions.IsSchemaTable(dtTable).OpSucceeded)
            {
                dtColumns = dtTable;
            }
            else
            {
                DataTableReader dtReader = new DataTableReader(dtTable);

                dtColumns = dtReader.GetSchemaTable();
                dtReader.Close();
                dtReader.Dispose();
            }
            string strSaveTableName = GetSaveTableName(strTableName);
            // A non-empty primaryKeys array overrides the IsKey flags.
            blnPrimaryColumns = (primaryKeys != null) && (primaryKeys.Length > 0);
            strSQL = "CREATE TABLE " + strSaveTableName + " (";
            // The identity column precedes all schema-derived columns.
            strSQL += "[_ID] int NOT NULL IDENTITY (1, 1),";

            foreach (DataRow drColumn in dtColumns.Rows)
            {
                bool blnColIsPrimary;

                // IsKey detection, used only without explicit keys.
                blnColIsPrimary = !blnPrimaryColumns && GetPrimaryKeys(dtColumns).Contains(drColumn["ColumnName"].ToString());

                // Rows with IsHidden true are skipped entirely.
                if (!dtColumns.Columns.Contains("IsHidden") || (bool)drColumn["IsHidden"] == false)
                {
                    strSQL = strSQL + "[" + GetEscapedName(drColumn["ColumnName"].ToString()) + "] " + GetSQLType(drColumn);
                }
                else
                {
                    continue;
                }
                if (blnPrimaryColumns)
                {
                    // Each index selects a schema row whose ColumnName is compared with the
                    // current row.
                    foreach (int index in primaryKeys)
                    {
                        if (dtColumns.Rows[index]["ColumnName"].ToString() == drColumn["ColumnName"].ToString())
                        {
                            blnColIsPrimary = true;
                            break;
                        }
                    }
                }

                // Non-key columns get NULL.
                if (blnColIsPrimary == false)
                {
                    strSQL += " NULL,";
                }
                else
                {
                    strSQL += ",";
                }
            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint text is always appended below, because it always contains [_ID].
            strPrimaryColumns = " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            // The identity column leads the key list, so the list is never empty.
            strPrimaryColumns += "[_ID],";

            if (blnPrimaryColumns)
            {
                // Explicit keys are appended in array order, each followed by ", ".
                foreach (int index in primaryKeys)
                {
                    strPrimaryColumns = strPrimaryColumns + "[" + GetEscapedName(dtColumns.Rows[index]["ColumnName"].ToString()) + "], ";
                }
            }
            else
            {
                string[] arrPKs;

                // IsKey-flagged names are appended after [_ID], separated by ", ".
                arrPKs = GetPrimaryKeys(dtColumns);
                strPrimaryColumns += string.Join(", ", arrPKs.Select(strPK => "[" + GetEscapedName(strPK) + "]"));
                blnPrimaryColumns = arrPKs.Length > 0;
            }

            // Trims the trailing ", ", or the lone comma after [_ID] when no key names were added,
            // so the no-key case reads "([_ID]".
            strPrimaryColumns = strPrimaryColumns.TrimEnd(new char[] { ',', ' ', '\n' });

            // The first parenthesis closes the key list and the second the column list, giving
            // "... PRIMARY KEY CLUSTERED ([_ID],[Id]))" for a single key column Id.
            strSQL = strSQL + strPrimaryColumns + "))";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="primaryKeys">The primary keys.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, DataTable dtTable, Int32[] primaryKeys, string strColPrefix)
        {
            // Prefixed variant: the identity column, the data columns and the key columns all pass
            // through EnsurePrefix. Index and IsKey matching still compare unprefixed ColumnName
            // values.
            string strSQL, strPrimaryColumns;
            DataTable dtColumns = null;
            bool blnPrimaryColumns;

            // The schema table comes from dtTable or from a DataTableReader over it.
            if (DBFunctions.IsSchemaTable(dtTable).OpSucceeded)
            {
                dtColumns = dtTable;
            }
            else
            {
                DataTableReader dtReader = new DataTableReader(dtTable);

                dtColumns = dtReader.GetSchemaTable();
                dtReader.Close();
                dtReader.Dispose();
            }
            string strSaveTableName = GetSaveTableName(strTableName);
            // Explicit keys apply whenever primaryKeys is non-empty.
            blnPrimaryColumns = (primaryKeys != null) && (primaryKeys.Length > 0);
            strSQL = "CREATE TABLE " + strSaveTableName + " (";
            // The prefixed identity column is written first.
            strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "] int NOT NULL IDENTITY (1, 1),";

            foreach (DataRow drColumn in dtColumns.Rows)
            {
                bool blnColIsPrimary;

                // IsKey detection without explicit keys.
                blnColIsPrimary = !blnPrimaryColumns && GetPrimaryKeys(dtColumns).Contains(drColumn["ColumnName"].ToString());

                // Hidden rows are skipped; visible rows are written with prefixed names.
                if (!dtColumns.Columns.Contains("IsHidden") || (bool)drColumn["IsHidden"] == false)
                {
                    strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, drColumn["ColumnName"].ToString())) + "] " + GetSQLType(drColumn);
                }
                else
                {
                    continue;
                }
                if (blnPrimaryColumns)
                {
                    // Matching uses the unprefixed ColumnName of the indexed schema row.
                    foreach (int index in primaryKeys)
                    {
                        if (dtColumns.Rows[index]["ColumnName"].ToString() == drColumn["ColumnName"].ToString())
                        {
                            blnColIsPrimary = true;
                            break;
                        }
                    }
                }

                // NULL for non-key columns.
                if (blnColIsPrimary == false)
                {
                    strSQL += " NULL,";
                }
                else
                {
                    strSQL += ",";
                }
            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint name comes from the bare table name.
            strPrimaryColumns = " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            // The prefixed identity name leads the key list.
            strPrimaryColumns = strPrimaryColumns + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "],";

            if (blnPrimaryColumns)
            {
                foreach (int index in primaryKeys)
                {
                    // Explicit key columns are prefixed like their definitions.
                    strPrimaryColumns = strPrimaryColumns + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dtColumns.Rows[index]["ColumnName"].ToString())) + "], ";
                }
            }
            else
            {
                string[] arrPKs;

                arrPKs = GetPrimaryKeys(dtColumns);
                // IsKey names are prefixed before they are joined.
                strPrimaryColumns += string.Join(", ", arrPKs.Select(strPK => "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, strPK)) + "]"));
                blnPrimaryColumns = arrPKs.Length > 0;
            }

            // Trims the trailing comma and space.
            strPrimaryColumns = strPrimaryColumns.TrimEnd(new char[] { ',', ' ', '\n' });

            // Closes the key list and then the column list.
            strSQL = strSQL + strPrimaryColumns + "))";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="primaryKeys">The primary keys.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, string strDBSchema, DataTable dtTable, Int32[] primaryKeys)
        {
            // Schema-qualified variant of the int[] identity overload, with an unprefixed [_ID]
            // column.
            string strSQL;
            string strPrimaryColumns;
            DataTable dtColumns = null;

            // The schema table comes from dtTable or from a DataTableReader over it.
            if (DBFunctions.IsSchemaTable(dtTable).OpSucceeded)
            {
                dtColumns = dtTable;
            }
            else
            {
                DataTableReader dtReader = new DataTableReader(dtTable);

                dtColumns = dtReader.GetSchemaTable();
                dtReader.Close();
                dtReader.Dispose();
            }
            // Non-empty primaryKeys select explicit keys.
            bool blnPrimaryColumns = (primaryKeys != null) && (primaryKeys.Length > 0);

            // The schema and the table are escaped separately.
            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            // The identity column comes first.
            strSQL += "[_ID] int NOT NULL IDENTITY (1, 1),";

            foreach (DataRow drColumn in dtColumns.Rows)
            {
                bool blnColIsPrimary;

                // IsKey detection when no explicit keys are given.
                blnColIsPrimary = !blnPrimaryColumns && GetPrimaryKeys(dtColumns).Contains(drColumn["ColumnName"].ToString());

                // Rows flagged IsHidden are left out.
                if (!dtColumns.Columns.Contains("IsHidden") || (bool)drColumn["IsHidden"] == false)
                {
                    strSQL = strSQL + "[" + GetEscapedName(drColumn["ColumnName"].ToString()) + "] " + GetSQLType(drColumn);
                }
                else
                {
                    continue;
                }
                if (blnPrimaryColumns)
                {
                    // Indexes are matched to the current row by ColumnName.
                    foreach (int index in primaryKeys)
                    {
                        if (dtColumns.Rows[index]["ColumnName"].ToString() == drColumn["ColumnName"].ToString())
                        {
                            blnColIsPrimary = true;
                            break;
                        }
                    }
                }

                // Non-key columns are nullable.
                if (blnColIsPrimary == false)
                {
                    strSQL += " NULL,";
                }
                else
                {
                    strSQL += ",";
                }
            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint name excludes the schema.
            strPrimaryColumns = " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            // _ID always leads the key list.
            strPrimaryColumns += "[_ID],";

            if (blnPrimaryColumns)
            {
                foreach (int index in primaryKeys)
                {
                    // Explicit keys in array order.
                    strPrimaryColumns = strPrimaryColumns + "[" + GetEscapedName(dtColumns.Rows[index]["ColumnName"].ToString()) + "], ";
                }
            }
            else
            {
                string[] arrPKs;

                arrPKs = GetPrimaryKeys(dtColumns);
                // IsKey names are joined after _ID.
                strPrimaryColumns += string.Join(", ", arrPKs.Select(strPK => "[" + GetEscapedName(strPK) + "]"));
                blnPrimaryColumns = arrPKs.Length > 0;
            }

            // Trims the trailing separator.
            strPrimaryColumns = strPrimaryColumns.TrimEnd(new char[] { ',', ' ', '\n' });

            // Closes the key list and the column list.
            strSQL = strSQL + strPrimaryColumns + "))";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="primaryKeys">The primary keys.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, string strDBSchema, DataTable dtTable, Int32[] primaryKeys, string strColPrefix)
        {
            // Schema-qualified and prefixed int[] identity variant; matching still uses unprefixed
            // ColumnName values.
            string strSQL;
            string strPrimaryColumns;
            DataTable dtColumns = null;

            // The schema table comes from dtTable or from a DataTableReader over it.
            if (DBFunctions.IsSchemaTable(dtTable).OpSucceeded)
            {
                dtColumns = dtTable;
            }
            else
            {
                DataTableReader dtReader = new DataTableReader(dtTable);

                dtColumns = dtReader.GetSchemaTable();
                dtReader.Close();
                dtReader.Dispose();
            }
            // Explicit keys apply when primaryKeys is non-empty.
            bool blnPrimaryColumns = (primaryKeys != null) && (primaryKeys.Length > 0);

            // The schema and the table are escaped separately.
            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            // The prefixed identity column comes first.
            strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "] int NOT NULL IDENTITY (1, 1),";

            foreach (DataRow drColumn in dtColumns.Rows)
            {
                bool blnColIsPrimary;

                // IsKey detection without explicit keys.
                blnColIsPrimary = !blnPrimaryColumns && GetPrimaryKeys(dtColumns).Contains(drColumn["ColumnName"].ToString());

                // Hidden rows are skipped, and visible ones are written with prefixed names.
                if (!dtColumns.Columns.Contains("IsHidden") || (bool)drColumn["IsHidden"] == false)
                {
                    strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, drColumn["ColumnName"].ToString())) + "] " + GetSQLType(drColumn);
                }
                else
                {
                    continue;
                }
                if (blnPrimaryColumns)
                {
                    // Index lookup, compared by unprefixed ColumnName.
                    foreach (int index in primaryKeys)
                    {
                        if (dtColumns.Rows[index]["ColumnName"].ToString() == drColumn["ColumnName"].ToString())
                        {
                            blnColIsPrimary = true;
                            break;
                        }
                    }
                }

                // Non-key columns get NULL.
                if (blnColIsPrimary == false)
                {
                    strSQL += " NULL,";
                }
                else
                {
                    strSQL += ",";
                }
            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The constraint name comes from the bare table name.
            strPrimaryColumns = " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED (";
            // The prefixed identity name leads the key list.
            strPrimaryColumns = strPrimaryColumns + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "],";

            if (blnPrimaryColumns)
            {
                foreach (int index in primaryKeys)
                {
                    // Explicit key columns are prefixed.
                    strPrimaryColumns = strPrimaryColumns + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dtColumns.Rows[index]["ColumnName"].ToString())) + "], ";
                }
            }
            else
            {
                string[] arrPKs;

                arrPKs = GetPrimaryKeys(dtColumns);
                // IsKey names are prefixed before they are joined.
                strPrimaryColumns += string.Join(", ", arrPKs.Select(strPK => "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, strPK)) + "]"));
                blnPrimaryColumns = arrPKs.Length > 0;
            }

            // Trims the trailing separator.
            strPrimaryColumns = strPrimaryColumns.TrimEnd(new char[] { ',', ' ', '\n' });

            // Closes the key list and the column list.
            strSQL = strSQL + strPrimaryColumns + "))";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="fieldToDecimalPlace">The field to decimal place.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace)
        {
            // Per-column scale with an identity key. Every data column is nullable here, because
            // DataTable.PrimaryKey is not consulted and the clustered key consists of _ID alone.
            string strSQL;
            int decimalPlace;

            string strSaveTableName = GetSaveTableName(strTableName);

            strSQL = "CREATE TABLE " + strSaveTableName + " (";
            strSQL += "[_ID] int NOT NULL IDENTITY (1, 1),";

            foreach (DataColumn dc in dtTable.Columns)
            {
                // Scale 0 unless the dictionary names this column.
                decimalPlace = 0;
                // Looked up by ColumnName with the dictionary's comparer.
                if (fieldToDecimalPlace.ContainsKey(dc.ColumnName))
                {
                    decimalPlace = fieldToDecimalPlace[dc.ColumnName];
                }
                // NULL is appended unconditionally; a Decimal column Price with {"Price": 3}
                // becomes "[Price] DECIMAL(18,3) NULL".
                strSQL += "[" + GetEscapedName(dc.ColumnName) + "] " + GetSQLType(dc, decimalPlace) + " NULL,";
            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The key list is fixed to [_ID] and closed in the same step.
            strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED ([_ID])";

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="fieldToDecimalPlace">The field to decimal place.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace, string strColPrefix)
        {
            // Prefixed version with per-column scale; the identity column and the data columns are
            // prefixed, and the dictionary is keyed by the unprefixed ColumnName.
            string strSQL;
            int decimalPlace;

            string strSaveTableName = GetSaveTableName(strTableName);

            strSQL = "CREATE TABLE " + strSaveTableName + " (";
            // The prefixed identity column leads.
            strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "] int NOT NULL IDENTITY (1, 1),";
            foreach (DataColumn dc in dtTable.Columns)
            {
                // Reset to scale 0 for each column.
                decimalPlace = 0;
                // The lookup uses the original name, before prefixing.
                if (fieldToDecimalPlace.ContainsKey(dc.ColumnName))
                {
                    decimalPlace = fieldToDecimalPlace[dc.ColumnName];
                }
                // Every data column is declared NULL.
                strSQL += "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "] " + GetSQLType(dc, decimalPlace) + " NULL,";
            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The clustered key is only the prefixed identity column.
            strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED ([" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "])";

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="fieldToDecimalPlace">The field to decimal place.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, string strDBSchema, DataTable dtTable,
            Dictionary<string, int> fieldToDecimalPlace)
        {
            // Schema-qualified version with per-column scale and an unprefixed [_ID] key.
            string strSQL;
            int decimalPlace;
            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";
            // The identity column comes first.
            strSQL += "[_ID] int NOT NULL IDENTITY (1, 1),";
            foreach (DataColumn dc in dtTable.Columns)
            {
                // Scale 0 by default.
                decimalPlace = 0;
                // Dictionary lookup by ColumnName.
                if (fieldToDecimalPlace.ContainsKey(dc.ColumnName))
                {
                    decimalPlace = fieldToDecimalPlace[dc.ColumnName];
                }
                // All data columns are nullable.
                strSQL += "[" + GetEscapedName(dc.ColumnName) + "] " + GetSQLType(dc, decimalPlace) + " NULL,";
            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The key consists of [_ID] only.
            strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED ([_ID])";

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create table with ID column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="dtTable">The table.</param>
        /// <param name="fieldToDecimalPlace">The field to decimal place.</param>
        /// <param name="strColPrefix">Name of the col prefix.</param>
        /// <returns>SQL to create a table with ID column.</returns>
        public static string GetCreateTableWithIDColumnSQL(string strTableName, string strDBSchema, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace, string strColPrefix)
        {
            // Schema-qualified, prefixed and with per-column scale; the key is the prefixed
            // identity column alone.
            string strSQL;
            int decimalPlace;
            strSQL = "CREATE TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (";

            // The prefixed identity column comes first.
            strSQL = strSQL + "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "] int NOT NULL IDENTITY (1, 1),";
            foreach (DataColumn dc in dtTable.Columns)
            {
                // Default scale of 0.
                decimalPlace = 0;
                // Lookup by unprefixed ColumnName.
                if (fieldToDecimalPlace.ContainsKey(dc.ColumnName))
                {
                    decimalPlace = fieldToDecimalPlace[dc.ColumnName];
                }
                // Each data column is prefixed and nullable.
                strSQL += "[" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, dc.ColumnName)) + "] " + GetSQLType(dc, decimalPlace) + " NULL,";
            }

            // Trims the trailing comma.
            strSQL = strSQL.TrimEnd(new char[] { ',', '\n' });

            // The key list holds only the prefixed identity column.
            strSQL = strSQL + " CONSTRAINT [PK_" + GetEscapedName(strTableName) + "] PRIMARY KEY CLUSTERED ([" + GetEscapedName(HelperRoutines.EnsurePrefix(strColPrefix, "_ID")) + "])";

            // Closes the column list.
            strSQL = strSQL + ")";

            return strSQL;
        }
        /// <summary>
        /// Gets the create schema SQL.
        /// </summary>
        /// <param name="strDBSchema">The DB Schema.</param>
        /// <param name="strAuthorization">The Authorization.</param>
        /// <returns>SQL to create a database schema.</returns>
        public static string GetCreateSchemaSQL(string strDBSchema, string strAuthorization)
        {
            // Schema sales owned by dbo gives "CREATE SCHEMA [sales] AUTHORIZATION [dbo]"; both
            // names are bracket-escaped.
            string strSQL;

            strSQL = "CREATE SCHEMA [" + GetEscapedName(strDBSchema) + "] AUTHORIZATION ["
                + GetEscapedName(strAuthorization) + "]";

            return strSQL;
        }
        /// <summary>
        /// Gets the create user SQL.
        /// </summary>
        /// <param name="strUser">The User.</param>
        /// <param name="strLogin">The login.</param>
        /// <param name="strDefaultDBSchema">The default DB scheme.</param>
        /// <returns>SQL to create an user.</returns>
        public static string GetCreateUserSQL(string strUser, string strLogin, string strDefaultDBSchema)
        {
            // Produces "CREATE USER [u] FOR LOGIN [l] WITH DEFAULT_SCHEMA=[s]", escaping each of
            // the three names separately.
            string strSQL;

            strSQL = "CREATE USER [" + GetEscapedName(strUser) + "] FOR LOGIN [" + GetEscapedName(strLogin) + "] WITH DEFAULT_SCHEMA=["
                + GetEscapedName(strDefaultDBSchema) + "]";

            return strSQL;
        }
        /// <summary>
        /// Gets the select SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <returns>SQL to select data from a table.</returns>
        public static string GetSelectSQL(string strTableName)
        {
            // Selects every column; each dotted part of the table name is bracketed separately.
            string strSQL;

            // dbo.Orders becomes [dbo].[Orders] before it is appended.
            strTableName = GetSaveTableName(strTableName);

            strSQL = "SELECT * FROM " + strTableName;

            return strSQL;
        }
        /// <summary>
        /// Gets the select SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB scheme.</param>
        /// <returns>
        /// SQL to select data from a table.
        /// </returns>
        public static string GetSelectSQL(string strTableName, string strDBSchema)
        {
            // The schema and the table are escaped separately, giving "SELECT * FROM
            // [sales].[Orders]".
            string strSQL;

            strSQL = "SELECT * FROM [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "]";

            return strSQL;
        }
        /// <summary>
        /// Gets the select SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strColNames">Name of the columns.</param>
        /// <returns>SQL to select a table.</returns>
        public static string GetSelectSQL(string strTableName, string[] strColNames)
        {
            // Lists the given columns in array order; {"Id","Name"} on Orders gives "SELECT [Id],
            // [Name] FROM [Orders]".
            string strSQL;

            strTableName = GetSaveTableName(strTableName);

            strSQL = "SELECT ";

            // Every column is followed by ", ", including the last one.
            for (int i = 0; i < strColNames.Length; i++)
            {
                strSQL = strSQL + "[" + GetEscapedName(strColNames[i]) + "], ";
            }

            // Removing from the last comma cuts the final ", " separator. An empty strColNames
            // leaves no comma in "SELECT ", so LastIndexOf returns -1 and Remove throws
            // ArgumentOutOfRangeException.
            strSQL = strSQL.Remove(strSQL.LastIndexOf(",")) + " FROM " + strTableName;

            return strSQL;
        }
        /// <summary>
        /// Gets the select SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB Schema.</param>
        /// <param name="strColNames">Name of the columns.</param>
        /// <returns>
        /// SQL to select data from a table.
        /// </returns>
        public static string GetSelectSQL(string strTableName, string strDBSchema, string[] strColNames)
        {
            string strSQL;

            // Column list first, then the schema-qualified FROM clause.
            strSQL = "SELECT ";

            for (int i = 0; i < strColNames.Length; i++)
            {
                strSQL = strSQL + "[" + GetEscapedName(strColNames[i]) + "], ";
            }

            // Cuts the last separator and appends "FROM [schema].[table]"; an empty column array
            // throws as in the unqualified overload.
            strSQL = strSQL.Remove(strSQL.LastIndexOf(",")) + " FROM [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "]";

            return strSQL;
        }
        /// <summary>
        /// Gets the select as SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dictColsAs">The dictionary with columns and alias.</param>
        /// <returns>
        /// SQL to select data from a table.
        /// </returns>
        public static string GetSelectAsSQL(string strTableName, Dictionary<string, string> dictColsAs)
        {
            // Each dictionary entry maps a source column (the key) to an output alias (the value).
            // {"cust_nm": "Name"} gives "SELECT [cust_nm] AS [Name] FROM [T]", and the column
            // order is the dictionary's enumeration order.
            string strSQL;

            strTableName = GetSaveTableName(strTableName);

            strSQL = "SELECT ";

            foreach (KeyValuePair<string, string> keyValuePair in dictColsAs)
            {
                strSQL = strSQL + "[" + GetEscapedName(keyValuePair.Key) + "] AS [" + GetEscapedName(keyValuePair.Value) + "], ";
            }

            // Removes the trailing ", "; an empty dictionary leaves no comma, so Remove throws.
            strSQL = strSQL.Remove(strSQL.LastIndexOf(",")) + " FROM " + strTableName;

            return strSQL;
        }
        /// <summary>
        /// Gets the select as SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB Schema.</param>
        /// <param name="dictColsAs">The dictionary cols as.</param>
        /// <returns>
        /// SQL to select data from a table.
        /// </returns>
        public static string GetSelectAsSQL(string strTableName, string strDBSchema, Dictionary<string, string> dictColsAs)
        {
            // Same aliasing as the previous overload, with a schema-qualified table.
            string strSQL;
            strSQL = "SELECT ";

            foreach (KeyValuePair<string, string> keyValuePair in dictColsAs)
            {
                strSQL = strSQL + "[" + GetEscapedName(keyValuePair.Key) + "] AS [" + GetEscapedName(keyValuePair.Value) + "], ";
            }

            // Trims the final separator and appends the bracketed schema and table.
            strSQL = strSQL.Remove(strSQL.LastIndexOf(",")) + " FROM [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "]";

            return strSQL;
        }
        /// <summary>
        /// Gets the add column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strColName">Name of the column.</param>
        /// <param name="strColType">Type of the column.</param>
        /// <returns>SQL to add a column to a table.</returns>
        public static string GetAddColumnSQL(string strTableName, string strColName, string strColType)
        {
            // strColType is appended verbatim after the bracketed column name, so the caller
            // supplies the whole type text, such as "NVARCHAR(50) NULL".
            string strSQL;

            strTableName = GetSaveTableName(strTableName);

            strSQL = "ALTER TABLE " + strTableName + " ADD [" + GetEscapedName(strColName) + "] " + strColType;

            return strSQL;
        }
        /// <summary>
        /// Gets the add column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="strColName">Name of the column.</param>
        /// <param name="strColType">Type of the column.</param>
        /// <returns>SQL to add a column to a table.</returns>
        public static string GetAddColumnSQL(string strTableName, string strDBSchema, string strColName, string strColType)
        {
            // Schema-qualified form; the type text is again taken as given.
            string strSQL;

            strSQL = "ALTER TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] ADD [" + GetEscapedName(strColName) + "] " + strColType;

            return strSQL;
        }
        /// <summary>
        /// Gets the add column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dcColumn">The column.</param>
        /// <returns>SQL to add a coulmn to a table.</returns>
        public static string GetAddColumnSQL(string strTableName, DataColumn dcColumn)
        {
            // The column name is taken from dcColumn.ToString() and the type from
            // GetSQLType(DataColumn); no NULL or NOT NULL clause is written.
            string strSQL;

            strTableName = GetSaveTableName(strTableName);

            strSQL = "ALTER TABLE " + strTableName + " ADD [" + GetEscapedName(dcColumn.ToString()) + "] " + GetSQLType(dcColumn);

            return strSQL;
        }
        /// <summary>
        /// Gets the add column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="dcColumn">The column.</param>
        /// <returns>SQL to add a column to a table.</returns>
        public static string GetAddColumnSQL(string strTableName, string strDBSchema, DataColumn dcColumn)
        {
            // Schema-qualified form of the DataColumn overload.
            string strSQL;

            strSQL = "ALTER TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] ADD [" + GetEscapedName(dcColumn.ToString()) + "] "
                + GetSQLType(dcColumn);

            return strSQL;
        }
        /// <summary>
        /// Gets the insert rows SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strFields">Fields of a record.</param>
        /// <param name="oValues">Data of a record.</param>
        /// <returns>SQL to insert a record into a table.</returns>
        /// <exception cref="System.FormatException"></exception>
        public static string GetInsertRowsSQL(string strTableName, string[] strFields, object[] oValues)
        {
            // Builds two composite format strings, one for the column list and one for the VALUES
            // list, and fills them with strFields and oValues respectively. Both arrays are
            // inserted as given, so names must already be bracketed where needed and values must
            // already be SQL literals.
            StringBuilder sbFields = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();

            strTableName = GetSaveTableName(strTableName);

            // Placeholder {0} is always written, so position 0 is included even when oValues[0] is
            // null.
            sbFields.Append("INSERT INTO " + strTableName + " ({0}");
            sbValues.Append("VALUES ({0}");

            // A position from 1 on is included only when its value is non-null, which keeps the
            // field and value lists aligned. Fields {"[Id]","[Name]","[Note]"} with values
            // {"1","N'x'",null} give "INSERT INTO [T] ([Id], [Name]) VALUES (1, N'x') ". oValues
            // needs at least as many entries as strFields.
            for (int i = 1; i < strFields.Length; i++)
            {
                if (oValues[i] != null)
                {
                    sbFields.Append(", {" + i + "}");
                    sbValues.Append(", {" + i + "}");
                }
            }

            sbFields.Append(") ");
            sbValues.Append(") ");

            // The string[] strFields is passed as the params object[] argument array itself, so
            // {i} picks strFields[i]. The table name is part of the format string, so a brace
            // inside it can raise the documented FormatException.
            return string.Format(CultureInfo.InvariantCulture, sbFields.ToString(), strFields) +
                string.Format(CultureInfo.InvariantCulture, sbValues.ToString(), oValues);
        }
        /// <summary>
        /// Gets the insert rows SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="strFields">Fields of a record.</param>
        /// <param name="oValues">Data of a record.</param>
        /// <returns>
        /// SQL to insert a record into a table.
        /// </returns>
        /// <exception cref="System.FormatException"></exception>
        public static string GetInsertRowsSQL(string strTableName, string strDBSchema, string[] strFields, object[] oValues)
        {
            // Schema-qualified form of the previous overload, with the same placeholder scheme.
            StringBuilder sbFields = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();

            // The schema and the table are bracket-escaped inside the format string.
            sbFields.Append("INSERT INTO [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] ({0}");
            sbValues.Append("VALUES ({0}");

            // Non-null values from position 1 on add a placeholder to both lists.
            for (int i = 1; i < strFields.Length; i++)
            {
                if (oValues[i] != null)
                {
                    sbFields.Append(", {" + i + "}");
                    sbValues.Append(", {" + i + "}");
                }
            }

            sbFields.Append(") ");
            sbValues.Append(") ");

            // The first format call fills field names and the second fills the literal values.
            return string.Format(CultureInfo.InvariantCulture, sbFields.ToString(), strFields) +
                string.Format(CultureInfo.InvariantCulture, sbValues.ToString(), oValues);
        }
        /// <summary>
        /// Gets the insert rows SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="drData">The data row.</param>
        /// <returns>SQL to insert a record into a table.</returns>
        /// <exception cref="System.FormatException"></exception>
        public static string GetInsertRowsSQL(string strTableName, DataRow drData)
        {
            // Writes one INSERT covering every column of the row's table, in column order, with
            // each value converted to a literal by GetValueSQL. The values are spliced in as
            // format arguments, so braces inside literal text are not reinterpreted.
            DataTable dtTable = drData.Table;
            // One slot per column value, indexed by column position.
            object[] oValues = new object[drData.ItemArray.Count()];
            int intPos = 0;
            StringBuilder sbFields = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();

            strTableName = GetSaveTableName(strTableName);

            sbFields.Append("INSERT INTO " + strTableName + " (");
            sbValues.Append("VALUES (");

            // A row with Id 1, Name O'Neil and Created DBNull gives "INSERT INTO [T] ([Id],
            // [Name], [Created]) VALUES (1,N'O''Neil',NULL) ".
            foreach (DataColumn dc in dtTable.Columns)
            {
                sbFields.Append("[" + GetEscapedName(dc.ColumnName) + "], ");
                sbValues.Append("{" + intPos.ToString() + "},");
                // GetValueSQL quotes strings as N'...', writes DBNull as NULL and formats numbers
                // with the invariant culture.
                oValues[intPos] = GetValueSQL(drData[dc]);
                intPos++;
            }

            // Removes the final ", " (two characters) from the column list and, two lines below,
            // the final "," (one character) from the value list, since the two lists use different
            // separators. A table with no columns leaves no comma, and Remove throws.
            sbFields.Remove(sbFields.ToString().LastIndexOf(","), 2);
            sbFields.Append(") ");
            sbValues.Remove(sbValues.ToString().LastIndexOf(","), 1);
            sbValues.Append(") ");

            // Only the value list is a format string; the column list is appended as plain text.
            return sbFields.ToString()
               + string.Format(CultureInfo.InvariantCulture, sbValues.ToString(), oValues);
        }
        /// <summary>
        /// Gets the insert rows SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="drData">The data row.</param>
        /// <returns>SQL to insert a record into a table.</returns>
        /// <exception cref="System.FormatException"></exception>
        public static string GetInsertRowsSQL(string strTableName, string strDBSchema, DataRow drData)
        {
            // Schema-qualified form of the single-row insert.
            DataTable dtTable = drData.Table;
            object[] oValues = new object[drData.ItemArray.Count()];
            int intPos = 0;
            StringBuilder sbFields = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();

            // The schema and the table are escaped separately.
            sbFields.Append("INSERT INTO [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (");
            sbValues.Append("VALUES (");

            // Columns in table order, with one numbered placeholder per value.
            foreach (DataColumn dc in dtTable.Columns)
            {
                sbFields.Append("[" + GetEscapedName(dc.ColumnName) + "], ");
                sbValues.Append("{" + intPos.ToString() + "},");
                oValues[intPos] = GetValueSQL(drData[dc]);
                intPos++;
            }

            // Strips the separators after the last column and the last placeholder.
            sbFields.Remove(sbFields.ToString().LastIndexOf(","), 2);
            sbFields.Append(") ");
            sbValues.Remove(sbValues.ToString().LastIndexOf(","), 1);
            sbValues.Append(") ");

            // Column text plus the formatted VALUES list.
            return sbFields.ToString() +
                string.Format(CultureInfo.InvariantCulture, sbValues.ToString(), oValues);
        }
        /// <summary>
        /// Gets the insert rows SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="drData">The data row.</param>
        /// <returns>SQL to insert a record into a table.</returns>
        /// <exception cref="System.FormatException"></exception>
        public static string GetInsertRowsSQL(string strTableName, DataRow[] drData)
        {
            // Emits one INSERT per row, each ending in "); ", and concatenates them into one
            // batch.
            string result ="";

            strTableName = GetSaveTableName(strTableName);

            // CopyToDataTable copies the rows into a new table whose schema comes from the first
            // row; an empty drData throws InvalidOperationException.
            DataTable dtTable = drData.CopyToDataTable<DataRow>();
            // The value array spans all rows and intPos is never reset, so row r's placeholders
            // start at r × column count; with two columns the second row uses {2},{3}. Each
            // string.Format call receives the whole array and picks its own row's slice.
            object[] oValues = new object[dtTable.Columns.Count * dtTable.Rows.Count];
            int intPos = 0;
            StringBuilder sbFields = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();

            foreach (DataRow drRow in dtTable.Rows)
            {
                // The builders are cleared for each row while intPos keeps counting.
                sbFields.Clear();
                sbValues.Clear();
                sbFields.Append("INSERT INTO " + strTableName + " (");
                sbValues.Append("VALUES (");

                foreach (DataColumn dc in dtTable.Columns)
                {
                    sbFields.Append("[" + GetEscapedName(dc.ColumnName) + "], ");
                    sbValues.Append("{" + intPos.ToString() + "},");
                    oValues[intPos] = GetValueSQL(drRow[dc]);
                    intPos++;
                }

                // Strips the separators after the last column and the last placeholder of this
                // row.
                sbFields.Remove(sbFields.ToString().LastIndexOf(","), 2);
                sbFields.Append(") ");
                sbValues.Remove(sbValues.ToString().LastIndexOf(","), 1);
                // Each statement ends with a semicolon and a space so that the concatenation forms
                // a batch.
                sbValues.Append("); ");
                // The batch grows by one statement per row through string concatenation.
                result += sbFields.ToString() + 
                    string.Format(CultureInfo.InvariantCulture, sbValues.ToString(), oValues);
            }

            return result;
        }
        /// <summary>
        /// Gets the insert rows SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB Schema.</param>
        /// <param name="drData">The data row.</param>
        /// <returns>SQL to insert a record into a table.</returns>
        /// <exception cref="System.FormatException"></exception>
        public static string GetInsertRowsSQL(string strTableName, string strDBSchema, DataRow[] drData)
        {
            // Schema-qualified batch of one INSERT per row.
            string result = "";

            // An empty drData throws InvalidOperationException from CopyToDataTable.
            DataTable dtTable = drData.CopyToDataTable<DataRow>();

            // Sized for every value of every row; placeholder numbers keep rising across rows.
            object[] oValues = new object[dtTable.Columns.Count * dtTable.Rows.Count];
            int intPos = 0;
            StringBuilder sbFields = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();

            // Each row starts a new statement with freshly cleared builders.
            foreach (DataRow drRow in dtTable.Rows)
            {
                sbFields.Clear();
                sbValues.Clear();
                // The schema and the table are escaped separately in each statement.
                sbFields.Append("INSERT INTO [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (");
                sbValues.Append("VALUES (");

                foreach (DataColumn dc in dtTable.Columns)
                {
                    sbFields.Append("[" + GetEscapedName(dc.ColumnName) + "], ");
                    sbValues.Append("{" + intPos.ToString() + "},");
                    oValues[intPos] = GetValueSQL(drRow[dc]);
                    intPos++;
                }

                // Removes the last ", " and the last "," before closing both lists.
                sbFields.Remove(sbFields.ToString().LastIndexOf(","), 2);
                sbFields.Append(") ");
                sbValues.Remove(sbValues.ToString().LastIndexOf(","), 1);
                sbValues.Append("); ");
                // Formats this row's placeholders against the shared value array.
                result += sbFields.ToString() +
                    string.Format(CultureInfo.InvariantCulture, sbValues.ToString(), oValues);
            }

            return result;
        }
        /// <summary>
        /// Gets the insert rows SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dtData">The data table.</param>
        /// <returns>SQL to insert a record into a table.</returns>
        /// <exception cref="System.FormatException"></exception>
        public static string GetInsertRowsSQL(string strTableName, DataTable dtData)
        {
            // Same per-row batch as the DataRow[] overload, but reads dtData directly; a table
            // with no rows returns an empty string.
            strTableName = GetSaveTableName(strTableName);

            // One slot for each cell, columns × rows.
            object[] oValues = new object[dtData.Columns.Count * dtData.Rows.Count];
            int intPos = 0;
            StringBuilder sbFields = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();

            string result = "";

            // Rows in table order, one statement each.
            foreach (DataRow drRow in dtData.Rows)
            {
                sbFields.Clear();
                sbValues.Clear();
                sbFields.Append("INSERT INTO " + strTableName + " (");
                sbValues.Append("VALUES (");

                foreach (DataColumn dc in dtData.Columns)
                {
                    sbFields.Append("[" + GetEscapedName(dc.ColumnName) + "], ");
                    sbValues.Append("{" + intPos.ToString() + "},");
                    // Placeholder n always refers to oValues[n], filled here for this row.
                    oValues[intPos] = GetValueSQL(drRow[dc]);
                    intPos++;
                }

                // Removes the trailing separators of both lists.
                sbFields.Remove(sbFields.ToString().LastIndexOf(","), 2);
                sbFields.Append(") ");
                sbValues.Remove(sbValues.ToString().LastIndexOf(","), 1);
                sbValues.Append("); ");
                // Appends the finished statement, which ends with "); ".
                result += sbFields.ToString() +
                   string.Format(CultureInfo.InvariantCulture, sbValues.ToString(), oValues);
            }

            return result;
        }
        /// <summary>
        /// Gets the insert rows SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB-Schema.</param>
        /// <param name="dtData">The data table.</param>
        /// <returns>SQL to insert a record into a table.</returns>
        /// <exception cref="System.FormatException"></exception>
        public static string GetInsertRowsSQL(string strTableName, string strDBSchema, DataTable dtData)
        {
            // Schema-qualified batch from a DataTable; zero rows produce an empty string.
            object[] oValues = new object[dtData.Columns.Count * dtData.Rows.Count];
            int intPos = 0;
            StringBuilder sbFields = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();

            string result = "";

            // One INSERT per row with cleared builders.
            foreach (DataRow drRow in dtData.Rows)
            {
                sbFields.Clear();
                sbValues.Clear();
                // The schema and the table are escaped separately.
                sbFields.Append("INSERT INTO [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] (");
                sbValues.Append("VALUES (");

                foreach (DataColumn dc in dtData.Columns)
                {
                    sbFields.Append("[" + GetEscapedName(dc.ColumnName) + "], ");
                    sbValues.Append("{" + intPos.ToString() + "},");
                    oValues[intPos] = GetValueSQL(drRow[dc]);
                    intPos++;
                }

                // Removes the trailing separators.
                sbFields.Remove(sbFields.ToString().LastIndexOf(","), 2);
                sbFields.Append(") ");
                sbValues.Remove(sbValues.ToString().LastIndexOf(","), 1);
                sbValues.Append("); ");
                // Appends this row's formatted statement to the batch.
                result += sbFields.ToString() + 
                    string.Format(CultureInfo.InvariantCulture, sbValues.ToString(), oValues);
            }

            return result;
        }
        /// <summary>
        /// Gets the truncate table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <returns>SQL to truncate a table.</returns>
        public static string GetTruncateTableSQL(string strTableName)
        {
            // Guards the TRUNCATE with an existence check so that a missing table leaves nothing
            // to execute. Type N'U' limits the match to user tables.
            string strSQL;
            // GetTableName brackets each dotted part, so dbo.Log becomes [dbo].[Log].
            strTableName = GetTableName(strTableName);

            strSQL = @"IF  EXISTS ";
            // The bracketed name goes inside an N'...' literal for OBJECT_ID, so GetSafeLiteral
            // doubles any single quote in it. OBJECT_ID returns NULL for an unknown name, and the
            // EXISTS test then fails.
            strSQL = strSQL + "(SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'" + GetSafeLiteral(strTableName) + "') AND type in (N'U')) ";
            strSQL = strSQL + "TRUNCATE TABLE " + strTableName + ";";

            return strSQL;
        }
        /// <summary>
        /// Gets the truncate table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBScheme">The DB scheme.</param>
        /// <returns>SQL to truncate a table.</returns>
        public static string GetTruncateTableSQL(string strTableName, string strDBScheme)
        {
            // Schema-qualified guarded TRUNCATE.
            string strSQL;

            strSQL = "IF  EXISTS ";
            // [schema].[table] is built first and then quote-doubled for the OBJECT_ID literal.
            strSQL = strSQL + "(SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'"
                + GetSafeLiteral("[" + GetEscapedName(strDBScheme) + "].[" + GetEscapedName(strTableName) + "]") + "') AND type in (N'U')) ";
            // The same bracketed name is the TRUNCATE target, ending with a semicolon.
            strSQL = strSQL + "TRUNCATE TABLE [" + GetEscapedName(strDBScheme) + "].[" + GetEscapedName(strTableName) + "];";

            return strSQL;
        }
        /// <summary>
        /// Gets the delete table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <returns>SQL to delete a table.</returns>
        public static string GetDeleteTableSQL(string strTableName)
        {
            // Same guarded form as GetTruncateTableSQL but with DELETE FROM, which removes all
            // rows while keeping the table.
            string strSQL;

            strTableName = GetTableName(strTableName);

            strSQL = "IF  EXISTS ";
            // Same user-table test through OBJECT_ID and type N'U'.
            strSQL = strSQL + "(SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'" + GetSafeLiteral(strTableName) + "') AND type in (N'U')) ";
            strSQL = strSQL + "DELETE FROM " + strTableName + ";";

            return strSQL;
        }
        /// <summary>
        /// Gets the drop table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <returns>SQL to drop a table.</returns>
        public static string GetDropTableSQL(string strTableName)
        {
            // Uses GetSaveTableName, which produces the same bracketed text as GetTableName, such
            // as [dbo].[Log].
            string strSQL;

            strTableName = GetSaveTableName(strTableName);

            strSQL = "IF  EXISTS ";
            strSQL = strSQL + "(SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'" + GetSafeLiteral(strTableName) + "') AND type in (N'U')) ";
            // DROP TABLE removes the table itself; the guard makes the statement do nothing when
            // the table is absent.
            strSQL = strSQL + "DROP TABLE " + strTableName + ";";

            return strSQL;
        }
        /// <summary>
        /// Gets the drop table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB scheme.</param>
        /// <returns>SQL to drop a table.</returns>
        public static string GetDropTableSQL(string strTableName, string strDBSchema)
        {
            // Builds the same guarded DROP for [schema].[table] in a single expression.
            string strSQL;

            strSQL = "IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'"
                + GetSafeLiteral("[" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "]") + "') AND type in (N'U')) DROP TABLE [" +
                GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "]";

            return strSQL;
        }
        /// <summary>
        /// Gets the delete column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strColName">Name of the column.</param>
        /// <returns>SQL to delete a column in a table.</returns>
        public static string GetDeleteColumnSQL(string strTableName, string strColName)
        {
            // Emits "ALTER TABLE [T] DROP [col] " with a trailing space; the column name is
            // bracket-escaped.
            string strSQL;

            strTableName = GetSaveTableName(strTableName);

            strSQL = "ALTER TABLE " + strTableName + " DROP [" + GetEscapedName(strColName) + "] ";

            return strSQL;
        }
        /// <summary>
        /// Gets the delete column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB scheme.</param>
        /// <param name="strColName">Name of the column.</param>
        /// <returns>SQL to delete a column in a table.</returns>
        public static string GetDeleteColumnSQL(string strTableName, string strDBSchema, string strColName)
        {
            // Schema-qualified form, with the column name escaped the same way.
            string strSQL;

            strSQL = "ALTER TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] DROP [" + GetEscapedName(strColName) + "] ";

            return strSQL;
        }
        /// <summary>
        /// Gets the delete column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dcColumn">The column.</param>
        /// <returns>SQL to delete a column in a table.</returns>
        public static string GetDeleteColumnSQL(string strTableName, DataColumn dcColumn)
        {
            // Takes the column name from dcColumn.ToString().
            string strSQL;

            strTableName = GetSaveTableName(strTableName);

            strSQL = "ALTER TABLE " + strTableName + " DROP [" + GetEscapedName(dcColumn.ToString()) + "] ";

            return strSQL;
        }
        /// <summary>
        /// Gets the delete column SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB scheme.</param>
        /// <param name="dcColumn">The column.</param>
        /// <returns>SQL to delete a column in a table.</returns>
        public static string GetDeleteColumnSQL(string strTableName, string strDBSchema, DataColumn dcColumn)
        {
            // Schema-qualified form of the DataColumn overload.
            string strSQL;

            strSQL = "ALTER TABLE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] DROP [" + GetEscapedName(dcColumn.ToString()) + "] ";

            return strSQL;
        }
        /// <summary>
        /// Gets the update table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strFields">Fields of a record.</param>
        /// <param name="oValues">Data of a record.</param>
        /// <param name="iWherePos">The WHERE position.</param>
        /// <returns>SQL to update a table.</returns>
        public static string GetUpdateTableSQL(string strTableName, string[] strFields, object[] oValues, int iWherePos)
        {
            // Expects strFields and oValues as parallel arrays split at iWherePos: positions
            // before it form WHERE conditions joined by AND, and positions from it onward form the
            // SET list. Names and values are pasted as their ToString text, so they must already
            // be valid SQL. iWherePos must be below strFields.Length, and a null entry in oValues
            // throws on ToString.
            StringBuilder sbSQL = new StringBuilder();

            strTableName = GetSaveTableName(strTableName);

            // Fields {"Id","Name","Qty"}, values {5,"'A'",3} and iWherePos 1 give "UPDATE [T] SET
            // Name = 'A' , Qty = 3 WHERE Id = 5".
            sbSQL.Append("UPDATE " + strTableName + " SET " + strFields[iWherePos] +
                " = " + oValues[iWherePos].ToString() + " ");

            // SET items after the first are appended with a leading comma.
            for (int i = iWherePos + 1; i < strFields.Length; i++)
            {
                sbSQL.Append(", " + strFields[i] + " = " + oValues[i].ToString());
            }

            // Position 0 is always the first WHERE condition. With iWherePos 0 it is also the
            // first SET item, and the AND loop below adds nothing.
            sbSQL.Append(" WHERE " + strFields[0] + " = " + oValues[0].ToString());

            // Positions 1 through iWherePos - 1 add further AND conditions.
            for (int i = 1; i < iWherePos; i++)
            {
                sbSQL.Append(" AND " + strFields[i] + " = " + oValues[i].ToString());
            }

            return sbSQL.ToString();
        }
        /// <summary>
        /// Gets the update table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB scheme.</param>
        /// <param name="strFields">Fields of a record.</param>
        /// <param name="oValues">Data of a record.</param>
        /// <param name="iWherePos">The WHERE position.</param>
        /// <returns>SQL to update a table.</returns>
        public static string GetUpdateTableSQL(string strTableName, string strDBSchema, string[] strFields, object[] oValues, int iWherePos)
        {
            // Schema-qualified form with the same split at iWherePos.
            StringBuilder sbSQL = new StringBuilder();

            // The first SET pair comes from position iWherePos.
            sbSQL.Append("UPDATE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] SET " + strFields[iWherePos] +
                " = " + oValues[iWherePos].ToString() + " ");

            // Later SET pairs are appended with commas.
            for (int i = iWherePos + 1; i < strFields.Length; i++)
            {
                sbSQL.Append(", " + strFields[i] + " = " + oValues[i].ToString());
            }

            // WHERE starts with position 0.
            sbSQL.Append(" WHERE " + strFields[0] + " = " + oValues[0].ToString());

            // Remaining key positions before iWherePos are joined with AND.
            for (int i = 1; i < iWherePos; i++)
            {
                sbSQL.Append(" AND " + strFields[i] + " = " + oValues[i].ToString());
            }

            return sbSQL.ToString();
        }
        /// <summary>
        /// Gets the update table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="dictSet">The set dictionary.</param>
        /// <param name="strWhere">The where statemant.</param>
        /// <returns>SQL to update a table.</returns>
        public static string GetUpdateTableSQL(string strTableName, Dictionary<string, object> dictSet, string strWhere)
        {
            // SET pairs come from dictSet in enumeration order as key = value.ToString(). strWhere
            // is appended verbatim after a space, so it must carry its own WHERE keyword: {"Qty":
            // 3} with "WHERE Id = 5" gives "UPDATE [T] SET Qty = 3 WHERE Id = 5". An empty
            // strWhere leaves the UPDATE with no filter, so it updates every row.
            StringBuilder sbSQL = new StringBuilder();

            strTableName = GetSaveTableName(strTableName);

            sbSQL.Append("UPDATE " + strTableName + " SET ");

            foreach (KeyValuePair<string, object> keyValue in dictSet)
            {
                // A null dictionary value throws on ToString.
                sbSQL.Append(keyValue.Key + " = " + keyValue.Value.ToString() + ", ");
            }

            // Removes the last ", ". With an empty dictionary there is normally no comma, so
            // LastIndexOf gives -1 and Remove throws.
            sbSQL.Remove(sbSQL.ToString().LastIndexOf(","), 2);
            sbSQL.Append(" " + strWhere);

            return sbSQL.ToString();
        }
        /// <summary>
        /// Gets the update table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB scheme.</param>
        /// <param name="dictSet">The set dictionary.</param>
        /// <param name="strWhere">The where statement.</param>
        /// <returns>SQL to update a table.</returns>
        public static string GetUpdateTableSQL(string strTableName, string strDBSchema, Dictionary<string, object> dictSet, string strWhere)
        {
            // Schema-qualified form; dictSet and strWhere are used the same way.
            StringBuilder sbSQL = new StringBuilder();

            // The schema and the table are escaped separately.
            sbSQL.Append("UPDATE [" + GetEscapedName(strDBSchema) + "].[" + GetEscapedName(strTableName) + "] SET ");

            foreach (KeyValuePair<string, object> keyValue in dictSet)
            {
                // Keys and values are inserted as raw text.
                sbSQL.Append(keyValue.Key + " = " + keyValue.Value.ToString() + ", ");
            }

            // Strips the trailing separator before the WHERE text.
            sbSQL.Remove(sbSQL.ToString().LastIndexOf(","), 2);
            sbSQL.Append(" " + strWhere);

            return sbSQL.ToString();
        }
        /// <summary>
        /// Gets the exist table SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <returns>SQL to check the existence of a table.</returns>
        public static string GetExistTableSQL(string strTableName)
        {
            // The query returns one row with Expr = 1 when INFORMATION_SCHEMA.TABLES has a
            // matching TABLE_NAME in any schema, and no rows otherwise.
            string strSQL;
            GetSaveTableName(strTableName);

            strSQL = @"SELECT 1 AS Expr FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_NAME = '{0}')";

            // strTableName is compared as a single literal after its quotes are doubled.
            // string.Format only fills {0}, so braces in the name are not parsed.
            strSQL = string.Format(strSQL, GetSafeLiteral(strTableName));

            return strSQL;
        }
        /// <summary>
        /// Gets the primary keys of the table.
        /// </summary>
        public static string[] GetPrimaryKeys(DataTable dtTable)
        {
            // Returns the ColumnName of each schema row whose IsKey field is true, in schema row
            // order. A plain DataTable is first turned into a schema table through
            // DataTableReader.GetSchemaTable.
            DataTable dtColumns = null;

            // A table recognised by DBFunctions.IsSchemaTable is read as is.
            if (DBFunctions.IsSchemaTable(dtTable).OpSucceeded)
            {
                dtColumns = dtTable;
            }
            else
            {
                DataTableReader dtReader = new DataTableReader(dtTable);

                dtColumns = dtReader.GetSchemaTable();
                dtReader.Close();
                dtReader.Dispose();
            }
            List<string> list = new List<string>();

            foreach (DataRow drColumn in dtColumns.Rows)
            {
                // The Contains check runs first, and && stops before the (bool) cast when the
                // schema has no IsKey column, in which case the result is an empty array.
                if ((dtColumns.Columns.Contains("IsKey") && (bool)drColumn["IsKey"] == true))
                {
                    list.Add(drColumn["ColumnName"].ToString());
                }
            }

            return list.ToArray();
        }
        /// <summary>
        /// Gets table name SQL.
        /// </summary>
        public static string GetTableNamesSQL(string strDBSchema)
        {
            // Returns TABLE_NAME values for one schema. INFORMATION_SCHEMA.TABLES also lists
            // views, and no TABLE_TYPE filter is applied. The schema name sits in a quoted literal
            // with its single quotes doubled.
            string strSQL;
            strSQL = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = '" + GetSafeLiteral(strDBSchema) + "'";

            return strSQL;
        }
        /// <summary>
        /// Gets the name of the table in brackets.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        public static string GetSaveTableName(string strTableName)
        {
            // Splits on every dot and brackets each part, so dbo.Orders gives [dbo].[Orders] and
            // db.dbo.Orders gives [db].[dbo].[Orders]. Brackets already in the input are escaped,
            // not kept: [T] becomes [[T]]]. A null name throws on Split.
            string[] arrTableName = strTableName.Split('.');
            string strKey = "[";

            for (int i = 0; i < arrTableName.Length; i++)
            {
                // Each part is followed by "].[", so after the loop the text ends with one surplus
                // ".[".
                strKey = strKey + GetEscapedName(arrTableName[i]) + "].[";
            }
            // Drops that surplus ".[" (two characters).
            strKey = strKey.Substring(0, strKey.Length - 2);

            return strKey;
        }
        /// <summary>
        /// Gets the name of the table in brackets.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        public static string GetTableName(string strTableName)
        {
            // Produces the same text as GetSaveTableName by a different route: each part is
            // written as [part]. and the final dot is cut.
            string[] arrTableName = strTableName.Split('.');
            string strKey = "";

            for (int i = 0; i < arrTableName.Length; i++)
            {
                strKey += string.Format("[{0}].", GetEscapedName(arrTableName[i]));
            }
            // Removes the last dot, so "[dbo].[Log]." becomes "[dbo].[Log]".
            strKey = strKey.Substring(0, strKey.Length - 1);

            return strKey;
        }
        /// <summary>
        /// Gets the data dictionary SQL.
        /// </summary>
        /// <param name="strTableName">Name of the table.</param>
        /// <param name="strDBSchema">The DB scheme.</param>
        /// <returns>
        /// SQL to get the data dictionary of a table.
        /// </returns>
        public static string GetDataDictionarySQL(string strTableName, string strDBSchema)
        {
            string strSQL;

            // Builds a catalog query with one row per column from INFORMATION_SCHEMA.COLUMNS,
            // left-joined to INFORMATION_SCHEMA.KEY_COLUMN_USAGE on schema, table and column name.
            // PK_ORDER is the matching ordinal_position as text, or an empty string when no key
            // row matches. supply maps IS_NULLABLE YES to OPTIONAL and anything else to MANDATORY,
            // and datatype renders types as nvarchar(50), decimal(18,2), or numeric(10) when the
            // scale is 0.
            strSQL = " select  " +
                "\tc.TABLE_SCHEMA, " +
                "c.TABLE_NAME, " +
                "c.ORDINAL_POSITION, " +
                "c.COLUMN_NAME  " +

                ", case when kc.ordinal_position is null then " +
                "  \t\t''" +
                "  \telse" +
                "  \t\tcast(kc.ordinal_position as varchar)" +
                "  \tend " +
                " as PK_ORDER  " +

                ", c.IS_NULLABLE  " +
                ", case when c.IS_NULLABLE='YES' then" +
                "  \t\t'OPTIONAL'" +
                "  \telse" +
                "  \t\t'MANDATORY'" +
                "  \tend as supply  " +
                ", c.data_type" +
                " \t  + case when c.data_type like '%char' then" +
                "  \t\t '('+ cast(c.character_maximum_length as varchar) + ')'" +
                "  \telse" +
                "  \t\tcase when c.data_type = 'numeric' or c.data_type = 'decimal' then" +
                "  \t\t\t'('" +
                "  \t\t\t+ cast(c.numeric_precision as varchar)" +
                "  \t\t\t+ case when c.numeric_scale > 0" +
                "  \t\t\tthen" +
                "  \t\t\t\t',' + cast(c.numeric_scale as varchar)" +
                "  \t\t\telse" +
                "  \t\t\t\t''" +
                "  \t\t\tend" +
                "  \t\t\t+ ')'" +
                "  \t\telse" +
                "  \t\t\t''" +
                "  \t\tend" +
                " \tend as datatype " +

                ",\tc.COLUMN_DEFAULT  " +
                ",\tc.DATA_TYPE " +

                ",   c.CHARACTER_MAXIMUM_LENGTH" +
                ", c.NUMERIC_PRECISION" +
                ", c.NUMERIC_SCALE  " +

                ",   c.DATETIME_PRECISION" +
                " from " +

                " \t\tINFORMATION_SCHEMA.COLUMNS c" +
                " left join " +
                " \t\tINFORMATION_SCHEMA.KEY_COLUMN_USAGE kc on" +
                "\tc.table_schema = kc.table_schema and" +
                "\tc.table_name = kc.table_name and" +
                " c.column_name = kc.column_name" +
                " where " +

                "\t\tc.TABLE_SCHEMA = '" + GetSafeLiteral(strDBSchema) + "'";

            // A null or empty strTableName leaves out the table filter, so the query covers every
            // table in the schema.
            if (strTableName != null && strTableName.Length > 0)
            {
                strSQL += "     AND c.TABLE_NAME='" + GetSafeLiteral(strTableName) + "'";
            }

            // Ordered by table and then by column position, so each table's columns come out in
            // definition order.
            strSQL += " order by \t\tc.TABLE_NAME, c.ORDINAL_POSITION ";
            return strSQL;
        }
        /// <summary>
        /// Gets the type of the SQL.
        /// </summary>
        /// <param name="drSchemaRow">The data schema row.</param>
        public static string GetSQLType(DataRow drSchemaRow)
        {
            // Starting values used when the schema row leaves a field empty: size -1, which
            // becomes NVARCHAR(max) for strings, precision 18 and scale 2.
            int intColSize = -1;
            int intNumPre = 18;
            int intNumScale = 2;

            // DBNull renders as an empty string, so an absent size keeps -1. A non-empty size that
            // does not parse is also forced back to -1, because TryParse writes 0 on failure.
            if ((drSchemaRow["ColumnSize"].ToString() != string.Empty) && (!int.TryParse(drSchemaRow["ColumnSize"].ToString(), out intColSize)))
            {
                intColSize = -1;
            }
            // Here a non-empty value that fails to parse leaves the precision at 0, since TryParse
            // assigns 0 before returning false; the same holds for the scale below.
            if (drSchemaRow["NumericPrecision"].ToString() != string.Empty)
            {
                int.TryParse(drSchemaRow["NumericPrecision"].ToString(), out intNumPre);
            }
            if (drSchemaRow["NumericScale"].ToString() != string.Empty)
            {
                int.TryParse(drSchemaRow["NumericScale"].ToString(), out intNumScale);
            }
            // DataType holds a System.Type whose ToString text, such as System.Int32, drives the
            // switch in the four-argument overload.
            return GetSQLType(drSchemaRow["DataType"], intColSize, intNumPre, intNumScale);
        }
        /// <summary>
        /// Gets the type of the SQL.
        /// </summary>
        /// <param name="dcColumn">The column.</param>
        public static string GetSQLType(DataColumn dcColumn)
        {
            // Defaults to precision 18 and scale 2; for strings, a MaxLength of -1, the DataColumn
            // default, yields NVARCHAR(max).
            return GetSQLType(dcColumn.DataType, dcColumn.MaxLength, 18, 2);
        }
        /// <summary>
        /// Gets the type of the SQL.
        /// </summary>
        /// <param name="dcColumn">The column.</param>
        /// <param name="iNumericScale">The numeric scale.</param>
        public static string GetSQLType(DataColumn dcColumn, int iNumericScale)
        {
            // Precision is fixed at 18 and the caller chooses the scale; the fieldToDecimalPlace
            // overloads use this form.
            return GetSQLType(dcColumn.DataType, dcColumn.MaxLength, 18, iNumericScale);
        }
        /// <summary>
        /// Gets the type of the SQL.
        /// </summary>
        /// <param name="dcColumn">The column.</param>
        /// <param name="iNumericPrecision">The numeric precision.</param>
        /// <param name="iNumericScale">The numeric scale.</param>
        public static string GetSQLType(DataColumn dcColumn, int iNumericPrecision, int iNumericScale)
        {
            // The caller chooses both precision and scale.
            return GetSQLType(dcColumn.DataType, dcColumn.MaxLength, iNumericPrecision, iNumericScale);
        }
        /// <summary>
        /// Gets the type of the SQL.
        /// </summary>
        /// <param name="oType">The type.</param>
        /// <param name="iColumnSize">Size of the column.</param>
        /// <param name="iNumericPrecision">The numeric precision.</param>
        /// <param name="iNumericScale">The numeric scale.</param>
        /// <exception cref="System.Exception"></exception>
        public static string GetSQLType(object oType, int iColumnSize, int iNumericPrecision, int iNumericScale)
        {
            // Matches on the full type name text, so only the listed System types are supported.
            // Any other type, such as System.Guid or System.Byte[], throws an Exception whose
            // message is the type name followed by " not implemented.". A null oType throws here.
            string sType = oType.ToString();

            switch (sType)
            {
                case "System.String":
                    // Sizes of 4000 and above map to max: 3999 gives NVARCHAR(3999), while 4000
                    // and -1 both give NVARCHAR(max).
                    if (iColumnSize >= 4000)
                    {
                        iColumnSize = -1;
                    }
                    return "NVARCHAR(" + (iColumnSize == -1 ? "max" : iColumnSize.ToString()) + ")";
                // Floating types share the decimal mapping, so a Double column becomes
                // DECIMAL(18,2) with the default precision and scale.
                case "System.Double":
                case "System.Single":
                case "System.Decimal":
                    return "DECIMAL(" + iNumericPrecision.ToString() + "," + iNumericScale.ToString() + ")";
                case "System.Int64":
                    return "BIGINT";
                // Int16 is written as INT as well, not as a smaller type.
                case "System.Int32":
                case "System.Int16":
                    return "INT";
                case "System.Byte":
                    return "TINYINT";
                case "System.Boolean":
                    return "BIT";
                case "System.DateTime":
                    return "DATETIME";

                default:
                    throw new Exception(oType.ToString() + " not implemented.");
            }
        }
        /// <summary>
        /// Gets the string SQL.
        /// </summary>
        public static string GetStringSQL(string strData)
        {
            // Null and empty text both become the unquoted keyword null. Other text is wrapped in
            // single quotes with embedded quotes doubled, so it's becomes 'it''s'. No N prefix is
            // added, unlike GetValueSQL.
            string strSQL;

            if (strData == null || strData.Length == 0)
            {
                strSQL = "null";
            }
            else
            {
                strSQL = "'" + strData.Replace("'", "''") + "'";
            }

            return strSQL;
        }
        /// <summary>
        /// Gets the string SQL.
        /// </summary>
        /// <param name="oData">The data.</param>
        /// <param name="strSQLTypeName">Name of the SQL type.</param>
        public static string GetStringSQL(object oData, string strSQLTypeName)
        {
            // Chooses the literal form from the SQL type name. Names ending in char (char,
            // varchar, nchar, nvarchar) and uniqueidentifier are quoted, names ending in datetime
            // go through GetDateADO, and everything else is formatted with the invariant culture.
            // The comparisons are case-sensitive, so VARCHAR falls to the last branch.
            string strSQL;

            // Only a real null gives NULL; DBNull.Value goes on to the type branches.
            if (oData == null)
            {
                strSQL = "NULL";
            }
            else if (strSQLTypeName.EndsWith("char") || "uniqueidentifier".Equals(strSQLTypeName))
            {
                strSQL = '\'' + oData.ToString().Replace("'", "''") + '\'';
            }
            else if (strSQLTypeName.EndsWith("datetime"))
            {
                // The cast requires oData to be a boxed DateTime, and the result uses the
                // #MM/dd/yyyy# form, which drops the time of day. Type names ending in datetime
                // include smalldatetime but not datetime2.
                strSQL = DBSQLStatements.GetDateADO((DateTime)oData);
            }
            else
            {
                // 1.5m gives 1.5 regardless of the current culture's decimal separator.
                strSQL = string.Format(CultureInfo.InvariantCulture, "{0}", oData);
            }

            return strSQL;
        }
        /// <summary>
        /// Gets the value of a data row as SQL literal.
        /// </summary>
        /// <param name="oData">The data.</param>
        private static string GetValueSQL(object oData)
        {
            string strSQL;

            // Both null and DBNull.Value become NULL; these literals feed the DataRow-based insert
            // builders.
            if (oData == null || oData == DBNull.Value)
            {
                strSQL = "NULL";
            }
            else if (oData is string || oData is char || oData is Guid)
            {
                // Text, char and Guid values become Unicode literals with doubled quotes, so
                // O'Neil gives N'O''Neil'.
                strSQL = "N'" + oData.ToString().Replace("'", "''") + "'";
            }
            else if (oData is DateTime)
            {
                // DateTime is written in the format yyyy-MM-ddTHH:mm:ss.fff inside single quotes,
                // without N, keeping milliseconds; the invariant culture fixes the separators.
                strSQL = string.Format(CultureInfo.InvariantCulture, "'{0:yyyy-MM-ddTHH:mm:ss.fff}'", oData);
            }
            else if (oData is bool)
            {
                // Booleans become 1 or 0, matching the BIT mapping in GetSQLType.
                strSQL = (bool)oData ? "1" : "0";
            }
            else
            {
                // Remaining values use invariant formatting, so 1234.5 is written with a dot in
                // any culture.
                strSQL = string.Format(CultureInfo.InvariantCulture, "{0}", oData);
            }

            return strSQL;
        }
        /// <summary>
        /// Gets the decimal SQL.
        /// </summary>
        /// <param name="dData">The data.</param>
        public static string GetDecimalSQL(decimal dData)
        {
            // G with the invariant culture always uses a dot as the decimal separator, so 3.5m
            // gives 3.5.
            return string.Format(CultureInfo.InvariantCulture, "{0:G}", dData);
        }
        /// <summary>
        /// Gets the date SQL.
        /// </summary>
        /// <param name="dtData">The date.</param>
        public static string GetDateSQL(DateTime dtData)
        {
            string strSQLDate;

            // Formats the date as 'yyyyMMdd' inside quotes; no format provider is passed, so the
            // current culture's calendar applies.
            strSQLDate = string.Format("'{0:yyyyMMdd}'", dtData);
            // Year 1, the year of DateTime.MinValue, is replaced by 1901. Substring(5) skips the
            // opening quote and the four year digits, keeping the month, the day and the closing
            // quote.
            if (strSQLDate.StartsWith("'0001"))
            {
                strSQLDate = "'1901" + strSQLDate.Substring(5);
            }

            return strSQLDate;
        }
        /// <summary>
        /// Gets the date ADO.
        /// </summary>
        /// <param name="tData">The date.</param>
        public static string GetDateADO(DateTime tData)
        {
            string strADODate;

            // Produces the #MM/dd/yyyy# form, month first, with no time part.
            strADODate = string.Format("#{0:MM}/{0:dd}/{0:yyyy}#", tData);
            // For year 1, the first seven characters (#MM/dd/) are kept and the year is replaced
            // by 1901#.
            if (strADODate.EndsWith("0001#"))
            {
                strADODate = strADODate.Substring(0, 7) + "1901#";
            }

            return strADODate;
        }
        /// <summary>
        /// Gets the value or default.
        /// </summary>
        /// <param name="oData">The data.</param>
        /// <param name="strDefaultIfNull">The default if null.</param>
        public static string GetValueOrDefault(object oData, string strDefaultIfNull)
        {
            // Only DBNull.Value yields the default. Any other value, including a plain null, is
            // converted with string.Concat, which turns null into an empty string.
            string result;
            if (oData == System.DBNull.Value)
            {
                result = strDefaultIfNull;
            }
            else
            {
                result = string.Concat(new object[] { oData });
            }
            return result;
        }
        /// <summary>
        /// Gets the value or default.
        /// </summary>
        /// <param name="oData">The data.</param>
        /// <param name="dDefaultIfNull">The default if null.</param>
        public static decimal GetValueOrDefault(object oData, decimal dDefaultIfNull)
        {
            decimal result;
            if (oData == System.DBNull.Value)
            {
                result = dDefaultIfNull;
            }
            else
            {
                try
                {
                    // Direct unboxing succeeds only for a boxed decimal. A boxed int, double or
                    // string throws InvalidCastException, and a null throws
                    // NullReferenceException; both are caught below.
                    result = (decimal)oData;
                }
                catch (Exception)
                {
                    // The fallback parses the value's text with the current culture, so a boxed
                    // int 5 gives 5. Text that does not parse, including the empty string from a
                    // null, returns the default.
                    if (!decimal.TryParse(string.Concat(oData), out result))
                    {
                        result = dDefaultIfNull;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Gets the value or default.
        /// </summary>
        /// <param name="oData">The data.</param>
        /// <param name="iDefaultIfNull">The default if null.</param>
        public static int GetValueOrDefault(object oData, int iDefaultIfNull)
        {
            int result;
            if (oData == System.DBNull.Value)
            {
                result = iDefaultIfNull;
            }
            else
            {
                try
                {
                    // Only a boxed int unboxes directly; a boxed long 7 throws here and is then
                    // parsed from its text to 7.
                    result = (int)oData;
                }
                catch (Exception)
                {
                    // A boxed decimal 2.5 has the text 2.5, which int.TryParse rejects, so the
                    // default is returned; a null also ends here with the default.
                    if (!int.TryParse(string.Concat(oData), out result))
                    {
                        result = iDefaultIfNull;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Doubles single quotes so the value can be placed inside a SQL string literal.
        /// </summary>
        /// <param name="strValue">The value.</param>
        private static string GetSafeLiteral(string strValue)
        {
            // O'Neil becomes O''Neil for use inside '...' or N'...'. A null passes through as
            // null, which string concatenation then treats as empty.
            return strValue == null ? null : strValue.Replace("'", "''");
        }
        /// <summary>
        /// Doubles closing brackets so the name can be placed inside a bracketed SQL identifier.
        /// </summary>
        /// <param name="strName">The name.</param>
        private static string GetEscapedName(string strName)
        {
            // Only the closing bracket needs doubling inside [...]: a]b becomes a]]b and is
            // written as [a]]b]. A null passes through and concatenates as empty text.
            return strName == null ? null : strName.Replace("]", "]]");
        }
    }
}
