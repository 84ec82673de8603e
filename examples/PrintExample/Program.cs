using System;
using Mars.Printing;

namespace PrintExample
{
    /// <summary>
    /// Prints one photo as a sheet of eight cut-outs: PrintExample.exe photo.jpg [preview]
    /// ("preview" turns ShowPreview on for this run).
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main( string[] args )
        {
            bool preview = args.Length > 1 && args[1] == "preview" && !Settings.Default.ShowPreview;
            if ( preview ) { Settings.Default.ShowPreview = true; }
            try
            {
                ImagePrinter.PrintFile( args[0] );
            }
            finally
            {
                // The preview form saves the settings on closing: the word's ShowPreview is not kept.
                if ( preview ) { Settings.Default.ShowPreview = false; Settings.Default.Save(); }
            }
        }
    }
}
