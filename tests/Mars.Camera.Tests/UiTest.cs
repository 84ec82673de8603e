using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Mars.Camera.Tests
{
    [CollectionDefinition( "ui", DisableParallelization = true )]
    public class UiCollection { }

    /// <summary>Settings and the stand-in cameras' folder in a fresh temporary place; helpers that pump the UI.</summary>
    public abstract class UiTest
    {
        public static readonly string Root = Path.Combine( Path.GetTempPath(), "mars-camera-tests-" + Process.GetCurrentProcess().Id );

        static UiTest()
        {
            Environment.SetEnvironmentVariable( "MARS_SETTINGS_DIR", Path.Combine( Root, "settings" ) );
            Environment.SetEnvironmentVariable( "AFORGE_STANDIN_DIR", Path.Combine( Root, "cameras" ) );
            Directory.CreateDirectory( Path.Combine( Root, "cameras" ) );
        }

        /// <summary>Runs the message loop until the condition holds, or fails after the timeout.</summary>
        public static void PumpUntil( Func<bool> condition, string what, int seconds = 20 )
        {
            var watch = Stopwatch.StartNew();
            while ( !condition() )
            {
                Assert.True( watch.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what );
                Application.DoEvents();
                System.Threading.Thread.Sleep( 20 );
            }
        }

        /// <summary>Answers the next modal dialogs of type T, each once it shows, with the given results in turn.</summary>
        public static void AnswerDialogs<T>( params DialogResult[] results ) where T : Form
        {
            var answered = new System.Collections.Generic.HashSet<T>();
            int next = 0;
            var timer = new Timer { Interval = 100 };
            timer.Tick += ( s, e ) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault( d => d.Visible && !answered.Contains( d ) );
                if ( dialog == null ) { return; }
                answered.Add( dialog );
                dialog.DialogResult = results[next++];
                if ( next == results.Length ) { timer.Stop(); }
            };
            timer.Start();
        }
    }
}
