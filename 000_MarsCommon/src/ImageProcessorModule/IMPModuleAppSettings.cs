/*
 * Describes the image processor module for the profiles service: its module name, its settings
 * instance, and the six frame and output size settings it offers as Config options.
 */
using System;
using System.Configuration;
using Mars.Common.Profiles;

namespace ImageProcessorModule
{
    public class IMPModuleAppSettings : ModuleAppSettings
    {
        public const string ModuleName = "ImageProcessor";

        public IMPModuleAppSettings()
        {
            AddConfigSettings( PropertiesFor<IMPSettings>()
                .Property( _ => _.FrameLeft ).Property( _ => _.FrameTop ).Property( _ => _.FrameWidth ).Property( _ => _.FrameHeight )
                .Property( _ => _.OutputWidth ).Property( _ => _.OutputHeight ).GetNames(), SettingsType.Config );
        }

        public override string ModuleId { get { return ModuleName; } }
        public override ApplicationSettingsBase ModuleSettings { get { return IMPSettings.Default; } }
    }
}
