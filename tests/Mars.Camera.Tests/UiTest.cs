/*
 * Shared base for the UI tests. A static constructor points the program's settings and camera
 * folders at a temporary folder named after the process id, and the "ui" collection keeps these
 * tests from running alongside others. Running builds the webcam container, wires the presenter to
 * the form and waits for the first live frame; its Dispose closes the form and resets both
 * settings classes. PumpUntil runs DoEvents until a condition holds. AnswerDialogs answers modal
 * dialogs from a timer that ticks inside their own loops.
 */
using System;
using Autofac;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Mars.Camera.Tests
{
    /// <summary>
    /// With parallelization disabled, the ui collection never runs at the same time as other
    /// collections, because its tests share open forms and static settings.
    /// </summary>
    [CollectionDefinition( "ui", DisableParallelization = true )]
    public class UiCollection { }

    /// <summary>Settings and the stand-in cameras' folder in a fresh temporary place; helpers that pump the UI.</summary>
    public abstract class UiTest
    {
        /// <summary>
        /// The process id in the name gives each concurrent test run its own folder.
        /// </summary>
        public static readonly string Root = Path.Combine( Path.GetTempPath(), "mars-camera-tests-" + Process.GetCurrentProcess().Id );

        /// <summary>
        /// Runs before any UiTest member or derived test instance is used, so the process-wide
        /// variables are set before any container is built.
        /// </summary>
        static UiTest()
        {
            Environment.SetEnvironmentVariable( "MARS_SETTINGS_DIR", Path.Combine( Root, "settings" ) );
            Environment.SetEnvironmentVariable( "AFORGE_STANDIN_DIR", Path.Combine( Root, "cameras" ) );
            Directory.CreateDirectory( Path.Combine( Root, "cameras" ) );
        }

        /// <summary>The webcam program as its container joins it, its window shown and the first frame on the live view.</summary>
        public class Running : IDisposable
        {
            public readonly Autofac.IContainer Container;
            public readonly Mars.quariVia.Core.UI.MainForm Form;
            public readonly Mars.quariVia.Core.UI.MainFormPresenterBase Presenter;
            public readonly Mars.quariVia.Wdm.ApplicationController Controller;
            public readonly Mars.quariVia.Core.Controls.LiveViewSurface LiveView;

            /// <summary>
            /// replace lets a test substitute registrations. With show false the form is wired but
            /// not shown, and nothing waits for a frame.
            /// </summary>
            public Running( Action<Autofac.ContainerBuilder> replace = null, bool show = true )
            {
                Container = Webcam( replace );
                Form = Autofac.ResolutionExtensions.Resolve<Mars.quariVia.Core.UI.MainForm>( Container );
                Presenter = (Mars.quariVia.Core.UI.MainFormPresenterBase)Autofac.ResolutionExtensions.Resolve<Mars.quariVia.Core.UI.IMainFormPresenter>( Container );
                Controller = Autofac.ResolutionExtensions.Resolve<Mars.quariVia.Wdm.ApplicationController>( Container );
                // SetMainForm comes before Show. The live view must be the single LiveViewSurface
                // in the main panel, and Single throws otherwise.
                Presenter.SetMainForm( Form );
                LiveView = Form.MainPanel.Controls.OfType<Mars.quariVia.Core.Controls.LiveViewSurface>().Single();
                if ( !show ) { return; }
                Form.Show();
                PumpUntil( () => LiveView.Image != null, "a frame on the live view" );
            }

            /// <summary>
            /// Looks up by visible text. First throws if the menu or item is missing.
            /// </summary>
            public ToolStripMenuItem MenuItem( string menu, string item )
            {
                var top = Form.MainMenu.Items.Cast<ToolStripItem>().First( i => i.Text == menu );
                return ( (ToolStripMenuItem)top ).DropDownItems.OfType<ToolStripMenuItem>().First( i => i.Text == item );
            }

            /// <summary>
            /// Matches either the control's name or its header text.
            /// </summary>
            public Mars.Common.Controls.CommandLink Button( string caption )
            {
                return Form.RightPanel.Controls[0].Controls.OfType<Mars.Common.Controls.CommandLink>().First( b => b.Name == caption || b.HeaderText == caption );
            }

            /// <summary>
            /// Closes the form, then disposes the container. It then resets every property of both
            /// settings classes to its declared default and saves, so the next test starts from
            /// defaults.
            /// </summary>
            public void Dispose()
            {
                Form.Close();
                Container.Dispose();
                foreach ( System.Configuration.ApplicationSettingsBase settings in new System.Configuration.ApplicationSettingsBase[] { Mars.quariVia.Core.Properties.Settings.Default, Mars.quariVia.Wdm.Properties.Settings.Default } )
                {
                    foreach ( System.Configuration.SettingsProperty property in settings.Properties )
                    {
                        // Defaults are stored as invariant strings and turned into values with the
                        // property type's TypeConverter; for example "True" becomes the bool true.
                        settings[property.Name] = System.ComponentModel.TypeDescriptor.GetConverter( property.PropertyType ).ConvertFromInvariantString( (string)property.DefaultValue );
                    }
                    settings.Save();
                }
            }
        }

        /// <summary>
        /// Exposes GetAppInfo's result as Info so Webcam can pass it to the GUI module.
        /// </summary>
        class WebcamApplication : Mars.quariVia.Wdm.Gui.Application
        {
            public Mars.quariVia.Core.ApplicationInformation Info { get { return GetAppInfo(); } }
        }

        /// <summary>The webcam program's container, with the given registrations replacing the program's.</summary>
        public static Autofac.IContainer Webcam( Action<Autofac.ContainerBuilder> replace = null )
        {
            // The core module is registered first, then the webcam GUI module, then the replace
            // callback. Autofac resolves a service to its last registration, which lets doubles
            // such as Messages win.
            var builder = new Autofac.ContainerBuilder();
            builder.RegisterModule( new Mars.quariVia.Core.CoreModule( new string[0] ) );
            builder.RegisterModule( new Mars.quariVia.Wdm.Gui.WdmGuiModule( new WebcamApplication().Info ) );
            replace?.Invoke( builder );
            return builder.Build();
        }

        /// <summary>Answers the program's messages and questions: what it said is kept, inputs come from a queue.</summary>
        public class Messages : Mars.quariVia.Core.Services.IMessagingService
        {
            /// <summary>
            /// Every kind of message goes into the single Said list in order, and both dialog kinds
            /// return true.
            /// </summary>
            public readonly System.Collections.Generic.List<string> Said = new System.Collections.Generic.List<string>();
            public readonly System.Collections.Generic.Queue<string> Inputs = new System.Collections.Generic.Queue<string>();
            public void Info( string message ) { Said.Add( message ); }
            public void Error( string message ) { Said.Add( message ); }
            public void Warn( string message ) { Said.Add( message ); }
            public bool ErrorDialog( string message ) { Said.Add( message ); return true; }
            public bool WarnDialog( string message ) { Said.Add( message ); return true; }
            /// <summary>
            /// Takes the next queued input. With an empty queue the input is null and the method
            /// returns false.
            /// </summary>
            public bool InputDialog( string title, string description, out string input )
            {
                input = Inputs.Count > 0 ? Inputs.Dequeue() : null;
                return input != null;
            }
        }

        /// <summary>Runs the message loop until the condition holds, or fails after the timeout.</summary>
        public static void PumpUntil( Func<bool> condition, string what, int seconds = 20 )
        {
            // The condition is checked before each wait, so one already true returns at once.
            // Otherwise DoEvents runs handlers and timers every 20 ms until the condition holds,
            // or until the given seconds (default 20) pass and the Assert fails naming what was
            // awaited.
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
            // answered keeps dialogs already given a result, so a dialog still visible after its
            // answer is skipped. The results are used in the order given.
            var answered = new System.Collections.Generic.HashSet<T>();
            int next = 0;
            // A WinForms timer ticks on the UI thread, also inside a modal dialog's message loop,
            // which is how it reaches dialogs shown while the test's own call is still running.
            var timer = new Timer { Interval = 100 };
            timer.Tick += ( s, e ) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault( d => d.Visible && !answered.Contains( d ) );
                if ( dialog == null ) { return; }
                answered.Add( dialog );
                // Setting DialogResult on a modal form closes it and returns that result to
                // ShowDialog. After the last result the timer stops, and later dialogs go
                // unanswered.
                dialog.DialogResult = results[next++];
                if ( next == results.Length ) { timer.Stop(); }
            };
            timer.Start();
        }
    }
}
