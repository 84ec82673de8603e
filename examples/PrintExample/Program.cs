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
            if ( args.Length > 1 && args[1] == "preview" ) { Settings.Default.ShowPreview = true; }
            ImagePrinter.PrintFile( args[0] );
        }
    }
}
