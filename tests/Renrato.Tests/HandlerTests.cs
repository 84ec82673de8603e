/*
 * Runs the renrato PS pages and XML components against a live site and database, through the Site
 * helper for SQL, HTTP calls and rowset XML. Each test first deletes and inserts the rows it
 * needs, then saves through a page or a component and checks both the reply and the table
 * contents. The saves share one scheme: editmode in the rowset is 1 for a new record, 2 for a
 * change and 3 for a delete, success replies with ok: followed by a key, and several failures
 * reply with a numeric code. The class is in the database collection, so its tests run one at a
 * time with no other collection beside them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Xml;
using renrato.Components.PS;
using Xunit;

namespace Renrato.Tests
{
    [Collection( "database" )]
    public class HandlerTests
    {
        /// <summary>
        /// XPath for the line rows, which sit as z:row elements inside the header z:row of the
        /// rowset data.
        /// </summary>
        const string Lines = "//rs:data/z:row/z:row";

        [Fact]
        public void GroupDeleteThroughThePage()
        {
            Site.Exec( "delete apsgroup where groupno='GT'; insert apsgroup(groupno,groupname) values('GT','Test group')" );
            // The save page called with only the group number is expected to delete the group and
            // answer True.
            Assert.Equal( "True", Site.Get( "apsgroupeditsave.aspx?groupno=GT&style=0" ) );
            Assert.Equal( 0, Convert.ToInt32( Site.Scalar( "select count(*) from apsgroup where groupno='GT'" ) ) );
        }

        [Fact]
        public void MachineDeleteRefusedWhileATableNamesIt()
        {
            Site.Exec( "delete apsmachine where macno='MT'; insert apsmachine(macno,macname,groupno) values('MT','Press','GX');" +
                       "delete apsmachinetables; insert apsmachinetables values('apsgroup','groupno')" );
            Site.Exec( "delete apsgroup where groupno='MT'; insert apsgroup(groupno) values('MT')" );
            // While apsmachinetables names apsgroup.groupno and an apsgroup row holds MT, deleting
            // machine MT is refused with code 100; once that row is gone the page deletes the
            // machine.
            Assert.Equal( "100", VApsmachine.delhead( "MT", "0", Site.DBStr ) );
            Site.Exec( "delete apsgroup where groupno='MT'" );
            Assert.Equal( "True", Site.Get( "apsmachineeditsave.aspx?macno=MT&style=0" ) );
            Assert.Equal( 0, Convert.ToInt32( Site.Scalar( "select count(*) from apsmachine where macno='MT'" ) ) );
            Site.Exec( "delete apsmachinetables" );
        }

        [Fact]
        public void PartnerSavedUpdatedLoadedAndDeleted()
        {
            Site.Exec( "delete apspartnerh where partner='PT'; delete apspartneri where partner='PT'; delete apepersdocu where pers_no in ('P1','P2');" +
                       "insert apepersdocu values('P1','Smith'); insert apepersdocu values('P2','Jones')" );
            string members = "<z:row pers_no='P1'/><z:row pers_no='P2'/>";
            // The first post creates partner PT with members P1 and P2; the second changes the
            // name and sends only P2. A load then shows Team B with one line, for Jones, so a
            // change replaces the lines with those sent.
            Assert.Equal( "ok:PT", Site.Post( "apspartneredititem.aspx?save=1", Site.Rowset( "partner='PT' partname='Team' jzno='' remark='' createby='admin' lasteditby='admin' editmode='1'", members ).OuterXml ) );
            Assert.Equal( "ok:PT", Site.Post( "apspartneredititem.aspx?save=1", Site.Rowset( "partner='PT' partname='Team B' jzno='' remark='' lasteditby='admin' editmode='2'", "<z:row pers_no='P2'/>" ).OuterXml ) );

            string xml = Site.Get( "apspartneredititem.aspx?partner=PT" );
            Assert.Equal( "Team B", ( (XmlElement)Site.Rows( xml, "//rs:data/z:row" )[0] ).GetAttribute( "partname" ) );
            XmlNodeList rows = Site.Rows( xml, Lines );
            Assert.Single( rows );
            Assert.Equal( "Jones", ( (XmlElement)rows[0] ).GetAttribute( "lastname" ) );

            // Creating PT a second time is refused and leaves its single line untouched.
            string refused = Site.Post( "apspartneredititem.aspx?save=1", Site.Rowset( "partner='PT' partname='Again' editmode='1'", members ).OuterXml );
            Assert.DoesNotContain( "ok:", refused );
            Assert.Equal( 1, Convert.ToInt32( Site.Scalar( "select count(*) from apspartneri where partner='PT'" ) ) );

            // Delete mode removes the header and its lines together.
            Assert.Equal( "ok:PT", Site.Post( "apspartneredititem.aspx?save=1", Site.Rowset( "partner='PT' editmode='3'", members ).OuterXml ) );
            Assert.Equal( 0, Convert.ToInt32( Site.Scalar( "select count(*) from apspartnerh where partner='PT'" ) ) );
            Assert.Equal( 0, Convert.ToInt32( Site.Scalar( "select count(*) from apspartneri where partner='PT'" ) ) );
        }

        [Fact]
        public void FactoryLogSavedInOneTransaction()
        {
            Site.Exec( "delete apsfaclogh where yearno='2030'; delete apsfaclogi where yearno='2030'" );
            string header = "yearno='2030' monthno='3' dodt='2030-03-01T00:00:00' doby='admin' totaldays='20' remark='March' createby='admin' lasteditby='admin' editmode='1'";
            string line = "<z:row sortno='1' daysum='5' remark='week' sdate='2030-03-01' edate='2030-03-05' createby='admin' lasteditby='admin' editmode='1'/>";
            // The success reply carries the month number, 3, not the whole key.
            Assert.Equal( "ok:3", VApsfaclogXML.Saveitem( Site.Rowset( header, line ), Site.DBStr ) );

            XmlNodeList lines = Site.Rows( VApsfaclogXML.Getitem( "3", "2030", Site.DBStr ), Lines );
            Assert.Equal( "5", ( (XmlElement)lines[0] ).GetAttribute( "daysum" ) );
            string seqno = ( (XmlElement)lines[0] ).GetAttribute( "seqno" );

            string changed = "<z:row seqno='" + seqno + "' sortno='2' daysum='6' remark='w' sdate='2030-03-01' edate='2030-03-06' lasteditby='admin' editmode='2'/>";
            string broken = "<z:row sortno='3' daysum='1' remark='x' sdate='not a date' edate='2030-03-06' editmode='1'/>";
            // The second save changes totaldays and one line but adds a line with an unparsable
            // date. The reply is code 10, and totaldays and daysum keep their old 20 and 5, so the
            // header and all lines commit or fail together.
            Assert.Equal( "10", VApsfaclogXML.Saveitem( Site.Rowset( header.Replace( "editmode='1'", "editmode='2'" ).Replace( "'20'", "'21'" ), changed + broken ), Site.DBStr ) );
            Assert.Equal( 20.0, Convert.ToDouble( Site.Scalar( "select totaldays from apsfaclogh where yearno='2030'" ) ) );
            Assert.Equal( 5.0, Convert.ToDouble( Site.Scalar( "select daysum from apsfaclogi where yearno='2030'" ) ) );

            // A delete with only the key fields and no lines also clears the lines.
            Assert.Equal( "ok:3", VApsfaclogXML.Saveitem( Site.Rowset( "yearno='2030' monthno='3' editmode='3'", "" ), Site.DBStr ) );
            Assert.Equal( 0, Convert.ToInt32( Site.Scalar( "select count(*) from apsfaclogi where yearno='2030'" ) ) );
        }

        [Fact]
        public void VendorLogSavedAndLoadedForItsVendor()
        {
            Site.Exec( "delete apsvendlogh where yearno='2031'; delete apsvendlogi where yearno='2031'" );
            string line = "<z:row sortno='1' daysum='4' remark='' sdate='2031-01-02' edate='2031-01-05' createby='a' lasteditby='a' editmode='1'/>";
            // Two vendors save the same month, one with a line and one without, and each load must
            // return only its own vendor's header and lines.
            Assert.Equal( "ok:1", VApsvendlogXML.Saveitem( Site.Rowset( "vendno='V1' yearno='2031' monthno='1' dodt='2031-01-31' doby='admin' totaldays='3' persum='2' remark='' createby='a' lasteditby='a' editmode='1'", line ), Site.DBStr ) );
            Assert.Equal( "ok:1", VApsvendlogXML.Saveitem( Site.Rowset( "vendno='V2' yearno='2031' monthno='1' dodt='2031-01-31' doby='admin' totaldays='9' persum='1' remark='' createby='a' lasteditby='a' editmode='1'", "" ), Site.DBStr ) );

            string xml = Site.Get( "apsvendlogedititem.aspx?vendno=V1&monthno=1&yearno=2031" );
            Assert.Equal( "3", ( (XmlElement)Site.Rows( xml, "//rs:data/z:row" )[0] ).GetAttribute( "totaldays" ) );
            Assert.Equal( "4", ( (XmlElement)Site.Rows( xml, Lines )[0] ).GetAttribute( "daysum" ) );
            Assert.Empty( Site.Rows( VApsvendlogXML.Getitem( "V2", "1", "2031", Site.DBStr ), Lines ) );
        }

        static string Assessment( string passetno, string editmode, string dodt )
        {
            // Builds the header attributes of an assessment; passetno may be empty, in which case
            // the save assigns a number.
            return "passetno='" + passetno + "' dodt='" + dodt + "' doby='admin' sdate='2032-01-01' edate='2032-01-31' remark='' note1='' createby='maker' lasteditby='maker' editmode='" + editmode + "'";
        }

        [Fact]
        public void AssessmentApprovedAtOnceWithoutWorkflow()
        {
            // With no workflow rows for PS_BA_PRODASSESS and the day's sequence counter removed,
            // the first two saves get numbers ending 0001 and 0002 after the day's digits and are
            // approved at once with dook 1.
            Site.Exec( "delete asyflow where funcno='PS_BA_PRODASSESS'; delete apsprodassessh where passetno like '20320105%'; delete asyseqno where seqdate='2032-01-05'" );
            string line = "<z:row vendno='TOTAL' sortno='1' chanass='1.5' assqty='10' remark='' createby='a' lasteditby='a' editmode='1'/>";
            Assert.Equal( "ok:203201050001", Site.Post( "apsprodassessitem.aspx?save=1", Site.Rowset( Assessment( "", "1", "2032-01-05" ), line ).OuterXml ) );
            Assert.Equal( "ok:203201050002", VApasseditXML.SaveItem( Site.Rowset( Assessment( "", "1", "2032-01-05" ), "" ), Site.DBStr ) );

            string xml = Site.Get( "apsprodassessitem.aspx?passetno=203201050001" );
            Assert.Equal( "1", ( (XmlElement)Site.Rows( xml, "//rs:data/z:row" )[0] ).GetAttribute( "dook" ) );
            // The line for vendno TOTAL is expected to load with the vendor name Whole plant.
            Assert.Equal( "Whole plant", ( (XmlElement)Site.Rows( xml, Lines )[0] ).GetAttribute( "vendname" ) );
        }

        [Fact]
        public void AssessmentRoutedToTheNextWorkflowStep()
        {
            // With two workflow steps, check and approve, the save leaves dook at 0 and raises an
            // alert for the first step; the steps are deleted afterwards so other tests see no
            // workflow.
            Site.Exec( "delete asyflow where funcno='PS_BA_PRODASSESS'; delete apsprodassessh where passetno='PA1'; delete asyalert where refno='PA1';" +
                       "insert asyflow values('PS_BA_PRODASSESS',1,'check'); insert asyflow values('PS_BA_PRODASSESS',2,'approve')" );
            Assert.Equal( "ok:PA1", VApasseditXML.SaveItem( Site.Rowset( Assessment( "PA1", "1", "2032-02-01" ), "" ), Site.DBStr ) );
            Assert.Equal( 0, Convert.ToInt32( Site.Scalar( "select dook from apsprodassessh where passetno='PA1'" ) ) );
            Assert.Equal( "check", Site.Scalar( "select dotype from asyalert where refno='PA1' and funcno='PS_BA_PRODASSESS'" ) );
            Site.Exec( "delete asyflow where funcno='PS_BA_PRODASSESS'" );
        }

        [Fact]
        public void AssessmentErrorCodesComeFromTheDatabase()
        {
            Site.Exec( "delete apsprodassessh where passetno in ('PE1','PE2')" );
            // An impossible date in the header gives code 20 and a non-numeric chanass in a line
            // gives 10, and neither assessment header is written.
            Assert.Equal( "20", VApasseditXML.SaveItem( Site.Rowset( Assessment( "PE1", "1", "2032-13-45" ), "" ), Site.DBStr ) );
            Assert.Equal( "10", VApasseditXML.SaveItem( Site.Rowset( Assessment( "PE2", "1", "2032-01-01" ), "<z:row vendno='V' sortno='1' chanass='much' assqty='1' editmode='1'/>" ), Site.DBStr ) );
            Assert.Equal( 0, Convert.ToInt32( Site.Scalar( "select count(*) from apsprodassessh where passetno in ('PE1','PE2')" ) ) );
        }

        [Fact]
        public void DailySummaryRunsTheStoredProcedure()
        {
            // The factory line covers the first two days with daysum 2 and the vendor line the
            // last two with daysum 3; the stored procedure's row for the middle day, which both
            // cover, is expected to total 5.
            Site.Exec( "delete apsfaclogi where yearno='2033'; delete apsvendlogi where yearno='2033';" +
                       "insert apsfaclogi(yearno,monthno,sortno,daysum,sdate,edate) values('2033','1',1,2,'2033-01-01','2033-01-02');" +
                       "insert apsvendlogi(vendno,yearno,monthno,sortno,daysum,sdate,edate) values('V1','2033','1',1,3,'2033-01-02','2033-01-03')" );
            new VApsfaclogXML().DofaclogToDB( "2033-01-01", "2033-01-03", Site.DBStr );
            Assert.Equal( 5.0, Convert.ToDouble( Site.Scalar( "select facdays+venddays from apsfaclogday where dodate='2033-01-02'" ) ) );

            string file = Path.Combine( Path.GetTempPath(), "apsfaclog-" + Guid.NewGuid() + ".xml" );
            // Dofaclog writes the day rows for the range to the given file as rowset XML: three
            // days, the third with venddays 3 and a dodate that includes the time.
            new VApsvendlogXML().Dofaclog( file, "2033-01-01", "2033-01-03", Site.DBStr );
            XmlNodeList days = Site.Rows( File.ReadAllText( file ), "//rs:data/z:row" );
            Assert.Equal( 3, days.Count );
            Assert.Equal( "3", ( (XmlElement)days[2] ).GetAttribute( "venddays" ) );
            Assert.Equal( "2033-01-03T00:00:00", ( (XmlElement)days[2] ).GetAttribute( "dodate" ) );
        }

        [Fact]
        public void ReportPagesRedirectWithTheSessionCompany()
        {
            // Redirects are not followed, so the 302 Found status and its Location header can be
            // read directly.
            using ( var client = new HttpClient( new HttpClientHandler { AllowAutoRedirect = false } ) )
            {
                HttpResponseMessage response = client.GetAsync( "http://127.0.0.1:8080/alroto/PS/apsvendlogeditXML.aspx?fromdate=2033-01-01&todate=2033-01-31" ).Result;
                Assert.Equal( HttpStatusCode.Found, response.StatusCode );
                // The redirect must carry the report file, the procedure name, the session company
                // 01 and the two range dates joined by a comma.
                Assert.EndsWith( "rptfile=apsfaclog.rpt&dotype=2&dbname=Apsfaclog_sp&compId=01&strCON1=2033-01-01,2033-01-31", response.Headers.Location.ToString() );
            }
        }
    }
}
