/*
 * On the first start, IsSecondaryInstance binds the loopback listener, and StartListening later
 * serves that same listener on a background thread. A later start fails to bind and writes its
 * arguments through SendCommandLine. The listening thread reads one line per connection, splits it
 * on spaces, parses it and schedules CommandLineMessageHandler.Handle on the UI scheduler, which
 * turns the flags into calls on IMessageHandler. StopListening clears the flag and stops the
 * listener, which ends the thread's blocked accept.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Concurrency;
using System.Text;
using System.Threading;
using Mars.quariVia.Core.CommandLine;
using Mars.quariVia.Core.Properties;

namespace Mars.quariVia.Core.Messaging
{
    /// <summary>
    /// Keeps one running instance per program: the first start holds a port on 127.0.0.1
    /// (InstancePort plus the program's code); a later start finds it taken, sends its command line
    /// there as one line, and ends. The running one hands what it gets to the command line handler
    /// on the UI thread.
    /// </summary>
    [ServiceMeta( Shared = true )]
    class QuariviaMessenger : IQuariviaMessenger
    {
        private readonly int port;
        private readonly Lazy<ICommandLineMessageHandler> handler;
        private readonly Lazy<IScheduler> uiScheduler;
        private TcpListener listener;
        private bool listening;

        public QuariviaMessenger( ApplicationInformation appInfo, Lazy<ICommandLineMessageHandler> handler, Lazy<IScheduler> uiScheduler )
        {
            // Each program code gets its own port, so two different programs do not take each
            // other for a running copy; for example, InstancePort 5000 with AppCode 3 gives 5003.
            port = Settings.Default.InstancePort + appInfo.AppCode;
            this.handler = handler;
            this.uiScheduler = uiScheduler;
        }

        public bool IsSecondaryInstance()
        {
            // Once this instance holds the port, later calls report primary instead of binding
            // again, which would fail against itself; StartListening relies on this.
            if ( listener != null ) { return false; }
            try
            {
                listener = new TcpListener( IPAddress.Loopback, port );
                listener.Start();
                return false;
            }
            catch ( SocketException )
            {
                // A failed bind leaves no listener behind, so Listen can only run in the instance
                // that owns the port.
                listener = null;
                return true;
            }
        }

        public void SendCommandLine( CommandLineParameters cmdLine )
        {
            using ( var client = new TcpClient() )
            {
                client.Connect( IPAddress.Loopback, port );
                // The newline ends the message, so the receiver's ReadLine returns exactly this
                // line.
                byte[] line = Encoding.UTF8.GetBytes( string.Join( " ", cmdLine.ToArgs() ) + "\n" );
                client.GetStream().Write( line, 0, line.Length );
            }
        }

        public void StartListening()
        {
            // Repeated calls do nothing, and a secondary instance never starts a listening thread.
            if ( listening || IsSecondaryInstance() ) { return; }
            listening = true;
            // The UI scheduler is made on the thread that first asks for it, which must be this one.
            uiScheduler.Value.ToString();
            // As a background thread, it does not keep the process alive after the main window
            // closes.
            new Thread( Listen ) { IsBackground = true, Name = "Instance messenger" }.Start();
        }

        private void Listen()
        {
            while ( listening )
            {
                // A failed connection or read skips that message and the loop waits for the next
                // one; a disposed listener ends the thread.
                try
                {
                    using ( TcpClient client = listener.AcceptTcpClient() )
                    using ( var reader = new StreamReader( client.GetStream(), Encoding.UTF8 ) )
                    {
                        // A client that closes without sending anything yields null, which is read
                        // as an empty line and parsed as no arguments.
                        string line = reader.ReadLine() ?? "";
                        var message = new CommandLineMessage( CommandLineParameters.Parse( line.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ) ) );
                        // The handler runs on the UI thread through the scheduler, and this thread
                        // goes straight back to accepting.
                        uiScheduler.Value.Schedule( () => handler.Value.Handle( message ) );
                    }
                }
                catch ( SocketException ) { }
                catch ( IOException ) { }
                catch ( ObjectDisposedException ) { return; }
            }
        }

        public void StopListening()
        {
            // The flag is cleared before the listener stops, so the accept that fails afterwards
            // ends the loop instead of waiting again.
            listening = false;
            listener?.Stop();
        }
    }

    /// <summary>Turns a command line into the running program's actions.</summary>
    class CommandLineMessageHandler : ICommandLineMessageHandler
    {
        private readonly IMessageHandler messageHandler;

        public CommandLineMessageHandler( IMessageHandler messageHandler )
        {
            this.messageHandler = messageHandler;
        }

        public void Handle( CommandLineMessage message )
        {
            CommandLineParameters parameters = message.Parameters;
            // Shutdown overrides every other flag in the same message.
            if ( parameters.Shutdown )
            {
                messageHandler.Shutdown();
                return;
            }
            messageHandler.Activate();
            if ( parameters.Twain ) { messageHandler.SetTwainMode(); }
            // WindowMode.Default leaves the current window mode unchanged.
            if ( parameters.WindowMode != WindowMode.Default ) { messageHandler.SetCompactMode( parameters.WindowMode == WindowMode.Compact ); }
            if ( parameters.Capture ) { messageHandler.Capture(); }
        }
    }
}
