using System;
using System.IO;

namespace Mars.Common.Tools
{
    public static class IOUtils
    {
        /// <summary>Deletes the file if it is there; false when it could not be deleted.</summary>
        public static bool TryDeleteFile( string path )
        {
            try
            {
                File.Delete( path );
                return true;
            }
            catch ( IOException ) { return false; }
            catch ( UnauthorizedAccessException ) { return false; }
        }
    }
}
