/*
 * Create gathers the product name, version, system description and the last 100 log lines into a
 * report. ToString lays them out as labelled plain text, and Send posts that text to a URL.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Mars.Common.Core;
using Mars.Common.Logging;

namespace Mars.Common.Tools
{
    /// <summary>What a user sends when something went wrong: the product, its version, the system and the log's tail.</summary>
    public class ErrorReport
    {
        public string Product { get; set; }
        public string Version { get; set; }
        public string System { get; set; }
        public string LogTail { get; set; }

        public static ErrorReport Create()
        {
            // If no log file exists, the tail is empty.
            string[] log = File.Exists( Log.FilePath ) ? File.ReadAllLines( Log.FilePath ) : new string[0];
            // Skip keeps the last 100 lines: with 250 lines it skips 150, and with fewer than 100
            // Math.Max gives 0, so every line stays.
            return new ErrorReport
            {
                Product = AppInfo.ProductName,
                Version = AppInfo.Version,
                System = Environment.OSVersion + ", " + ( Environment.Is64BitProcess ? "64" : "32" ) + "-bit, .NET " + Environment.Version,
                LogTail = string.Join( Environment.NewLine, log.Skip( Math.Max( 0, log.Length - 100 ) ) )
            };
        }

        public override string ToString()
        {
            return "Product: " + Product + "\nVersion: " + Version + "\nSystem: " + System + "\nLog:\n" + LogTail + "\n";
        }

        /// <summary>Posts the report to the receiver; false when it did not take it.</summary>
        public bool Send( string url )
        {
            try
            {
                using ( var client = new HttpClient { Timeout = TimeSpan.FromSeconds( 10 ) } )
                {
                    // Blocking on Result wraps request failures and timeouts in an
                    // AggregateException; a non-success status also returns false.
                    return client.PostAsync( url, new StringContent( ToString(), Encoding.UTF8, "text/plain" ) ).Result.IsSuccessStatusCode;
                }
            }
            catch ( AggregateException )
            {
                return false;
            }
        }
    }
}
