using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace Mars.quariVia.Core.Processing
{
    /// <summary>
    /// Declares a service that writes an image together with the given metadata property items.
    /// </summary>
    public interface IImageSaver : IService
    {
        void Save( Image image, IEnumerable<PropertyItem> propertyItems );
    }
}
