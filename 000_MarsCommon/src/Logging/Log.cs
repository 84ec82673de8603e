/*
 * Each write recomputes the path from the settings folder, creates the folder if needed and
 * appends one line under a lock, so concurrent writers in this process do not interleave. Only IO
 * and access errors are swallowed.
 */
using System;
using System.IO;
using Mars.Common.Profiles;

namespace Mars.Common.Logging
{
    /// <summary>
    /// Appends dated lines to mars.log in the settings folder; logging never throws.
    /// </summary>
    public static class Log
    {
        private static readonly object sync = new object();

        public static string FilePath { get { return Path.Combine( CoreSettingsProvider.SettingsFolder, "mars.log" ); } }

        public static void Info( string message ) { Write( "INFO", message ); }
        public static void Warn( string message ) { Write( "WARN", message ); }
        public static void Error( string message ) { Write( "ERROR", message ); }

        private static void Write( string level, string message )
        {
            try
            {
                lock ( sync )
                {
                    Directory.CreateDirectory( CoreSettingsProvider.SettingsFolder );
                    // Each line holds the local time stamp, the level and the message, for example
                    // a time stamp followed by "ERROR Unhandled: ...".
                    File.AppendAllText( FilePath, string.Format( "{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine ) );
                }
            }
            catch ( IOException ) { }
            catch ( UnauthorizedAccessException ) { }
        }
    }
}
