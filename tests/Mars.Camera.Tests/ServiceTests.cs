/*
 * Tests the webcam program's services end to end. It covers update checks and error reports
 * against a python3 stub server, the capture countdown, handing a second start's command line to
 * the running instance, command-line parsing, and a TWAIN session over TCP. Most tests build the
 * program's container with Webcam, replacing a service with a recording double such as Messages or
 * Handler, or start the whole program through Running. The network tests take a loopback port from
 * FreePort and wait with PumpUntil, which keeps the WinForms message loop running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Autofac;
using Mars.Common;
using Mars.quariVia.Core.CaptureDestinations;
using Mars.quariVia.Core.CommandLine;
using Mars.quariVia.Core.Messaging;
using Mars.quariVia.Core.Messaging.Twain;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Core.Services;
using Mars.quariVia.Voice;
using Xunit;

namespace Mars.Camera.Tests
{
    [Collection( "ui" )]
    public class ServiceTests : UiTest
    {
        /// <summary>
        /// Binding to port 0 lets the system choose an unused loopback port. The port is read from
        /// the bound endpoint, and the listener is stopped so the caller can bind that port.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener( IPAddress.Loopback, 0 );
            listener.Start();
            int port = ( (IPEndPoint)listener.LocalEndpoint ).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void UpdatesAndErrorReportsGoToTheServer()
        {
            // Walks up from the base directory until a folder containing "stubs" is found. If none
            // exists, GetDirectoryName finally gives null and Path.Combine throws.
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            while ( !Directory.Exists( Path.Combine( stubs, "stubs" ) ) ) { stubs = Path.GetDirectoryName( stubs ); }
            int port = FreePort();
            string reports = Path.Combine( Root, "reports-" + port );
            // Starts the stub server on the free port, announcing version 999.1 and writing
            // received reports into a folder named after the port.
            using ( var server = Process.Start( new ProcessStartInfo( "python3", Path.Combine( stubs, "stubs", "UpdateServer", "update_server.py" ) + " --port " + port + " --version 999.1 --reports " + reports ) { UseShellExecute = false } ) )
            {
                var messages = new Messages();
                // Both URLs are global settings. Reload at the end brings back the saved values
                // for later tests.
                CommonSettings.Default.UpdateUrl = "http://127.0.0.1:" + port + "/version.txt";
                CommonSettings.Default.ErrorReportUrl = "http://127.0.0.1:" + port + "/reports";
                using ( IContainer container = Webcam( b => b.RegisterInstance( messages ).As<IMessagingService>() ) )
                {
                    // Polls until a TCP connection succeeds, since the python3 process takes time
                    // before it listens.
                    PumpUntil( () => { try { using ( var c = new TcpClient( "127.0.0.1", port ) ) return true; } catch ( SocketException ) { return false; } }, "the update server" );
                    // With the last check set to now, CheckUpdate(true) must say nothing. Eight
                    // days back, it must report 999.1 and move LastUpdateCheck to within a minute
                    // of now.
                    CommonSettings.Default.LastUpdateCheck = DateTime.Now;
                    container.Resolve<IUpdaterService>().CheckUpdate( true );
                    Assert.Empty( messages.Said );
                    CommonSettings.Default.LastUpdateCheck = DateTime.Now.AddDays( -8 );
                    container.Resolve<IUpdaterService>().CheckUpdate( true );
                    Assert.Equal( new[] { "Version 999.1 is available." }, messages.Said );
                    Assert.True( CommonSettings.Default.LastUpdateCheck > DateTime.Now.AddMinutes( -1 ) );

                    // The report confirmation is the second message said, after the version
                    // notice. The server must have stored report-1.txt with version and system
                    // lines.
                    container.Resolve<IHelpService>().SendErrorReport();
                    Assert.Equal( "The error report was sent.", messages.Said[1] );
                    string report = File.ReadAllText( Path.Combine( reports, "report-1.txt" ) );
                    Assert.Contains( "Version: ", report );
                    Assert.Contains( "System: ", report );
                }
                // Kill ends the python3 process, and the using then disposes the Process object.
                server.Kill();
            }
            CommonSettings.Default.Reload();
        }

        [Fact]
        public void InformantCountsDownDuringACapture()
        {
            // Running shows the program and waits for a live frame. The countdown is the only
            // Label in the main panel.
            using ( var app = new Running() )
            {
                Label countDown = app.Form.MainPanel.Controls.OfType<Label>().Single();
                // Starting the informant shows the prompt with "  3" at once. The loop is pumped
                // until the text ends in "  2", and Reset must hide the label.
                app.Container.Resolve<IVoiceService>().RunInformant();
                Assert.True( countDown.Visible );
                Assert.Equal( VoiceSettings.Default.Prompt + "  3", countDown.Text );
                PumpUntil( () => countDown.Text.EndsWith( "  2" ), "the countdown" );
                app.Container.Resolve<IVoiceService>().ResetInformant();
                Assert.False( countDown.Visible );
            }
        }

        /// <summary>
        /// Records each handled message in call order, with the compact flag written as "compact
        /// True" or "compact False".
        /// </summary>
        class Handler : IMessageHandler
        {
            public readonly List<string> Calls = new List<string>();
            public void SetTwainMode() { Calls.Add( "twain" ); }
            public void Activate() { Calls.Add( "activate" ); }
            public void Capture() { Calls.Add( "capture" ); }
            public void Shutdown() { Calls.Add( "shutdown" ); }
            public void SetCompactMode( bool isCompactMode ) { Calls.Add( "compact " + isCompactMode ); }
        }

        [Fact]
        public void ASecondStartHandsItsCommandLineToTheRunningOne()
        {
            var handler = new Handler();
            // Two containers run in one process. The first, with the recording handler, is the
            // running instance. The second, resolved after the first listens, must report itself
            // secondary.
            using ( IContainer first = Webcam( b => b.RegisterInstance( handler ).As<IMessageHandler>() ) )
            using ( IContainer second = Webcam() )
            {
                var running = first.Resolve<IQuariviaMessenger>();
                Assert.False( running.IsSecondaryInstance() );
                running.StartListening();
                var starting = second.Resolve<IQuariviaMessenger>();
                Assert.True( starting.IsSecondaryInstance() );
                // The capture and compact-window options must arrive as exactly three calls, in
                // order activate, compact True, capture. Both "-" and "/" prefixes are given here.
                starting.SendCommandLine( CommandLineParameters.Parse( new[] { "-Capture", "/window:compact" } ) );
                PumpUntil( () => handler.Calls.Count == 3, "the handed command line" );
                Assert.Equal( new[] { "activate", "compact True", "capture" }, handler.Calls );
                // Pumping stops at the fourth call, which must be shutdown, although /twain is
                // passed as well.
                starting.SendCommandLine( CommandLineParameters.Parse( new[] { "/shutdown", "/twain" } ) );
                PumpUntil( () => handler.Calls.Count == 4, "the shutdown" );
                Assert.Equal( "shutdown", handler.Calls[3] );
                running.StopListening();
            }
        }

        [Fact]
        public void CommandLineOptions()
        {
            // Options parse regardless of case and with either prefix. "other" sets nothing, and
            // an unknown window value such as "big" gives Default. ToArgs writes the set options
            // back in lowercase with "/".
            CommandLineParameters p = CommandLineParameters.Parse( new[] { "/TWAIN", "-window:normal", "other" } );
            Assert.True( p.Twain );
            Assert.False( p.Capture || p.Shutdown );
            Assert.Equal( WindowMode.Normal, p.WindowMode );
            Assert.Equal( WindowMode.Default, CommandLineParameters.Parse( new[] { "/window:big" } ).WindowMode );
            Assert.Equal( new[] { "/twain", "/window:normal" }, p.ToArgs() );
        }

        [Fact]
        public void TwainSessionFromStartToDeliveredImageToEnd()
        {
            // TwainMessenger is a shared instance. Start listens on the free port, and the two
            // handlers record the start and end events in order.
            int port = FreePort();
            var events = new List<string>();
            TwainMessenger.Instance.OnTwainStart += ( s, e ) => events.Add( "start" );
            TwainMessenger.Instance.OnTwainEnd += ( s, e ) => events.Add( "end" );
            TwainMessenger.Instance.Start( port );
            using ( var client = new TcpClient( "127.0.0.1", port ) )
            {
                NetworkStream stream = client.GetStream();
                // "START\n" is written with its exact byte count, 6, and the loop is pumped until
                // the messenger reports a session.
                stream.Write( Encoding.ASCII.GetBytes( "START\n" ), 0, 6 );
                PumpUntil( () => TwainMessenger.Instance.InSession, "the session" );
                using ( var picture = new Bitmap( 30, 20 ) )
                {
                    // Handing a 30x20 bitmap to a TWAIN capture destination while the session is
                    // open is expected to send it to the connected client.
                    new TwainCaptureDestination( new Status() ).Receive( new ProcessorContext<object> { Preview = picture } );
                }
                var reader = new BinaryReader( stream );
                string header = "";
                // Reads one char at a time up to the newline. "IMAGE " is six characters, so
                // Substring(6) is the byte count; for example "IMAGE 1234" means 1234 image bytes
                // follow, and decoding them must give 30x20.
                for ( char c; ( c = reader.ReadChar() ) != '\n'; ) { header += c; }
                Assert.StartsWith( "IMAGE ", header );
                using ( var received = new MemoryStream( reader.ReadBytes( int.Parse( header.Substring( 6 ) ) ) ) )
                using ( var image = Image.FromStream( received ) ) { Assert.Equal( new Size( 30, 20 ), image.Size ); }
                // "END\n", 4 bytes, closes the session, and the pump waits until both events are
                // recorded.
                stream.Write( Encoding.ASCII.GetBytes( "END\n" ), 0, 4 );
                PumpUntil( () => events.Count == 2, "the end of the session" );
            }
            Assert.Equal( new[] { "start", "end" }, events );
            TwainMessenger.Instance.Stop();
        }

        /// <summary>
        /// Ignores every status update.
        /// </summary>
        class Status : IStatusService
        {
            public void Update( string status ) { }
        }
    }
}
