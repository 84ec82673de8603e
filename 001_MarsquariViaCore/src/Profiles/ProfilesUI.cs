/*
 * Provides the profile dialogs on top of the profiles service: asking for and checking a name,
 * creating and applying a new profile, storing the current settings into the current profile, a
 * menu to pick a profile, and a manager dialog to apply, rename, copy or delete one. Every change
 * goes through the service, and the lists are read from it again each time they are shown.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mars.Common.Profiles;
using Mars.quariVia.Core.Services;
using Mars.quariVia.Core.UI;

namespace Mars.quariVia.Core.Profiles
{
    /// <summary>The profile dialogs: a new profile's name, the manager, the menu of profiles and updating the current one.</summary>
    class ProfilesUI : IProfilesUI
    {
        private readonly IProfilesService profiles;
        private readonly IMessagingService messaging;
        /// <summary>
        /// Lazy, so the main form is resolved only when the menu is first shown.
        /// </summary>
        private readonly Lazy<IMainForm> mainForm;

        public ProfilesUI( IProfilesService profiles, IMessagingService messaging, Lazy<IMainForm> mainForm )
        {
            this.profiles = profiles;
            this.messaging = messaging;
            this.mainForm = mainForm;
        }

        private bool AskName( string title, string current, out string name )
        {
            // A cancelled dialog returns false without an error message.
            if ( !messaging.InputDialog( title, "Profile name:", out name ) ) { return false; }
            name = name.Trim();
            // A name is rejected when it is blank after trimming, holds a character not allowed in
            // file names, or belongs to another profile; passing the current name lets a rename
            // keep it. With current null, any existing name is rejected.
            if ( name.Length == 0 || name.IndexOfAny( System.IO.Path.GetInvalidFileNameChars() ) >= 0 || ( name != current && profiles.Profiles.Contains( name ) ) )
            {
                messaging.Error( "That name cannot be used for a profile." );
                return false;
            }
            return true;
        }

        public void NewProfile()
        {
            string name;
            if ( !AskName( "New profile", null, out name ) ) { return; }
            // A new profile stores both Config and User settings and is applied at once, so it
            // becomes the current profile.
            profiles.Create( name, new[] { SettingsType.Config, SettingsType.User } );
            profiles.Apply( name );
        }

        public void ShowUpdateProfile()
        {
            string current = profiles.CurrentProfile;
            // With no current profile there is nothing to update, so a new one is created instead.
            if ( string.IsNullOrEmpty( current ) ) { NewProfile(); }
            else if ( messaging.WarnDialog( "Store the current settings into the profile \"" + current + "\"?" ) ) { profiles.Update( current ); }
        }

        public void ShowSelectProfileMenu( Point location )
        {
            var menu = new ContextMenuStrip();
            foreach ( string name in profiles.Profiles )
            {
                // Each item's handler applies the name of its own loop pass, because the foreach
                // variable is fresh on every pass.
                var item = menu.Items.Add( name, null, ( s, e ) => profiles.Apply( name ) );
                ( (ToolStripMenuItem)item ).Checked = name == profiles.CurrentProfile;
            }
            // An empty menu gets one disabled placeholder item.
            if ( menu.Items.Count == 0 ) { menu.Items.Add( "(no profiles)" ).Enabled = false; }
            // The location is taken in the right panel's coordinates.
            menu.Show( mainForm.Value.RightPanel, location );
        }

        public void ShowManager()
        {
            using ( var form = new Form { Text = "Profile manager", ClientSize = new Size( 380, 260 ), StartPosition = FormStartPosition.CenterParent } )
            {
                var list = new ListBox { Dock = DockStyle.Fill };
                // The list is read from disk again after every action, so renames, copies and
                // deletes show at once.
                Action refresh = () => { list.Items.Clear(); list.Items.AddRange( profiles.Profiles ); };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 110, FlowDirection = FlowDirection.TopDown };
                Action<string, Action<string>> add = ( text, action ) =>
                {
                    var button = new Button { Text = text, Width = 100 };
                    // A button does nothing when no profile is selected; after an action the list
                    // is refreshed even if the action's own dialog was cancelled.
                    button.Click += ( s, e ) => { if ( list.SelectedItem != null ) { action( (string)list.SelectedItem ); refresh(); } };
                    buttons.Controls.Add( button );
                };
                add( "Apply", name => profiles.Apply( name ) );
                add( "Rename", name => { string newName; if ( AskName( "Rename profile", name, out newName ) ) { profiles.Rename( name, newName ); } } );
                add( "Copy", name => { string newName; if ( AskName( "Copy profile", null, out newName ) ) { profiles.Copy( name, newName ); } } );
                add( "Delete", name => { if ( messaging.WarnDialog( "Delete the profile \"" + name + "\"?" ) ) { profiles.Delete( name ); } } );
                refresh();
                // The list is added before the buttons, so docking gives the right-docked panel
                // its strip first and the list fills the rest.
                form.Controls.Add( list );
                form.Controls.Add( buttons );
                // The dialog is modal, and the using block disposes the form once it closes.
                form.ShowDialog();
            }
        }
    }
}
