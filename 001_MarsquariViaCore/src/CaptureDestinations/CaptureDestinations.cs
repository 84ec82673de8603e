/*
 * Three places a capture can go. Each receives the processed ProcessorContext and sends its
 * Preview image on: to a file through IImageSaver, to the clipboard, or to the TWAIN client of an
 * open session.
 */
using System.Drawing;
using System.IO;
using System.Reactive.Concurrency;
using System.Windows.Forms;
using Mars.quariVia.Core.Concurrency;
using Mars.quariVia.Core.Messaging.Twain;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.Services;

namespace Mars.quariVia.Core.CaptureDestinations
{
    /// <summary>Saves the processed picture to a file through the image saver.</summary>
    public class FileCaptureDestination : ICaptureDestination
    {
        private readonly IImageSaver imageSaver;

        public FileCaptureDestination( IImageSaver imageSaver )
        {
            this.imageSaver = imageSaver;
        }

        public void Receive<TImageInfo>( ProcessorContext<TImageInfo> context )
        {
            // The picture's property items are passed along with the image.
            imageSaver.Save( context.Preview, context.PropertyItems );
        }
    }

    /// <summary>Puts the processed picture on the clipboard, from the UI thread.</summary>
    public class ClipboardCaptureDestination : ICaptureDestination
    {
        private readonly IScheduler uiScheduler;
        private readonly IStatusService statusService;

        public ClipboardCaptureDestination( IScheduler uiScheduler, IStatusService statusService )
        {
            this.uiScheduler = uiScheduler;
            this.statusService = statusService;
        }

        public void Receive<TImageInfo>( ProcessorContext<TImageInfo> context )
        {
            // The copy is handed to the UI thread as a separate image from the context's preview.
            var image = new Bitmap( context.Preview );
            // Clipboard calls need an STA thread, and a capture's thread-pool task is not one, so
            // the call runs on the UI scheduler.
            uiScheduler.ScheduleAndWait( () => Clipboard.SetImage( image ) );
            statusService.Update( Resources.Status_Copied );
        }
    }

    /// <summary>Hands the processed picture, as a JPEG, to the TWAIN client of the session.</summary>
    public class TwainCaptureDestination : ICaptureDestination
    {
        private readonly IStatusService statusService;

        public TwainCaptureDestination( IStatusService statusService )
        {
            this.statusService = statusService;
        }

        public void Receive<TImageInfo>( ProcessorContext<TImageInfo> context )
        {
            using ( var jpeg = new MemoryStream() )
            {
                // The JPEG is encoded in memory and passed to DeliverImage, which prefixes its
                // length. With no open session nothing is sent, and the status is updated either
                // way.
                context.Preview.Save( jpeg, System.Drawing.Imaging.ImageFormat.Jpeg );
                TwainMessenger.Instance.DeliverImage( jpeg.ToArray() );
            }
            statusService.Update( Resources.Status_SentToTwain );
        }
    }
}
