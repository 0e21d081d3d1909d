/*
 * Stand-in for the framework's SQL admin object: existence, backup, restore and deletion of a
 * backup, done on the database's SQLite files (the database file and its schema files). A backup
 * is named like SQL Server's backup file, <name>.bak; each schema file <database><suffix> goes
 * beside it as <name>.bak<suffix>.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Torderel.Framework.Data.SqlServerStandIn;

namespace Torderel.Framework.Data
{
    public class SqlAdmin : ISqlAdmin
    {
        public bool ExistDatabase(string databasePath, bool checkServer)
        {
            return SqliteSession.Exists(databasePath);
        }

        public void BackupDatabase(string databasePath, string backupFile, bool overwrite, string description)
        {
            if (!SqliteSession.Exists(databasePath))
            {
                throw new FileNotFoundException("Database '" + databasePath + "' does not exist", databasePath);
            }
            string bak = BackupName(backupFile);
            if (overwrite && File.Exists(bak))
            {
                DeleteBackup(bak);
            }
            foreach (string file in SqliteSession.DatabaseFiles(databasePath))
            {
                File.Copy(file, bak + Path.GetFileName(file).Substring(Path.GetFileName(databasePath).Length), overwrite);
            }
        }

        public void RestoreDatabase(string backupFile, string databasePath, bool overwrite, bool replace)
        {
            string bak = BackupName(backupFile);
            if (!File.Exists(bak))
            {
                throw new FileNotFoundException("Backup '" + bak + "' does not exist", bak);
            }
            if (!replace && SqliteSession.Exists(databasePath))
            {
                throw new IOException("Database '" + databasePath + "' exists and is not to be replaced");
            }
            // No pooled session may keep the old data behind the restored files.
            SqlConnection.ClearAllPools();
            if (SqliteSession.Exists(databasePath))
            {
                // Schema files made after the backup go; the database file is overwritten below.
                foreach (string file in SqliteSession.DatabaseFiles(databasePath))
                {
                    if (Path.GetFileName(file) != Path.GetFileName(databasePath))
                    {
                        File.Delete(file);
                    }
                }
            }
            foreach (string file in BackupFiles(bak))
            {
                File.Copy(file, databasePath + file.Substring(bak.Length), true);
            }
        }

        public void DeleteBackup(string backupFile)
        {
            string bak = BackupName(backupFile);
            if (!File.Exists(bak))
            {
                throw new FileNotFoundException("Backup '" + bak + "' does not exist", bak);
            }
            foreach (string file in BackupFiles(bak))
            {
                File.Delete(file);
            }
        }

        private static string BackupName(string backupFile)
        {
            return Path.GetFullPath(backupFile.EndsWith(".bak") ? backupFile : backupFile + ".bak");
        }

        /// <summary>The backup file and the schema files beside it.</summary>
        private static IList<string> BackupFiles(string bak)
        {
            List<string> files = new List<string>(Directory.GetFiles(Path.GetDirectoryName(bak), Path.GetFileName(bak) + ".*"));
            files.Remove(bak);
            files.Insert(0, bak);
            return files;
        }
    }
}
