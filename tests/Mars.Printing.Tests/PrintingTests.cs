/*
 * Checks ImagePrinter's page layout by printing into bitmaps instead of a printer and reading rows
 * of red pixels back as runs in millimetres. A solid red photo is printed on a white page, so
 * every red run is a part of the page covered by a copy of the photo. The class also covers the
 * copies setting, the PrintingEnabled switch, CoreSettingsProvider keeping each module's settings
 * in its own file, and the setting names the printing module reports. The constructor points
 * CoreSettingsProvider's folder variable at a new temp folder, and xUnit builds a new instance for
 * each test, so no test reads settings saved by another.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Mars.Common.Profiles;
using Xunit;

namespace Mars.Printing.Tests
{
    public class PrintingTests
    {
        public PrintingTests()
        {
            Environment.SetEnvironmentVariable( CoreSettingsProvider.FolderVariable, Path.Combine( Path.GetTempPath(), "mars-tests-" + Guid.NewGuid() ) );
        }

        /// <summary>Renders each page into a 100 dpi bitmap, so one pixel is one display unit.</summary>
        class BitmapPrintController : PrintController
        {
            public readonly List<Bitmap> Pages = new List<Bitmap>();

            /// <summary>
            /// The 827 by 1169 page at 100 dpi is 8.27 by 11.69 inches, an A4 sheet. It is cleared
            /// to white so that only printed content is red, and Pages keeps every page for the
            /// test to inspect.
            /// </summary>
            public override Graphics OnStartPage( PrintDocument document, PrintPageEventArgs e )
            {
                var page = new Bitmap( 827, 1169 );
                page.SetResolution( 100, 100 );
                Pages.Add( page );
                var graphics = Graphics.FromImage( page );
                graphics.Clear( Color.White );
                return graphics;
            }

            public override void OnEndPage( PrintDocument document, PrintPageEventArgs e )
            {
                // Disposes only the Graphics; the page bitmap stays in Pages.
                e.Graphics.Dispose();
            }
        }

        /// <summary>The runs of red pixels along one row, as (start, length) in millimetres.</summary>
        static List<Tuple<int, int>> RedRuns( Bitmap page, double yMm )
        {
            var runs = new List<Tuple<int, int>>();
            // At 100 dpi one pixel is 0.254 mm, so millimetres are divided by 0.254: a row at 10
            // mm is pixel row 39, since 39.37 is truncated.
            int y = (int)( yMm / 0.254 ), start = -1;
            // The loop runs one step past the last column and treats that step as not red, so a
            // run touching the right edge is still closed and recorded.
            for ( int x = 0; x <= page.Width; x++ )
            {
                // Red means R above 200 and G below 60, so the white background never counts.
                bool red = x < page.Width && page.GetPixel( x, y ).R > 200 && page.GetPixel( x, y ).G < 60;
                if ( red && start < 0 ) { start = x; }
                if ( !red && start >= 0 )
                {
                    // Start and length are turned back into whole millimetres; for example, a run
                    // from pixel 197 up to 394 gives start 50 and length 50.
                    runs.Add( Tuple.Create( (int)Math.Round( start * 0.254 ), (int)Math.Round( ( x - start ) * 0.254 ) ) );
                    start = -1;
                }
            }
            return runs;
        }

        /// <summary>Prints a red photo of the given size and returns the page.</summary>
        static Bitmap PrintRedPhoto( int width, int height )
        {
            using ( var photo = new Bitmap( width, height ) )
            {
                using ( var g = Graphics.FromImage( photo ) ) { g.Clear( Color.Red ); }
                // Uses default PageSettings, and the BitmapPrintController set below takes the
                // place of printer output.
                var printer = new ImagePrinter( photo, new PageSettings() );
                var controller = new BitmapPrintController();
                printer.Document.PrintController = controller;
                printer.Print();
                // Assert.Single checks that exactly one page was printed and returns that page.
                return Assert.Single( controller.Pages );
            }
        }

        [Fact]
        public void PrintLaysOutEightCutOuts()
        {
            // A 4:3 photo fills its cut-outs. At 10 mm two 50 mm and two 25 mm runs sit edge to
            // edge, at 40 mm only the two 50 mm ones remain, at 90 mm a row of four 35 mm runs
            // appears, and 97 mm is below them all, which makes eight cut-outs in all.
            Bitmap page = PrintRedPhoto( 400, 300 );
            Assert.Equal( new[] { Tuple.Create( 0, 50 ), Tuple.Create( 50, 50 ), Tuple.Create( 100, 25 ), Tuple.Create( 125, 25 ) }, RedRuns( page, 10 ) );
            Assert.Equal( new[] { Tuple.Create( 0, 50 ), Tuple.Create( 50, 50 ) }, RedRuns( page, 40 ) );
            Assert.Equal( new[] { Tuple.Create( 0, 35 ), Tuple.Create( 35, 35 ), Tuple.Create( 70, 35 ), Tuple.Create( 105, 35 ) }, RedRuns( page, 90 ) );
            Assert.Empty( RedRuns( page, 97 ) );
        }

        [Fact]
        public void PortraitPhotoLeavesTheCutOutsOutsideItEmpty()
        {
            // A 3:5 portrait photo is narrower than its cells and centred in them: in the first 50
            // mm cell the red starts 10 mm in and runs 30 mm, leaving 10 mm on each side, and in
            // each 35 mm cell 27 mm of red leaves 4 mm either side.
            Bitmap page = PrintRedPhoto( 300, 500 );
            Assert.Equal( new[] { Tuple.Create( 10, 30 ), Tuple.Create( 60, 30 ), Tuple.Create( 103, 20 ), Tuple.Create( 128, 20 ) }, RedRuns( page, 10 ) );
            Assert.Equal( new[] { Tuple.Create( 4, 27 ), Tuple.Create( 39, 27 ), Tuple.Create( 74, 27 ), Tuple.Create( 109, 27 ) }, RedRuns( page, 90 ) );
        }

        [Fact]
        public void PrintUsesTheCopiesOfThePageSettings()
        {
            // The Copies given in the page settings' PrinterSettings must reach the document that
            // will be printed.
            var printer = new ImagePrinter( new Bitmap( 4, 3 ), new PageSettings { PrinterSettings = { Copies = 2 } } );
            Assert.Equal( 2, printer.Document.PrinterSettings.Copies );
        }

        [Fact]
        public void PrintFileDoesNothingWhilePrintingIsDisabled()
        {
            // With printing switched off, PrintFile must return without an exception for a missing
            // file; the finally block restores the switch even if it throws, and with printing on
            // again the same file is expected to raise an ArgumentException.
            Settings.Default.PrintingEnabled = false;
            try
            {
                ImagePrinter.PrintFile( "no-such-photo.jpg" );
            }
            finally
            {
                Settings.Default.PrintingEnabled = true;
            }
            Assert.ThrowsAny<ArgumentException>( () => ImagePrinter.PrintFile( "no-such-photo.jpg" ) );
        }

        /// <summary>
        /// Two providers that differ only in the module name passed to the base constructor.
        /// </summary>
        class ModuleA : CoreSettingsProvider { public ModuleA() : base( "A" ) { } }
        class ModuleB : CoreSettingsProvider { public ModuleB() : base( "B" ) { } }

        /// <summary>
        /// SettingsA and SettingsB both have a setting called Value, so only the provider's module
        /// name keeps them apart.
        /// </summary>
        [SettingsProvider( typeof( ModuleA ) )]
        class SettingsA : ApplicationSettingsBase
        {
            [UserScopedSetting, DefaultSettingValue( "0" )]
            public int Value { get { return (int)this["Value"]; } set { this["Value"] = value; } }

            [UserScopedSetting, DefaultSettingValue( "0, 0" )]
            public Point Place { get { return (Point)this["Place"]; } set { this["Place"] = value; } }
        }

        [SettingsProvider( typeof( ModuleB ) )]
        class SettingsB : ApplicationSettingsBase
        {
            [UserScopedSetting, DefaultSettingValue( "0" )]
            public int Value { get { return (int)this["Value"]; } set { this["Value"] = value; } }
        }

        [Fact]
        public void CoreSettingsProviderKeepsModulesApartAcrossReload()
        {
            var a = new SettingsA { Value = 7, Place = new Point( 3, 4 ) };
            var b = new SettingsB { Value = 9 };
            // Saving each class is expected to write its own file at its provider's FilePath.
            a.Save();
            b.Save();
            Assert.True( File.Exists( new ModuleA().FilePath ) );
            Assert.True( File.Exists( new ModuleB().FilePath ) );

            var a2 = new SettingsA();
            var b2 = new SettingsB();
            Assert.Equal( 7, a2.Value );
            Assert.Equal( new Point( 3, 4 ), a2.Place );
            Assert.Equal( 9, b2.Value );
            // Saving B again and reloading A must still give A's 7, so a save from one module does
            // not overwrite another module's Value.
            b2.Value = 1;
            b2.Save();
            a2.Reload();
            Assert.Equal( 7, a2.Value );
        }

        [Fact]
        public void PrintingModuleRegistersItsSettingsByType()
        {
            var module = new PrintingModuleAppSettings();
            // Names are compared in order and split between config and user settings, and
            // ModuleSettings must be the very Settings.Default instance.
            Assert.Equal( new[] { "PrintingEnabled", "ShowPreview", "Landscape", "Copies", "PrinterName" }, module.GetSettingNames( SettingsType.Config ) );
            Assert.Equal( new[] { "PreviewFormWindowState", "PreviewFormLocation", "PreviewFormSize" }, module.GetSettingNames( SettingsType.User ) );
            Assert.Same( Settings.Default, module.ModuleSettings );
        }
    }
}
