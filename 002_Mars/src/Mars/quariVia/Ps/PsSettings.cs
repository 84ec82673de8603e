/*
 * Declares the PS module's single setting and registers it with the shared profile code.
 * PsSettingsProvider passes the module id to CoreSettingsProvider, the SettingsProvider attribute
 * binds that provider to PsSettings, and PSModuleAppSettings lists RedEyeLamp as a config setting
 * and exposes PsSettings.Default under the same id.
 */
using System;
using System.Configuration;
using Mars.Common.Profiles;

namespace Mars.quariVia.Ps
{
    class PsSettingsProvider : CoreSettingsProvider
    {
        public PsSettingsProvider() : base( PSModuleAppSettings.PsModuleId ) { }
    }

    /// <summary>The PS module's settings: the red-eye lamp set on each connection.</summary>
    [SettingsProvider( typeof( PsSettingsProvider ) )]
    public sealed class PsSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks the one instance as synchronized, so access to its property values is
        /// locked; every caller reaches it through Default.
        /// </summary>
        private static readonly PsSettings defaultInstance = (PsSettings)Synchronized( new PsSettings() );

        public static PsSettings Default { get { return defaultInstance; } }

        [UserScopedSetting, DefaultSettingValue( "" )]
        public string RedEyeLamp { get { return (string)this["RedEyeLamp"]; } set { this["RedEyeLamp"] = value; } }
    }

    public class PSModuleAppSettings : ModuleAppSettings
    {
        /// <summary>
        /// PsSettingsProvider and ModuleId both use this one constant, which ties the stored values
        /// to this module.
        /// </summary>
        public const string PsModuleId = "PS";

        public PSModuleAppSettings()
        {
            // Only RedEyeLamp is registered here, so a new PsSettings property is not listed as
            // config unless it gets its own Property call.
            AddConfigSettings( PropertiesFor<PsSettings>().Property( _ => _.RedEyeLamp ).GetNames(), SettingsType.Config );
        }

        public override string ModuleId { get { return PsModuleId; } }
        public override ApplicationSettingsBase ModuleSettings { get { return PsSettings.Default; } }
    }
}
