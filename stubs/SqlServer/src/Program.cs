// Plain stand-in for SQL Server: listens on 127.0.0.1:1433 and speaks TDS as far as System.Data.SqlClient needs.
// Every login is accepted; nothing is stored; each batch, call and transaction request is written to the log
// (first argument, run/sqlserver.log by default) and answered as Answers.cs says.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    internal static class Program
    {
        private static readonly object LogLock = new object();
        private static StreamWriter log;

        private static void Main(string[] args)
        {
            var path = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine("run", "sqlserver.log"));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            log = new StreamWriter(path, true, new UTF8Encoding(false)) { AutoFlush = true };
            var listener = new TcpListener(IPAddress.Loopback, 1433);
            listener.Start();
            Log(0, "listening on 127.0.0.1:1433");
            var sessions = 0;
            while (true)
            {
                var session = new Session(listener.AcceptTcpClient(), ++sessions);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        internal static void Log(int session, string text)
        {
            lock (LogLock)
            {
                log.WriteLine($"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.fff} [{session}] {text}");
            }
        }
    }
}
