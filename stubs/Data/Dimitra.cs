/*
 * Stand-in for Dimitra, the framework's database setup tool. Execute() runs an XML script,
 * <Script><Sql>batch</Sql>…</Script> (each Sql element one batch, in order), against the database
 * <DatapathName>/<name> through the SQL Server stand-in, creating the database (an empty file) when
 * it is missing and removing it again when the script fails. The condition string names database
 * and script in one of two forms:
 *   "component|name"              runs XmlFile;
 *   "script|file|script folder"   runs <script folder>/<script>.xml; XmlFile then names the
 *                                 standard action file (dimistd.xml), whose action - run that
 *                                 script - the stand-in does itself.
 * The first form's name comes without its extension (DBAccess strips it), so ".mdb" is always
 * added; the second keeps the file name as given. The window properties have nothing to show here.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using Torderel.Framework.Data.SqlServerStandIn;

namespace Torderel.Framework.Data
{
    public class Dimitra : IDimitra
    {
        private string _log = "Dimitra: noch nicht ausgeführt";

        public string Caption { get; set; }
        public string TorderelComponentId { get; set; }
        public string DatapathName { get; set; }
        public string ConditionString { get; set; }
        public string LogPath { get; set; }
        public string XmlFile { get; set; }
        public bool UseVC9Runtime { get; set; }
        public bool DisableCancel { get; set; }
        public bool MinimizeWindow { get; set; }

        public DimitraErrorCode Execute()
        {
            string[] fields = (ConditionString ?? "").Split('|');
            string script = XmlFile;
            if (fields.Length == 3)
            {
                script = Path.Combine(fields[2], fields[0]);
                script = Path.HasExtension(script) ? script : script + ".xml";
            }
            string name = fields.Length > 1 ? fields[1] : "";
            string database = Path.Combine(DatapathName ?? "", fields.Length == 3 ? name : name + ".mdb");
            _log = "Dimitra: Skript '" + script + "', Datenbank '" + database + "': ";
            if (fields.Length < 2 || name.Length == 0 || script == null || !File.Exists(script))
            {
                _log += "Skript nicht gefunden";
                return DimitraErrorCode.DimitraError_ScriptNotFound;
            }

            bool created = !SqliteSession.Exists(database);
            int count = 0;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(script);
                if (created)
                {
                    Directory.CreateDirectory(DatapathName);
                    File.Create(database).Dispose();
                }
                using (SqlConnection con = new SqlConnection(TdsEndpoint.ConnectionString(database, "D_PCDB_ADMIN")))
                {
                    con.Open();
                    foreach (XmlNode sql in doc.SelectNodes("/Script/Sql"))
                    {
                        new SqlCommand(sql.InnerText, con).ExecuteNonQuery();
                        count++;
                    }
                }
            }
            catch (Exception ex) when (ex is SqlException || ex is XmlException)
            {
                _log += "Fehler in Anweisung " + (count + 1) + ": " + ex.Message;
                if (created && SqliteSession.Exists(database))
                {
                    foreach (string file in SqliteSession.DatabaseFiles(database))
                    {
                        File.Delete(file);
                    }
                }
                return DimitraErrorCode.DimitraError_ScriptFailed;
            }
            _log += (created ? "angelegt, " : "") + count + " Anweisungen ausgeführt";
            return DimitraErrorCode.DimitraError_OK;
        }

        public string ToLogging()
        {
            return _log;
        }
    }
}
