// Stand-in for the MSXML COM interop (DOMDocument, DOMDocumentClass): a thin wrapper over
// System.Xml with the members the site calls, since COM is not there on these machines.
using System.Runtime.InteropServices;
using System.Xml;

namespace MSXML
{
    [ComImport, Guid( "2933BF81-7B36-11D2-B20E-00C04F983E60" ), CoClass( typeof( DOMDocumentClass ) )]
    public interface DOMDocument
    {
        bool loadXML( string bstrXML );
        void save( object destination );
        string xml { get; }
    }

    public class DOMDocumentClass : DOMDocument
    {
        private readonly XmlDocument document = new XmlDocument();

        public bool loadXML( string bstrXML )
        {
            try
            {
                document.LoadXml( bstrXML );
                return true;
            }
            catch ( XmlException )
            {
                return false;
            }
        }

        public void save( object destination )
        {
            document.Save( (string)destination );
        }

        public string xml { get { return document.OuterXml; } }
    }
}
