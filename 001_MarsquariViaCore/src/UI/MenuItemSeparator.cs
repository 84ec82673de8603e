/*
 * Adapter that builds a separator instead of a clickable item.
 */
using System.Windows.Forms;

namespace Mars.quariVia.Core.UI
{
    public class MenuItemSeparator : MenuItemAdapter
    {
        public MenuItemSeparator()
            : base( "", null, null )
        {
            isSeparator = true;
        }
    }
}
