/*
 * Stand-in for SQL Server's TDS endpoint: the listener. It runs in-process on background threads,
 * on 127.0.0.1 only, and serves each client connection with a TdsConnection over a SqliteSession.
 */
using System;
using System.Data.SqlClient;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Torderel.Framework.Data.SqlServerStandIn
{
    public static class TdsEndpoint
    {
        static readonly object Gate = new object();
        static TcpListener _listener;
        static int _port;

        /// <summary>Starts the endpoint once (port from CPWS_SQL_PORT, else a free one) and returns its port.</summary>
        public static int EnsureStarted()
        {
            lock (Gate)
            {
                if (_listener != null)
                    return _port;
                string setting = Environment.GetEnvironmentVariable("CPWS_SQL_PORT");
                var listener = new TcpListener(IPAddress.Loopback, string.IsNullOrEmpty(setting) ? 0 : int.Parse(setting));
                listener.Start();
                _port = ((IPEndPoint)listener.LocalEndpoint).Port;
                _listener = listener;
                new Thread(Accept) { IsBackground = true, Name = "TDS endpoint" }.Start();
                return _port;
            }
        }

        /// <summary>A SqlClient connection string for the database kept at databasePath (at most 128 characters).</summary>
        public static string ConnectionString(string databasePath, string user)
        {
            // No pooling: a closed connection ends its session, so no SQLite file stays open behind it.
            // No connect retry: a missing database (error 4060) fails at once instead of after 10 s.
            var b = new SqlConnectionStringBuilder
            {
                DataSource = "127.0.0.1," + EnsureStarted(),
                InitialCatalog = databasePath,
                UserID = user,
                Password = "stand-in",
                Pooling = false,
                ConnectRetryCount = 0
            };
            return b.ConnectionString;
        }

        static void Accept()
        {
            while (true)
            {
                try
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(new TdsConnection(client).Run) { IsBackground = true, Name = "TDS connection" }.Start();
                }
                catch (SocketException)
                {
                    // A connection that failed while being accepted; keep listening.
                }
            }
        }
    }
}
