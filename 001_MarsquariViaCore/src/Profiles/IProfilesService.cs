/*
 * Declares named settings profiles built from SettingsType sets. The profiles can be applied,
 * updated, reset, renamed, copied and deleted, and CurrentProfile names the active one. The
 * separate IProfilesUI contract opens the profile dialogs and shows the selection menu at a screen
 * point.
 */
using System.Drawing;
using Mars.Common.Profiles;

namespace Mars.quariVia.Core.Profiles
{
    [ServiceMeta( Shared = true )]
    public interface IProfilesService : IService
    {
        void Create( string name, SettingsType[] types );
        void Apply( string name );
        void Update( string name );
        string[] Profiles { get; }
        string CurrentProfile { get; }
        void ResetCurrentProfile();
        IProfileInfo ProfileInfo( string name );
        void Rename( string oldName, string newName );
        void Delete( string name );
        void Copy( string src, string dst );
    }

    public interface IProfilesUI : IService
    {
        void NewProfile();
        void ShowManager();
        void ShowSelectProfileMenu( Point location );
        void ShowUpdateProfile();
    }
}
