/*
 * Declares a concrete subclass of ImageInfoBase that adds no members beyond an empty constructor.
 */
using Mars.quariVia.Core;
using Mars.quariVia.Core.Processors;

namespace Mars.quariVia.Ps
{
	public class ImageInfo : ImageInfoBase
	{
		public ImageInfo()
		{
		}
	}
}
