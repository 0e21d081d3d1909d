/*
 * Wraps three shared objects from Globals behind static helpers that log every exception and
 * report failure as a null connection or a Result instead of throwing. Connections are registered
 * in the connection manager under a string key, which the caller either receives as an out value
 * or supplies. DetachDatabase and DeleteDatabase later need that same key to find the database
 * path. Existence checks and backup/restore go through the SQL admin object. Creation and
 * conversion set the shared setup tool object property by property and then run it, so settings
 * one call leaves on it carry over to the next call unless overwritten.
 */
using System;
using System.IO;
using System.Data.OleDb;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Torderel.Framework.Data;
using Torderel.Framework.Log.PContext;

namespace De.Torderel.CPWS.Framework.Utils
{
    /// <summary>
    /// Diese Exception wird geworfen, wenn ein zugriff auf die Datenbank fehlschlägt.
    /// </summary>
    [Serializable]
    public class DbAccessException : Exception
    {
        /// <summary>
        /// Within this class it is only raised with a message: the ErrMsg of a failed create, or
        /// the name of a non-OK setup tool code. It is thrown so that the surrounding catch blocks
        /// do the logging and fill the Result.
        /// </summary>
        public DbAccessException() : base() { }

        public DbAccessException(string msg) : base(msg) { }

        public DbAccessException(string msg, Exception ex) : base(msg, ex) { }

        // Serialization-Konstruktor ist notwendig für Exception-Serialisierung
        protected DbAccessException(SerializationInfo si, StreamingContext sc) : base(si, sc) { }
    }

    /// <summary>
    /// All members are static and keep no state of their own; everything shared lives in
    /// Globals.ConnectionManager, Globals.SQLAdmin and Globals.Dimitra. No locking appears here, so
    /// concurrent callers work on the same objects.
    /// </summary>
    public class DBAccess
    {
        #region Verbindung aufbauen

        /// <summary>
        /// Methode zum Öffnen einer Teilnehmerdatenbank oder Adminbank.
        /// Die zurückgegebene Verbindung ist nur eine Kopie der eigentlich der Anwendung zugrunde liegenden Verbindung
        /// und kann ohne Probleme geschlossen werden.
        /// Der erzeugte Key ist "OLEDB_" + <Benutzer> + <Datenbankpfad><Category> - z.B. OLEDB_D_PCDB_ADMIN_W:\Torderel\Data\PCW\Admin\Pcadmin.mdb_Category_3
        /// </summary>
        public static ITorderelSqlConnection GetConnection(string strDBPath, string strUser, out string strKey)
        {
            // Stays null if key generation or lookup throws, so callers must check for null rather
            // than catch.
            ITorderelSqlConnection ret = null;
            // Assigned before the try so the out parameter is set even on failure. If
            // AddNewGenerateKey throws, the caller gets an empty key; if only Get throws, the
            // caller gets the generated key but a null connection.
            strKey = "";

            try
            {
                // The connection manager builds the key from path and user and registers the
                // entry. The returned key is the handle for all later calls such as
                // DetachDatabase.
                strKey = Globals.ConnectionManager.AddNewGenerateKey(strDBPath, strUser);
                ret = Globals.ConnectionManager.Get(strKey);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess GetConStr: '{0}'", ex));
            }

            return ret;
        }
        /// <summary>
        /// Methode zum Öffnen einer Teilnehmerdatenbank oder Adminbank.
        /// Die zurückgegebene Verbindung ist nur eine Kopie der eigentlich der Anwendung zugrunde liegenden Verbindung
        /// und kann ohne Probleme geschlossen werden.
        /// </summary>
        public static ITorderelSqlConnection GetConnection(string strDBPath, string strUser, string strKey)
        {
            ITorderelSqlConnection ret = null;

            try
            {
                // An existing entry under the caller's key is dropped first, so the key is rebound
                // to the new path and user rather than keeping the earlier connection.
                if (Globals.ConnectionManager.ContainsKey(strKey))
                {
                    Globals.ConnectionManager.Remove(strKey);
                }

                // AddNew returns the key it registered, and that key is passed straight to Get to
                // fetch the connection.
                ret = Globals.ConnectionManager.Get(Globals.ConnectionManager.AddNew(strKey, strDBPath, strUser));
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess GetConStr: '{0}'", ex));
            }

            return ret;
        }
        /// <summary>
        /// Methode zum Öffnen einer Teilnehmerdatenbank oder Adminbank.
        /// Die zurückgegebene Verbindung ist nur eine Kopie der eigentlich der Anwendung zugrunde liegenden Verbindung
        /// und kann ohne Probleme geschlossen werden.
        /// Der erzeugte Key ist "OLEDB_" + <Benutzer> + <Datenbankpfad><Category> - z.B. OLEDB_D_PCDB_ADMIN_W:\Torderel\Data\PCW\Admin\Pcadmin.mdb_Category_3
        /// Öffnet/ erstellt eine neue Verbindung auf der Datenbank, wenn diese noch nicht existiert.
        /// (Auf nicht existierende Datenbanken kann nach wie vor nicht zugegriffen werden!)
        /// </summary>
        public static ITorderelSqlConnection GetConnection(string strCompID, string strDataCategory, string strDBFileName, string strUser, out string strKey)
        {
            ITorderelSqlConnection ret = null;
            strKey = "";

            try
            {
                // Same flow as the path-based overload, but the connection manager receives
                // component id, data category and file name separately instead of one full path.
                strKey = Globals.ConnectionManager.AddNewGenerateKey(strCompID, strDataCategory, strDBFileName, strUser);
                ret = Globals.ConnectionManager.Get(strKey);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess GetConStr: '{0}'", ex));
            }

            return ret;
        }
        /// <summary>
        /// Methode zum Öffnen einer Teilnehmerdatenbank oder Adminbank.
        /// Die zurückgegebene Verbindung ist nur eine Kopie der eigentlich der Anwendung zugrunde liegenden Verbindung
        /// und kann ohne Probleme geschlossen werden.
        /// Öffnet/ erstellt eine neue Verbindung auf der Datenbank, wenn diese noch nicht existiert.
        /// (Auf nicht existierende Datenbanken kann nach wie vor nicht zugegriffen werden!)
        /// </summary>
        public static ITorderelSqlConnection GetConnection(string strCompID, string strDataCategory, string strDBFileName, string strUser, string strKey)
        {
            ITorderelSqlConnection ret = null;

            try
            {
                // Unlike the path-based overload with a caller-supplied key, no existing entry is
                // removed before AddNew here. Whatever happens on a duplicate key is left to the
                // connection manager.
                ret = Globals.ConnectionManager.Get(Globals.ConnectionManager.AddNew(strKey, strCompID, strDataCategory, strDBFileName, strUser));
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess GetConStr: '{0}'", ex));
            }

            return ret;
        }
        /// <summary>
        /// Methode zum Öffnen einer Teilnehmerdatenbank.
        /// Die zurückgegebene Verbindung ist nur eine Kopie der eigentlich der Anwendung zugrunde liegenden Verbindung
        /// und kann ohne Probleme geschlossen werden.
        /// Die Category ist in diesem Fall "CategoryIDofD_A_<Datenbank>.mdb", wobei die Endung .mdb immer weggelassen wird.
        /// Hinweis: Die D_A_xxxx.mdb-Datenbank muss existieren.
        /// </summary>
        public static ITorderelSqlConnection GetConnectionStandardUser(string strDBPath, out string strKey)
        {
            // The user is derived from the file name: for example, X:\Data\abc.mdb gives
            // GetFileNameWithoutExtension "abc", upper-cased to the user "D_A_ABC".
            return GetConnection(strDBPath, "D_A_" + Path.GetFileNameWithoutExtension(strDBPath).ToUpper(), out strKey);
        }
        public static ITorderelSqlConnection GetConnectionStandardUser(string strDBPath, string strKey)
        {
            // Same user derivation as above, but the caller supplies the key, so any entry already
            // stored under it is replaced.
            return GetConnection(strDBPath, "D_A_" + Path.GetFileNameWithoutExtension(strDBPath).ToUpper(), strKey);
        }
        /// <summary>
        /// Methode zum Öffnen einer Teilnehmerdatenbank.
        /// Die zurückgegebene Verbindung ist nur eine Kopie der eigentlich der Anwendung zugrunde liegenden Verbindung
        /// und kann ohne Probleme geschlossen werden.
        /// Die Category ist in diesem Fall "CategoryIDofD_A_<Datenbank>", wobei die Endung .mdb immer weggelassen wird.
        /// Hinweis: Die D_A_xxxx.mdb-Datenbank muss existieren.
        /// </summary>
        public static ITorderelSqlConnection GetConnectionStandardUser(string strCompID, string strDataCategory, string strDBFileName, out string strKey)
        {

            // Nothing is stripped from strDBFileName here, so the caller must pass it without
            // extension: "abc" gives "D_A_ABC", while "abc.mdb" would give "D_A_ABC.MDB".
            return GetConnection(strCompID, strDataCategory, strDBFileName, "D_A_" + strDBFileName.ToUpper(), out strKey);
        }
        public static ITorderelSqlConnection GetConnectionStandardUser(string strCompID, string strDataCategory, string strDBFileName, string strKey)
        {
            // Same user rule as the out-key variant; the caller's key is handed to AddNew
            // unchanged.
            return GetConnection(strCompID, strDataCategory, strDBFileName, "D_A_" + strDBFileName.ToUpper(), strKey);
        }

        /// <summary>
        /// Methode zum Öffnen einer Adminbank.
        /// Die zurückgegebene Verbindung ist nur eine Kopie der eigentlich der Anwendung zugrunde liegenden Verbindung
        /// und kann ohne Probleme geschlossen werden.
        /// Die Category ist in diesem Fall "D_PCDB_ADMIN".
        /// Hinweis: Die D_A_xxxx.mdb-Datenbank muss existieren.
        /// </summary>
        public static ITorderelSqlConnection GetConnectionAdmin(string strDBPath, out string strKey)
        {
            // Admin access differs from the standard user only in the fixed user name; path
            // handling and failure behaviour are those of GetConnection.
            return GetConnection(strDBPath, "D_PCDB_ADMIN", out strKey);
        }
        public static ITorderelSqlConnection GetConnectionAdmin(string strDBPath, string strKey)
        {
            return GetConnection(strDBPath, "D_PCDB_ADMIN", strKey);
        }
        /// <summary>
        /// Methode zum Öffnen einer Adminbank.
        /// Die zurückgegebene Verbindung ist nur eine Kopie der eigentlich der Anwendung zugrunde liegenden Verbindung
        /// und kann ohne Probleme geschlossen werden.
        /// Die Category ist in diesem Fall "D_PCDB_ADMIN".
        /// Hinweis: Die D_A_xxxx.mdb-Datenbank muss existieren.
        /// </summary>
        public static ITorderelSqlConnection GetConnectionAdmin(string strCompID, string strDataCategory, string strDBFileName, out string strKey)
        {
            // Fixed admin user with the component/category/file name addressing; on failure it
            // returns null and an empty or generated key, as in GetConnection.
            return GetConnection(strCompID, strDataCategory, strDBFileName, "D_PCDB_ADMIN", out strKey);
        }
        public static ITorderelSqlConnection GetConnectionAdmin(string strCompID, string strDataCategory, string strDBFileName, string strKey)
        {
            return GetConnection(strCompID, strDataCategory, strDBFileName, "D_PCDB_ADMIN", strKey);
        }
        #endregion

        #region Datenbank detachen
        /// <summary>
        /// Methode, zum Detachen einer Datenbank. (Detachen = einfach von SQL trennen, temporäre Dateien werden gelöscht)
        /// </summary>
        /// <returns>Erfolgsstatus</returns>
        public static Result DetachDatabase(string strKey)
        {
            // Starts as failed with an empty message; only a call that completes without throwing
            // sets success.
            Result result = new Result(false, string.Empty);
            try
            {
                // The key is looked up twice, once for the connection's database manager and once
                // for its database path, so it must still be registered. A missing key, like a
                // failed detach, ends up in the catch and yields a failed Result.
                Globals.ConnectionManager.Get(strKey).DatabaseManager.DetachDatabase(Globals.ConnectionManager.Get(strKey).DatabasePathName, true);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess DetachDatabase: '{0}'", ex));
                result.OpSucceeded = false;
                result.ErrMsg = "DBAccess DetachDatabase: Error while trying to detach database. " + ex.Message;
            }
            return result;
        }
        #endregion

        #region Block for deleting database
        /// <summary>
        /// Methode, zum Löschen einer Datenbank. (Datenbank muss vorher geschlossen werden!)
        /// </summary>
        /// <returns>Erfolgsstatus</returns>
        public static Result DeleteDatabase(string strKey)
        {
            Result result = new Result(false, string.Empty);
            try
            {
                // Same key lookup as DetachDatabase but with the second argument false. The
                // summary above requires the database to be closed beforehand; otherwise the
                // exception surfaces here as a failed Result.
                Globals.ConnectionManager.Get(strKey).DatabaseManager.DeleteDatabase(Globals.ConnectionManager.Get(strKey).DatabasePathName, false);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess DetachDatabase: '{0}'", ex));
                result.OpSucceeded = false;
                result.ErrMsg = "DBAccess DetachDatabase: Error while trying to detach database. " + ex.Message;
            }
            return result;
        }
        #endregion

        #region Block for backup/restore functionality

        /// <summary>
        /// Returns a Result instead of throwing. Success means only that the SQL admin call
        /// returned without an exception.
        /// </summary>
        public static Result BackupDatabase(string strDBPath, string strBackupFile, string strDescription)
        {
            Result result = new Result(false, string.Empty);

            //Handle file name extensions (remove .bak)
            if (Path.GetExtension(strBackupFile) == ".bak")
            {
                // GetExtension found an extension, so the last dot is the one before "bak":
                // "X:\Backup\abc.bak" becomes "X:\Backup\abc".
                strBackupFile = strBackupFile.Remove(strBackupFile.LastIndexOf("."));
            }

            //Call class method
            try
            {
                // The third argument is fixed to false and the description is handed through
                // unchanged.
                Globals.SQLAdmin.BackupDatabase(strDBPath, strBackupFile, false, strDescription);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess DetachDatabase: '{0}'", ex));
                result.OpSucceeded = false;
                result.ErrMsg = "DBAccess BackupDatabase: Error while trying to create backup of database. " + ex.Message;
            }
            return result;
        }

        public static Result RestoreDatabase(string strDBPath, string strBackupFile)
        {
            Result result = new Result(false, string.Empty);
            try
            {
                // The argument order here is backup file first, then database path, the reverse of
                // this method's own parameters and of BackupDatabase.
                Globals.SQLAdmin.RestoreDatabase(strBackupFile, strDBPath, false, true);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess DetachDatabase: '{0}'", ex));
                result.OpSucceeded = false;
                result.ErrMsg = "DBAccess RestoreDatabase: Error while trying to restore database. " + ex.Message;
            }

            return result;
        }

        public static Result DeleteDBBackup(string strBackupFile)
        {
            Result result = new Result(false, string.Empty);
            try
            {
                // The file name goes through exactly as given. Unlike BackupDatabase, no ".bak" is
                // removed, so the caller must match whatever name the SQL admin object expects.
                Globals.SQLAdmin.DeleteBackup(strBackupFile);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess DetachDatabase: '{0}'", ex));
                result.OpSucceeded = false;
                result.ErrMsg = "DBAccess DeleteDBBackup: Error while trying to delete database backup. " + ex.Message;
            }

            return result;
        }
        #endregion

        #region Datenbank ggf. anlegen bzw. prüfen
        /// <summary>
        /// According to PCW.CPWS.ConfigStartOK this doesn't contain locale-properties, thus datafile will always be created in Data-root
        /// </summary>
        public static Result EnsureDatabaseSimple(ConfigDBNet cfg, string dbName, string dbmScriptName, string sqlScriptHome)
        {
            // If the database already exists, the try block does nothing and this initial Result
            // is returned unchanged.
            Result ret = new Result(true, string.Empty);
            string dataPath = cfg.CurrentActiveDataDir;
            // The database always lands directly in the configuration's current data directory;
            // dbName is meant as a bare file name.
            string dbPath = Path.Combine(dataPath, dbName);
            try
            {
                // The existence check runs before any directory is created, so an existing
                // database needs no write access to the data path.
                if (!Globals.SQLAdmin.ExistDatabase(dbPath, false))
                {
                    // The directory is made before the setup tool runs, because the tool writes
                    // the new file into this path.
                    FileIO.EnsureDirectoryExists(dataPath);
                    LoggingService.Log(LogLevelEnum.Info, string.Format("DBAccess EnsureDatabase: Versuche die Datenbankdatei '{0}' anzulegen", dbPath));
                    LoggingService.Log(LogLevelEnum.Info, string.Format("DBAccess EnsureDatabase: Datenbank-Erstellungsskript '{0}' wird verwendet", dbmScriptName));
                    ret = CreateDatabaseSimple(cfg, dbName, dbmScriptName, sqlScriptHome);
                    if (!ret.OpSucceeded)
                    {
                        // A failed create is turned into an exception so that the single catch
                        // below logs it and prefixes the message. For example, an ErrMsg of
                        // "CreateDatabase: x" ends up as "EnsureDatabase: CreateDatabase: x".
                        throw new DbAccessException(ret.ErrMsg);
                    }
                    else
                    {
                        LoggingService.Log(LogLevelEnum.SuccessAudit, string.Format("DBAccess EnsureDatabase: Datenbank '{0}' wurde erfolgreich angelegt.", dbPath));
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess EnsureDatabase: Datenbank nicht erreichbar: '{0}'\r\nFehler: {1}", dbPath, ex));
                ret.OpSucceeded = false;
                // ex.Message is the message carried by the DbAccessException, or the message of a
                // failure in the existence check or in directory creation.
                ret.ErrMsg = "EnsureDatabase: " + ex.Message;
            }
            return ret;
        }

        public static Result EnsureDatabase(ConfigDBNet configOfProgToEnsureDB, string strScriptFile, string strLogDir, string strDBName)
        {
            Result ret = new Result(true, string.Empty);
            string dataPath = configOfProgToEnsureDB.CurrentActiveDataDir;
            try
            {
                // The full path is built only for the check; CreateDatabase receives strDBName
                // separately and combines it with the data directory itself.
                if (!Globals.SQLAdmin.ExistDatabase(System.IO.Path.Combine(dataPath, strDBName), false))
                {
                    FileIO.EnsureDirectoryExists(dataPath);
                    LoggingService.Log(LogLevelEnum.Info, string.Format("DBAccess EnsureDatabase: Versuche die Datenbankdatei '{0}' anzulegen", dataPath));
                    // This calls the four-argument CreateDatabase, so the setup tool window is
                    // minimized.
                    ret = CreateDatabase(configOfProgToEnsureDB, strScriptFile, strLogDir, strDBName);
                    if (!ret.OpSucceeded)
                    {
                        // A failed create, a non-OK code included, is turned into an exception
                        // that ends up in the catch below.
                        throw new DbAccessException(ret.ErrMsg);
                    }
                    else
                    {
                        LoggingService.Log(LogLevelEnum.SuccessAudit, string.Format("DBAccess EnsureDatabase: Datenbank '{0}' wurde erfolgreich angelegt.", dataPath));
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, string.Format("DBAccess EnsureDatabase: Datenbank nicht erreichbar: '{0}'\r\nFehler: {1}", dataPath, ex));
                ret.OpSucceeded = false;
                ret.ErrMsg = "EnsureDatabase: " + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Creates a Database with given name. Presumes the existing database-skriptnames. Uses name of Dimistd-Actions
        /// </summary>
        /// <param name="cfg">ConfigDB of programm that tries to create database</param>
        /// <param name="dbName">Just the name of datafile (filename only - without path - will be combined with datapath from configDB )</param>
        public static Result CreateDatabaseSimple(ConfigDBNet cfg, string dbName, string dbmScriptName, string sqlScriptHome)
        {
            Result ret = new Result(false, string.Empty);
            try
            {
                // Only the configuration directory is used below: it locates the fixed XML control
                // file the setup tool runs.
                string confPath = cfg.KonfigDir;
                string dimistdXmlFullPathName = System.IO.Path.Combine(confPath, "dimistd.xml");
                // The tool object is shared through Globals. Properties not set here, such as
                // DisableCancel or MinimizeWindow, keep whatever the last create or transform call
                // left on it.
                IDimitra dimitra = Globals.Dimitra;
                dimitra.Caption = "Arbeitsdatenbank " + dbName + " wird erzeugt";
                dimitra.TorderelComponentId = cfg.ComponentId;
                dimitra.DatapathName = cfg.CurrentActiveDataDir;
                // Three pipe-separated fields in fixed order: script name, database file name and
                // script directory. For example, "make", "abc.mdb" and "X:\Sql" give
                // "make|abc.mdb|X:\Sql". Unlike CreateDatabase, the extension is kept.
                dimitra.ConditionString = "" + dbmScriptName //for PCW-Bank
                    + "|" + dbName // same as used in dbmScript
                    + "|" + sqlScriptHome;  //datapath to PCW-Skriptfiles

                dimitra.LogPath = cfg.LogDir;
                // Forced to true on every call, which also resets a flag left toggled by an
                // earlier retry in this or another method.
                dimitra.UseVC9Runtime = true; // force creation in VC9 compatibility mode in strong hope to solve multiple dimitra.exe starts
                dimitra.XmlFile = dimistdXmlFullPathName;
                DimitraErrorCode dimitraRes;
                try
                {
                    dimitraRes = dimitra.Execute();
                }
                catch
                {
                    dimitra.UseVC9Runtime = !dimitra.UseVC9Runtime;
                    dimitraRes = dimitra.Execute();
                }

                // A non-OK code only leaves OpSucceeded false; ErrMsg is not filled in that case,
                // unlike the exception path below.
                ret.OpSucceeded = dimitraRes.Equals(DimitraErrorCode.DimitraError_OK);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, "DBAccess CreateDatabase: Error while creating database: " + ex.Message);
                ret.OpSucceeded = false;
                ret.ErrMsg = "CreateDatabase: " + ex.Message;
            }
            return ret;
        }

        public static Result CreateDatabase(ConfigDBNet configOfProgToCreateDB, string strScriptFile, string strLogDir, string strDBName)
        {
            // Convenience overload that always minimizes the setup tool window.
            return CreateDatabase(configOfProgToCreateDB, strScriptFile, strLogDir, strDBName, true);
        }

        /// <summary>
        /// Creates a Database with given name. Presumes the existing database-skriptname
        /// </summary>
        /// <param name="configOfProgToCreateDB">ConfigDB of programm that tries to create database</param>
        /// <param name="strDBName">Just the name of datafile (filename only - without path - will be combined with datapath from configDB )</param>
        public static Result CreateDatabase(ConfigDBNet configOfProgToCreateDB, string strScriptFile, string strLogDir, string strDBName, bool bMinimizeWindow)
        {
            Result ret = new Result(false, string.Empty);
            try
            {
                // The data directory comes from the configuration, and the file name later reduces
                // to its base name, so any directory part in strDBName is dropped. Caption and
                // UseVC9Runtime are not set here and keep their previous values.
                Globals.Dimitra.DatapathName = configOfProgToCreateDB.CurrentActiveDataDir;
                Globals.Dimitra.DisableCancel = true;
                Globals.Dimitra.MinimizeWindow = bMinimizeWindow;
                // Two pipe-separated fields, component id and file name without extension:
                // component id 7 and "abc.mdb" give "7|abc".
                Globals.Dimitra.ConditionString = configOfProgToCreateDB.ComponentId + "|" + Path.GetFileNameWithoutExtension(strDBName);
                Globals.Dimitra.XmlFile = strScriptFile;
                Globals.Dimitra.LogPath = strLogDir;
                IDimitra d = Globals.Dimitra;
                DimitraErrorCode res;
                try
                {
                    res = d.Execute();
                }
                catch
                {
                    d.UseVC9Runtime = !d.UseVC9Runtime;
                    res = d.Execute();
                }                
                // now dimistd.exe is started and tries to create the database
                
                // present diagnostics text after finishing...
                System.Console.WriteLine(Globals.Dimitra.ToLogging());

                if (res != DimitraErrorCode.DimitraError_OK)
                {
                    // The catch below turns this exception, like any other failure, into a failed
                    // Result.
                    throw new DbAccessException(res.ToString());
                }
                ret.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, "DBAccess CreateDatabase: Error while creating database: " + ex.Message);
                ret.OpSucceeded = false;
                ret.ErrMsg = "CreateDatabase: " + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Extension of CreateDatabase
        /// </summary>
        [System.Obsolete("Use overloaded method with ConfigDBNet-object", true)]
        public static Result TransformDatabase(string strDBPath, string strScriptFile, string strLogDir, string strSqlScriptDir, string strScriptLabelDBPath, string strScriptLabelSQLDir)
        {
            // Marked obsolete as an error, so calls to this overload do not compile; it does
            // nothing and returns a failed Result.
            return new Result(false, string.Empty);
        }

        public static Result TransformDatabase(ConfigDBNet configOfProgToTransformDB, string strScriptFile, string strLogDir, string strDBName)
        {
            Result ret = new Result(false, string.Empty);
            try
            {
                // Same set-up and run sequence as the five-argument CreateDatabase, but the window
                // is always minimized. What the run actually converts is decided by the script
                // file passed in.
                Globals.Dimitra.DatapathName = configOfProgToTransformDB.CurrentActiveDataDir;
                Globals.Dimitra.DisableCancel = true;
                Globals.Dimitra.MinimizeWindow = true;
                // Built like the create call: for example, component id 7 and "abc.mdb" give
                // "7|abc".
                Globals.Dimitra.ConditionString = configOfProgToTransformDB.ComponentId + "|" + Path.GetFileNameWithoutExtension(strDBName);
                Globals.Dimitra.XmlFile = strScriptFile;
                Globals.Dimitra.LogPath = strLogDir;
                IDimitra d = Globals.Dimitra;
                DimitraErrorCode res;
                try
                {
                    res = d.Execute();
                }
                catch
                {
                    d.UseVC9Runtime = !d.UseVC9Runtime;
                    res = d.Execute();
                }                
                // now dimistd.exe is started and tries to create the database
                
                // present diagnostics text after finishing...
                System.Console.WriteLine(Globals.Dimitra.ToLogging());

                if (res != DimitraErrorCode.DimitraError_OK)
                {
                    // Raised with the code's name and, as in CreateDatabase, turned into a failed
                    // Result by the catch below.
                    throw new DbAccessException(res.ToString());
                }
                ret.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, "DBAccess CreateDatabase: Error while creating database: " + ex.Message);
                ret.OpSucceeded = false;
                ret.ErrMsg = "CreateDatabase: " + ex.Message;
            }
            return ret;
        }
        #endregion
    }
}
