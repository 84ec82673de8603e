// Stand-in for AForge.Video.DirectShow: DirectShow needs Windows, so this lists two simulated
// cameras and draws their frames from a pattern and the time at the chosen size. The folder in
// AFORGE_STANDIN_DIR (default /tmp/aforge-standin) works them from outside: a file "button-N"
// presses camera N's button (N counts from 0; the file is then removed), a file "unplugged-N"
// takes camera N away until it is removed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid( "860BB310-5D01-11D0-BD3B-00A0C911CE86" );
    }

    public class FilterInfo
    {
        public FilterInfo( string name, string monikerString )
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; }
        public string MonikerString { get; }
    }

    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection( Guid category )
        {
            // Any other category gives an empty list here, whereas AForge enumerates the devices
            // registered under that category.
            if ( category != FilterCategory.VideoInputDevice ) { return; }
            AddRange( StandInCameras.All.Where( c => !StandInCameras.Unplugged( c.Index ) ).Select( c => new FilterInfo( c.Name, c.Moniker ) ) );
        }
    }

    public class VideoCapabilities
    {
        internal VideoCapabilities( int width, int height ) { FrameSize = new Size( width, height ); }
        public Size FrameSize { get; }
        /// <summary>
        /// These three values are fixed at 15 frames a second and 24 bits for every size. In
        /// AForge, each capability reports the values the driver gives for that format.
        /// </summary>
        public int AverageFrameRate { get { return 15; } }
        public int MaximumFrameRate { get { return 15; } }
        public int BitCount { get { return 24; } }
    }

    class StandInCameras
    {
        public int Index;
        public string Name;
        public VideoCapabilities[] Video;
        public VideoCapabilities[] Snapshots;
        public string Moniker { get { return "@device:standin:camera" + Index; } }

        public static readonly StandInCameras[] All =
        {
            new StandInCameras { Index = 0, Name = "Stand-in Camera A", Video = new[] { new VideoCapabilities( 640, 480 ), new VideoCapabilities( 1280, 720 ) },
                                 Snapshots = new[] { new VideoCapabilities( 1280, 960 ), new VideoCapabilities( 2048, 1536 ) } },
            new StandInCameras { Index = 1, Name = "Stand-in Camera B", Video = new[] { new VideoCapabilities( 320, 240 ), new VideoCapabilities( 640, 480 ) },
                                 Snapshots = new VideoCapabilities[0] },
        };

        public static string Folder { get { return Environment.GetEnvironmentVariable( "AFORGE_STANDIN_DIR" ) ?? Path.Combine( Path.GetTempPath(), "aforge-standin" ); } }

        public static bool Unplugged( int index ) { return File.Exists( Path.Combine( Folder, "unplugged-" + index ) ); }

        /// <summary>True once for each press of the camera's button.</summary>
        public static bool ButtonPressed( int index )
        {
            string file = Path.Combine( Folder, "button-" + index );
            if ( !File.Exists( file ) ) { return false; }
            try { File.Delete( file ); } catch ( IOException ) { }
            return true;
        }
    }

    public class VideoCaptureDevice
    {
        private readonly StandInCameras camera;
        private Thread thread;
        private volatile bool stopping;
        private volatile bool triggered;
        private int brightness;

        public VideoCaptureDevice( string deviceMoniker )
        {
            camera = StandInCameras.All.FirstOrDefault( c => c.Moniker == deviceMoniker );
            if ( camera == null ) { throw new ArgumentException( "No such video device: " + deviceMoniker ); }
            // VideoResolution starts at the first video size here. In AForge it starts as null,
            // which keeps the device's default format.
            VideoResolution = camera.Video[0];
        }

        public event NewFrameEventHandler NewFrame;
        public event NewFrameEventHandler SnapshotFrame;
        public event PlayingFinishedEventHandler PlayingFinished;

        public VideoCapabilities[] VideoCapabilities { get { return camera.Video; } }
        public VideoCapabilities[] SnapshotCapabilities { get { return camera.Snapshots; } }
        public VideoCapabilities VideoResolution { get; set; }
        public VideoCapabilities SnapshotResolution { get; set; }
        public bool ProvideSnapshots { get; set; }
        public bool IsRunning { get { return thread != null && thread.IsAlive; } }

        public void Start()
        {
            if ( IsRunning ) { return; }
            stopping = false;
            thread = new Thread( Run ) { IsBackground = true, Name = camera.Name };
            thread.Start();
        }

        public void SignalToStop() { stopping = true; }

        public void WaitForStop()
        {
            if ( thread != null && thread != Thread.CurrentThread ) { thread.Join(); }
            thread = null;
        }

        /// <summary>Asks for a snapshot, as the camera's button would.</summary>
        public void SimulateTrigger() { triggered = true; }

        private void Run()
        {
            DateTime started = DateTime.Now;
            while ( !stopping )
            {
                if ( StandInCameras.Unplugged( camera.Index ) )
                {
                    PlayingFinished?.Invoke( this, ReasonToFinishPlaying.DeviceLost );
                    return;
                }
                double seconds = ( DateTime.Now - started ).TotalSeconds;
                using ( Bitmap frame = Draw( VideoResolution.FrameSize, seconds ) ) { NewFrame?.Invoke( this, new NewFrameEventArgs( frame ) ); }
                if ( StandInCameras.ButtonPressed( camera.Index ) ) { triggered = true; }
                if ( triggered && ProvideSnapshots && SnapshotResolution != null )
                {
                    triggered = false;
                    using ( Bitmap snapshot = Draw( SnapshotResolution.FrameSize, seconds ) ) { SnapshotFrame?.Invoke( this, new NewFrameEventArgs( snapshot ) ); }
                }
                triggered = false;
                Thread.Sleep( 66 );
            }
            PlayingFinished?.Invoke( this, ReasonToFinishPlaying.StoppedByUser );
        }

        /// <summary>libgdiplus's text drawing is not safe on several threads at once: the cameras draw one at a time.</summary>
        private static readonly object drawing = new object();

        /// <summary>Colour bars, a ball going round and the time, scaled to the frame size.</summary>
        private Bitmap Draw( Size size, double seconds )
        {
            var frame = new Bitmap( size.Width, size.Height );
            lock ( drawing )
            using ( Graphics g = Graphics.FromImage( frame ) )
            {
                Color[] bars = { Color.White, Color.Yellow, Color.Cyan, Color.Lime, Color.Magenta, Color.Red, Color.Blue };
                for ( int i = 0; i < bars.Length; i++ )
                {
                    using ( var brush = new SolidBrush( Adjust( bars[i] ) ) ) { g.FillRectangle( brush, size.Width * i / bars.Length, 0, size.Width / bars.Length + 1, size.Height ); }
                }
                g.SmoothingMode = SmoothingMode.AntiAlias;
                int r = size.Height / 8;
                float x = (float)( size.Width / 2 + Math.Cos( seconds ) * size.Width / 3 ), y = (float)( size.Height / 2 + Math.Sin( seconds ) * size.Height / 3 );
                g.FillEllipse( Brushes.Black, x - r, y - r, 2 * r, 2 * r );
                using ( var font = new Font( FontFamily.GenericSansSerif, Math.Max( 8, size.Height / 16 ) ) )
                {
                    g.DrawString( camera.Name + "  " + DateTime.Now.ToString( "HH:mm:ss.f" ), font, Brushes.Black, 8, size.Height - font.Height - 8 );
                }
            }
            return frame;
        }

        private Color Adjust( Color color )
        {
            Func<int, int> level = c => Math.Max( 0, Math.Min( 255, c + brightness ) );
            return Color.FromArgb( level( color.R ), level( color.G ), level( color.B ) );
        }

        /// <summary>The camera's property dialog: in place of the driver's, its brightness.</summary>
        public void DisplayPropertyPage( IntPtr parentWindow )
        {
            using ( var form = new Form { Text = camera.Name + " Properties", ClientSize = new Size( 300, 110 ), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent } )
            {
                var label = new Label { Text = "Brightness", Location = new Point( 10, 12 ), AutoSize = true };
                var slider = new TrackBar { Minimum = -100, Maximum = 100, Value = brightness, Location = new Point( 90, 5 ), Width = 200, TickFrequency = 20 };
                slider.ValueChanged += ( s, e ) => brightness = slider.Value;
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point( 210, 70 ) };
                form.Controls.AddRange( new Control[] { label, slider, ok } );
                form.AcceptButton = ok;
                form.ShowDialog( Control.FromHandle( parentWindow ) );
            }
        }
    }
}
