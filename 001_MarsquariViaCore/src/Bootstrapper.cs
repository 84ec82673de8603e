using System;
using System.Windows.Forms;
using Mars.Common.Handlers;
using Mars.Guardant.Services;
using Mars.quariVia.Core.CommandLine;
using Mars.quariVia.Core.Messaging;
using Mars.quariVia.Core.Messaging.Twain;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.Protection;
using Mars.quariVia.Core.UI;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// Starts a camera program: a second start hands its command line to the running one and ends;
    /// otherwise the licence is checked (without one the demo notice decides), the main window is
    /// built, the command line applied, and the messages of later starts are listened for.
    /// </summary>
    public class Bootstrapper
    {
        private readonly IQuariviaMessenger messenger;
        private readonly ICommandLineService commandLine;
        private readonly IGuardantLicense license;
        private readonly ApplicationInformation appInfo;
        private readonly Lazy<MainForm> mainForm;
        private readonly IMainFormPresenter presenter;
        private readonly IMessageHandler messageHandler;
        private readonly Func<FatalErrorDialog> fatalErrorDialog;

        public Bootstrapper( IQuariviaMessenger messenger, ICommandLineService commandLine, IGuardantLicense license, ApplicationInformation appInfo,
            Lazy<MainForm> mainForm, IMainFormPresenter presenter, IMessageHandler messageHandler, Func<FatalErrorDialog> fatalErrorDialog )
        {
            this.messenger = messenger;
            this.commandLine = commandLine;
            this.license = license;
            this.appInfo = appInfo;
            this.mainForm = mainForm;
            this.presenter = presenter;
            this.messageHandler = messageHandler;
            this.fatalErrorDialog = fatalErrorDialog;
        }

        public void Run()
        {
            CommandLineParameters parameters = commandLine.Parameters;
            if ( messenger.IsSecondaryInstance() )
            {
                messenger.SendCommandLine( parameters );
                return;
            }
            if ( parameters.Shutdown ) { return; }
            Application.EnableVisualStyles();
            UnhandledErrors.Handle( ShowFatalError );
            if ( !CheckLicense() ) { return; }
            MainForm form = mainForm.Value;
            presenter.SetMainForm( form );
            // The current profile is announced at start as after a selection, so its name shows.
            string profile = Settings.Default.Profile;
            if ( !string.IsNullOrEmpty( profile ) ) { foreach ( var module in appInfo.ModulesSettings ) { module.ProfileChangedCallback( profile ); } }
            form.Shown += ( s, e ) => new CommandLineMessageHandler( messageHandler ).Handle( new CommandLineMessage( parameters ) );
            TwainMessenger.Instance.Start( Settings.Default.TwainPort );
            messenger.StartListening();
            Application.Run( form );
            messenger.StopListening();
            TwainMessenger.Instance.Stop();
        }

        /// <summary>
        /// Without a licence the demo notice asks: Retry checks again, Continue goes on in demo
        /// mode, Close ends the program.
        /// </summary>
        public bool CheckLicense()
        {
            while ( !license.GetLicense( appInfo.AppCode ) )
            {
                using ( var demo = new WinFormDemoMode() )
                {
                    DialogResult answer = demo.ShowDialog();
                    if ( answer == DialogResult.Retry ) { continue; }
                    if ( answer != DialogResult.OK ) { return false; }
                    ProtectionStatus.DemoMode = true;
                    return true;
                }
            }
            return true;
        }

        private void ShowFatalError( Exception error )
        {
            using ( FatalErrorDialog dialog = fatalErrorDialog() ) { dialog.ShowError( error ); }
        }
    }
}
