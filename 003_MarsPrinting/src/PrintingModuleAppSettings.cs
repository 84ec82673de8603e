/*
 * Registers the printing module's settings with the shared profile system and turns its profile
 * callbacks into static events. The constructor sorts Settings properties into Config entries (the
 * printing options) and User entries (the preview window's state and placement). ModuleSettings
 * exposes Settings.Default, the same instance ImagePrinter reads, so profile changes reach
 * printing directly.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

using Mars.Common.Profiles;
using Mars.Common.Tools;

namespace Mars.Printing
{
    public class PrintingModuleAppSettings : ModuleAppSettings
    {
        public const string PrintingModuleId = "Printing";

        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers does not
        /// throw.
        /// </summary>
        public static event EventHandler<EventArgs<string>> ProfileChanged = (s, e) => { };
        public static event EventHandler<EventArgs<string>> ProfileUpdated = (s, e) => { };
        public static event EventHandler ProfileSaving = (s, e) => { };
        public static event EventHandler LatestProfileModified = (s, e) => { };

        public PrintingModuleAppSettings()
        {
            string[] configSettings = PropertiesFor<Settings>()
                .Property(_ => _.PrintingEnabled)
                .Property(_ => _.ShowPreview)
                .Property(_ => _.Landscape)
                .Property(_ => _.Copies)
                .Property(_ => _.PrinterName)
                .GetNames();
            AddConfigSettings(configSettings, SettingsType.Config);

            string[] userSettings = PropertiesFor<Settings>()
                .Property(_ => _.PreviewFormWindowState)
                .Property(_ => _.PreviewFormLocation)
                .Property(_ => _.PreviewFormSize)
                .GetNames();
            AddConfigSettings(userSettings, SettingsType.User);
        }

        public override string ModuleId { get { return PrintingModuleId; } }
        public override ApplicationSettingsBase ModuleSettings { get { return Settings.Default; } }
        /// <summary>
        /// Each callback raises its event with this instance as sender; the profile callbacks pass
        /// the profile name in EventArgs.Data.
        /// </summary>
        public override Action<string> ProfileChangedCallback { get { return name => ProfileChanged(this, new EventArgs<string> { Data = name }); } }
        public override Action<string> ProfileUpdatedCallback { get { return name => ProfileUpdated(this, new EventArgs<string> { Data = name }); } }

        public override Action ProfileSavingCallback
        {
            get { return () => ProfileSaving(this, System.EventArgs.Empty); }
        }

        public override Action LatestProfileModifiedCallback
        {
            get { return () => LatestProfileModified(this, System.EventArgs.Empty); }
        }
    }
}
