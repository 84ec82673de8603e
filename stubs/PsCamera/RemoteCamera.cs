// Stand-in for the PS still camera and its remote-control SDK: one simulated camera with the
// SDK's parameter lists, a zoom, a viewfinder stream, a shutter that writes a JPEG, auto exposure
// and focus, and a battery that runs down. In the folder PS_STANDIN_DIR (default
// /tmp/ps-standin) a file "set-Parameter" holding a value changes that parameter as if on the
// camera itself; a file "unplugged" takes the camera away.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;

namespace PsSdk
{
    public class RemoteCamera : IDisposable
    {
        public const string Name = "PS Stand-in Camera";

        private static readonly Dictionary<string, string[]> lists = new Dictionary<string, string[]>
        {
            { "Resolution", new[] { "640x480", "1024x768", "1600x1200", "2048x1536" } },
            { "ImageQuality", new[] { "Normal", "Fine", "Superfine" } },
            { "WhiteBalance", new[] { "Auto", "Daylight", "Cloudy", "Tungsten", "Fluorescent", "Fluorescent H", "Custom" } },
            { "FlashMode", new[] { "Off", "Auto", "On" } },
            { "RedEyeLamp", new[] { "Off", "On" } },
        };

        private readonly Dictionary<string, string> values = new Dictionary<string, string>
        {
            { "Resolution", "1600x1200" }, { "ImageQuality", "Fine" }, { "WhiteBalance", "Auto" }, { "FlashMode", "Off" }, { "RedEyeLamp", "Off" }
        };

        private readonly DateTime connected = DateTime.Now;
        private Thread viewfinder;
        private volatile bool viewing;
        private int zoom;

        public static string Folder { get { return Environment.GetEnvironmentVariable( "PS_STANDIN_DIR" ) ?? Path.Combine( Path.GetTempPath(), "ps-standin" ); } }

        public static string[] Connected()
        {
            return File.Exists( Path.Combine( Folder, "unplugged" ) ) ? new string[0] : new[] { Name };
        }

        /// <summary>A parameter changed on the camera itself; its name.</summary>
        public event Action<string> Changed = name => { };
        public event Action<Bitmap> ViewfinderFrame = frame => { };

        public int MaxZoom { get { return 12; } }

        public int Zoom
        {
            get { return zoom; }
            set { zoom = Math.Max( 0, Math.Min( MaxZoom, value ) ); }
        }

        /// <summary>Percent: full at connection, one percent less each minute.</summary>
        public int BatteryLevel { get { return Math.Max( 0, 100 - (int)( DateTime.Now - connected ).TotalMinutes ); } }

        public string[] Values( string parameter ) { return lists[parameter]; }

        public string Get( string parameter ) { return values[parameter]; }

        public void Set( string parameter, string value )
        {
            if ( !lists[parameter].Contains( value ) ) { throw new ArgumentException( value + " is no " + parameter ); }
            if ( parameter == "ImageQuality" && value == "Superfine" && Array.IndexOf( lists["Resolution"], values["Resolution"] ) < 2 )
            {
                throw new InvalidOperationException( "Superfine needs a resolution of 1600x1200 or more" );
            }
            values[parameter] = value;
        }

        /// <summary>Measures the light and focuses; it takes a moment.</summary>
        public void AutoExposureFocus()
        {
            Thread.Sleep( 300 );
        }

        public void StartViewfinder()
        {
            viewing = true;
            viewfinder = new Thread( () =>
            {
                while ( viewing )
                {
                    CheckChangesOnCamera();
                    using ( Bitmap frame = Draw( new Size( 320, 240 ) ) ) { ViewfinderFrame( frame ); }
                    Thread.Sleep( 100 );
                }
            } ) { IsBackground = true, Name = Name };
            viewfinder.Start();
        }

        public void StopViewfinder()
        {
            viewing = false;
            if ( viewfinder != null && viewfinder != Thread.CurrentThread ) { viewfinder.Join(); }
        }

        /// <summary>Takes a picture at the chosen resolution and quality and writes it as a JPEG.</summary>
        public void Release( string jpegFile )
        {
            string[] size = values["Resolution"].Split( 'x' );
            long quality = values["ImageQuality"] == "Superfine" ? 95 : values["ImageQuality"] == "Fine" ? 85 : 70;
            using ( Bitmap picture = Draw( new Size( int.Parse( size[0] ), int.Parse( size[1] ) ) ) )
            using ( var parameters = new EncoderParameters( 1 ) )
            {
                parameters.Param[0] = new EncoderParameter( Encoder.Quality, quality );
                picture.Save( jpegFile, ImageCodecInfo.GetImageEncoders().First( c => c.FormatID == ImageFormat.Jpeg.Guid ), parameters );
            }
        }

        private void CheckChangesOnCamera()
        {
            foreach ( string parameter in lists.Keys )
            {
                string file = Path.Combine( Folder, "set-" + parameter );
                if ( !File.Exists( file ) ) { continue; }
                string value = File.ReadAllText( file ).Trim();
                File.Delete( file );
                if ( lists[parameter].Contains( value ) )
                {
                    values[parameter] = value;
                    Changed( parameter );
                }
            }
        }

        /// <summary>A scene of rings around a centre, magnified by the zoom, tinted by the white balance.</summary>
        private Bitmap Draw( Size size )
        {
            var picture = new Bitmap( size.Width, size.Height );
            int tint = Array.IndexOf( lists["WhiteBalance"], values["WhiteBalance"] ) * 12;
            using ( Graphics g = Graphics.FromImage( picture ) )
            {
                g.Clear( Color.FromArgb( 200, 200 - tint / 2, 160 + tint ) );
                float scale = 1 + zoom * 0.25f, step = size.Height / 10f * scale;
                for ( int i = 10; i > 0; i-- )
                {
                    float r = i * step;
                    using ( var brush = new SolidBrush( i % 2 == 0 ? Color.DarkSlateBlue : Color.Orange ) ) { g.FillEllipse( brush, size.Width / 2 - r, size.Height / 2 - r, 2 * r, 2 * r ); }
                }
                using ( var font = new Font( FontFamily.GenericSansSerif, Math.Max( 8, size.Height / 20 ) ) )
                {
                    g.DrawString( Name + "  " + DateTime.Now.ToString( "HH:mm:ss.f" ), font, Brushes.White, 6, size.Height - font.Height - 6 );
                }
            }
            return picture;
        }

        public void Dispose()
        {
            StopViewfinder();
        }
    }
}
