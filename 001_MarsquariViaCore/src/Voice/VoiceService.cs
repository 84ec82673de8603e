/*
 * Adds the informant module: its three user settings, their registration as the Voice module's
 * Config settings for the options dialog, and a yellow-on-black label over the live view.
 * RunInformant shows the prompt in the label and counts the seconds down in it, using a WinForms
 * timer that ticks each second on the UI thread; ResetInformant stops the timer and hides the
 * label. Start must be called before RunInformant does anything, and AddCountDownControl must
 * place the label before it can be seen.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using Mars.Common.Profiles;
using Mars.quariVia.Core.Services;

namespace Mars.quariVia.Voice
{
    class VoiceSettingsProvider : CoreSettingsProvider
    {
        public VoiceSettingsProvider() : base( VoiceModuleAppSettings.ModuleName ) { }
    }

    /// <summary>The informant's prompt and how many seconds it counts down before a capture (0 for none).</summary>
    [SettingsProvider( typeof( VoiceSettingsProvider ) )]
    public sealed class VoiceSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so its settings can be read and written from several
        /// threads.
        /// </summary>
        private static readonly VoiceSettings defaultInstance = (VoiceSettings)Synchronized( new VoiceSettings() );

        public static VoiceSettings Default { get { return defaultInstance; } }

        [UserScopedSetting, DefaultSettingValue( "True" )]
        public bool InformantEnabled { get { return (bool)this["InformantEnabled"]; } set { this["InformantEnabled"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "Look at the camera, please" )]
        public string Prompt { get { return (string)this["Prompt"]; } set { this["Prompt"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "3" )]
        public int CountdownSeconds { get { return (int)this["CountdownSeconds"]; } set { this["CountdownSeconds"] = value; } }
    }

    public class VoiceModuleAppSettings : ModuleAppSettings
    {
        public const string ModuleName = "Voice";

        public VoiceModuleAppSettings()
        {
            // Registering these names lets this module's options page list exactly these three
            // settings.
            AddConfigSettings( PropertiesFor<VoiceSettings>().Property( _ => _.InformantEnabled ).Property( _ => _.Prompt ).Property( _ => _.CountdownSeconds ).GetNames(), SettingsType.Config );
        }

        public override string ModuleId { get { return ModuleName; } }
        public override ApplicationSettingsBase ModuleSettings { get { return VoiceSettings.Default; } }
    }

    /// <summary>
    /// The informant: over the live view it shows the prompt and counts the seconds down while a
    /// capture runs; the capture's end takes it away.
    /// </summary>
    class VoiceService : IVoiceService
    {
        private readonly Label countDown = new Label { AutoSize = true, Font = new Font( FontFamily.GenericSansSerif, 18, FontStyle.Bold ), ForeColor = Color.Yellow, BackColor = Color.Black, Visible = false };
        private readonly Timer timer = new Timer { Interval = 1000 };
        private int secondsLeft;
        private bool started;

        public VoiceService()
        {
            timer.Tick += ( s, e ) => Tick();
        }

        public void AddCountDownControl( Control parent, Control anchorControl )
        {
            parent.Controls.Add( countDown );
            countDown.Location = anchorControl.Location + new Size( 10, 10 );
            countDown.BringToFront();
        }

        public void Start()
        {
            started = true;
        }

        public void RunInformant()
        {
            VoiceSettings settings = VoiceSettings.Default;
            // Before Start, or with the informant switched off, a capture shows nothing.
            if ( !started || !settings.InformantEnabled ) { return; }
            secondsLeft = settings.CountdownSeconds;
            ShowCountDown();
            countDown.Visible = true;
            countDown.BringToFront();
            // With 3 seconds the text runs "prompt  3", "  2", "  1", then the prompt alone; with
            // zero or a negative value the prompt shows without a countdown.
            if ( secondsLeft > 0 ) { timer.Start(); }
        }

        private void Tick()
        {
            secondsLeft--;
            // The timer stops at zero, but the label stays up with the bare prompt until
            // ResetInformant.
            if ( secondsLeft <= 0 ) { timer.Stop(); }
            ShowCountDown();
        }

        /// <summary>The prompt, and the seconds left while there are any.</summary>
        private void ShowCountDown()
        {
            countDown.Text = VoiceSettings.Default.Prompt + ( secondsLeft > 0 ? "  " + secondsLeft : "" );
        }

        public void ResetInformant()
        {
            timer.Stop();
            countDown.Visible = false;
        }
    }
}
