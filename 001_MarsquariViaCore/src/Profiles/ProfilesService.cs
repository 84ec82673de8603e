/*
 * Keeps named profiles as XML files, each holding, per module, the invariant-string values of the
 * chosen settings types. Create reads the live values and writes the file; Apply reads it back,
 * writes the values into each module's settings, saves them and records the name as the current
 * profile. A handler on every module's SettingChanging watches for later real changes to Config
 * settings. The applying and modified flags are shared between Apply, Update and that handler, and
 * modules are told of each change through their callbacks.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Mars.Common.Profiles;
using Mars.quariVia.Core.DataItems;
using Mars.quariVia.Core.Properties;

namespace Mars.quariVia.Core.Profiles
{
    /// <summary>
    /// Named copies of the modules' settings, each a file in the Profiles folder beside the
    /// settings. Applying one sets its values and makes it current; a Config setting changed
    /// afterwards (set to another value) marks the current profile modified.
    /// </summary>
    class ProfilesService : IProfilesService
    {
        /// <summary>
        /// The modules come from the application information, and every loop here walks them in
        /// that order, including the callbacks.
        /// </summary>
        private readonly ModuleAppSettings[] modules;
        /// <summary>
        /// True only while Apply writes values, so the profile's own writes do not mark it
        /// modified.
        /// </summary>
        private bool applying;
        /// <summary>
        /// Once set, further changes send no more notices until Apply or Update clears it.
        /// </summary>
        private bool modified;

        public ProfilesService( ApplicationInformation appInfo )
        {
            modules = appInfo.ModulesSettings;
            foreach ( ModuleAppSettings module in modules )
            {
                // SettingChanging fires before the new value is stored, so the indexer still holds
                // the old value; setting a value equal to it is ignored. The static Equals also
                // handles nulls.
                module.ModuleSettings.SettingChanging += ( s, e ) => { if ( !Equals( module.ModuleSettings[e.SettingName], e.NewValue ) ) { SettingChanged( module, e.SettingName ); } };
            }
        }

        public static string Folder { get { return Path.Combine( Mars.Common.Profiles.CoreSettingsProvider.SettingsFolder, "Profiles" ); } }

        /// <summary>
        /// The profile name is used as the file name as it is, with ".xml" added.
        /// </summary>
        private static string FileOf( string name ) { return Path.Combine( Folder, name + ".xml" ); }

        public string[] Profiles
        {
            // A missing folder yields an empty list rather than an exception; names are sorted.
            get { return Directory.Exists( Folder ) ? Directory.GetFiles( Folder, "*.xml" ).Select( Path.GetFileNameWithoutExtension ).OrderBy( n => n ).ToArray() : new string[0]; }
        }

        public string CurrentProfile { get { return Settings.Default.Profile; } }

        public void Create( string name, SettingsType[] types )
        {
            foreach ( ModuleAppSettings module in modules ) { module.ProfileSavingCallback(); }
            // The modules' ProfileSaving handlers are posted to the UI thread: they store what they
            // keep (the window's place and size) before the values are read.
            System.Windows.Forms.Application.DoEvents();
            // The types are stored comma-joined and the time in round-trip format; ProfileInfo
            // parses both back.
            var profile = new XElement( "profile", new XAttribute( "types", string.Join( ",", types ) ), new XAttribute( "stored", DateTime.Now.ToString( "o" ) ) );
            foreach ( ModuleAppSettings module in modules )
            {
                var element = new XElement( "module", new XAttribute( "id", module.ModuleId ) );
                foreach ( string setting in types.SelectMany( module.GetSettingNames ) )
                {
                    object value = module.ModuleSettings[setting];
                    // Values are written as invariant strings, so a number or a point reads back
                    // the same under any culture.
                    element.Add( new XElement( "setting", new XAttribute( "name", setting ), TypeDescriptor.GetConverter( value.GetType() ).ConvertToInvariantString( value ) ) );
                }
                profile.Add( element );
            }
            Directory.CreateDirectory( Folder );
            // Save overwrites an existing file, which is how Update rewrites a profile.
            profile.Save( FileOf( name ) );
        }

        public void Apply( string name )
        {
            // The file is loaded before the flag is set, so a missing file throws before any state
            // changes.
            XElement profile = XElement.Load( FileOf( name ) );
            applying = true;
            try
            {
                foreach ( ModuleAppSettings module in modules )
                {
                    XElement element = profile.Elements( "module" ).FirstOrDefault( m => (string)m.Attribute( "id" ) == module.ModuleId );
                    // A module the file does not mention keeps its values.
                    if ( element == null ) { continue; }
                    foreach ( XElement setting in element.Elements( "setting" ) )
                    {
                        SettingsProperty property = module.ModuleSettings.Properties[(string)setting.Attribute( "name" )];
                        // A stored name the module does not define is skipped.
                        if ( property == null ) { continue; }
                        module.ModuleSettings[property.Name] = TypeDescriptor.GetConverter( property.PropertyType ).ConvertFromInvariantString( setting.Value );
                    }
                    // Each module is saved as soon as it is done, so if a later module's
                    // conversion throws, the earlier ones stay changed.
                    module.ModuleSettings.Save();
                }
                Settings.Default.Profile = name;
                Settings.Default.Save();
                modified = false;
            }
            finally
            {
                // Cleared in finally, so a failing apply does not leave change tracking switched
                // off.
                applying = false;
            }
            // The callbacks run after the flag is cleared, so setting changes they make are
            // tracked again.
            foreach ( ModuleAppSettings module in modules ) { module.ProfileChangedCallback( name ); }
        }

        public void Update( string name )
        {
            // The profile is rewritten with the same settings types it was stored with, taking the
            // current values.
            Create( name, ProfileInfo( name ).Types );
            modified = false;
            foreach ( ModuleAppSettings module in modules ) { module.ProfileUpdatedCallback( name ); }
        }

        public void ResetCurrentProfile()
        {
            // An empty name means there is no current profile, and SettingChanged then ignores
            // every change.
            Settings.Default.Profile = "";
            Settings.Default.Save();
        }

        public IProfileInfo ProfileInfo( string name )
        {
            XElement profile = XElement.Load( FileOf( name ) );
            // Enum.Parse throws on a type name the enum does not have.
            return new ProfileInfo( name,
                ( (string)profile.Attribute( "types" ) ).Split( ',' ).Select( t => (SettingsType)Enum.Parse( typeof( SettingsType ), t ) ).ToArray(),
                DateTime.Parse( (string)profile.Attribute( "stored" ), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind ) );
        }

        public void Rename( string oldName, string newName )
        {
            File.Move( FileOf( oldName ), FileOf( newName ) );
            // Applying the renamed profile moves the current name along; its values are the ones
            // just stored, and the modules get the profile-changed callback.
            if ( CurrentProfile == oldName ) { Apply( newName ); }
        }

        public void Delete( string name )
        {
            File.Delete( FileOf( name ) );
            // Deleting the current profile leaves no profile current.
            if ( CurrentProfile == name ) { ResetCurrentProfile(); }
        }

        public void Copy( string src, string dst )
        {
            // File.Copy does not overwrite, so copying to an existing name throws; AskName in the
            // UI rejects such names first.
            File.Copy( FileOf( src ), FileOf( dst ) );
        }

        private void SettingChanged( ModuleAppSettings module, string setting )
        {
            // Only Config settings count. A change while applying, when already modified, or when
            // no profile is current is ignored.
            if ( applying || modified || string.IsNullOrEmpty( CurrentProfile ) || !module.GetSettingNames( SettingsType.Config ).Contains( setting ) ) { return; }
            modified = true;
            // Every module is told once for each switch from unmodified to modified.
            foreach ( ModuleAppSettings m in modules ) { m.LatestProfileModifiedCallback(); }
        }
    }
}
