/*
 * A loopback TCP server run on one background thread, serving one connection at a time. Accept
 * waits for a client, and Serve reads its lines until END or hang-up before the next client is
 * accepted. A START line makes that connection's stream the current session. DeliverImage and
 * NotifyTwainClose write to the session under the same lock, and with no session they send
 * nothing. OnTwainStart and OnTwainEnd are raised on the channel thread, and OnTwainEnd only after
 * a START.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mars.Common.Logging;

namespace Mars.quariVia.Core.Messaging.Twain
{
    /// <summary>
    /// The program's TWAIN channel: the TWAIN data source connects on 127.0.0.1 and sends "START"
    /// to open a session and "END" (or hangs up) to close it. The program sends "IMAGE n" and n
    /// bytes of JPEG for a capture, and "CLOSED" when its window was closed during the session.
    /// </summary>
    public class TwainMessenger
    {
        /// <summary>
        /// The one shared instance, used by Bootstrapper and the TWAIN capture destination.
        /// </summary>
        public static TwainMessenger Instance { get; } = new TwainMessenger();

        private readonly object sync = new object();
        private TcpListener listener;
        private NetworkStream client;

        public event EventHandler OnTwainStart = ( s, e ) => { };
        public event EventHandler OnTwainEnd = ( s, e ) => { };

        /// <summary>
        /// Locked because client is set on the channel thread and read from others.
        /// </summary>
        public bool InSession { get { lock ( sync ) return client != null; } }

        public void Start( int port )
        {
            // A second Start while listening is ignored. After a failed start listener is null
            // again, so Start can be retried.
            if ( listener != null ) { return; }
            try
            {
                listener = new TcpListener( IPAddress.Loopback, port );
                listener.Start();
            }
            catch ( SocketException e )
            {
                Log.Warn( "TWAIN channel not available: " + e.Message );
                listener = null;
                return;
            }
            new Thread( Accept ) { IsBackground = true, Name = "TWAIN channel" }.Start();
        }

        private void Accept()
        {
            while ( true )
            {
                TcpClient connection;
                // Stop closes the listener, which makes the waiting accept throw and ends this
                // thread.
                try { connection = listener.AcceptTcpClient(); }
                catch ( SocketException ) { return; }
                catch ( ObjectDisposedException ) { return; }
                // Serve runs on this same thread, so another connection is not accepted until the
                // current one ends.
                Serve( connection );
            }
        }

        private void Serve( TcpClient connection )
        {
            using ( connection )
            using ( var reader = new StreamReader( connection.GetStream(), Encoding.ASCII ) )
            {
                try
                {
                    string line;
                    while ( ( line = reader.ReadLine() ) != null )
                    {
                        if ( line == "START" )
                        {
                            // A repeated START keeps the same stream and raises OnTwainStart
                            // again.
                            lock ( sync ) client = connection.GetStream();
                            OnTwainStart( this, EventArgs.Empty );
                        }
                        else if ( line == "END" ) { break; }
                    }
                }
                catch ( IOException ) { }
                bool wasInSession;
                lock ( sync )
                {
                    // A client that disconnects without sending START raises no OnTwainEnd.
                    wasInSession = client != null;
                    client = null;
                }
                if ( wasInSession ) { OnTwainEnd( this, EventArgs.Empty ); }
            }
        }

        public void DeliverImage( byte[] jpeg )
        {
            // The header is ASCII "IMAGE ", the byte count and a line feed, followed by the raw
            // JPEG. For 2048 bytes that is "IMAGE 2048\n" and then 2048 bytes.
            Send( Encoding.ASCII.GetBytes( "IMAGE " + jpeg.Length + "\n" ), jpeg );
        }

        public void NotifyTwainClose()
        {
            Send( Encoding.ASCII.GetBytes( "CLOSED\n" ) );
        }

        private void Send( params byte[][] parts )
        {
            lock ( sync )
            {
                // Writing under the lock keeps one message's header and payload from mixing with
                // another send. Write errors are only logged; the session is cleared only when
                // Serve sees the connection end.
                if ( client == null ) { return; }
                try
                {
                    foreach ( byte[] part in parts ) { client.Write( part, 0, part.Length ); }
                }
                catch ( IOException e ) { Log.Warn( "TWAIN client gone: " + e.Message ); }
            }
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
        }
    }
}
