/*
 * Prints one photo as a single page of tiles, configured from Settings.Default. PrintFile loads
 * the image, builds page settings and wraps them in an ImagePrinter whose PrintPage handler passes
 * the page to PrintStrategy. It prints only after an optional preview is accepted.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Mars.Printing
{
    public class ImagePrinter
    {
        private readonly Image image;
        private readonly PrintDocument document;
        public PrintDocument Document { get { return document; } }

        public ImagePrinter(Image image, PageSettings pageSettings)
        {
            this.image = image;
            // Printer settings come from the page settings, so the copies and printer name set in
            // CreatePageSettings apply to the job.
            document = new PrintDocument { DefaultPageSettings = pageSettings, PrinterSettings = pageSettings.PrinterSettings };
            document.PrintPage += PrintPage;
        }

        public void Print()
        {
            document.Print();
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            // HasMorePages is left false, so the job is one page.
            new PrintStrategy().Draw(e, image);
        }

        public static void PrintFile(string imageFilePath)
        {
            if (!Settings.Default.PrintingEnabled) { return; }
            // The bitmap is disposed when this block ends, so previewing and printing both have to
            // finish inside it.
            using (var image = new Bitmap(imageFilePath))
            {
                var printer = new ImagePrinter(image, CreatePageSettings());
                if (ShowPreview(printer.Document))
                {
                    printer.Print();
                }
            }
        }

        private static bool ShowPreview(PrintDocument document)
        {
            if (!Settings.Default.ShowPreview) { return true; }
            using (var preview = new PrintPreviewForm(document))
            {
                return preview.ShowDialog() == DialogResult.OK;
            }
        }

        private static PageSettings CreatePageSettings()
        {
            // The initializer sets Copies on the PrinterSettings instance the new PageSettings
            // already holds; an empty PrinterName keeps that instance's default printer.
            var settings = new PageSettings
            {
                PrinterSettings = { Copies = (short)Settings.Default.Copies },
                Landscape = Settings.Default.Landscape,
            };
            if (!string.IsNullOrEmpty(Settings.Default.PrinterName)) { settings.PrinterSettings.PrinterName = Settings.Default.PrinterName; }
            return settings;
        }
    }
}
