/*
 * Builds the options dialog from one page per module, each showing only that module's Config
 * settings in a property grid. ModuleOptionPage supplies a title, the settings object and the
 * setting names; PageView narrows the settings object's properties to those names; OptionsService
 * holds the page list, which callers can add to or filter before Show. Edits in the grid go
 * straight into the live settings objects, and Show then saves or reloads every page depending on
 * how the dialog closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mars.Common.Options;
using Mars.Common.Profiles;
using Mars.quariVia.Core.Options;

namespace Mars.quariVia.Core.Services
{
    /// <summary>A page per module: its options (the Config settings).</summary>
    class ModuleOptionPage : IOptionPage
    {
        public ModuleOptionPage( ModuleAppSettings module )
        {
            Title = module.ModuleId;
            Settings = module.ModuleSettings;
            SettingNames = module.GetSettingNames( SettingsType.Config );
        }

        public string Title { get; }
        public ApplicationSettingsBase Settings { get; }
        public string[] SettingNames { get; }
    }

    /// <summary>Shows a property grid only the page's settings.</summary>
    class PageView : CustomTypeDescriptor
    {
        private readonly string[] names;

        /// <summary>
        /// Starts from the settings object's own type descriptor, so property types, editors and
        /// attributes stay as the settings class defines them.
        /// </summary>
        public PageView( IOptionPage page ) : base( TypeDescriptor.GetProvider( page.Settings ).GetTypeDescriptor( page.Settings ) )
        {
            names = page.SettingNames;
        }

        public override PropertyDescriptorCollection GetProperties() { return GetProperties( null ); }

        public override PropertyDescriptorCollection GetProperties( Attribute[] attributes )
        {
            // Keeps only properties whose name is in the page's list; a listed name with no
            // matching property is ignored, and an empty list gives an empty grid.
            return new PropertyDescriptorCollection( base.GetProperties( attributes ).Cast<PropertyDescriptor>().Where( p => names.Contains( p.Name ) ).ToArray() );
        }
    }

    /// <summary>The options dialog: a tab per page; OK saves every page's settings, Cancel takes back the changes.</summary>
    class OptionsService : IOptionsService
    {
        private readonly List<IOptionPage> pages;

        public OptionsService( ApplicationInformation appInfo )
        {
            // One page per registered module, in the order the application information lists them.
            pages = appInfo.ModulesSettings.Select( m => (IOptionPage)new ModuleOptionPage( m ) ).ToList();
        }

        public void IncludePage( IOptionPage page ) { pages.Add( page ); }
        public void ExcludePages( Predicate<IOptionPage> predicate ) { pages.RemoveAll( predicate ); }
        /// <summary>
        /// Keeps only matching pages; like the other two methods, it takes effect at the next Show.
        /// </summary>
        public void OnlyPages( Predicate<IOptionPage> predicate ) { pages.RemoveAll( p => !predicate( p ) ); }

        public bool Show()
        {
            using ( var form = new Form { Text = "Options", ClientSize = new Size( 520, 480 ), StartPosition = FormStartPosition.CenterParent } )
            {
                var tabs = new TabControl { Dock = DockStyle.Fill };
                foreach ( IOptionPage page in pages )
                {
                    var tab = new TabPage( page.Title );
                    tab.Controls.Add( new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = new PageView( page ) } );
                    tabs.TabPages.Add( tab );
                }
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                // With right-to-left flow the first control sits rightmost, so Cancel is at the
                // far right with OK to its left.
                buttons.Controls.AddRange( new Control[] { cancel, ok } );
                form.Controls.Add( tabs );
                form.Controls.Add( buttons );
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                bool accepted = form.ShowDialog() == DialogResult.OK;
                foreach ( IOptionPage page in pages )
                {
                    // Reload throws away the grid's unsaved edits by rereading the stored values,
                    // so Cancel restores what was saved before.
                    if ( accepted ) { page.Settings.Save(); } else { page.Settings.Reload(); }
                }
                return accepted;
            }
        }
    }
}
