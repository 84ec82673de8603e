/*
 * Gives the tests two shared entry points: SQL against the database, with a fresh connection for
 * each call, and HTTP requests to the site through one HttpClient rooted at the PS folder. It also
 * builds and reads XML rowset documents that use the rs and z prefixes.
 */
using System;
using System.Data.SqlClient;
using System.Net.Http;
using System.Text;
using System.Xml;

namespace Renrato.Tests
{
    /// <summary>
    /// The database through the SQL Server stand-in, and the site through nginx, both started by
    /// test.sh (scripts/start-site.sh).
    /// </summary>
    static class Site
    {
        public const string DBStr = "Data Source=127.0.0.1,14330;Initial Catalog=renrato;User ID=renrato;Password=renrato";
        public static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri( "http://127.0.0.1:8080/alroto/PS/" ) };

        public static object Scalar( string sql )
        {
            using ( var connection = new SqlConnection( DBStr ) )
            {
                connection.Open();
                // Runs the whole batch and returns the first column of the first row of the first
                // result set; the using block closes the connection even on error.
                return new SqlCommand( sql, connection ).ExecuteScalar();
            }
        }

        /// <summary>
        /// Calls Scalar and discards its result, so a batch of several statements runs in one round
        /// trip.
        /// </summary>
        public static void Exec( string sql ) { Scalar( sql ); }

        /// <summary>
        /// Blocks on the async call; a non-success status throws, wrapped in an AggregateException
        /// by Result.
        /// </summary>
        public static string Get( string page ) { return Http.GetStringAsync( page ).Result; }

        public static string Post( string page, string xml )
        {
            // Unlike Get, a non-success status does not throw here, and the body is returned
            // whatever the status.
            return Http.PostAsync( page, new StringContent( xml, Encoding.UTF8, "text/xml" ) ).Result.Content.ReadAsStringAsync().Result;
        }

        public static XmlDocument Rowset( string header, string lines )
        {
            var doc = new XmlDocument();
            // header is spliced in as raw attribute text and lines as raw child XML, so both must
            // already be well-formed and escaped.
            doc.LoadXml( "<xml xmlns:rs='urn:schemas-microsoft-com:rowset' xmlns:z='#RowsetSchema'><rs:data><z:row " + header + ">" + lines + "</z:row></rs:data></xml>" );
            return doc;
        }

        /// <summary>The rows of a rowset answer: the header row, then its nested rows.</summary>
        public static XmlNodeList Rows( string xml, string path )
        {
            var doc = new XmlDocument();
            // Skips any text before the first <xml; if there is none, IndexOf returns -1 and
            // Substring throws.
            doc.LoadXml( xml.Substring( xml.IndexOf( "<xml" ) ) );
            // The rs: and z: prefixes in path are resolved through the namespace manager from
            // ConvertXml.
            return doc.SelectNodes( path, renrato.Components.common.ConvertXml.getNamespaceManager_rsz( doc.NameTable ) );
        }
    }
}
