/*
 * Serves ApplicationSettingsBase classes as their provider, storing values as setting elements
 * with a name attribute under a settings root. Every read and every save loads the file afresh, so
 * a save merges into what is on disk rather than replacing it. Settings absent from the file keep
 * their defaults.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Mars.Common.Profiles
{
    /// <summary>
    /// Keeps each module's settings in a file of its own, "moduleId.xml", under the settings folder:
    /// MARS_SETTINGS_DIR when set, else "Mars" under the user's application data.
    /// </summary>
    public class CoreSettingsProvider : SettingsProvider
    {
        public const string FolderVariable = "MARS_SETTINGS_DIR";
        private readonly string moduleId;

        public CoreSettingsProvider( string moduleId )
        {
            this.moduleId = moduleId;
        }

        public override void Initialize( string name, NameValueCollection config )
        {
            // Falls back to the module id when the framework passes no name, because the base
            // Initialize rejects a null name.
            base.Initialize( name ?? moduleId, config );
        }

        /// <summary>
        /// The setter ignores assignments, so the application name always stays the module id.
        /// </summary>
        public override string ApplicationName { get { return moduleId; } set { } }

        public static string SettingsFolder
        {
            get
            {
                return Environment.GetEnvironmentVariable( FolderVariable )
                    ?? Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), "Mars" );
            }
        }

        public string FilePath { get { return Path.Combine( SettingsFolder, moduleId + ".xml" ); } }

        public override SettingsPropertyValueCollection GetPropertyValues( SettingsContext context, SettingsPropertyCollection collection )
        {
            XElement stored = File.Exists( FilePath ) ? XElement.Load( FilePath ) : new XElement( "settings" );
            var values = new SettingsPropertyValueCollection();
            foreach ( SettingsProperty property in collection )
            {
                var value = new SettingsPropertyValue( property );
                // Matches on the name attribute; if the file holds duplicates, the first one wins.
                XElement element = stored.Elements( "setting" ).FirstOrDefault( e => (string)e.Attribute( "name" ) == property.Name );
                if ( element != null )
                {
                    value.SerializedValue = element.Value;
                    // Marks the value just read as clean, so it is not counted as changed.
                    value.IsDirty = false;
                }
                values.Add( value );
            }
            return values;
        }

        public override void SetPropertyValues( SettingsContext context, SettingsPropertyValueCollection collection )
        {
            XElement stored = File.Exists( FilePath ) ? XElement.Load( FilePath ) : new XElement( "settings" );
            foreach ( SettingsPropertyValue value in collection )
            {
                // A value never read or set serializes to nothing; its default stays in force.
                string serialized = value.SerializedValue as string;
                if ( serialized == null ) { continue; }
                // Removing the old element first keeps one entry per name, while elements for
                // other settings stay untouched.
                stored.Elements( "setting" ).Where( e => (string)e.Attribute( "name" ) == value.Name ).Remove();
                stored.Add( new XElement( "setting", new XAttribute( "name", value.Name ), serialized ) );
            }
            // The folder is created only on save; reading when no file exists just yields
            // defaults.
            Directory.CreateDirectory( SettingsFolder );
            stored.Save( FilePath );
        }
    }
}
