using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.Services;

namespace Mars.quariVia.Core.Processing
{
    /// <summary>
    /// Saves a captured picture as a JPEG with the source's property items into the capture folder
    /// (the setting, or the user's Pictures folder), named by the time, and tells the status bar
    /// and the log.
    /// </summary>
    class JpegImageSaver : IImageSaver
    {
        private readonly IStatusService statusService;

        public JpegImageSaver( IStatusService statusService )
        {
            this.statusService = statusService;
        }

        public static string CaptureFolder
        {
            get
            {
                string folder = Settings.Default.CaptureFolder;
                return string.IsNullOrEmpty( folder ) ? Environment.GetFolderPath( Environment.SpecialFolder.MyPictures ) : folder;
            }
        }

        public void Save( Image image, IEnumerable<PropertyItem> propertyItems )
        {
            Directory.CreateDirectory( CaptureFolder );
            string path = Path.Combine( CaptureFolder, DateTime.Now.ToString( "yyyyMMdd_HHmmss_fff" ) + ".jpg" );
            foreach ( PropertyItem item in propertyItems ?? Enumerable.Empty<PropertyItem>() ) { image.SetPropertyItem( item ); }
            ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First( c => c.FormatID == ImageFormat.Jpeg.Guid );
            using ( var parameters = new EncoderParameters( 1 ) )
            {
                parameters.Param[0] = new EncoderParameter( Encoder.Quality, 95L );
                image.Save( path, jpeg, parameters );
            }
            Mars.Common.Logging.Log.Info( "Saved " + path );
            statusService.Update( string.Format( Resources.Status_Saved, path ) );
        }
    }
}
