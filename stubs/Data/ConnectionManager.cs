/*
 * Stand-in for the framework's connection manager: connections by key to databases served by the
 * SQL Server stand-in (TdsEndpoint, started on first use), and the database manager that detaches
 * and deletes them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Torderel.ConfigDB;
using Torderel.Framework.Data.SqlServerStandIn;

namespace Torderel.Framework.Data
{
    public class TorderelSqlConnection : ITorderelSqlConnection
    {
        private readonly ConnectionManager _manager;

        public TorderelSqlConnection(ConnectionManager manager, string databasePathName, string user)
        {
            _manager = manager;
            DatabasePathName = databasePathName;
            Connection = new SqlConnection(TdsEndpoint.ConnectionString(databasePathName, user));
        }

        public SqlConnection Connection { get; private set; }
        public string DatabasePathName { get; private set; }

        public IDatabaseManager DatabaseManager
        {
            get { return _manager; }
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public class ConnectionManager : IConnectionManager, IDatabaseManager
    {
        private readonly Dictionary<string, TorderelSqlConnection> _connections = new Dictionary<string, TorderelSqlConnection>();
        private readonly IConfigDBManager _configDBManager;
        private int _keyCount;

        /// <summary>The configuration store resolves a component's data category to its folder.</summary>
        public ConnectionManager(IConfigDBManager configDBManager)
        {
            _configDBManager = configDBManager;
            TdsEndpoint.EnsureStarted();
        }

        public string AddNewGenerateKey(string databasePath, string user)
        {
            return AddNew("OLEDB_" + user + "_" + databasePath + "_Category_" + (++_keyCount), databasePath, user);
        }

        public string AddNewGenerateKey(string componentId, string dataCategory, string databaseFileName, string user)
        {
            return AddNewGenerateKey(GetPath(componentId, dataCategory, databaseFileName), user);
        }

        public string AddNew(string key, string databasePath, string user)
        {
            // A key already in use is bound anew.
            _connections[key] = new TorderelSqlConnection(this, databasePath, user);
            return key;
        }

        public string AddNew(string key, string componentId, string dataCategory, string databaseFileName, string user)
        {
            return AddNew(key, GetPath(componentId, dataCategory, databaseFileName), user);
        }

        public ITorderelSqlConnection Get(string key)
        {
            return _connections[key];
        }

        public bool ContainsKey(string key)
        {
            return _connections.ContainsKey(key);
        }

        public void Remove(string key)
        {
            _connections.Remove(key);
        }

        /// <summary>Closes every connection to the database, so the server lets go of its files.</summary>
        public void DetachDatabase(string databasePathName, bool force)
        {
            foreach (TorderelSqlConnection con in _connections.Values)
            {
                if (con.DatabasePathName == databasePathName)
                {
                    con.Connection.Close();
                }
            }
            SqlConnection.ClearAllPools();
        }

        public void DeleteDatabase(string databasePathName, bool force)
        {
            DetachDatabase(databasePathName, force);
            foreach (string file in SqliteSession.DatabaseFiles(databasePathName))
            {
                File.Delete(file);
            }
        }

        private string GetPath(string componentId, string dataCategory, string databaseFileName)
        {
            IConfigComponent cmp = _configDBManager.ConfigDB.GetComponent(componentId);
            return Path.Combine(cmp.GetDataCategory(dataCategory).GetActiveDirectory().PathDnc, databaseFileName);
        }
    }
}
