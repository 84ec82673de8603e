using System;
using System.Configuration;
using Mars.Common.Profiles;
using Mars.Common.Tools;

namespace ImageProcessorModule
{
    public class IMPModuleAppSettings : ModuleAppSettings
    {
        public const string ModuleName = "ImageProcessor";

        public static event EventHandler<EventArgs<string>> ProfileChanged = ( s, e ) => { };

        public IMPModuleAppSettings()
        {
            AddConfigSettings( PropertiesFor<IMPSettings>()
                .Property( _ => _.FrameLeft ).Property( _ => _.FrameTop ).Property( _ => _.FrameWidth ).Property( _ => _.FrameHeight )
                .Property( _ => _.OutputWidth ).Property( _ => _.OutputHeight ).GetNames(), SettingsType.Config );
        }

        public override string ModuleId { get { return ModuleName; } }
        public override ApplicationSettingsBase ModuleSettings { get { return IMPSettings.Default; } }
        public override Action<string> ProfileChangedCallback { get { return name => ProfileChanged( this, new EventArgs<string> { Data = name } ); } }
        public override Action<string> ProfileUpdatedCallback { get { return name => { }; } }
        public override Action ProfileSavingCallback { get { return () => { }; } }
        public override Action LatestProfileModifiedCallback { get { return () => { }; } }
    }
}
