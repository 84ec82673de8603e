/*
 * Shows a warning box naming a file that could not be deleted, titled with the product name.
 */
using System.Windows.Forms;
using Mars.Common.Classes;
using Mars.Common.Core;

namespace Mars.Common.Tools
{
    public static class Errors
    {
        public static void ShowCanntDeleteFile( string path )
        {
            MessageBox.Show( string.Format( TxtRes.CannotDeleteFile, path ), AppInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
        }
    }
}
