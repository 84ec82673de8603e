/*
 * Owns at most one camera settings form, creating it on Show and forgetting it when it closes, and
 * reports each open and close through FormVisible. The lock state is kept here so a newly created
 * form starts with it. The controller and the command handler are resolved lazily, on the first
 * Show or hotkey.
 */
using System;
using System.Drawing;
using System.Reactive.Subjects;
using System.Windows.Forms;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Services;
using Mars.quariVia.Core.UI;

namespace Mars.quariVia.Ps
{
    /// <summary>What the camera settings form offers its owner.</summary>
    public interface ICameraSettingsForm
    {
        void SetCamera( Camera.AbstractCamera camera );
        void SetLocked( bool locked );
        event KeyEventHandler CmdKey;
        event FormClosedEventHandler FormClosed;
        Point Location { get; set; }
        bool Visible { get; set; }
        void Show();
        void Close();
    }

    /// <summary>
    /// Shows the camera settings form for the connected camera, hides and shows it with the main
    /// window, and hands the main window's hotkeys pressed in it to the command handler.
    /// </summary>
    class CameraSettingsUI : ICameraSettingsUI
    {
        private readonly Func<ICameraSettingsForm> formFactory;
        private readonly Lazy<ApplicationController> controller;
        private readonly Lazy<IQuariViaCommandsHandler> commands;
        /// <summary>
        /// A plain Subject, so subscribers see only changes made after they subscribe, not the
        /// current state.
        /// </summary>
        private readonly Subject<bool> formVisible = new Subject<bool>();
        private ICameraSettingsForm form;
        private bool locked;

        public CameraSettingsUI( Func<ICameraSettingsForm> formFactory, Lazy<ApplicationController> controller, Lazy<IQuariViaCommandsHandler> commands )
        {
            this.formFactory = formFactory;
            this.controller = controller;
            this.commands = commands;
        }

        public IObservable<bool> FormVisible { get { return formVisible; } }

        public void Show()
        {
            if ( form == null )
            {
                form = formFactory();
                form.CmdKey += OnCmdKey;
                form.FormClosed += ( s, e ) =>
                {
                    // Dropping the reference makes the next Show build a fresh form, and makes
                    // Close, SetLocked and SetVisible do nothing until then.
                    form = null;
                    formVisible.OnNext( false );
                };
            }
            // Runs on every Show, so a reopened form binds to whichever camera is current at that
            // moment.
            form.SetCamera( controller.Value.CurrentCamera );
            form.SetLocked( locked );
            form.Show();
            formVisible.OnNext( true );
        }

        public void Close()
        {
            form?.Close();
        }

        public void SetLocked( bool locked )
        {
            this.locked = locked;
            form?.SetLocked( locked );
        }

        public void SetVisible( bool visible )
        {
            if ( form != null ) { form.Visible = visible; }
        }

        private void OnCmdKey( object sender, KeyEventArgs e )
        {
            IQuariViaCommandsHandler handler = commands.Value;
            // KeyData includes modifiers, so only the bare keys match and Shift+F5 falls to
            // default; unlisted keys return without Handled so the form processes them itself.
            switch ( e.KeyData )
            {
                case Keys.F2: handler.UpdateAeAf(); break;
                case Keys.F3: handler.ToggleCameraSettings(); break;
                case Keys.F4: handler.CaptureToTwain(); break;
                case Keys.F5: handler.CaptureToFile(); break;
                case Keys.F6: handler.CaptureToClipboard(); break;
                default: return;
            }
            e.Handled = true;
        }
    }
}
