/*
 * Holds three small services. The about box shows the name, version and demo state; the help
 * service shows a local text file and sends error reports. The updater fetches the newest version
 * string and compares it with the running version, showing errors and "no update" messages only
 * when the user asked for the check.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using Mars.Common;
using Mars.Common.Classes;
using Mars.Common.Core;
using Mars.Common.Tools;
using Mars.Guardant.Services;

namespace Mars.quariVia.Core.Services
{
    class AboutService : IAboutService
    {
        private readonly IMessagingService messaging;

        public AboutService( IMessagingService messaging )
        {
            this.messaging = messaging;
        }

        public void Show()
        {
            // The demo line is added only while the program runs in demo mode.
            messaging.Info( AppInfo.ProductName + Environment.NewLine + "Version " + AppInfo.Version + ( ProtectionStatus.DemoMode ? Environment.NewLine + TxtRes.DemoMode : "" ) );
        }
    }

    /// <summary>The help text shipped beside the program (help.txt), and error reports to the report receiver.</summary>
    class HelpService : IHelpService
    {
        private readonly IMessagingService messaging;

        public HelpService( IMessagingService messaging )
        {
            this.messaging = messaging;
        }

        public static string HelpFile { get { return Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "help.txt" ); } }

        public void ShowHelpContent()
        {
            using ( var form = new Form { Text = AppInfo.ProductName + " - Help", ClientSize = new Size( 560, 420 ), StartPosition = FormStartPosition.CenterParent } )
            {
                // The file is read each time help is opened; bare "\n" breaks are turned into
                // Environment.NewLine, because a multiline TextBox breaks lines only at CRLF.
                form.Controls.Add( new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = File.ReadAllText( HelpFile ).Replace( "\n", Environment.NewLine ) } );
                form.ShowDialog();
            }
        }

        public ErrorReport CreateErrorReport()
        {
            // A fresh report is created for every call.
            return ErrorReport.Create();
        }

        public void SendErrorReport()
        {
            // The result of Send alone picks the message shown.
            if ( CreateErrorReport().Send( CommonSettings.Default.ErrorReportUrl ) ) { messaging.Info( "The error report was sent." ); }
            else { messaging.Error( "The error report could not be sent." ); }
        }
    }

    /// <summary>
    /// Asks the update server for the newest version (a version file) and tells whether it is newer.
    /// The check at start (checkDate) runs only once the interval since the last check has passed.
    /// </summary>
    class UpdaterService : IUpdaterService
    {
        private readonly IMessagingService messaging;

        public UpdaterService( IMessagingService messaging )
        {
            this.messaging = messaging;
        }

        public static bool IsDue( DateTime lastCheck, int intervalDays, DateTime now )
        {
            // With the last check 10 days ago and an interval of 7, 10 ≥ 7 makes a check due; an
            // interval of 0 makes every check due.
            return now - lastCheck >= TimeSpan.FromDays( intervalDays );
        }

        public static bool IsNewer( string offered, string current )
        {
            Version offeredVersion, currentVersion;
            // Versions compare part by part, so "1.10" counts as newer than "1.9"; if either
            // string does not parse, the result is false.
            return Version.TryParse( offered.Trim(), out offeredVersion ) && Version.TryParse( current, out currentVersion ) && offeredVersion > currentVersion;
        }

        public void CheckUpdate( bool checkDate )
        {
            CommonSettings settings = CommonSettings.Default;
            // A start-up check made before the interval has passed is skipped without any message.
            if ( checkDate && !IsDue( settings.LastUpdateCheck, settings.UpdateCheckIntervalDays, DateTime.Now ) ) { return; }
            string offered;
            try
            {
                // The five-second timeout keeps a start-up check from waiting long on an
                // unreachable server.
                using ( var client = new HttpClient { Timeout = TimeSpan.FromSeconds( 5 ) } )
                {
                    // Result blocks until the download finishes and wraps any failure, a timeout
                    // included, in an AggregateException.
                    offered = client.GetStringAsync( settings.UpdateUrl ).Result.Trim();
                }
            }
            catch ( AggregateException )
            {
                // The failure is reported only for a check the user asked for; a start-up check
                // fails silently.
                if ( !checkDate ) { messaging.Error( "The update server could not be reached." ); }
                return;
            }
            // The time is recorded only after a successful fetch, so a failed start-up check runs
            // again at the next start.
            settings.LastUpdateCheck = DateTime.Now;
            settings.Save();
            // A newer version is always announced; "up to date" is shown only for a check the user
            // asked for.
            if ( IsNewer( offered, AppInfo.Version ) ) { messaging.Info( "Version " + offered + " is available." ); }
            else if ( !checkDate ) { messaging.Info( "You have the newest version." ); }
        }
    }
}
