/*
 * These xUnit tests run against a temporary TestHost and cover database creation, upgrade, ensure,
 * transform, backup, restore, detach and delete. Each test builds its own host in a using block,
 * so files and databases written under host.Root are separate for each test. Transform and make
 * scripts are written with TestHost.WriteScript into the framework or component config folders or
 * into free folders, then picked up by DBFunctions or the static DBAccess calls. Success and
 * failure are checked through Result.OpSucceeded and Result.ErrMsg, and DBFunctionsException is
 * expected where a constructor cannot open or create a database.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    /// <summary>D2 (create and upgrade) and D3 (administration) on the SQL Server stand-in.</summary>
    public class DbAdminTests
    {
        /// <summary>
        /// Reads each recorded program and framework version pair in the order the rows were
        /// written, which is the order the upgrades were applied; Rows turns each pair into
        /// "program/framework".
        /// </summary>
        private const string Versions = "SELECT [DbvDBProgVersion], [DbvDBFWVersion] FROM [TORDEREL].[u_cpwsfw_DBVersion] ORDER BY [DbvID]";

        [Fact]
        public void AMissingDatabaseIsCreatedAndUpgradedOnce()
        {
            // Creates a missing database with the create flag and checks that framework and
            // component transforms run once, in numeric version order.
            using (TestHost host = new TestHost())
            {
                TestHost.WriteScript(Path.Combine(host.Framework.ConfigPath, "DBTransformCPWSFW1.xml"), "CREATE TABLE [TORDEREL].[u_fw_extra] ([Nr] int NULL)");
                TestHost.WriteScript(Path.Combine(host.Component.ConfigPath, "DBTransform10.xml"), "INSERT INTO [Liste] ([Nr]) VALUES (10)");
                // The component scripts are written out of order on purpose: version 2 creates
                // Liste and version 10 fills it, so the insert only succeeds if 2 runs before 10,
                // although "10" sorts before "2" as text.
                TestHost.WriteScript(Path.Combine(host.Component.ConfigPath, "DBTransform2.xml"), "CREATE TABLE [Liste] ([Nr] int NULL)");
                string key;
                using (DBFunctions db = new DBFunctions(host.Config, "Mandant.001.mdb", out key, true))
                {
                    DataTable versions = db.GetDataTable(Versions);
                    // Three version rows are expected: "0/1" after the framework transform, then
                    // "2/1" and "10/1" for the two component transforms in that order.
                    Assert.Equal(new[] { "0/1", "2/1", "10/1" }, Rows(versions));
                    Assert.Equal(10, Convert.ToInt32(db.GetResultScalar("SELECT [Nr] FROM [Liste]")));
                }
                // A second open of the same file with another spec and an explicit key must not
                // rerun any transform, so the version table still holds exactly 3 rows.
                using (DBFunctions db = new DBFunctions(new ConfigDBCompSpec(TestHost.ComponentId, "Data", "1.0"), "Mandant.001.mdb", "zweiter", true))
                {
                    Assert.Equal(3, db.GetDataTable(Versions).Rows.Count);
                }
            }
        }

        [Fact]
        public void AMissingDatabaseIsNotCreatedWithoutCreateOrForAProtectedComponent()
        {
            using (TestHost host = new TestHost())
            {
                string pws = ConfigDBCompSpec.GetPWSSpec().ComponentId;
                // The protected component is registered with a data folder, so the second failure
                // comes from its protection and not from a missing component.
                host.AddComponent(pws, "Data");
                // Without the create flag a missing database is an error; on the next line the
                // protected component refuses creation even with the flag set.
                Assert.Throws<DBFunctionsException>(() => new DBFunctions(host.Config, "Abc.mdb", "k1", false));
                Assert.Throws<DBFunctionsException>(() => new DBFunctions(ConfigDBCompSpec.GetPWSSpec(), "Abc.mdb", "k2", true));
                // Neither failed attempt may leave a file behind in either data folder.
                Assert.False(File.Exists(Path.Combine(host.Root, TestHost.ComponentId, "data", "Abc.mdb")));
                Assert.False(File.Exists(Path.Combine(host.Root, pws, "data", "Abc.mdb")));
            }
        }

        [Fact]
        public void DBAccessCreatesEnsuresAndTransformsWithScripts()
        {
            using (TestHost host = new TestHost())
            {
                ConfigDBNet cfg = host.Config;
                string scripts = Path.Combine(host.Root, "skripte");
                TestHost.WriteScript(Path.Combine(scripts, "make.xml"), "CREATE TABLE [Kunde] ([Name] NVARCHAR(50) NULL)");
                // The script name "make" is looked up as make.xml in the given folder, and the
                // constructor creates the database and runs it.
                using (DBFunctions db = new DBFunctions(cfg, "Einfach.mdb", "make", scripts))
                {
                    Assert.True(db.ExistTable("Kunde"));
                }
                // The database already exists here, so ensuring it only has to succeed without
                // recreating it.
                Assert.True(DBAccess.EnsureDatabaseSimple(cfg, "Einfach.mdb", "make", scripts).OpSucceeded);

                string make = TestHost.WriteScript(Path.Combine(host.Root, "make.xml"), "CREATE TABLE [Auftrag] ([Nr] int NULL)");
                string transform = TestHost.WriteScript(Path.Combine(host.Root, "transform.xml"), "ALTER TABLE [Auftrag] ADD [Text] NVARCHAR(20) NULL");
                Assert.True(DBAccess.CreateDatabase(cfg, make, cfg.LogDir, "Erst.mdb").OpSucceeded);
                Assert.True(DBAccess.TransformDatabase(cfg, transform, cfg.LogDir, "Erst.mdb").OpSucceeded);
                // The first ensure creates Lohn.2024.mdb and the second finds it present; both
                // must succeed.
                Assert.True(DBAccess.EnsureDatabase(cfg, make, cfg.LogDir, "Lohn.2024.mdb").OpSucceeded);
                Assert.True(DBAccess.EnsureDatabase(cfg, make, cfg.LogDir, "Lohn.2024.mdb").OpSucceeded);
                using (DBFunctions db = new DBFunctions(Path.Combine(cfg.CurrentActiveDataDir, "Erst.mdb"), "erst"))
                {
                    // The select names the Text column, so it only succeeds if the transform added
                    // it; the table is still empty, giving 0 rows.
                    Assert.Equal(0, db.GetDataTable("SELECT [Nr], [Text] FROM [Auftrag]").Rows.Count);
                }
            }
        }

        [Fact]
        public void FailingScriptsGiveAFailedResult()
        {
            using (TestHost host = new TestHost())
            {
                ConfigDBNet cfg = host.Config;
                // The same CREATE TABLE appears twice, so the second statement fails and the whole
                // script fails.
                string bad = TestHost.WriteScript(Path.Combine(host.Root, "falsch.xml"), "CREATE TABLE [A] ([Nr] int NULL)", "CREATE TABLE [A] ([Nr] int NULL)");
                Result ensured = DBAccess.EnsureDatabase(cfg, bad, cfg.LogDir, "F.mdb");
                Assert.False(ensured.OpSucceeded);
                // EnsureDatabase puts its own name in front of the message it gets from
                // CreateDatabase.
                Assert.Equal("EnsureDatabase: CreateDatabase: DimitraError_ScriptFailed", ensured.ErrMsg);
                // A failed create leaves no database file behind.
                Assert.False(File.Exists(Path.Combine(cfg.CurrentActiveDataDir, "F.mdb")));
                Assert.Equal("CreateDatabase: DimitraError_ScriptFailed", DBAccess.CreateDatabase(cfg, bad, cfg.LogDir, "F.mdb").ErrMsg);
                Assert.Equal("CreateDatabase: DimitraError_ScriptNotFound", DBAccess.TransformDatabase(cfg, Path.Combine(host.Root, "fehlt.xml"), cfg.LogDir, "F.mdb").ErrMsg);
                Assert.False(DBAccess.CreateDatabaseSimple(cfg, "F.mdb", "falsch", host.Root).OpSucceeded);
                Assert.False(DBAccess.EnsureDatabaseSimple(cfg, "F.mdb", "falsch", host.Root).OpSucceeded);
                Assert.Throws<DBFunctionsException>(() => new DBFunctions(cfg, "F.mdb", "falsch", host.Root));
                // Deleting the framework make script makes the config-based constructor unable to
                // create a database, so it must throw.
                File.Delete(Path.Combine(host.Framework.ConfigPath, "DBMakeCPWSFW.xml"));
                string key;
                Assert.Throws<DBFunctionsException>(() => new DBFunctions(cfg, "F.mdb", out key, true));
            }
        }

        [Fact]
        public void BackupRestoreDetachAndDelete()
        {
            using (TestHost host = new TestHost())
            {
                string key;
                using (DBFunctions db = new DBFunctions(host.Config, "Abc.mdb", out key, true))
                {
                    string path = db.Connection.DatabasePathName;
                    string bak = Path.Combine(host.Root, "Sicherung.bak");
                    // One settings row is inserted before the backup, so the later count tells
                    // whether the restore brought back the backed-up state.
                    Assert.True(db.ExecuteStmt("INSERT INTO [TORDEREL].[u_cpwsfw_settings] ([SetSchluessel], [SetWert], [SetFormularnummer]) VALUES ('a', 'b', 1)").OpSucceeded);
                    Assert.True(DBAccess.BackupDatabase(path, bak, "Test").OpSucceeded);
                    Assert.True(File.Exists(bak));
                    Assert.True(db.ExecuteStmt("DELETE FROM [TORDEREL].[u_cpwsfw_settings]").OpSucceeded);
                    // The connection is closed before the restore; the next query on the same
                    // object is still expected to work afterwards.
                    db.CloseConnection();
                    Assert.True(DBAccess.RestoreDatabase(path, bak).OpSucceeded);
                    Assert.Equal(1, Convert.ToInt32(db.GetResultScalar("SELECT COUNT(*) FROM [TORDEREL].[u_cpwsfw_settings]")));
                    Assert.True(DBAccess.DeleteDBBackup(bak).OpSucceeded);
                    Assert.False(File.Exists(bak));

                    // Detach and delete take the key handed out by the constructor, and the
                    // database file must be gone afterwards.
                    Assert.True(DBAccess.DetachDatabase(key).OpSucceeded);
                    Assert.True(DBAccess.DeleteDatabase(key).OpSucceeded);
                    Assert.False(File.Exists(path));
                }
            }
        }

        [Fact]
        public void AdministrationFailuresGiveAFailedResult()
        {
            using (TestHost host = new TestHost())
            {
                string missing = Path.Combine(host.Root, "fehlt.bak");
                // An unknown key or a missing backup file gives a failed Result rather than an
                // exception.
                Assert.False(DBAccess.DetachDatabase("unbekannt").OpSucceeded);
                Assert.False(DBAccess.DeleteDatabase("unbekannt").OpSucceeded);
                Assert.False(DBAccess.RestoreDatabase(Path.Combine(host.Root, "Abc.mdb"), missing).OpSucceeded);
                Assert.False(DBAccess.DeleteDBBackup(missing).OpSucceeded);
            }
        }

        /// <summary>
        /// Formats the first two columns of every row as "a/b", so a row holding 2 and 1 becomes
        /// "2/1".
        /// </summary>
        private static string[] Rows(DataTable table)
        {
            string[] rows = new string[table.Rows.Count];
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = table.Rows[i][0] + "/" + table.Rows[i][1];
            }
            return rows;
        }
    }
}
