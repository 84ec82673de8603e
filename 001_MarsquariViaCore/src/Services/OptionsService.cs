using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mars.Common.Options;
using Mars.quariVia.Core.Options;

namespace Mars.quariVia.Core.Services
{
    /// <summary>A page per module: its settings in a property grid.</summary>
    class ModuleOptionPage : IOptionPage
    {
        public ModuleOptionPage( string title, ApplicationSettingsBase settings )
        {
            Title = title;
            Settings = settings;
        }

        public string Title { get; }
        public ApplicationSettingsBase Settings { get; }
    }

    /// <summary>The options dialog: a tab per page; OK saves every page's settings, Cancel takes back the changes.</summary>
    class OptionsService : IOptionsService
    {
        private readonly List<IOptionPage> pages;

        public OptionsService( ApplicationInformation appInfo )
        {
            pages = appInfo.ModulesSettings.Select( m => (IOptionPage)new ModuleOptionPage( m.ModuleId, m.ModuleSettings ) ).ToList();
        }

        public void IncludePage( IOptionPage page ) { pages.Add( page ); }
        public void ExcludePages( Predicate<IOptionPage> predicate ) { pages.RemoveAll( predicate ); }
        public void OnlyPages( Predicate<IOptionPage> predicate ) { pages.RemoveAll( p => !predicate( p ) ); }

        public bool Show()
        {
            using ( var form = new Form { Text = "Options", ClientSize = new Size( 520, 480 ), StartPosition = FormStartPosition.CenterParent } )
            {
                var tabs = new TabControl { Dock = DockStyle.Fill };
                foreach ( IOptionPage page in pages )
                {
                    var tab = new TabPage( page.Title );
                    tab.Controls.Add( new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = page.Settings } );
                    tabs.TabPages.Add( tab );
                }
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.AddRange( new Control[] { cancel, ok } );
                form.Controls.Add( tabs );
                form.Controls.Add( buttons );
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                bool accepted = form.ShowDialog() == DialogResult.OK;
                foreach ( IOptionPage page in pages )
                {
                    if ( accepted ) { page.Settings.Save(); } else { page.Settings.Reload(); }
                }
                return accepted;
            }
        }
    }
}
