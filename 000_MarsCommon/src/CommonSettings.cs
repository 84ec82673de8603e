/*
 * Keeps the update and error-report addresses, the update check interval and the last check time
 * per user, through a provider that files them under the Common module. CommonModuleAppSettings
 * offers three of them to the profiles service as Config options; LastUpdateCheck is not in that
 * list. All access goes through the one synchronized Default instance.
 */
using System;
using System.Configuration;
using Mars.Common.Profiles;
using Mars.Common.Tools;

namespace Mars.Common
{
    /// <summary>
    /// Passes the module name to the base provider, so these values are stored in Common.xml in the
    /// settings folder.
    /// </summary>
    class CommonSettingsProvider : CoreSettingsProvider
    {
        public CommonSettingsProvider() : base( CommonModuleAppSettings.ModuleName ) { }
    }

    /// <summary>Where the programs look for updates and send error reports, and how often they look.</summary>
    [SettingsProvider( typeof( CommonSettingsProvider ) )]
    public sealed class CommonSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from several threads are
        /// serialized.
        /// </summary>
        private static readonly CommonSettings defaultInstance = (CommonSettings)Synchronized( new CommonSettings() );

        public static CommonSettings Default { get { return defaultInstance; } }

        [UserScopedSetting, DefaultSettingValue( "http://localhost:8765/version.txt" )]
        public string UpdateUrl { get { return (string)this["UpdateUrl"]; } set { this["UpdateUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "http://localhost:8765/reports" )]
        public string ErrorReportUrl { get { return (string)this["ErrorReportUrl"]; } set { this["ErrorReportUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "7" )]
        public int UpdateCheckIntervalDays { get { return (int)this["UpdateCheckIntervalDays"]; } set { this["UpdateCheckIntervalDays"] = value; } }

        [UserScopedSetting, DefaultSettingValue( "2000-01-01" )]
        public DateTime LastUpdateCheck { get { return (DateTime)this["LastUpdateCheck"]; } set { this["LastUpdateCheck"] = value; } }
    }

    public class CommonModuleAppSettings : ModuleAppSettings
    {
        public const string ModuleName = "Common";

        public CommonModuleAppSettings()
        {
            // The lambdas only supply names: each Property call records the member name, so
            // renaming a property keeps this list in step.
            AddConfigSettings( PropertiesFor<CommonSettings>().Property( _ => _.UpdateUrl ).Property( _ => _.ErrorReportUrl )
                .Property( _ => _.UpdateCheckIntervalDays ).GetNames(), SettingsType.Config );
        }

        public override string ModuleId { get { return ModuleName; } }
        public override ApplicationSettingsBase ModuleSettings { get { return CommonSettings.Default; } }
    }
}
