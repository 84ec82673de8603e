using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Linq.Expressions;

namespace Mars.Common.Profiles
{
    /// <summary>
    /// Describes one module's settings: which of them are options (Config) and which are kept
    /// window state (User), and how the profiles service tells the module of a profile change.
    /// </summary>
    public abstract class ModuleAppSettings
    {
        private readonly Dictionary<SettingsType, List<string>> names = new Dictionary<SettingsType, List<string>>();

        public abstract string ModuleId { get; }
        public abstract ApplicationSettingsBase ModuleSettings { get; }
        // What the profiles service tells the module; a module that does not listen keeps these.
        public virtual Action<string> ProfileChangedCallback { get { return name => { }; } }
        public virtual Action<string> ProfileUpdatedCallback { get { return name => { }; } }
        public virtual Action ProfileSavingCallback { get { return () => { }; } }
        public virtual Action LatestProfileModifiedCallback { get { return () => { }; } }

        public string[] GetSettingNames( SettingsType type )
        {
            List<string> list;
            return names.TryGetValue( type, out list ) ? list.ToArray() : new string[0];
        }

        protected void AddConfigSettings( string[] settingNames, SettingsType type )
        {
            if ( !names.ContainsKey( type ) ) { names[type] = new List<string>(); }
            names[type].AddRange( settingNames.Except( names[type] ) );
        }

        protected static PropertyNames<T> PropertiesFor<T>()
        {
            return new PropertyNames<T>();
        }

        public class PropertyNames<T>
        {
            private readonly List<string> names = new List<string>();

            public PropertyNames<T> Property<TValue>( Expression<Func<T, TValue>> property )
            {
                names.Add( ( (MemberExpression)property.Body ).Member.Name );
                return this;
            }

            public string[] GetNames()
            {
                return names.ToArray();
            }
        }
    }
}
