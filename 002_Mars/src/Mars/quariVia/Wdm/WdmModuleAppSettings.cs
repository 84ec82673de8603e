/*
 * Registers the webcam module with the profile code: its id, its settings object and the four
 * settings it handles as config.
 */
using System;
using System.Configuration;
using Mars.Common.Profiles;
using Mars.quariVia.Wdm.Properties;

namespace Mars.quariVia.Wdm
{
    public class WdmModuleAppSettings : ModuleAppSettings
    {
        public const string WdmModuleId = "Wdm";

        public WdmModuleAppSettings()
        {
            // Each Property call adds one setting name, so a new Settings property needs its own
            // call here to be registered.
            AddConfigSettings( PropertiesFor<Settings>().Property( _ => _.UseNativeCameraFormatDialog ).Property( _ => _.UseVideoForCapture )
                .Property( _ => _.VideoResolution ).Property( _ => _.SnapshotResolution ).GetNames(), SettingsType.Config );
        }

        public override string ModuleId { get { return WdmModuleId; } }
        public override ApplicationSettingsBase ModuleSettings { get { return Settings.Default; } }
    }
}
