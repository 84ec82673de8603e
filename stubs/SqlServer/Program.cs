// Stand-in for SQL Server: listens for TDS clients on 127.0.0.1 and hands their T-SQL,
// translated, to PostgreSQL. Usage: SqlServer <port> <PostgreSQL connection string>
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main( string[] args )
        {
            int port = int.Parse( args[0] );
            string pg = args[1];
            var listener = new TcpListener( IPAddress.Loopback, port );
            listener.Start();
            Console.WriteLine( "TDS stand-in listening on 127.0.0.1:" + port );
            while ( true )
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread( () => new Session( client, pg ).Run() ) { IsBackground = true }.Start();
            }
        }
    }
}
