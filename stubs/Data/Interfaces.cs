/*
 * Stand-in for the framework's data services as the library calls them: the connection manager
 * and its connections, the database manager, SQL admin and the database setup tool (Dimitra).
 */
using System;
using System.Data.SqlClient;

namespace Torderel.Framework.Data
{
    public interface IDatabaseManager
    {
        void DetachDatabase(string databasePathName, bool force);
        void DeleteDatabase(string databasePathName, bool force);
    }

    public interface ITorderelSqlConnection : IDisposable
    {
        SqlConnection Connection { get; }
        string DatabasePathName { get; }
        IDatabaseManager DatabaseManager { get; }
    }

    public interface IConnectionManager
    {
        string AddNewGenerateKey(string databasePath, string user);
        string AddNewGenerateKey(string componentId, string dataCategory, string databaseFileName, string user);
        string AddNew(string key, string databasePath, string user);
        string AddNew(string key, string componentId, string dataCategory, string databaseFileName, string user);
        ITorderelSqlConnection Get(string key);
        bool ContainsKey(string key);
        void Remove(string key);
    }

    public interface ISqlAdmin
    {
        bool ExistDatabase(string databasePath, bool checkServer);
        void BackupDatabase(string databasePath, string backupFile, bool overwrite, string description);
        void RestoreDatabase(string backupFile, string databasePath, bool overwrite, bool replace);
        void DeleteBackup(string backupFile);
    }

    public enum DimitraErrorCode
    {
        DimitraError_OK = 0,
        DimitraError_ScriptNotFound = 1,
        DimitraError_ScriptFailed = 2
    }

    public interface IDimitra
    {
        string Caption { get; set; }
        string TorderelComponentId { get; set; }
        string DatapathName { get; set; }
        string ConditionString { get; set; }
        string LogPath { get; set; }
        string XmlFile { get; set; }
        bool UseVC9Runtime { get; set; }
        bool DisableCancel { get; set; }
        bool MinimizeWindow { get; set; }
        DimitraErrorCode Execute();
        string ToLogging();
    }
}
