/*
 * Declares the core's settings for the profile system under module id "Core": sixteen Settings
 * properties as Config settings and four as User settings. It also turns the module's profile
 * callbacks into static events.
 */
using System;
using System.Configuration;
using Mars.Common.Profiles;
using Mars.Common.Tools;
using Mars.quariVia.Core.Properties;

namespace Mars.quariVia.Core
{
    public class CoreModuleAppSettings : ModuleAppSettings
    {
        public const string CoreModuleId = "Core";

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public static event EventHandler<EventArgs<string>> ProfileChanged = ( s, e ) => { };
        public static event EventHandler<EventArgs<string>> ProfileUpdated = ( s, e ) => { };
        public static event EventHandler ProfileSaving = ( s, e ) => { };
        public static event EventHandler LatestProfileModified = ( s, e ) => { };

        public CoreModuleAppSettings()
        {
            AddConfigSettings( PropertiesFor<Settings>()
                .Property( _ => _.CloseOnCapture ).Property( _ => _.HideToTray ).Property( _ => _.TouchscreenInterface )
                .Property( _ => _.ShowCaptureToTwainButton ).Property( _ => _.ShowCaptureToFileButton ).Property( _ => _.ShowCaptureToClipboardButton )
                .Property( _ => _.ShowCameraSettingsButton ).Property( _ => _.ShowProfileButton ).Property( _ => _.ShowCloseButton )
                .Property( _ => _.EnableImageProcessing ).Property( _ => _.EnableFaceDetection ).Property( _ => _.ProcessingWindowMode )
                .Property( _ => _.CaptureFolder ).Property( _ => _.Rotation ).Property( _ => _.CompactMode ).Property( _ => _.CameraName )
                .GetNames(), SettingsType.Config );
            // Main window placement and the camera settings panel's visibility make up the User
            // group.
            AddConfigSettings( PropertiesFor<Settings>()
                .Property( _ => _.MainFormLocation ).Property( _ => _.MainFormSize ).Property( _ => _.MainFormWindowState )
                .Property( _ => _.CameraSettingsVisible ).GetNames(), SettingsType.User );
        }

        public override string ModuleId { get { return CoreModuleId; } }
        public override ApplicationSettingsBase ModuleSettings { get { return Settings.Default; } }
        /// <summary>
        /// Each getter call returns a new delegate that raises the static event with this instance
        /// as sender and the profile name in Data. Bootstrapper calls it at start with the saved
        /// profile name.
        /// </summary>
        public override Action<string> ProfileChangedCallback { get { return name => ProfileChanged( this, new EventArgs<string> { Data = name } ); } }
        public override Action<string> ProfileUpdatedCallback { get { return name => ProfileUpdated( this, new EventArgs<string> { Data = name } ); } }
        public override Action ProfileSavingCallback { get { return () => ProfileSaving( this, EventArgs.Empty ); } }
        public override Action LatestProfileModifiedCallback { get { return () => LatestProfileModified( this, EventArgs.Empty ); } }
    }
}
