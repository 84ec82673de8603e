/*
 * Declares the webcam module's user settings and binds them, through WdmSettingsProvider, to
 * CoreSettingsProvider under the Wdm module id. ApplicationController reads the capture flag and
 * both resolutions when it opens a device, and the format dialog writes the resolutions back and
 * saves them.
 */
using System;
using System.Configuration;
using System.Drawing;

namespace Mars.quariVia.Wdm.Properties
{
    class WdmSettingsProvider : Mars.Common.Profiles.CoreSettingsProvider
    {
        public WdmSettingsProvider() : base( WdmModuleAppSettings.WdmModuleId ) { }
    }

    /// <summary>The webcam module's settings: which format dialog opens, whether captures take a video frame, and the chosen resolutions.</summary>
    [SettingsProvider( typeof( WdmSettingsProvider ) )]
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// This is the one shared instance, marked synchronized; all reads and writes go through
        /// Default.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized( new Settings() );

        public static Settings Default { get { return defaultInstance; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool UseNativeCameraFormatDialog { get { return (bool)this["UseNativeCameraFormatDialog"]; } set { this["UseNativeCameraFormatDialog"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool UseVideoForCapture { get { return (bool)this["UseVideoForCapture"]; } set { this["UseVideoForCapture"] = value; } }

        /// <summary>
        /// The default 0, 0 matches no device capability, so the device's first listed video
        /// resolution is used until another size is saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "0, 0" )]
        public Size VideoResolution { get { return (Size)this["VideoResolution"]; } set { this["VideoResolution"] = value; } }

        /// <summary>
        /// Snapshots use the same fallback: with 0, 0 the first snapshot capability is taken.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "0, 0" )]
        public Size SnapshotResolution { get { return (Size)this["SnapshotResolution"]; } set { this["SnapshotResolution"] = value; } }
    }
}
