/*
 * Holds a camera's fixed internal and display names; ToString returns the display name, so list
 * controls show that.
 */
using Mars.Common.Interfaces;

namespace Mars.Common.Cameras
{
    public class CameraInfo : ICameraInfo
    {
        public CameraInfo( string internalName, string name )
        {
            InternalName = internalName;
            Name = name;
        }

        public string InternalName { get; }
        public string Name { get; }

        public override string ToString() { return Name; }
    }
}
