/*
 * Defines the camera core's settings as one shared ApplicationSettingsBase instance that stores
 * its values through a provider bound to the core module's id. Each property reads and writes the
 * base indexer under its own name, so a property name and its key must stay the same. Defaults are
 * given as strings and converted to each property's type, and every setting is user-scoped, so all
 * of them can be changed and saved.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace Mars.quariVia.Core.Properties
{
    /// <summary>
    /// Passes the core module's id to the shared provider, so these settings are stored under that
    /// module.
    /// </summary>
    class CoreSettingsProvider : Mars.Common.Profiles.CoreSettingsProvider
    {
        public CoreSettingsProvider() : base( CoreModuleAppSettings.CoreModuleId ) { }
    }

    /// <summary>
    /// The camera core's settings. CaptureFolder empty means the user's Pictures folder; Rotation
    /// counts quarter turns to the right; AdminPassword keeps a hash, empty for none; the two
    /// ports on 127.0.0.1 are the single-instance messenger's (plus the program's code) and the
    /// TWAIN channel's.
    /// </summary>
    [SettingsProvider( typeof( CoreSettingsProvider ) )]
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks the single shared instance so that reading and writing its values
        /// take a lock.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized( new Settings() );

        /// <summary>
        /// Every user of the core settings goes through this one instance.
        /// </summary>
        public static Settings Default { get { return defaultInstance; } }

        [UserScopedSetting, DefaultSettingValue( "" )]
        public string CameraName { get { return (string)this["CameraName"]; } set { this["CameraName"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool CameraSettingsVisible { get { return (bool)this["CameraSettingsVisible"]; } set { this["CameraSettingsVisible"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool CloseOnCapture { get { return (bool)this["CloseOnCapture"]; } set { this["CloseOnCapture"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool CompactMode { get { return (bool)this["CompactMode"]; } set { this["CompactMode"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool HideToTray { get { return (bool)this["HideToTray"]; } set { this["HideToTray"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool TouchscreenInterface { get { return (bool)this["TouchscreenInterface"]; } set { this["TouchscreenInterface"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "True" )]
        public bool ShowCaptureToTwainButton { get { return (bool)this["ShowCaptureToTwainButton"]; } set { this["ShowCaptureToTwainButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "True" )]
        public bool ShowCaptureToFileButton { get { return (bool)this["ShowCaptureToFileButton"]; } set { this["ShowCaptureToFileButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "True" )]
        public bool ShowCaptureToClipboardButton { get { return (bool)this["ShowCaptureToClipboardButton"]; } set { this["ShowCaptureToClipboardButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "True" )]
        public bool ShowCameraSettingsButton { get { return (bool)this["ShowCameraSettingsButton"]; } set { this["ShowCameraSettingsButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "True" )]
        public bool ShowProfileButton { get { return (bool)this["ShowProfileButton"]; } set { this["ShowProfileButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "True" )]
        public bool ShowCloseButton { get { return (bool)this["ShowCloseButton"]; } set { this["ShowCloseButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool EnableImageProcessing { get { return (bool)this["EnableImageProcessing"]; } set { this["EnableImageProcessing"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool EnableFaceDetection { get { return (bool)this["EnableFaceDetection"]; } set { this["EnableFaceDetection"] = value; } }

        /// <summary>
        /// Stored as a plain number, starting at 0.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "0" )]
        public int ProcessingWindowMode { get { return (int)this["ProcessingWindowMode"]; } set { this["ProcessingWindowMode"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "" )]
        public string CaptureFolder { get { return (string)this["CaptureFolder"]; } set { this["CaptureFolder"] = value; } }

        /// <summary>
        /// Stored as a plain number, starting at 0, which is no turn.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "0" )]
        public int Rotation { get { return (int)this["Rotation"]; } set { this["Rotation"] = value; } }

        /// <summary>
        /// Empty means no profile is current; the profiles service treats an empty or null value
        /// that way.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "" )]
        public string Profile { get { return (string)this["Profile"]; } set { this["Profile"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "" )]
        public string AdminPassword { get { return (string)this["AdminPassword"]; } set { this["AdminPassword"] = value; } }

        /// <summary>
        /// Both locking switches start off.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool LockedMode { get { return (bool)this["LockedMode"]; } set { this["LockedMode"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool LockOnExit { get { return (bool)this["LockOnExit"]; } set { this["LockOnExit"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "47100" )]
        public int InstancePort { get { return (int)this["InstancePort"]; } set { this["InstancePort"] = value; } }

        /// <summary>
        /// The string "0, 0" is converted by the type's converter into a point at the origin.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "0, 0" )]
        public Point MainFormLocation { get { return (Point)this["MainFormLocation"]; } set { this["MainFormLocation"] = value; } }

        /// <summary>
        /// Converted the same way, into a size of zero width and height.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "0, 0" )]
        public Size MainFormSize { get { return (Size)this["MainFormSize"]; } set { this["MainFormSize"] = value; } }

        /// <summary>
        /// The default is the enum member's name, parsed into FormWindowState.Normal.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "Normal" )]
        public FormWindowState MainFormWindowState { get { return (FormWindowState)this["MainFormWindowState"]; } set { this["MainFormWindowState"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "47200" )]
        public int TwainPort { get { return (int)this["TwainPort"]; } set { this["TwainPort"] = value; } }
    }
}
