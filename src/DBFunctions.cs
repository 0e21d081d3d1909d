/*
 * Wraps one SQL Server connection and routes the framework's database work through it.
 * Constructors get the connection from DBAccess, from a key in Globals.ConnectionManager or from
 * the caller, and open it at once. The configuration-based constructors can also create a missing
 * database and apply versioned XML transform files, writing each applied step to a version table.
 * Query methods return readers, DataSets, DataTables, string arrays or scalars and throw
 * DBFunctionsException on failure. Statement, table, bulk-insert and stored-procedure methods
 * report failure through a Result instead. Most DDL and DML helpers take their SQL text from
 * DBSQLStatements and run it through ExecuteStmt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.XPath;

namespace De.Torderel.CPWS.Framework.Utils
{
    /// <summary>
    /// Stellt alle Funktionen zur Datenbankmanipulation (EXECUTE, Select, CreateTable, ...) zu Verfügung
    /// </summary>
    public class DBFunctions : IDisposable
    {

        /// <summary>
        /// The one connection every method uses through its Connection property. Constructors
        /// replace it whenever they reconnect during an upgrade. Dispose disposes it and sets it to
        /// null, whichever way it was obtained, including a connection passed in by the caller or
        /// taken from the connection manager.
        /// </summary>
        private global::Torderel.Framework.Data.ITorderelSqlConnection _con;

		/// <summary>
		/// Set only by the constructor that takes a ConfigDBNet and an existing key; every other
		/// constructor leaves this and _strDBFile null.
		/// </summary>
		private ConfigDBNet _myConfigWrapper;
		private string _strDBFile;

        /// <summary>
        /// Exposes the wrapped connection so callers can build their own commands on it. Its state
        /// is whatever the last operation left, which may be closed after CloseConnection or a
        /// reader opened with CommandBehavior.CloseConnection.
        /// </summary>
        public global::Torderel.Framework.Data.ITorderelSqlConnection Connection {
			get {
				return _con;
			}
		}

		#region Constructors

        /// <summary>
        /// Connects as the standard user to the database at the given full path and returns the key
        /// that DBAccess produces for that connection through strKey. Any failure, including a
        /// failed open, is logged and rethrown as a DBFunctionsException carrying the original
        /// message.
        /// </summary>
        public DBFunctions( string strCompleteDBPath, out string strKey )
		{
			Result OpResult = new Result(false, System.String.Empty);

			try
			{
                // The connection object is created first and opened separately by OpenConnection,
                // so a bad path or unreachable server shows up as a failed Result, which is then
                // turned into an exception.
                _con = DBAccess.GetConnectionStandardUser( strCompleteDBPath, out strKey );
				OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, "Error while trying to initialize DBFunctions: " + e.Message);
				throw new DBFunctionsException(e.Message);
			}
		}

        /// <summary>
        /// Same as the out-key constructor, but the caller supplies the key instead of receiving
        /// one.
        /// </summary>
        public DBFunctions(string strCompleteDBPath, string strKey)
		{
			Result OpResult = new Result(false, System.String.Empty);

			try
			{
                _con = DBAccess.GetConnectionStandardUser( strCompleteDBPath, strKey );
				OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, "Error while trying to initialize DBFunctions: " + e.Message);
				throw new DBFunctionsException(e.Message);
			}
		}

        /// <summary>
        /// Connects with an explicit database user rather than the standard user and returns the
        /// key DBAccess assigns through strKey.
        /// </summary>
        public DBFunctions( string strCompleteDBPath, string dbUser, out string strKey )
		{
			Result OpResult = new Result(false, System.String.Empty);

			try
			{
                _con = DBAccess.GetConnection( strCompleteDBPath, dbUser, out strKey );
				OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, "Error while trying to initialize DBFunctions: " + e.Message);
				throw new DBFunctionsException(e.Message);
			}
		}

        /// <summary>
        /// Connects with an explicit database user and a key supplied by the caller.
        /// </summary>
        public DBFunctions( string strCompleteDBPath, string dbUser, string strKey )
		{
			Result OpResult = new Result(false, System.String.Empty);

			try
			{
                _con = DBAccess.GetConnection( strCompleteDBPath, dbUser, strKey );
				OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, "Error while trying to initialize DBFunctions: " + e.Message);
				throw new DBFunctionsException(e.Message);
			}
		}

        /// <summary>
        /// Reuses a connection already registered under strKey in Globals.ConnectionManager instead
        /// of creating one.
        /// </summary>
        public DBFunctions( string strKey )
		{
			Result OpResult = new Result(false, System.String.Empty);

			try
			{
				// The manager's connection becomes owned by this instance for disposal: Dispose on
				// this object disposes the shared connection as well.
				_con = Globals.ConnectionManager.Get( strKey );
                OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, "Error while trying to initialize DBFunctions: " + e.Message);
				throw new DBFunctionsException(e.Message);
			}
		}

        /// <summary>
        /// Wraps a connection the caller already holds and opens it if it is not yet open. A null
        /// argument makes OpenConnection fail, so the constructor throws DBFunctionsException.
        /// </summary>
        public DBFunctions( global::Torderel.Framework.Data.ITorderelSqlConnection con )
		{
			Result OpResult = new Result(false, System.String.Empty);

			try
			{
				_con = con;
				OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, "Error while trying to initialize DBFunctions: " + e.Message);
				throw new DBFunctionsException(e.Message);
			}
		}

		#region Cloumbus-Konstruktoren
		
		/// <summary>
		/// Initialisiert eine Verbindung unter Angabe des Konfigurationscontainers
		/// </summary>
		/// <param name="configCompSpec">Die Komponentenspezifikation der Konfiguration</param>
		/// <param name="strDBFile">Der Pfad zur Datenbank als String</param>
		public DBFunctions( ConfigDBCompSpec configCompSpec, string strDBFile, string strKey, bool bCreateDBIfNotExists ) : this( new ConfigDBNet( configCompSpec ), strDBFile, strKey, bCreateDBIfNotExists )
		{
		}

		/// <summary>
		/// Opens the component's database file in its current data directory. If that fails and the
		/// caller allows it, the database is created from the framework's make script. The
		/// framework transform files and then the component's own transform files are applied whose
		/// version is higher than the highest version recorded in the database. Components whose
		/// ComponentId matches a name in DoNotChangeDB_CID are never created or upgraded; for them
		/// a failed open simply throws.
		/// </summary>
		public DBFunctions( ConfigDBNet configWrapper, string strDBFile, string strKey, bool bCreateDBIfNotExists )
		{
			Result OpResult = new Result(false, System.String.Empty);
            // The framework's own configuration supplies the directory holding the make script and
            // the framework transform files. The log directory for framework transforms also comes
            // from here, while program transforms log to the component's own log directory.
            ConfigDBNet configWrapperHome = new ConfigDBNet( ConfigDBCompSpec.GetCpwsFrameworkSpec() );

			bool bWrapperComponentIdIsOneOfDoNotChangeIDs = false;
			// The component id is compared against the enum member names as strings, so a
			// component is protected exactly when its id spells one of those names with the same
			// case.
			foreach ( string strListedIDs in Enum.GetNames( typeof( ConfigDBCompSpec.DoNotChangeDB_CID ) ) )
			{
				if ( configWrapper.ComponentId == strListedIDs )
				{
					bWrapperComponentIdIsOneOfDoNotChangeIDs = true;
				}
			}

			// These two fields are stored before the connection attempt, so they are set even when
			// construction later throws.
			_myConfigWrapper = configWrapper;
			_strDBFile = strDBFile;

			try
			{
				// The database file is looked up in CurrentActiveDataDir, so switching the active
				// data directory points this constructor at a different database with the same
				// file name.
				_con = DBAccess.GetConnectionStandardUser( Path.Combine( configWrapper.CurrentActiveDataDir, strDBFile ), strKey );
				OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					// Creation is tried only after a failed open, and only for unprotected
					// components whose caller passed bCreateDBIfNotExists; a protected component
					// skips straight to the throw.
					if ( ! bWrapperComponentIdIsOneOfDoNotChangeIDs )
					{
						if ( bCreateDBIfNotExists )
						{
							// The make script always comes from the framework's configuration
							// directory, whatever the component, while logging goes to the
							// component's log directory.
							OpResult = DBAccess.EnsureDatabase( configWrapper, Path.Combine( configWrapperHome.KonfigDir, "DBMakeCPWSFW.xml" ), configWrapper.LogDir, strDBFile );
							if ( ! OpResult.OpSucceeded )
							{
								throw new DBFunctionsException( OpResult.ErrMsg );
							}
							// A new connection object is built after creation rather than
							// reopening the old one. The second open's result is checked by the
							// shared test just below.
							_con = DBAccess.GetConnectionStandardUser( Path.Combine( configWrapper.CurrentActiveDataDir, strDBFile ), strKey );
							OpResult = OpenConnection();
						}
					}
				
					// This check covers both paths: a component that was not allowed to create its
					// database, and a creation attempt whose reopen still failed.
					if ( ! OpResult.OpSucceeded )
					{
						throw new DBFunctionsException( OpResult.ErrMsg );
					}
				}

				// Wird der SQLName und die DBVersion abgefragt und im Fehlerfall auf Transform geprüft
				if ( ! bWrapperComponentIdIsOneOfDoNotChangeIDs )
				{
					// Upgrading is tied to the same flag as creation, so bCreateDBIfNotExists
					// false opens an existing database without applying any transform files.
					if ( bCreateDBIfNotExists )
					{
						// The framework and program versions are tracked as separate maxima over
						// the same table. Every row inserted below repeats the current value of
						// the other version, so each row records a complete pair.
						int iDBFWVersion = HelperRoutines.GetIntValue( GetResultScalar( "SELECT MAX([DbvDBFWVersion]) FROM [TORDEREL].[u_cpwsfw_DBVersion]" ) );
						int iDBProgVersion = HelperRoutines.GetIntValue( GetResultScalar( "SELECT MAX([DbvDBProgVersion]) FROM [TORDEREL].[u_cpwsfw_DBVersion]" ) );
					
						// Keys are parsed version numbers, so iteration runs in ascending numeric
						// order regardless of file names or directory order. For example, files
						// numbered 10 and 9 are applied as 9 then 10, not in string order.
						SortedList<int, string> sortList = new SortedList<int,string>();

						// Gibt es eine ( neuere ) FW-Transformationsdatei zum Upgrade der Datenbank
						string [] aSqlDbFWTransform = Directory.GetFiles( configWrapperHome.KonfigDir, "DBTransformCPWSFW*.xml" );
						// Two files that parse to the same number make SortedList.Add throw, which
						// aborts construction through the outer catch.
						for ( int i = 0 ; i < aSqlDbFWTransform.Length ; i++ )
						{
							if ( aSqlDbFWTransform[i] != null )
							{
								// The directory and fixed prefix are removed from the full path,
								// leaving the version and extension. For example, a file named
								// DBTransformCPWSFW12.xml in the configuration directory leaves
								// "12.xml".
								string strVersion = aSqlDbFWTransform[i].Replace( Path.Combine( configWrapperHome.KonfigDir, "DBTransformCPWSFW" ), "" );
								// Everything from the last dot onward is dropped before parsing,
								// so "12.xml" becomes "12" and key 12.
								sortList.Add( HelperRoutines.GetIntValue(strVersion.Remove( strVersion.LastIndexOf(".") )), aSqlDbFWTransform[i] );
							}
						}

						// Files at or below the recorded framework version are skipped. With a
						// database at version 3 and files 2, 4 and 5, file 2 is ignored and 4 then
						// 5 are applied in that order.
						foreach ( KeyValuePair<int,string> pair in sortList )
						{
							if ( pair.Key > iDBFWVersion )
							{
								// The connection is closed and its pool cleared before each
								// transform, so no pooled connection of this instance stays open
								// while the script runs against the database.
								OpResult = CloseConnection();
								OpResult = DBAccess.TransformDatabase( configWrapper, pair.Value, configWrapperHome.LogDir, strDBFile );
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}
								// After each transform a fresh connection object replaces the old
								// one. The version row must be written on this new connection.
								_con = DBAccess.GetConnectionStandardUser( Path.Combine( configWrapper.CurrentActiveDataDir, strDBFile ), strKey );
								OpResult = OpenConnection();
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}

								// Records the applied framework version together with the
								// unchanged program version. If this insert fails, construction
								// aborts even though the transform itself has already run.
								OpResult = ExecuteStmt( "INSERT INTO [TORDEREL].[u_cpwsfw_DBVersion] ([DbvDBProgVersion], [DbvDBFWVersion]) VALUES ( " + iDBProgVersion + ", " + pair.Key + ")" );
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}
								// The version is re-read from the table rather than set to
								// pair.Key, so the comparison for the next file uses what the
								// database actually recorded.
								iDBFWVersion = HelperRoutines.GetIntValue( GetResultScalar( "SELECT MAX([DbvDBFWVersion]) FROM [TORDEREL].[u_cpwsfw_DBVersion]" ) );
							}
						}

						// The same list is reused for the program transforms, so the framework
						// entries must be cleared first or their keys would collide and be applied
						// again.
						sortList.Clear();

						// Gibt es eine ( neuere ) Transformationsdatei zum Upgrade der Datenbank
						string [] aSqlDbTransform = Directory.GetFiles( configWrapper.KonfigDir, "DBTransform*.xml" );
						// Program transform files come from the component's configuration
						// directory, not the framework's. They are compared against the program
						// version instead of the framework version.
						for ( int i = 0 ; i < aSqlDbTransform.Length ; i++ )
						{
							if ( aSqlDbTransform[i] != null )
							{
								// Same parsing as for the framework files: a file named
								// DBTransform7.xml in that directory becomes key 7.
								string strVersion = aSqlDbTransform[i].Replace( Path.Combine( configWrapper.KonfigDir, "DBTransform" ), "" );
								sortList.Add( HelperRoutines.GetIntValue(strVersion.Remove( strVersion.LastIndexOf(".") )), aSqlDbTransform[i] );
							}
						}

						foreach ( KeyValuePair<int,string> pair in sortList )
						{
							// A program file is applied only if its number is above the highest
							// recorded program version.
							if ( pair.Key > iDBProgVersion )
							{
								OpResult = CloseConnection();
								// Program transforms write their logs to the component's log
								// directory.
								OpResult = DBAccess.TransformDatabase( configWrapper, pair.Value, configWrapper.LogDir, strDBFile );
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}
								_con = DBAccess.GetConnectionStandardUser( Path.Combine( configWrapper.CurrentActiveDataDir, strDBFile ), strKey );
								OpResult = OpenConnection();
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}

								// The column order is reversed relative to the framework loop:
								// here the applied program version goes first and the current
								// framework version second, matching the column list.
								OpResult = ExecuteStmt( "INSERT INTO [TORDEREL].[u_cpwsfw_DBVersion] ([DbvDBProgVersion], [DbvDBFWVersion]) VALUES (" + pair.Key + ", " + iDBFWVersion + ")" );
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}
								// As in the framework loop, the recorded maximum rather than the
								// file's key drives the next comparison.
								iDBProgVersion = HelperRoutines.GetIntValue( GetResultScalar( "SELECT MAX([DbvDBProgVersion]) FROM [TORDEREL].[u_cpwsfw_DBVersion]" ) );
							}
						}

						// A final fresh connection is built and opened whether or not any
						// transform ran, so the instance always ends construction with a newly
						// created open connection; the one open until now is closed first.
						OpResult = CloseConnection();
						_con = DBAccess.GetConnectionStandardUser( Path.Combine( configWrapper.CurrentActiveDataDir, strDBFile ), strKey );
						OpResult = OpenConnection();
						if ( ! OpResult.OpSucceeded )
						{
							throw new DBFunctionsException( OpResult.ErrMsg );
						}
					}
				}

            }
			catch ( Exception e )
			{
				// Every failure inside construction, including DBFunctionsException thrown above,
				// is logged once more and rewrapped with the same message.
				LoggingService.Log( LogLevelEnum.Error, "Error while trying to initialize DBFunctions: " + e.Message );
				throw new DBFunctionsException( e.Message );
			}
		}

        /// <summary>
        /// Baut eine Verbindung zur Datenbank für externe Anwendungen auf
        /// </summary>
        /// <param name="configCompSpec">Die Komponentenspezifikation der Konfiguration</param>
        /// <param name="strDBFile">Der Pfad zur Datenbank als String</param>
        public DBFunctions( ConfigDBCompSpec configCompSpec, string strDBFile, out string strKey, bool bCreateDBIfNotExists ) : this( new ConfigDBNet( configCompSpec ), strDBFile, out strKey, bCreateDBIfNotExists )
        {
        }

        /// <summary>
        /// Same creation and upgrade sequence as the constructor that takes a key, except that
        /// DBAccess issues the key on the first connection attempt and it is returned through
        /// strKey. Every later reconnect reuses that key. Unlike that constructor, this one does
        /// not store the configuration wrapper or file name in the fields.
        /// </summary>
        public DBFunctions( ConfigDBNet configWrapper, string strDBFile, out string strKey, bool bCreateDBIfNotExists )
        {
            Result OpResult = new Result(false, System.String.Empty);
            ConfigDBNet configWrapperHome = new ConfigDBNet( ConfigDBCompSpec.GetCpwsFrameworkSpec() );

			bool bWrapperComponentIdIsOneOfDoNotChangeIDs = false;
			foreach ( string strListedIDs in Enum.GetNames( typeof( ConfigDBCompSpec.DoNotChangeDB_CID ) ) )
			{
				if ( configWrapper.ComponentId == strListedIDs )
				{
					bWrapperComponentIdIsOneOfDoNotChangeIDs = true;
				}
			}

			try
			{
				// The key is produced here; a DBAccess failure before it is assigned escapes
				// through the catch as a DBFunctionsException, and the out value is not used.
				_con = DBAccess.GetConnectionStandardUser( Path.Combine( configWrapper.CurrentActiveDataDir, strDBFile ), out strKey );
				OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					if ( ! bWrapperComponentIdIsOneOfDoNotChangeIDs )
					{
						if ( bCreateDBIfNotExists )
						{
							// Creation uses the framework's make script and the component's log
							// directory, as in the key-taking constructor.
							OpResult = DBAccess.EnsureDatabase( configWrapper, Path.Combine( configWrapperHome.KonfigDir, "DBMakeCPWSFW.xml" ), configWrapper.LogDir, strDBFile );
							if ( ! OpResult.OpSucceeded )
							{
								throw new DBFunctionsException( OpResult.ErrMsg );
							}
							// The key obtained by the first attempt is reused for the reconnect
							// after creation.
							_con = DBAccess.GetConnectionStandardUser( Path.Combine( configWrapper.CurrentActiveDataDir, strDBFile ), strKey );
							OpResult = OpenConnection();
						}
					}
				
					if ( ! OpResult.OpSucceeded )
					{
						throw new DBFunctionsException( OpResult.ErrMsg );
					}
				}

				// Wird der SQLName und die DBVersion abgefragt und im Fehlerfall auf Transform geprüft
				if ( ! bWrapperComponentIdIsOneOfDoNotChangeIDs )
				{
					if ( bCreateDBIfNotExists )
					{
						// The same version reading, framework loop and program loop follow as in
						// the key-taking constructor, with the same ordering and duplicate-key
						// rules.
						int iDBFWVersion = HelperRoutines.GetIntValue( GetResultScalar( "SELECT MAX([DbvDBFWVersion]) FROM [TORDEREL].[u_cpwsfw_DBVersion]" ) );
						int iDBProgVersion = HelperRoutines.GetIntValue( GetResultScalar( "SELECT MAX([DbvDBProgVersion]) FROM [TORDEREL].[u_cpwsfw_DBVersion]" ) );
					
						SortedList<int, string> sortList = new SortedList<int,string>();

						// Gibt es eine ( neuere ) FW-Transformationsdatei zum Upgrade der Datenbank
						string [] aSqlDbFWTransform = Directory.GetFiles( configWrapperHome.KonfigDir, "DBTransformCPWSFW*.xml" );
						for ( int i = 0 ; i < aSqlDbFWTransform.Length ; i++ )
						{
							if ( aSqlDbFWTransform[i] != null )
							{
								string strVersion = aSqlDbFWTransform[i].Replace( Path.Combine( configWrapperHome.KonfigDir, "DBTransformCPWSFW" ), "" );
								sortList.Add( HelperRoutines.GetIntValue(strVersion.Remove( strVersion.LastIndexOf(".") )), aSqlDbFWTransform[i] );
							}
						}

						foreach ( KeyValuePair<int,string> pair in sortList )
						{
							if ( pair.Key > iDBFWVersion )
							{
								OpResult = CloseConnection();
								// Framework transforms log to the framework's log directory.
								OpResult = DBAccess.TransformDatabase( configWrapper, pair.Value, configWrapperHome.LogDir, strDBFile );
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}
								_con = DBAccess.GetConnectionStandardUser( Path.Combine( configWrapper.CurrentActiveDataDir, strDBFile ), strKey );
								OpResult = OpenConnection();
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}

								// Records the new framework version with the unchanged program
								// version; failure here aborts construction after the transform
								// has already run.
								OpResult = ExecuteStmt( "INSERT INTO [TORDEREL].[u_cpwsfw_DBVersion] ([DbvDBProgVersion], [DbvDBFWVersion]) VALUES ( " + iDBProgVersion + ", " + pair.Key + ")" );
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}
								iDBFWVersion = HelperRoutines.GetIntValue( GetResultScalar( "SELECT MAX([DbvDBFWVersion]) FROM [TORDEREL].[u_cpwsfw_DBVersion]" ) );
							}
						}

						sortList.Clear();

						// Gibt es eine ( neuere ) Transformationsdatei zum Upgrade der Datenbank
						string [] aSqlDbTransform = Directory.GetFiles( configWrapper.KonfigDir, "DBTransform*.xml" );
						for ( int i = 0 ; i < aSqlDbTransform.Length ; i++ )
						{
							if ( aSqlDbTransform[i] != null )
							{
								string strVersion = aSqlDbTransform[i].Replace( Path.Combine( configWrapper.KonfigDir, "DBTransform" ), "" );
								sortList.Add( HelperRoutines.GetIntValue(strVersion.Remove( strVersion.LastIndexOf(".") )), aSqlDbTransform[i] );
							}
						}

						foreach ( KeyValuePair<int,string> pair in sortList )
						{
							if ( pair.Key > iDBProgVersion )
							{
								OpResult = CloseConnection();
								// Program transforms log to the component's log directory.
								OpResult = DBAccess.TransformDatabase( configWrapper, pair.Value, configWrapper.LogDir, strDBFile );
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}
								_con = DBAccess.GetConnectionStandardUser( Path.Combine( configWrapper.CurrentActiveDataDir, strDBFile ), strKey );
								OpResult = OpenConnection();
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}

								// Applied program version first and current framework version
								// second, matching the column list.
								OpResult = ExecuteStmt( "INSERT INTO [TORDEREL].[u_cpwsfw_DBVersion] ([DbvDBProgVersion], [DbvDBFWVersion]) VALUES (" + pair.Key + ", " + iDBFWVersion + ")" );
								if ( ! OpResult.OpSucceeded )
								{
									throw new DBFunctionsException( OpResult.ErrMsg );
								}
								iDBProgVersion = HelperRoutines.GetIntValue( GetResultScalar( "SELECT MAX([DbvDBProgVersion]) FROM [TORDEREL].[u_cpwsfw_DBVersion]" ) );
							}
						}

						// Ends construction with a freshly created open connection whether or not
						// any transform was applied; the one open until now is closed first.
						OpResult = CloseConnection();
						_con = DBAccess.GetConnectionStandardUser( Path.Combine( configWrapper.CurrentActiveDataDir, strDBFile ), strKey );
						OpResult = OpenConnection();
						if ( ! OpResult.OpSucceeded )
						{
							throw new DBFunctionsException( OpResult.ErrMsg );
						}
					}
				}
            }
			catch ( Exception e )
			{
				// Failures are logged and rewrapped as DBFunctionsException with the original
				// message.
				LoggingService.Log( LogLevelEnum.Error, "Error while trying to initialize DBFunctions: " + e.Message );
				throw new DBFunctionsException( e.Message );
			}
        }

		/// <summary>
		/// Stellt die Datenbank sicher und öffnet die Verbindung.
		/// </summary>
		/// <param name="cfg">Der Konfigurationswrapper</param>
		/// <param name="dbName">Der Name der Datenbank</param>
		/// <param name="dbmScriptName">Der Name des Datenbankskripts</param>
		/// <param name="sqlScriptHome">Das Verzeichnis der SQL-Skripte</param>
		public DBFunctions( ConfigDBNet cfg, string dbName, string dbmScriptName, string sqlScriptHome )
		{
			// Ensures the database exists from the given script before connecting. This
			// constructor has no try/catch, so exceptions from DBAccess or the open reach the
			// caller unwrapped, except for a failed open, which becomes a DBFunctionsException.
			DBAccess.EnsureDatabaseSimple( cfg, dbName, dbmScriptName, sqlScriptHome );
			string dbDir = cfg.CurrentActiveDataDir;
			string dbPath = Path.Combine( dbDir, dbName );
			string key;
			// The key DBAccess issues for this connection is discarded, so callers of this
			// constructor cannot look the connection up later by key.
			_con = DBAccess.GetConnectionStandardUser( dbPath, out key );
			Result open_result = OpenConnection();
			if ( !open_result.OpSucceeded )
			{
				throw new DBFunctionsException( open_result.ErrMsg );
			}
		}
		#endregion

		#endregion //Constructors

        #region IDisposable

        /// <summary>
        /// Standard dispose pattern: releases the connection and suppresses finalization. A second
        /// call finds _con null and does nothing.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed connection is released, and only when called with true; passing false
        /// does nothing because no unmanaged resources are held here.
        /// </summary>
        protected virtual void Dispose( bool bCleanNative )
        {
            if ( bCleanNative )
            {
                if ( null != _con )
                {
                    // Disposing the wrapper disposes the underlying connection as well, which also
                    // affects any other holder of the same connection object.
                    _con.Dispose();
                }
                _con = null;
            }
        }

        #endregion

		#region Connection

        /// <summary>
        /// Öffnet die Datenbankverbindung
        /// </summary>
        private Result OpenConnection()
		{
            // Returns a failed Result instead of throwing, so each caller decides whether to raise
            // DBFunctionsException.
            Result OpResult = new Result(false, System.String.Empty);
            try
            {
                // Any state other than Open leads to Open being called, so a connection closed by
                // CloseConnection or by a reader's CommandBehavior.CloseConnection is reopened on
                // the next call. A null _con raises a NullReferenceException here, which the catch
                // turns into a failed Result.
                if ( _con.Connection.State != ConnectionState.Open )
                {
                    _con.Connection.Open();
                    OpResult.OpSucceeded = true;
                }
                else
                {
                    OpResult.OpSucceeded = true;
                }
            }
            catch(Exception e)
            {
                // Logs the type name of this instance together with the exception message.
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " OpenConnection " + e.Message );
                OpResult.OpSucceeded = false;
                OpResult.ErrMsg = "OpenConnection: Error getting open connection: " + e.Message;
            }
            return OpResult;
        }

        /// <summary>
        /// Checks without opening: a closed connection is reported as a failure and logged. Methods
        /// that use this check instead of OpenConnection (bulk copy, stored procedures,
        /// GetBLOBString, AddTableToDataSet) need the connection to be open already.
        /// </summary>
        public Result CheckDBConnection()
        {
            Result OpResult = new Result(false, System.String.Empty);

            // A disposed instance has a null connection and lands here, so calls after Dispose
            // fail with a Result rather than a NullReferenceException.
            if ( _con == null )
            {
                OpResult.OpSucceeded = false;
                OpResult.ErrMsg = "CheckConnection: Error connection not set.";
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " CheckConnection: Error connection not set.");
            }
            else if ( _con.Connection.State == ConnectionState.Open )
            {
                // Only the Open state counts as usable; Connecting, Executing, Fetching and Broken
                // are all reported as closed.
                OpResult.OpSucceeded = true;
            }
            else
            {
                OpResult.OpSucceeded = false;
                OpResult.ErrMsg = "CheckConnection: Error connection is closed.";
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " CheckConnection: Error connection is closed.");
            }

            return OpResult;
        }

        /// <summary>
        /// Schließt die Datenbankverbindung
        /// </summary>
        public Result CloseConnection()
        {
            // Closes the connection and clears its pool. Other methods that open the connection
            // again afterwards get a physically new connection.
            Result OpResult = new Result(false, System.String.Empty);

            try
            {
                // Calling this before a connection exists, or after Dispose, counts as success and
                // leaves a note in SuccessMsg.
                if ( _con == null )
				{
					OpResult.SuccessMsg = "CloseConnection: Connection has not been set yet.";
					OpResult.OpSucceeded = true;
				}
                else if ( _con.Connection.State != ConnectionState.Closed )
                {
                    // The connection is closed only if it is not already closed; otherwise nothing
                    // is touched and the call still succeeds.
                    _con.Connection.Close();
                    // Clearing the pool discards pooled physical connections with the same
                    // connection string, not just this one, so other instances sharing that string
                    // reconnect from scratch.
                    SqlConnection.ClearPool(_con.Connection);
                }
                OpResult.OpSucceeded = true;
            }
            catch(SqlException e)
            {
                // Only SqlException is turned into a failed Result; any other exception from Close
                // or ClearPool reaches the caller.
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " CloseConnection " + e.Message );
                OpResult.OpSucceeded = false;
                OpResult.ErrMsg = "CloseConnection: Error while trying to close database connection. " + e.Message;
            }
            return OpResult;
        }

        #endregion

        #region GetDataAdapter

        /// <summary>
        /// Opens the connection if needed and returns a new adapter bound to the shared connection.
        /// The caller owns the adapter but must not dispose the connection, which stays with this
        /// instance.
        /// </summary>
        public SqlDataAdapter GetDataAdapter(string sqlSelect)
        {
            Result OpResult = OpenConnection();
            if ( ! OpResult.OpSucceeded )
            {
                throw new DBFunctionsException(OpResult.ErrMsg);
            }
            // The SELECT text is used as given, with no parameters.
            return new SqlDataAdapter(sqlSelect, _con.Connection);
        }

		#endregion

        #region GetDataReader

        /// <summary>
        /// Returns an open reader on the shared connection, and the caller must close it. While it
        /// is open, other commands on the same connection fail unless the connection string enables
        /// multiple active result sets.
        /// </summary>
        public SqlDataReader GetDataReader(string sqlStmt)
		{
			SqlDataReader drReader = null;

			try
			{
				LoggingService.Log(LogLevelEnum.Info, "Start SelectSQL: " + sqlStmt);
			
				Result OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				SqlCommand sqlCommand = new SqlCommand(sqlStmt, _con.Connection);
                // The SqlCommand is not disposed here because the returned reader still depends on
                // it.
                drReader = sqlCommand.ExecuteReader();
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataReader " + e.Message );
				throw new DBFunctionsException("GetDataReader: " + e.Message);
			}

			return drReader;
		}

		/// <summary>
		/// Same as the plain overload but passes the caller's CommandBehavior through. With
		/// CloseConnection, closing the reader also closes the shared connection. Methods that call
		/// OpenConnection reopen it afterwards, but methods that only check the connection then
		/// fail.
		/// </summary>
		public SqlDataReader GetDataReader(string sqlStmt, CommandBehavior cmdBehave)
		{
			SqlDataReader drReader = null;

			try
			{
				LoggingService.Log(LogLevelEnum.Info, "Start SelectSQL: " + sqlStmt);
			
				Result OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				SqlCommand sqlCommand = new SqlCommand(sqlStmt, _con.Connection);
                // The behavior flags apply to this reader only; the command is created fresh per
                // call.
                drReader = sqlCommand.ExecuteReader(cmdBehave);
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataReader " + e.Message );
				throw new DBFunctionsException("GetDataReader: " + e.Message);
			}

			return drReader;
		}

		#endregion

		#region GetDataSet

        /// <summary>
        /// Runs a SELECT into a new DataSet and disposes the adapter afterwards. With no table
        /// name, Fill names the first table "Table", the second "Table1" and so on.
        /// </summary>
        public DataSet GetDataSet(string sqlSelect)
        {
            DataSet dsData = null;
            try
            {
                SqlDataAdapter daAdapter = GetDataAdapter(sqlSelect);
                // AddWithKey loads primary-key and schema information along with the data, so the
                // resulting tables carry keys and constraints from the database.
                daAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                // The command builder is created around Fill and disposed with the using block, so
                // it does not outlive this call.
                using ( SqlCommandBuilder builder = new SqlCommandBuilder( daAdapter ) )
                {
                    dsData = new DataSet();
                    // Fill opens the connection itself if it is closed and leaves it in the state
                    // it found it; here it is already open from GetDataAdapter.
                    daAdapter.Fill(dsData);
                }
                // The adapter is disposed only on success; the connection it used stays open for
                // further calls.
                daAdapter.Dispose();
            }
            catch(Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataSet " + e.Message );
				throw new DBFunctionsException("GetDataSet: " + e.Message);
            }
            return dsData;
        }

		/// <summary>
		/// Like the single-argument overload, but the filled table is named dtName, so it can be
		/// found later with dsData.Tables[dtName].
		/// </summary>
		public DataSet GetDataSet(string sqlSelect, string dtName)
		{
			DataSet dsData = null;
			try
			{
				SqlDataAdapter daAdapter = GetDataAdapter(sqlSelect);
                daAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				using ( SqlCommandBuilder builder = new SqlCommandBuilder( daAdapter ) )
				{
					dsData = new DataSet();
					daAdapter.Fill(dsData, dtName);
				}
                daAdapter.Dispose();
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataSet " + e.Message );
				throw new DBFunctionsException("GetDataSet: " + e.Message);
			}
			return dsData;
		}

        /// <summary>
        /// Also hands back the adapter, which is not disposed here. The caller can pass it to
        /// UpdateTable to write changes made in the DataSet back to the database, and must dispose
        /// it afterwards.
        /// </summary>
        public DataSet GetDataSet(string sqlSelect, out SqlDataAdapter daAdapter)
        {
            DataSet dsData = null;
            try
            {
                // If GetDataAdapter throws, the catch rethrows, so the out parameter is never read
                // unassigned.
                daAdapter = GetDataAdapter(sqlSelect);
                daAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                using ( SqlCommandBuilder builder = new SqlCommandBuilder( daAdapter ) )
                {
                    dsData = new DataSet();
                    daAdapter.Fill(dsData);
                }
            }
            catch(Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataSet " + e.Message );
				throw new DBFunctionsException("GetDataSet: " + e.Message);
            }
            return dsData;
        }

        /// <summary>
        /// Returns the adapter as in the previous overload, with the filled table named dtName.
        /// </summary>
        public DataSet GetDataSet(string sqlSelect, string dtName, out SqlDataAdapter daAdapter)
        {
            DataSet dsData = null;
            try
            {
                daAdapter = GetDataAdapter(sqlSelect);
                daAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                using ( SqlCommandBuilder builder = new SqlCommandBuilder( daAdapter ) )
                {
                    dsData = new DataSet();
                    daAdapter.Fill(dsData, dtName);
                }
            }
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataSet " + e.Message );
				throw new DBFunctionsException("GetDataSet: " + e.Message);
			}
            return dsData;
        }

		/// <summary>
		/// Fills a new DataSet from an adapter the caller already configured. The adapter's own
		/// SELECT command and connection are used, not necessarily this instance's connection.
		/// </summary>
		public DataSet GetDataSet(SqlDataAdapter daAdapter)
        {
            DataSet dsData = null;
            try
            {
                // Unlike the SELECT-string overloads, MissingSchemaAction is left as the caller
                // set it on the adapter.
                using ( SqlCommandBuilder builder = new SqlCommandBuilder( daAdapter ) )
                {
                    dsData = new DataSet();
                    daAdapter.Fill(dsData);
                }
            }
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataSet " + e.Message );
				throw new DBFunctionsException("GetDataSet: " + e.Message);
			}
            return dsData;
        }

		/// <summary>
		/// Same as the previous overload, with the resulting table named dtName.
		/// </summary>
		public DataSet GetDataSet(string dtName, SqlDataAdapter daAdapter)
		{
			DataSet dsData = null;
			try
			{
				using ( SqlCommandBuilder builder = new SqlCommandBuilder( daAdapter ) )
				{
					dsData = new DataSet();
					daAdapter.Fill(dsData, dtName);
				}
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataSet " + e.Message );
				throw new DBFunctionsException("GetDataSet: " + e.Message);
			}
			return dsData;
		}

		#endregion

		#region GetDataTable

		/// <summary>
        /// Führt eine  SELECT-Abfrage aus, und fügt sie zu einer neuen Tabelle hinzu
		/// </summary>
		public DataTable GetDataTable(string sqlSelect)
		{
			DataTable dtTable = null;

			LoggingService.Log(LogLevelEnum.Info, "Start SelectSQL: " + sqlSelect);

			SqlDataReader drReader = null;
			try
			{
				// The table is created before the reader, so an empty result still gives a table
				// with the selected columns and zero rows.
				dtTable = new DataTable();
				// Locale controls culture-dependent string comparison in sorting and in filter
				// expressions such as those passed to GetDataRows. Here it follows the culture of
				// the calling thread.
				dtTable.Locale = System.Globalization.CultureInfo.CurrentCulture;

                // Goes through GetDataReader, so the connection is opened if needed and a failure
                // already arrives as DBFunctionsException, then wrapped again with this method's
                // prefix.
                drReader = GetDataReader (sqlSelect);
				dtTable.Load(drReader);
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataTable " + e.Message );
				throw new DBFunctionsException("GetDataTable: " + e.Message);
			}
			finally
			{
				// The reader is closed in every case so the shared connection is free for the next
				// command.
				if(drReader != null)
				{
					drReader.Close();
					drReader.Dispose();
				}
			}

			return dtTable;
		}

		/// <summary>
		/// Führt eine  SELECT-Abfrage aus, und fügt sie zu einer neuen Tabelle hinzu
		/// </summary>
		/// <returns>Die zugehörige DataTable</returns>
		/// <param name="sqlSelect">Der SQL-Befehl als String</param>
		public DataTable GetDataTable(string sqlSelect, string dtName)
		{
			DataTable dtTable = null;

			LoggingService.Log(LogLevelEnum.Info, "Start SelectSQL: " + sqlSelect);

			SqlDataReader drReader = null;
			try
			{
				// Same as the one-argument overload, with the new table named dtName.
				dtTable = new DataTable(dtName);
				dtTable.Locale = System.Globalization.CultureInfo.CurrentCulture;

                drReader = GetDataReader (sqlSelect);
				dtTable.Load(drReader);
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataTable " + e.Message );
				throw new DBFunctionsException("GetDataTable: " + e.Message);
			}
			finally
			{
				if(drReader != null)
				{
					drReader.Close();
					drReader.Dispose();
				}
			}

			return dtTable;
		}

		/// <summary>
		/// Liefert die Datatable aus einem DataSet zurück
		/// </summary>
		/// <returns>Die Tabelle als DataTable</returns>
		/// <param name="dsData">Die vorher angelegte Datenmenge (DataSet)</param>
		/// <param name="dtName">Der Tabellenname</param>
		public DataTable GetDataTable(DataSet dsData, string dtName)
		{
			// Looks up a table by name in an existing DataSet; no database access takes place.
			DataTable dtTable = null;

			try
			{
				// DataTableCollection returns null for a name that does not exist, so a missing
				// table comes back as null rather than an exception. A null DataSet throws and is
				// wrapped.
				dtTable = dsData.Tables[dtName];
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataTable " + e.Message );
				throw new DBFunctionsException("GetDataTable: " + e.Message);
			}

			return dtTable;
		}

		#endregion

		#region GetDataRows

		/// <summary>
		/// Liefert alle Datenzeilen, die dem DataFilter(SqlSelect) entsprechen.
		/// </summary>
		/// <returns>Die Datenzeilen (DataRow)</returns>
		/// <param name="sqlSelect">Der SQL-Befehl als String</param>
		public DataRow[] GetDataRows(string sqlSelect, DataTable dtTable)
		{
			// The first argument is a DataTable filter expression, such as "Amount > 0", not SQL.
			// It runs in memory against rows already loaded.
			DataRow[] drDataRows = null;
			try
			{
				drDataRows = dtTable.Select(sqlSelect);		// leeres String: Selektiere alle Daten
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataRows " + e.Message );
				throw new DBFunctionsException("GetDataRows: " + e.Message);
			}

			return drDataRows;
		}

		/// <summary>
		/// Liefert alle Datenzeilen, die dem DataFilter(SqlSelect) entsprechen.
		/// </summary>
		/// <returns>Die Datenzeilen (DataRow)</returns>
		/// <param name="sqlSelect">Der SQL-Befehl als String</param>
		public DataRow[] GetDataRows(string sqlSelect, DataSet dsData, string dtName)
		{
			DataRow[] drDataRows = null;
			try
			{
				// A table name not present in the DataSet gives null from the indexer, so Select
				// raises a NullReferenceException, which is rethrown as DBFunctionsException.
				drDataRows = dsData.Tables[dtName].Select(sqlSelect);		// leeres String: Selektiere alle Daten
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataRows " + e.Message );
				throw new DBFunctionsException("GetDataRows: " + e.Message);
			}

			return drDataRows;
		}

		/// <summary>
		/// Liefert alle Datenzeilen, die dem DataFilter(SqlSelect) entsprechen.
		/// </summary>
		/// <returns>Die Datenzeilen (DataRow)</returns>
		/// <param name="sqlSelect">Der SQL-Befehl als String</param>
		public DataRow[] GetDataRows(string sqlSelect, DataSet dsData, int dtIndex)
		{
			DataRow[] drDataRows = null;
			try
			{
				// An index outside the table collection throws, and the exception is wrapped as
				// DBFunctionsException.
				drDataRows = dsData.Tables[dtIndex].Select(sqlSelect);		// leeres String: Selektiere alle Daten
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetDataRows " + e.Message );
				throw new DBFunctionsException("GetDataRows: " + e.Message);
			}

			return drDataRows;
		}

		#endregion

		#region GetDataDictionary

		/// <summary>
		/// Builds the dictionary query for one table in one schema through DBSQLStatements and
		/// returns the full result as a DataTable.
		/// </summary>
		public DataTable GetDataDictionary(string strTableName, string strDBSchema)
		{
			string strSql = DBSQLStatements.GetDataDictionarySQL(strTableName, strDBSchema);
			return GetDataTable(strSql);
		}

		#endregion

		#region GetResultColumn & GetResultRow & GetResultScalar

		/// <summary>
		/// Liefert alle Werte einer Spalte einer oder mehrerer Datenzeilen als Array<br></br>
		/// Die Methode erwartet einen einspaltigen und beliebig vielzeiligen Select Befehl
		/// </summary>
		/// <returns>Die Spalte als String-String-Array</returns>
		/// <param name="sqlSelect">Der SQL-Befehl als String</param>
		public string[] GetResultColumn(string sqlSelect)
		{
			// Only the first column of each row is read. Any further columns in the SELECT are
			// ignored, and an empty result gives a zero-length array.
			DataTable dtTable = GetDataTable(sqlSelect);

			string[] strReturn = new string[dtTable.Rows.Count];
			for(int iIndex = 0; iIndex<dtTable.Rows.Count; iIndex++)
			{
				DataRow drRow = dtTable.Rows[iIndex];
				// Concatenating with "" turns every value into its string form and DBNull into "".
				// For example, rows 'A', NULL and 'C' give { "A", "", "C" }.
				strReturn[iIndex] = "" + drRow[0];
			}

			dtTable.Dispose();

			return strReturn;
		}

		/// <summary>
		/// Liefert alle Werte einer Datenzeile als Array<br></br>
		/// Die Methode erwartet einen einzeiligen und beliebig spaltenbreiten Select Befehl
		/// </summary>
		/// <returns>Die Datenzeile als String-String-Array</returns>
		/// <param name="sqlSelect">Der SQL-Befehl als String</param>
		public string[] GetResultRow(string sqlSelect)
		{
			// Only the first row is read; further rows are ignored.
			DataTable dtTable = GetDataTable(sqlSelect);

			// No rows gives null rather than an empty array, so callers must test for null before
			// indexing.
			if ( dtTable.Rows.Count == 0 )
			{
				return null;
			}

			string[] strReturn = new string[dtTable.Columns.Count];
			for(int iIndex = 0; iIndex<dtTable.Columns.Count; iIndex++)
			{
				// Each value is converted with its default string form, which for numbers and
				// dates depends on the current culture. NULL columns become "".
				strReturn[iIndex] = "" + dtTable.Rows[0].ItemArray[iIndex];
			}

			dtTable.Dispose();

			return strReturn;
		}

        /// <summary>
        /// Opens the connection if needed and returns the first column of the first row as an
        /// object. The constructors use it to read the version maxima.
        /// </summary>
        public object GetResultScalar( string sqlStmt )
        {
            object oResult = null;

            try
            {
				Result OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

                LoggingService.Log(LogLevelEnum.Info, "Start ExecScalar: " + sqlStmt);

                SqlCommand sqlCommand = new SqlCommand(sqlStmt, _con.Connection);
                // ExecuteScalar returns null when the query yields no rows and DBNull.Value when
                // the first value is NULL, so callers have to handle both.
                oResult = sqlCommand.ExecuteScalar();
            }
            catch(Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " GetResultScalar " + e.Message );
                throw new DBFunctionsException("GetResultScalar: " + e.Message);
            }

            return oResult;
        }

		#endregion

		/// <summary>
		/// Returns the table names of one schema as a string array, one entry per row of the
		/// generated query.
		/// </summary>
		public string[] GetTableNames(string strDBSchema)
		{
			string strSql = DBSQLStatements.GetTableNamesSQL(strDBSchema);
			return GetResultColumn(strSql);
		}

		#region GetBLOBString

		public string GetBLOBString(string sqlSelect)
		{
			return GetBLOBString(sqlSelect, 0);
		}

		/// <summary>
		/// Reads a large text value of column iColIndex from each returned row and concatenates all
		/// of them into one string. The connection must already be open because only
		/// CheckDBConnection is used.
		/// </summary>
		public string GetBLOBString(string sqlSelect, int iColIndex)
		{
			// This overload does not reopen a closed connection; it throws DBFunctionsException
			// instead.
			Result OpResult = CheckDBConnection();
			if ( ! OpResult.OpSucceeded )
			{
				throw new DBFunctionsException(OpResult.ErrMsg);
			}

			SqlCommand sqlCommand = new SqlCommand(sqlSelect, _con.Connection);
            // SequentialAccess streams column data instead of buffering whole rows, so columns
            // must be read in ascending order and each only once.
            SqlDataReader sqlReader = sqlCommand.ExecuteReader(CommandBehavior.SequentialAccess);

			StringBuilder sb = new StringBuilder();
			// With a 1024-character buffer, a value of 2500 characters is read as 1024, 1024 and
			// 452 characters; the following read returns 0 and ends the inner loop.
			char[] chReadBuffer = new char[1024];	//Die Datenblöcke werden schrittweise gelesen
			long iBookMark = 0;

			try
			{
				while ( sqlReader.Read() )
				{
					iBookMark = 0;
					// GetChars copies at most the buffer length starting at character offset iBookMark
					// and returns how many characters it actually copied.
					long iDataSize = sqlReader.IsDBNull(iColIndex) ? 0 : sqlReader.GetChars(iColIndex, iBookMark, chReadBuffer, 0, chReadBuffer.Length);
					// A NULL value is not read and an empty one returns 0 on the first read, so nothing
					// is appended for that row.
					while ( iDataSize > 0 )
					{
						iBookMark += iDataSize;			//Positionsmarke für den nächsten Lesevorgang setzen
						for ( int i = 0; i < iDataSize; i++ )
							sb.Append(chReadBuffer[i]);	//Anhängen des gelesenen Bereichs
						iDataSize = sqlReader.GetChars(iColIndex, iBookMark, chReadBuffer, 0, chReadBuffer.Length);
					}
				}
			}
			finally
			{
				// Closing the reader, also after a failed read, frees the shared connection for other
				// commands; the connection itself stays open.
				sqlReader.Close();						//Die DataReader wieder freigeben
			}

			return sb.ToString();					//den Gesamtstring zurückgeben
		}
		#endregion GetBLOBString


		#region AddTableToDataSet

		/// <summary>
		/// Adds the result of a SELECT to an existing DataSet the caller passes in. With no table
		/// name, Fill uses or merges into the table named "Table". Failures are returned as a
		/// Result instead of thrown.
		/// </summary>
		public Result AddTableToDataSet(ref DataSet dsData,	string sqlSelect)
		{
			Result OpResult = new Result(false, System.String.Empty);
			try
			{
				LoggingService.Log(LogLevelEnum.Info, "Start AddTableToDataSet: " + sqlSelect);

				// Requires an open connection; it is not reopened here.
				OpResult = CheckDBConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				SqlDataAdapter adapter = new SqlDataAdapter();

				adapter.SelectCommand = new SqlCommand(sqlSelect, _con.Connection);
                // With key information loaded, rows filled into a table that already exists are
                // matched by primary key and updated, not duplicated.
                adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

                using ( SqlCommandBuilder builder = new SqlCommandBuilder( adapter ) )
				{
					// Fill adds tables to the passed DataSet in place; the ref modifier is not
					// needed for that, since the same object is reused.
					adapter.Fill(dsData);
				}

				// Marks success; a table whose SELECT returned no rows still counts as success.
				OpResult.OpSucceeded = true;
			}

			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, "SQL: " + sqlSelect);
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " AddTableToDataSet " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "AddTableToDataSet: " + e.Message;
			}

			return OpResult;
		}

		/// <summary>
		/// Same as the previous overload but fills or merges into the table named dtName.
		/// </summary>
		public Result AddTableToDataSet(ref DataSet dsData,	string sqlSelect, string dtName)
		{
			Result OpResult = new Result(false, System.String.Empty);
			try
			{
				LoggingService.Log(LogLevelEnum.Info, "Start AddTableToDataSet: " + sqlSelect);

				OpResult = CheckDBConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				SqlDataAdapter adapter = new SqlDataAdapter();

				adapter.SelectCommand = new SqlCommand(sqlSelect, _con.Connection);
                adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

                using ( SqlCommandBuilder builder = new SqlCommandBuilder( adapter ) )
				{
					// Fill creates dtName if it is missing and otherwise adds rows to the existing
					// table.
					adapter.Fill(dsData, dtName);
				}

				OpResult.OpSucceeded = true;
			}

			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, "SQL: " + sqlSelect);
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " AddTableToDataSet " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "AddTableToDataSet: " + e.Message;
			}

			return OpResult;
		}

		/// <summary>
		/// Reuses the caller's adapter and replaces its SELECT command, so that adapter can later
		/// be passed to UpdateTable for the same query.
		/// </summary>
		public Result AddTableToDataSet(ref SqlDataAdapter daAdapter, ref DataSet dsData, string sqlSelect)
		{
			Result OpResult = new Result(false, System.String.Empty);
			try
			{
				LoggingService.Log(LogLevelEnum.Info, "Start AddTableToDataSet: " + sqlSelect);

				OpResult = CheckDBConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				// Any earlier SELECT command on the adapter is overwritten without being disposed.
				daAdapter.SelectCommand = new SqlCommand(sqlSelect, _con.Connection);
                daAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

                using ( SqlCommandBuilder builder = new SqlCommandBuilder( daAdapter ) )
				{
					daAdapter.Fill(dsData);
				}

				OpResult.OpSucceeded = true;
			}

			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, "SQL: " + sqlSelect);
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " AddTableToDataSet " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "AddTableToDataSet: " + e.Message;
			}

			return OpResult;
		}

		/// <summary>
		/// Like the previous overload but names the target table. It skips the connection check and
		/// start log, so Fill opens a closed connection itself and leaves it closed again.
		/// </summary>
		public Result AddTableToDataSet(ref SqlDataAdapter daAdapter, ref DataSet dsData, string sqlSelect, string dtName)
		{
			Result OpResult = new Result(false, System.String.Empty);
			try
			{
				// The command uses this instance's connection even if the adapter was created for
				// another one.
				daAdapter.SelectCommand = new SqlCommand(sqlSelect, _con.Connection);
                daAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

                using ( SqlCommandBuilder builder = new SqlCommandBuilder( daAdapter ) )
				{
					daAdapter.Fill(dsData, dtName);
				}

				OpResult.OpSucceeded = true;
			}

			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, "SQL: " + sqlSelect);
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " AddTableToDataSet " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "AddTableToDataSet: " + e.Message;
			}

			return OpResult;
		}

		#endregion

		#region CreateSchema

        /// <summary>
        /// Creates a schema with the given owner through ExecuteStmt, so failure comes back as a
        /// Result.
        /// </summary>
        public Result CreateSchema(string schemaName, string strAuthorization)
		{
			string sqlCreate = DBSQLStatements.GetCreateSchemaSQL(schemaName, strAuthorization);
			return ExecuteStmt(sqlCreate);
		}
		#endregion

		#region CreateUser
		/// <summary>
		/// Creates a database user for a login with a default schema; the statement text comes from
		/// DBSQLStatements and runs through ExecuteStmt.
		/// </summary>
		public Result CreateUser(string strUser, string strLogin, string strDefaultSchema)
		{
			string sqlCreate = DBSQLStatements.GetCreateUserSQL(strUser, strLogin, strDefaultSchema);
			return ExecuteStmt(sqlCreate);
		}

		#endregion

		#region CreateTable

        /// <summary>
        /// The thin CreateTable overloads below only choose a DBSQLStatements builder and run its
        /// text through ExecuteStmt, so every failure is returned as a Result.
        /// </summary>
        public Result CreateTable(string strTableName, DataTable dtTable)
        {
            // The null is cast to int[] so that the int[] overload is chosen; a bare null would be
            // ambiguous with the string and Dictionary overloads.
            return CreateTable(strTableName, dtTable, (int[])null);
        }

		public Result CreateTable(string strTableName, string strDBScheme, DataTable dtTable)
		{
			return CreateTable(strTableName, strDBScheme, dtTable, (int[])null);
		}

		public Result CreateTable(string strTableName, DataTable dtTable, string strColPrefix)
		{
			return CreateTable(strTableName, dtTable, (int[])null, strColPrefix);
		}

		public Result CreateTable(string strTableName, string strDBScheme, DataTable dtTable, string strColPrefix)
		{
			return CreateTable(strTableName, strDBScheme, dtTable, (int[])null, strColPrefix);
		}

        /// <summary>
        /// Primary-key columns are given as column indexes into dtTable; a null array takes the
        /// table's own primary key, if it has one.
        /// </summary>
        public Result CreateTable(string strTableName, DataTable dtTable, int[] iPrimaryKeys)
		{
			string strSql = DBSQLStatements.GetCreateTableSQL(strTableName, dtTable, iPrimaryKeys);
			return ExecuteStmt(strSql);
		}

        public Result CreateTable(string strTableName, string strDBScheme, DataTable dtTable, int[] iPrimaryKeys)
        {
            string strSql = DBSQLStatements.GetCreateTableSQL(strTableName, strDBScheme, dtTable, iPrimaryKeys);
            return ExecuteStmt(strSql);
        }

        public Result CreateTable(string strTableName, DataTable dtTable, int[] iPrimaryKeys, string strColPrefix)
		{
			string strSql = DBSQLStatements.GetCreateTableSQL(strTableName, dtTable, iPrimaryKeys, strColPrefix);
			return ExecuteStmt(strSql);
		}

        public Result CreateTable(string strTableName, string strDBScheme, DataTable dtTable, int[] iPrimaryKeys, string strColPrefix)
        {
            string strSql = DBSQLStatements.GetCreateTableSQL(strTableName, strDBScheme, dtTable, iPrimaryKeys, strColPrefix);
            return ExecuteStmt(strSql);
        }

        /// <summary>
        /// Takes a map from column name to decimal places instead of key indexes; the mapping is
        /// interpreted by DBSQLStatements.
        /// </summary>
        public Result CreateTable(string strTableName, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace)
        {
            string strSql = DBSQLStatements.GetCreateTableSQL(strTableName, dtTable, fieldToDecimalPlace);
            return ExecuteStmt(strSql);
        }

        public Result CreateTable(string strTableName, string strDBScheme, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace)
        {
            string strSql = DBSQLStatements.GetCreateTableSQL(strTableName, strDBScheme, dtTable, fieldToDecimalPlace);
            return ExecuteStmt(strSql);
        }

        public Result CreateTable(string strTableName, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace, string strColPrefix)
        {
            string strSql = DBSQLStatements.GetCreateTableSQL(strTableName, dtTable, fieldToDecimalPlace, strColPrefix);
            return ExecuteStmt(strSql);
        }

        public Result CreateTable(string strTableName, string strDBScheme, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace, string strColPrefix)
        {
            string strSql = DBSQLStatements.GetCreateTableSQL(strTableName, strDBScheme, dtTable, fieldToDecimalPlace, strColPrefix);
            return ExecuteStmt(strSql);
        }

        // mit Dictionary<string, int>
        public Result CreateTableAddIdColumn(string strTableName, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace)
        {
            // Creates the table from dtTable with an additional ID column generated by the
            // builder.
            string strSql = DBSQLStatements.GetCreateTableWithIDColumnSQL(strTableName, dtTable, fieldToDecimalPlace);
            return ExecuteStmt(strSql);
        }

        public Result CreateTableAddIdColumn(string strTableName, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace, string strColPrefix)
		{
			string strSql = DBSQLStatements.GetCreateTableWithIDColumnSQL(strTableName, dtTable, fieldToDecimalPlace, strColPrefix);
			return ExecuteStmt(strSql);
		}

        /// <summary>
        /// Takes the schema before the table name, the reverse of the CreateTable overloads. The
        /// builder call passes them in the builder's own order, table name first.
        /// </summary>
        public Result CreateTableAddIdColumn(string strDBScheme, string strTableName, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace)
        {
            string strSql = DBSQLStatements.GetCreateTableWithIDColumnSQL(strTableName, strDBScheme, dtTable, fieldToDecimalPlace);
            return ExecuteStmt(strSql);
        }

        /// <summary>
        /// Same argument order as the previous overload: schema first in the public signature,
        /// table name first in the builder call.
        /// </summary>
        public Result CreateTableAddIdColumn(string strDBScheme, string strTableName, DataTable dtTable, Dictionary<string, int> fieldToDecimalPlace, string strColPrefix)
        {
            string strSql = DBSQLStatements.GetCreateTableWithIDColumnSQL(strTableName, strDBScheme, dtTable, fieldToDecimalPlace, strColPrefix);
            return ExecuteStmt(strSql);
        }

		#endregion

		#region UpdateTable

		/// <summary>
		/// Writes inserted, changed and deleted rows of one DataSet table back to the database. The
		/// SQL is generated from the adapter's SELECT command, so that SELECT must return a primary
		/// key or unique column for updates and deletes.
		/// </summary>
		public Result UpdateTable(SqlDataAdapter daAdapter, DataSet dsData, string strDataTable)
		{
			Result OpResult = new Result(false, System.String.Empty);
			try
			{
                // A new command builder is attached here because the one used while filling was
                // disposed at the end of GetDataSet.
                using ( SqlCommandBuilder builder = new SqlCommandBuilder( daAdapter ) )
				{
					// Update runs one statement per changed row according to its RowState. After
					// each successful statement, the row's changes are accepted.
					daAdapter.Update(dsData, strDataTable);
				}

				OpResult.OpSucceeded = true;

			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " UpdateTable " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "UpdateTable: " + e.Message;
			}

			return OpResult;
		}

		/// <summary>
		/// Writes changes with caller-written UPDATE, INSERT and DELETE texts instead of generated
		/// ones; each replaces the matching command on the adapter.
		/// </summary>
		public Result UpdateTable(SqlDataAdapter daAdapter, DataSet dsData, string strDataTable, string strUpdate, string strInsert, string strDelete)
		{
			Result OpResult = new Result(false, System.String.Empty);
			try
			{
				// The three commands are created from bare text, with no parameters, on this
				// instance's connection.
				daAdapter.UpdateCommand = new SqlCommand(strUpdate, _con.Connection);
				daAdapter.InsertCommand = new SqlCommand(strInsert, _con.Connection);
				daAdapter.DeleteCommand = new SqlCommand(strDelete, _con.Connection);

				// Only rows with pending changes in strDataTable are sent; unchanged rows produce
				// no statement.
				daAdapter.Update(dsData, strDataTable);

				OpResult.OpSucceeded = true;

			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " UpdateTable " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "UpdateTable: " + e.Message;
			}

			return OpResult;
		}

		#region UpdateTable(strTableName, strFields, oValues, iWherePos)

		/// <summary>
		/// Updatet die Werte eines Zeile kurzerhand, ohne DataAdapter und DataSet
		/// </summary>
		/// <param name="strTableName">Der zu updatende Tabellenname</param>
		/// <param name="strFields">Die Spaltennamen in der Datenbank</param>
		/// <param name="oValues">Die Werte im Object-Format</param>
		/// <param name="iWherePos">Positionsindex der Spalte für die Where-Abfrage</param>
		/// <returns>Das Operationsergebnis</returns>
		public Result UpdateTable(string strTableName, string[] strFields, object[] oValues, int iWherePos)
		{
			// Builds a single UPDATE from parallel arrays of column names and values, with
			// iWherePos selecting the column used in the WHERE clause, and runs it through
			// ExecuteStmt.
			string sqlUpdate = DBSQLStatements.GetUpdateTableSQL(strTableName, strFields, oValues, iWherePos);
			return ExecuteStmt(sqlUpdate);
		}
		#endregion

		#region UpdateTable(strTableName, strDBSchema, strFields, oValues, iWherePos)

		/// <summary>
		/// Updatet die Werte eines Zeile kurzerhand, ohne DataAdapter und DataSet
		/// </summary>
		/// <param name="strTableName">Der zu updatende Tabellenname</param>
		/// <param name="strDBSchema">Der Datenbank-Schemaname</param>
		/// <param name="strFields">Die Spaltennamen in der Datenbank</param>
		/// <param name="oValues">Die Werte im Object-Format</param>
		/// <param name="iWherePos">Positionsindex der Spalte für die Where-Abfrage</param>
		/// <returns>Das Operationsergebnis</returns>
		public Result UpdateTable(string strTableName, string strDBSchema, string[] strFields, object[] oValues, int iWherePos)
		{
			// Same as the previous overload with an explicit schema.
			string sqlUpdate = DBSQLStatements.GetUpdateTableSQL(strTableName, strDBSchema, strFields, oValues, iWherePos);
			return ExecuteStmt(sqlUpdate);
		}

		#endregion

		#region UpdateTable(strTableName, DictSet, strWhere)

        /// <summary>
        /// Updatet die Werte eines Zeile kurzerhand, ohne DataAdapter und DataSet
        /// </summary>
        /// <param name="strTableName">Der zu updatende Tabellenname</param>
        /// <param name="dictSet">Eine Liste von Spaltennamen und der dazugehörigen Werte im Object-Format</param>
        /// <param name="strWhere">Die Bedingung für die Where-Abfrage</param>
        /// <returns>Das Operationsergebnis</returns>
		public Result UpdateTable(string strTableName, Dictionary<string, object> dictSet, string strWhere)
		{
			// Builds an UPDATE from a column-to-value map with a caller-written WHERE condition,
			// which is used as given.
			string sqlUpdate = DBSQLStatements.GetUpdateTableSQL(strTableName, dictSet, strWhere);
			return ExecuteStmt(sqlUpdate);
		}

		#endregion

		#region UpdateTable(strTableName, strDBSchema, DictSet, strWhere)

        /// <summary>
        /// Updatet die Werte eines Zeile kurzerhand, ohne DataAdapter und DataSet
        /// </summary>
        /// <param name="strTableName">Der zu updatende Tabellenname</param>
        /// <param name="strDBSchema">Der Datenbank-Schemaname</param>
        /// <param name="dictSet">Eine Liste von Spaltennamen und der dazugehörigen Werte im Object-Format</param>
		/// <param name="strWhere">Die Bedingung für die Where-Abfrage</param>
        /// <returns>Das Operationsergebnis</returns>
		public Result UpdateTable(string strTableName, string strDBSchema, Dictionary<string, object> dictSet, string strWhere)
		{
			// Same as the previous overload with an explicit schema.
			string sqlUpdate = DBSQLStatements.GetUpdateTableSQL(strTableName, strDBSchema, dictSet, strWhere);
			return ExecuteStmt(sqlUpdate);
		}

		#endregion

		#endregion

		#region ExistTable & TruncateTable

		/// <summary>
        /// Prüft, ob eine Tabelle in der Datenbank vorhanden ist
		/// </summary>
		/// <returns>true, wenn die Tabelle existiert; false, wenn sie nicht existiert</returns>
		/// <param name="strTableName">Der Name der zu prüfenden Tabelle</param>
		public bool ExistTable(string strTableName)
		{
			// The existence query comes from DBSQLStatements and runs through GetResultScalar, so
			// it opens the connection if needed and throws on a database error.
			string strSql = DBSQLStatements.GetExistTableSQL(strTableName);
			// Any non-null scalar, including DBNull.Value, counts as existing; only a query
			// returning no rows gives false.
			if (GetResultScalar(strSql) != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
        /// Löscht bei der Tabelle die Indizes
		/// </summary>
		/// <returns>Das Operationsergebnis</returns>
		/// <param name="strTableName">Der Name der zu prüfenden Tabelle</param>
		public Result TruncateTable(string strTableName)
		{
			// Runs the generated statement through ExecuteStmt, so a missing table or lacking
			// permission comes back as a failed Result rather than an exception.
			string strSql = DBSQLStatements.GetTruncateTableSQL(strTableName);
			return ExecuteStmt(strSql);
		}

		/// <summary>
        /// Löscht bei der Tabelle die Indizes
		/// </summary>
		/// <returns>Das Operationsergebnis</returns>
		/// <param name="strTableName">Der Name der zu prüfenden Tabelle</param>
		/// <param name="strDBScheme">Der Name des Datenbankschemas</param>
		public Result TruncateTable(string strTableName, string strDBScheme)
		{
			// Same as the previous overload with an explicit schema.
			string strSql = DBSQLStatements.GetTruncateTableSQL(strTableName, strDBScheme);
			return ExecuteStmt(strSql);
		}

		#endregion

		#region DeleteTable

		/// <summary>
        /// Löscht bei der Tabelle den Inhalt (Daten)
		/// </summary>
		/// <returns>Das Operationsergebnis</returns>
		/// <param name="strTableName">Der Name der zu löschenden Tabelle</param>
		public Result DeleteTable(string strTableName)
		{
			// Runs the statement generated for this table through ExecuteStmt; failures come back
			// as a Result.
			string strSql = DBSQLStatements.GetDeleteTableSQL(strTableName);
			return ExecuteStmt(strSql);
		}
		#endregion

		#region DropTable

		/// <summary>
		/// Löscht die Tabelle einschließlich Inhalt (Daten), Datenstruktur, Indizes
		/// </summary>
		/// <returns>Das Operationsergebnis</returns>
		/// <param name="strTableName">Der Name der zu löschenden Tabelle</param>
		public Result DropTable(string strTableName)
		{
			// Runs the generated drop statement through ExecuteStmt; the table structure and its
			// data are gone once it succeeds.
			string strSql = DBSQLStatements.GetDropTableSQL(strTableName);
			return ExecuteStmt(strSql);
		}

		/// <summary>
		/// Löscht die Tabelle einschließlich Inhalt (Daten), Datenstruktur, Indizes
		/// </summary>
		/// <returns>Das Operationsergebnis</returns>
		/// <param name="strTableName">Der Name der zu löschenden Tabelle</param>
		/// <param name="strDBSchema">Der Name des Schemas</param>
		public Result DropTable(string strTableName, string strDBSchema)
		{
			// Same as the previous overload with an explicit schema.
			string strSql = DBSQLStatements.GetDropTableSQL(strTableName, strDBSchema);
			return ExecuteStmt(strSql);
		}
		#endregion

		#region AddColumn

		/// <summary>
		/// Adds a column whose SQL type is given as text; type and name are used as passed to the
		/// statement builder.
		/// </summary>
		public Result AddColumn(string strTableName, string strColName, string strColType)
		{
			string strSql = DBSQLStatements.GetAddColumnSQL(strTableName, strColName, strColType);
			return ExecuteStmt(strSql);
		}

		public Result AddColumn(string strTableName, string strDBSchema, string strColName, string strColType)
		{
			string strSql = DBSQLStatements.GetAddColumnSQL(strTableName, strDBSchema, strColName, strColType);
			return ExecuteStmt(strSql);
		}

        /// <summary>
        /// Fügt eine neue Datenspalte zu einer vorhandenen Tabelle hinzu
        /// </summary>
        /// <returns>Das Operationsergebnis</returns>
        /// <param name="strTableName">Der Name der bestehenden Tabelle</param>
        /// <param name="dcColumn">Die Spaltendefinition</param>
        public Result AddColumn(string strTableName, DataColumn dcColumn)
        {
            // The column's SQL definition is derived by DBSQLStatements from the DataColumn rather
            // than given as text.
            string strSql = DBSQLStatements.GetAddColumnSQL(strTableName, dcColumn);
            return ExecuteStmt(strSql);
        }

        /// <summary>
        /// Fügt eine neue Datenspalte zu einer vorhandenen Tabelle hinzu
        /// </summary>
        /// <returns>Das Operationsergebnis</returns>
        /// <param name="strTableName">Der Name der bestehenden Tabelle</param>
        /// <param name="strDBSchema">Der Datenbankschema-Name</param>
        /// <param name="dcColumn">Die Spaltendefinition</param>
        public Result AddColumn(string strTableName, string strDBSchema, DataColumn dcColumn)
        {
            string strSql = DBSQLStatements.GetAddColumnSQL(strTableName, strDBSchema, dcColumn);
            return ExecuteStmt(strSql);
        }

		#endregion

		#region DeleteColumn

		public Result DeleteColumn(string strTableName, string strColName)
		{
			// Removes a column by name through the generated statement; failure comes back as a
			// Result.
			string strSql = DBSQLStatements.GetDeleteColumnSQL(strTableName, strColName);
			return ExecuteStmt(strSql);
		}

		public Result DeleteColumn(string strTableName, string strDBSchema, string strColName)
		{
			string strSql = DBSQLStatements.GetDeleteColumnSQL(strTableName, strDBSchema, strColName);
			return ExecuteStmt(strSql);
		}

        /// <summary>
        /// Löscht eine Datenspalte in einer Tabelle
        /// </summary>
        /// <returns>Das Operationsergebnis</returns>
        /// <param name="strTableName">Der Name der bestehenden Tabelle</param>
        /// <param name="dcColumn">Die Spaltendefinition</param>
        public Result DeleteColumn(string strTableName, DataColumn dcColumn)
        {
            // Uses the DataColumn only to identify the column to remove.
            string strSql = DBSQLStatements.GetDeleteColumnSQL(strTableName, dcColumn);
            return ExecuteStmt(strSql);
        }

        /// <summary>
        /// Löscht eine Datenspalte in einer Tabelle
        /// </summary>
        /// <returns>Das Operationsergebnis</returns>
        /// <param name="strTableName">Der Name der bestehenden Tabelle</param>
        /// <param name="strDBSchema">Der Datenbankschema-Name</param>
        /// <param name="dcColumn">Die Spaltendefinition</param>
        public Result DeleteColumn(string strTableName, string strDBSchema, DataColumn dcColumn)
        {
            string strSql = DBSQLStatements.GetDeleteColumnSQL(strTableName, strDBSchema, dcColumn);
            return ExecuteStmt(strSql);
        }

		#endregion

		#region InsertRows

		/// <summary>
        /// Fügt der Tabelle die Datenzeile(n) des Arrays an
		/// </summary>
		/// <returns>Das Operationsergebnis</returns>
		/// <param name="strTableName">Der Name der Tabelle</param>
		/// <param name="drRows">Array der Datenzeile(n)</param>
        public Result InsertRows(string strTableName, DataRow[] drRows)
        {
            // CopyToDataTable runs before the try block, so an empty or null array throws straight
            // out of the method instead of returning a failed Result. The copy is used only to
            // read column names; WriteToServer sends the original rows.
            Result OpResult = new Result(false, System.String.Empty);

			// Datentabelle mit allen Datenzeilen erstellen
			DataTable dtData = System.Data.DataTableExtensions.CopyToDataTable(drRows);
			// In Datenbanktabelle kopieren
			try
			{
				OpResult = CheckDBConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				// The bulk copy uses the shared connection, which must already be open because
				// only CheckDBConnection is used. No transaction is supplied by this method.
				using(System.Data.SqlClient.SqlBulkCopy sqlCopier = new System.Data.SqlClient.SqlBulkCopy(_con.Connection))
				{
					System.Data.SqlClient.SqlBulkCopyColumnMapping sqlMapping; 
					foreach(DataColumn dcCol in dtData.Columns)
					{
						// Source and destination columns are mapped by identical name. Every
						// source column must exist in the target table, and target columns not
						// listed receive their defaults or NULL.
						sqlMapping = new System.Data.SqlClient.SqlBulkCopyColumnMapping(dcCol.ColumnName, dcCol.ColumnName); 
						sqlCopier.ColumnMappings.Add(sqlMapping);
					}
	
					// The table name is passed unqualified, so the server resolves it with the
					// connection user's default schema.
					sqlCopier.DestinationTableName = strTableName;
					// Rows of the array are written as one copy operation; the ColumnMappings set
					// up from the copied table apply to them.
					sqlCopier.WriteToServer(drRows);
				}
                OpResult.OpSucceeded = true;
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " InsertRows " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "InsertRows: " + e.Message;
			}
			finally
			{
				// Ressourcen freigeben, da Lokal verwendet
				dtData.Dispose();
			}

			return OpResult;
        }

		/// <summary>
		/// Fügt der Tabelle die Datenzeile(n) des Arrays an
		/// </summary>
		/// <returns>Das Operationsergebnis</returns>
		/// <param name="strTableName">Der Name der neu anzufügenden Tabelle</param>
		/// <param name="strDBSchema">Der Name des Datenbankschemas</param>
		/// <param name="drRows">Array der Datenzeile(n)</param>
		public Result InsertRows(string strTableName, string strDBSchema, DataRow[] drRows)
		{
			// Same as the previous overload but writes into an explicit schema.
			Result OpResult = new Result(false, System.String.Empty);

			// Datentabelle mit allen Datenzeilen erstellen
			DataTable dtData = System.Data.DataTableExtensions.CopyToDataTable(drRows);
			// In Datenbanktabelle kopieren
			try
			{
				OpResult = CheckDBConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				using(System.Data.SqlClient.SqlBulkCopy sqlCopier = new System.Data.SqlClient.SqlBulkCopy(_con.Connection))
				{
					System.Data.SqlClient.SqlBulkCopyColumnMapping sqlMapping; 
					foreach(DataColumn dcCol in dtData.Columns)
					{
						sqlMapping = new System.Data.SqlClient.SqlBulkCopyColumnMapping(dcCol.ColumnName, dcCol.ColumnName); 
						sqlCopier.ColumnMappings.Add(sqlMapping);
					}
	
					// Schema and table are each wrapped in brackets. For example, "acc" and
					// "Orders" become "[acc].[Orders]".
					sqlCopier.DestinationTableName = @"[" + strDBSchema + @"].[" + strTableName + @"]";
					sqlCopier.WriteToServer(drRows);
				}
				OpResult.OpSucceeded = true;
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " InsertRows " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "InsertRows: " + e.Message;
			}
			finally
			{
				// Ressourcen freigeben, da Lokal verwendet
				dtData.Dispose();
			}

			return OpResult;
		}

		/// <summary>
		/// Bulk-copies all rows of a DataTable into an existing table, mapping columns by name.
		/// Unlike the DataRow[] overload, an empty table reaches WriteToServer and simply writes
		/// nothing.
		/// </summary>
		public Result InsertRows(string strTableName, DataTable dtTable)
		{
			Result OpResult = new Result(false, System.String.Empty);
			// In Datenbanktabelle kopieren
			try
			{
				OpResult = CheckDBConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				using(System.Data.SqlClient.SqlBulkCopy sqlCopier = new System.Data.SqlClient.SqlBulkCopy(_con.Connection))
				{
					System.Data.SqlClient.SqlBulkCopyColumnMapping sqlMapping; 
					foreach(DataColumn dcCol in dtTable.Columns)
					{
						sqlMapping = new System.Data.SqlClient.SqlBulkCopyColumnMapping(dcCol.ColumnName, dcCol.ColumnName); 
						sqlCopier.ColumnMappings.Add(sqlMapping);
					}
	
					sqlCopier.DestinationTableName = strTableName;
					// Rows marked as deleted in the DataTable are not sent.
					sqlCopier.WriteToServer(dtTable);
				}
				OpResult.OpSucceeded = true;
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " InsertRows " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "InsertRows: " + e.Message;
			}

			return OpResult;
		}

		/// <summary>
		/// Same as the previous overload with the destination qualified by schema as
		/// "[schema].[table]".
		/// </summary>
		public Result InsertRows(string strTableName, string strDBSchema, DataTable dtTable)
		{
			Result OpResult = new Result(false, System.String.Empty);
			// In Datenbanktabelle kopieren
			try
			{
				OpResult = CheckDBConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				using(System.Data.SqlClient.SqlBulkCopy sqlCopier = new System.Data.SqlClient.SqlBulkCopy(_con.Connection))
				{
					System.Data.SqlClient.SqlBulkCopyColumnMapping sqlMapping; 
					foreach(DataColumn dcCol in dtTable.Columns)
					{
						sqlMapping = new System.Data.SqlClient.SqlBulkCopyColumnMapping(dcCol.ColumnName, dcCol.ColumnName); 
						sqlCopier.ColumnMappings.Add(sqlMapping);
					}
	
					sqlCopier.DestinationTableName = @"[" + strDBSchema + @"].[" + strTableName + @"]";
					sqlCopier.WriteToServer(dtTable);
				}
				OpResult.OpSucceeded = true;
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " InsertRows " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "InsertRows: " + e.Message;
			}

			return OpResult;
		}

		public Result InsertRows(string strTableName, IDataReader drReader)
		{
			Result OpResult = new Result(false, System.String.Empty);
            // The schema is read before the try block, so a reader that cannot supply one fails
            // outside the Result handling.
            DataTable dtSchema = drReader.GetSchemaTable();

			// In Datenbanktabelle kopieren
			try
			{
				OpResult = CheckDBConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				using(System.Data.SqlClient.SqlBulkCopy sqlCopier = new System.Data.SqlClient.SqlBulkCopy(_con.Connection))
				{
					System.Data.SqlClient.SqlBulkCopyColumnMapping sqlMapping; 
					foreach(DataRow drCol in dtSchema.Rows)
					{
						// Each row of the reader's schema table describes one source column; its
						// ColumnName value is used as both source and destination name.
						sqlMapping = new System.Data.SqlClient.SqlBulkCopyColumnMapping(drCol["ColumnName"].ToString(), drCol["ColumnName"].ToString()); 
						sqlCopier.ColumnMappings.Add(sqlMapping);
					}
	
					sqlCopier.DestinationTableName = strTableName;
					// WriteToServer reads the source reader to its end; the reader is neither
					// closed nor disposed here, so the caller keeps ownership of it.
					sqlCopier.WriteToServer(drReader);
				}
				OpResult.OpSucceeded = true;
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " InsertRows " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "InsertRows: " + e.Message;
			}
			finally
			{
				// Ressourcen freigeben, da Lokal verwendet
				dtSchema.Dispose();
			}

			return OpResult;
		}

		/// <summary>
		/// Same as the previous overload with the destination qualified by schema.
		/// </summary>
		public Result InsertRows(string strTableName, string strDBSchema, IDataReader drReader)
		{
			Result OpResult = new Result(false, System.String.Empty);
            DataTable dtSchema = drReader.GetSchemaTable();

			// In Datenbanktabelle kopieren
			try
			{
				OpResult = CheckDBConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

				using(System.Data.SqlClient.SqlBulkCopy sqlCopier = new System.Data.SqlClient.SqlBulkCopy(_con.Connection))
				{
					System.Data.SqlClient.SqlBulkCopyColumnMapping sqlMapping; 
					foreach(DataRow drCol in dtSchema.Rows)
					{
						sqlMapping = new System.Data.SqlClient.SqlBulkCopyColumnMapping(drCol["ColumnName"].ToString(), drCol["ColumnName"].ToString()); 
						sqlCopier.ColumnMappings.Add(sqlMapping);
					}
	
					sqlCopier.DestinationTableName = @"[" + strDBSchema + @"].[" + strTableName + @"]";
					sqlCopier.WriteToServer(drReader);
				}
				OpResult.OpSucceeded = true;
			}
			catch(Exception e)
			{
				LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " InsertRows " + e.Message );
				OpResult.OpSucceeded = false;
				OpResult.ErrMsg = "InsertRows: " + e.Message;
			}
			finally
			{
				// Ressourcen freigeben, da Lokal verwendet
				dtSchema.Dispose();
			}

			return OpResult;
		}
		#endregion

		#region InsertRows(strTableName, strFields, oValues)

		/// <summary>
		/// Fügt der Tabelle die Datenzeile(n) des Arrays an
		/// </summary>
		/// <returns>Das Operationsergebnis</returns>
		/// <param name="strTableName">Der Name der Tabelle</param>
		/// <param name="oValues">Array der Spaltenwerte</param>
		public Result InsertRows(string strTableName, string[] strFields, object[] oValues)
		{
			// Despite the plural name, this inserts a single row built from parallel arrays of
			// column names and values. The INSERT runs through ExecuteStmt.
			string sqlInsert = DBSQLStatements.GetInsertRowsSQL(strTableName, strFields, oValues);
			return ExecuteStmt(sqlInsert);
		}

		#endregion

		#region InsertRows(strTableName, strDBSchema, strFields, oValues)

		/// <summary>
		/// Fügt der Tabelle die Datenzeile(n) des Arrays an
		/// </summary>
		/// <returns>Das Operationsergebnis</returns>
		/// <param name="strTableName">Der Name der neu anzufügenden Tabelle</param>
		/// <param name="strDBSchema">Der Name des Datenbankschemas</param>
		/// <param name="oValues">Array der Spaltenwerte</param>
		public Result InsertRows(string strTableName, string strDBSchema, string[] strFields, object[] oValues)
		{
			// Same as the previous overload with an explicit schema.
			string sqlInsert = DBSQLStatements.GetInsertRowsSQL(strTableName, strDBSchema, strFields, oValues);
			return ExecuteStmt(sqlInsert);
		}

		#endregion

		#region ExecuteStmt
        /// <summary>
        /// Central path for almost every statement helper in this class and for the version rows
        /// written during upgrades. It opens the connection if needed, runs the text without
        /// parameters and reports failure as a Result.
        /// </summary>
        public Result ExecuteStmt(string sqlStmt)
        {
            Result OpResult = new Result(false, System.String.Empty);

            try
            {
                LoggingService.Log(LogLevelEnum.Info, "Start ExecSQL: " + sqlStmt);

				OpResult = OpenConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

                SqlCommand sqlCommand = new SqlCommand(sqlStmt, _con.Connection);
                // The number of affected rows is discarded, so an UPDATE or DELETE that matches
                // nothing still counts as success.
                sqlCommand.ExecuteNonQuery();

                OpResult.OpSucceeded = true;
            }
            catch(Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "SQL: " + sqlStmt);
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " ExecuteStmt " + e.Message );
                OpResult.OpSucceeded = false;
                OpResult.ErrMsg = "ExecuteStmt: " + e.Message;
            }

            return OpResult;
        }

        /// <summary>
        /// Runs a stored procedure without parameters; the connection must already be open.
        /// </summary>
        public Result ExecuteStoredProc(string strProcName)
        {
            SqlCommand sqlCommand = null;
            Result OpResult = new Result(false, System.String.Empty);

            try
            {
                LoggingService.Log(LogLevelEnum.Info, "Start ExecNonQuery: " + strProcName);

				// Only checks the connection; a closed one makes the call fail instead of being
				// reopened.
				OpResult = CheckDBConnection();
				if ( ! OpResult.OpSucceeded )
				{
					throw new DBFunctionsException(OpResult.ErrMsg);
				}

                sqlCommand = new SqlCommand(strProcName, _con.Connection);

                // With CommandType.StoredProcedure the text is treated as a procedure name, not as
                // a SQL batch.
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.ExecuteNonQuery();

                OpResult.OpSucceeded = true;
            }
            catch(Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "SQL: " + strProcName);
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " ExecuteStoredProc " + e.Message );
                OpResult.OpSucceeded = false;
                OpResult.ErrMsg = "ExecuteStoredProc: " + e.Message;
            }

            return OpResult;
        }

        /// <summary>
        /// Runs a stored procedure with one optional parameter; a null parameter runs it with no
        /// arguments.
        /// </summary>
        public Result ExecuteStoredProc(string strProcName, SqlParameter sqlParam)
        {
            SqlCommand sqlCommand = null;
            Result OpResult = new Result(false, System.String.Empty);

            try
            {
                LoggingService.Log(LogLevelEnum.Info, "Start ExecNonQuery: " + strProcName);

                OpResult = CheckDBConnection();
                if ( ! OpResult.OpSucceeded )
                {
                    throw new DBFunctionsException(OpResult.ErrMsg);
                }

                sqlCommand = new SqlCommand(strProcName, _con.Connection);

                sqlCommand.CommandType = CommandType.StoredProcedure;
                // After the call, output and return-value parameters carry their values back in
                // the caller's SqlParameter object.
                if ( sqlParam != null )
                {
                    sqlCommand.Parameters.Add(sqlParam);
                }

                sqlCommand.ExecuteNonQuery();

                OpResult.OpSucceeded = true;
            }
            catch(Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "SQL: " + strProcName);
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " ExecuteStoredProc " + e.Message );
                OpResult.OpSucceeded = false;
                OpResult.ErrMsg = "ExecuteStoredProc: " + e.Message;
            }
            // A SqlParameter can belong to only one parameter collection at a time. Removing it
            // afterwards lets the caller add the same object to another command. This runs whether
            // the call succeeded or not.
            if ( sqlCommand != null && sqlParam != null )
            {
                sqlCommand.Parameters.Remove(sqlParam);
            }

            return OpResult;
        }

        /// <summary>
        /// Runs a stored procedure with an array of parameters, added in array order. A null array
        /// fails inside the try and comes back as a failed Result.
        /// </summary>
        public Result ExecuteStoredProc( string strProcName, SqlParameter[] lstParams )
        {
            SqlCommand sqlCommand = null;
            Result OpResult = new Result(false, System.String.Empty);

            try
            {
                LoggingService.Log(LogLevelEnum.Info, "Start ExecNonQuery: " + strProcName);

                OpResult = CheckDBConnection();
                if ( ! OpResult.OpSucceeded )
                {
                    throw new DBFunctionsException(OpResult.ErrMsg);
                }

                sqlCommand = new SqlCommand(strProcName, _con.Connection);

                sqlCommand.CommandType = CommandType.StoredProcedure;
                // Every element must be a SqlParameter not already held by another command's
                // collection, or Add throws and the call returns a failed Result.
                foreach(SqlParameter sqlParam in lstParams)
                {
                    sqlCommand.Parameters.Add(sqlParam);
                }

                sqlCommand.ExecuteNonQuery();

                OpResult.OpSucceeded = true;
            }
            catch(Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "SQL: " + strProcName);
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " ExecuteStoredProc " + e.Message );
                OpResult.OpSucceeded = false;
                OpResult.ErrMsg = "ExecuteStoredProc: " + e.Message;
            }
            // All parameters are detached after the call so the caller can reuse them on other
            // commands; output values stay readable on them.
            if ( sqlCommand != null && sqlCommand.Parameters.Count > 0 )
            {
                foreach(SqlParameter sqlParam in lstParams)
                {
                    sqlCommand.Parameters.Remove(sqlParam);
                }
            }

            return OpResult;
        }

        /// <summary>
        /// Same as the array overload but takes an untyped ArrayList; each element is cast to
        /// SqlParameter during enumeration.
        /// </summary>
        public Result ExecuteStoredProc(string strProcName, ArrayList lstParams)
        {
            SqlCommand sqlCommand = null;
            Result OpResult = new Result(false, System.String.Empty);

            try
            {
                LoggingService.Log(LogLevelEnum.Info, "Start ExecNonQuery: " + strProcName);

                OpResult = CheckDBConnection();
                if ( ! OpResult.OpSucceeded )
                {
                    throw new DBFunctionsException(OpResult.ErrMsg);
                }

                sqlCommand = new SqlCommand(strProcName, _con.Connection);

                sqlCommand.CommandType = CommandType.StoredProcedure;
                // An element that is not a SqlParameter fails the cast inside the try, so the call
                // returns a failed Result.
                foreach(SqlParameter sqlParam in lstParams)
                {
                    sqlCommand.Parameters.Add(sqlParam);
                }

                sqlCommand.ExecuteNonQuery();

                OpResult.OpSucceeded = true;
            }
            catch(Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "SQL: " + strProcName);
                LoggingService.Log(LogLevelEnum.Error, ( ( GetType().Name.Equals( "String" ) ) ? this.ToString() : GetType().Name ) + " ExecuteStoredProc " + e.Message );
                OpResult.OpSucceeded = false;
                OpResult.ErrMsg = "ExecuteStoredProc: " + e.Message;
            }
            if ( sqlCommand != null && sqlCommand.Parameters.Count > 0 )
            {
                foreach(SqlParameter sqlParam in lstParams)
                {
                    sqlCommand.Parameters.Remove(sqlParam);
                }
            }

            return OpResult;
        }
        #endregion

        #region private Functions 

        /// <summary>
        /// Prüft ob das DataTable ein BuildSchemaTable ist
        /// </summary>
        /// <param name="dtSchema">Das zu prüfende DataTable</param>
        /// <returns>Ergebnis als Result</returns>
        public static Result IsSchemaTable(DataTable dtSchema)
        {
            // Starts as failed with an empty message, so a table that does not match gives a
            // Result with no ErrMsg.
            Result result = new Result(false, System.String.Empty);
            // Passes when all 25 listed column names are present; extra columns are allowed, and
            // column order and types are not checked.
            if ( dtSchema.Columns.Contains("ColumnName") == true &&
                dtSchema.Columns.Contains("ColumnOrdinal") == true &&
                dtSchema.Columns.Contains("ColumnSize") == true &&
                dtSchema.Columns.Contains("NumericPrecision") == true &&
                dtSchema.Columns.Contains("NumericScale") == true &&
                dtSchema.Columns.Contains("DataType") == true &&
                dtSchema.Columns.Contains("ProviderType") == true &&
                dtSchema.Columns.Contains("IsLong") == true &&
                dtSchema.Columns.Contains("AllowDBNull") == true &&
                dtSchema.Columns.Contains("IsReadOnly") == true &&
                dtSchema.Columns.Contains("IsRowVersion") == true &&
                dtSchema.Columns.Contains("IsUnique") == true &&
                dtSchema.Columns.Contains("IsKey") == true &&
                dtSchema.Columns.Contains("IsAutoIncrement") == true &&
                dtSchema.Columns.Contains("BaseCatalogName") == true &&
                dtSchema.Columns.Contains("BaseSchemaName") == true &&
                dtSchema.Columns.Contains("BaseTableName") == true &&
                dtSchema.Columns.Contains("BaseColumnName") == true &&
                dtSchema.Columns.Contains("AutoIncrementSeed") == true &&
                dtSchema.Columns.Contains("AutoIncrementStep") == true &&
                dtSchema.Columns.Contains("DefaultValue") == true &&
                dtSchema.Columns.Contains("Expression") == true &&
                dtSchema.Columns.Contains("ColumnMapping") == true &&
                dtSchema.Columns.Contains("BaseTableNamespace") == true &&
                dtSchema.Columns.Contains("BaseColumnNamespace") == true )
            {
                // Only the column names decide the outcome; the table may hold any number of rows,
                // including none.
                result.OpSucceeded = true;
            }
            return result;
        }


		#endregion

    }
}
