/*
 * Keeps the image processor's crop frame and output size per user, in the module's own file
 * through IMPSettingsProvider. The four frame values are fractions of the picture. The default
 * frame therefore starts a quarter of the width in and a tenth of the height down, and it spans
 * half the width and 0.8 of the height.
 */
using System.Configuration;
using Mars.Common.Profiles;

namespace ImageProcessorModule
{
    class IMPSettingsProvider : CoreSettingsProvider
    {
        public IMPSettingsProvider() : base( IMPModuleAppSettings.ModuleName ) { }
    }

    /// <summary>The crop frame (fractions of the picture) and the output size (0 keeps the cut-out's size).</summary>
    [SettingsProvider( typeof( IMPSettingsProvider ) )]
    public sealed class IMPSettings : ApplicationSettingsBase
    {
        private static readonly IMPSettings defaultInstance = (IMPSettings)Synchronized( new IMPSettings() );

        public static IMPSettings Default { get { return defaultInstance; } }

        [UserScopedSetting, DefaultSettingValue( "0.25" )]
        public double FrameLeft { get { return (double)this["FrameLeft"]; } set { this["FrameLeft"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "0.1" )]
        public double FrameTop { get { return (double)this["FrameTop"]; } set { this["FrameTop"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "0.5" )]
        public double FrameWidth { get { return (double)this["FrameWidth"]; } set { this["FrameWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "0.8" )]
        public double FrameHeight { get { return (double)this["FrameHeight"]; } set { this["FrameHeight"] = value; } }

        /// <summary>
        /// If either output dimension is 0, the cut-out keeps its own pixel size; it is scaled only
        /// when both dimensions are positive.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue( "0" )]
        public int OutputWidth { get { return (int)this["OutputWidth"]; } set { this["OutputWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "0" )]
        public int OutputHeight { get { return (int)this["OutputHeight"]; } set { this["OutputHeight"] = value; } }
    }
}
