/*
 * Signature of Worker.NewResult; previewFrame is a new clone for each call.
 */
using System.Drawing;

namespace Mars.quariVia.Core.Processing
{
    public delegate void WorkerResultHandler<in TImageInfo>( Bitmap previewFrame, TImageInfo imageInfo );
}
