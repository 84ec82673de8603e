/*
 * Describes a menu entry once and builds it on demand as a ToolStripItem, a context MenuItem, or
 * both. Each built object is cached, and child Items are built recursively into its submenu. Later
 * changes to Checked, Visible, Enabled or text go to whichever objects already exist, so both
 * menus stay in step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mars.quariVia.Core.UI
{
    public class MenuItemAdapter
    {
        private string text;
        private readonly Image image;
        private readonly EventHandler onClick;
        protected bool isSeparator;
        private ToolStripItem toolStripItem;
        private MenuItem menuItem;
        private bool @checked;

        /// <summary>
        /// Defaults to left alignment with the image before the text, which is used when the item
        /// is built.
        /// </summary>
        public MenuItemAdapter( string text, Image image, EventHandler onClick )
        {
            this.text = text;
            this.image = image;
            this.onClick = onClick;

            Alignment = ToolStripItemAlignment.Left;
            ImageAlign = ContentAlignment.MiddleLeft;
            TextImageRelation = TextImageRelation.ImageBeforeText;
        }

        public MenuItemAdapter( string text )
            : this( text, null, null )
        {
        }

        public MenuItemAdapter( string text, Image image )
            : this( text, image, null )
        {
        }

        public MenuItemAdapter( Image image )
            : this( "", image )
        {
        }

        /// <summary>
        /// Children are read only when the parent is first built; items added afterwards never
        /// reach an already built menu.
        /// </summary>
        public List<MenuItemAdapter> Items { get; } = new List<MenuItemAdapter>();

        /// <summary>
        /// Overrides the text only in the context MenuItem; null means the normal text is used.
        /// </summary>
        public string ContextMenuText { get; set; }

        /// <summary>
        /// ShortcutKeys, ShortcutKeyDisplayString, Alignment and ImageAlign are copied only when
        /// the ToolStripItem is built, so setting them later has no effect on it.
        /// </summary>
        public Keys ShortcutKeys { get; set; }

        public bool Checked
        {
            get { return @checked; }

            set
            {
                // An unchanged value returns early, skipping writes to the built items.
                if ( value == @checked )
                    return;

                @checked = value;

                if ( toolStripItem != null )
                    ((ToolStripMenuItem)toolStripItem).Checked = value;

                if ( menuItem != null )
                    menuItem.Checked = value;
            }
        }

        public string ShortcutKeyDisplayString { get; set; }

        public ToolStripItemAlignment Alignment { get; set; }

        public ContentAlignment ImageAlign { get; set; }

        public TextImageRelation TextImageRelation { get; set; }

        private bool visible = true;
        public bool Visible
        {
            get { return visible; }

            set
            {
                if ( value == visible )
                    return;

                visible = value;

                if ( toolStripItem != null )
                    toolStripItem.Visible = value;

                if ( menuItem != null )
                    menuItem.Visible = value;
            }
        }

        private bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }

            set
            {
                if ( value == enabled )
                    return;
     
                enabled = value;
     
                if ( toolStripItem != null )
                    toolStripItem.Enabled = value;
     
                if ( menuItem != null )
                    menuItem.Enabled = value;
            }
        }
     
        /// <summary>
        /// The new text also replaces any ContextMenuText shown on an already built MenuItem.
        /// </summary>
        public void SetText( string text )
        {
            this.text = text;

            if ( toolStripItem != null )
                toolStripItem.Text = text;

            if ( menuItem != null )
                menuItem.Text = text;
        }

        public ToolStripItem GetToolStripItem()
        {
            // Building happens once; later calls return the same instance so changes pushed by the
            // setters stay visible.
            if ( toolStripItem != null )
                return toolStripItem;

            if ( isSeparator )
            {
                toolStripItem = new ToolStripSeparator { Visible=Visible, Enabled=Enabled, Alignment=Alignment, ImageAlign=ImageAlign };
            }
            else
            {
                var item = new ToolStripMenuItem( text, image, onClick ) { ShortcutKeys=ShortcutKeys, Checked=Checked, Visible=Visible, Enabled=Enabled, ShortcutKeyDisplayString=ShortcutKeyDisplayString, Alignment=Alignment, ImageAlign=ImageAlign };
                // Each child builds or reuses its own cached item, so calling this on the parent
                // also builds the whole subtree.
                var dropDownItems = Items.Select( x => x.GetToolStripItem() ).ToArray();
                item.DropDownItems.AddRange( dropDownItems );
                toolStripItem = item;
            }

            return toolStripItem;
        }

        public MenuItem GetMenuItem()
        {
            if ( menuItem != null )
                return menuItem;

            if ( isSeparator )
            {
                // A MenuItem whose text is "-" is drawn as a separator by WinForms.
                menuItem = new MenuItem( "-" ) { Visible=Visible, Enabled=Enabled };
            }
            else
            {
                string contextMenuText = ContextMenuText ?? text;
                var item = new MenuItem( contextMenuText, onClick ) { Checked=Checked, Visible=Visible, Enabled=Enabled };
                var subItems = Items.Select( x => x.GetMenuItem() ).ToArray();
                item.MenuItems.AddRange( subItems );
                menuItem = item;
            }

            return menuItem;
        }
    }
}
