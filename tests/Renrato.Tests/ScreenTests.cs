/*
 * Checks that the site's list, edit and flow screens show what the database holds. Each test first
 * rewrites its own rows through Site.Exec, then fetches pages through Site.Get and searches the
 * returned HTML for expected text. Tests in the database collection do not run in parallel with
 * each other, since they share one database.
 */
using System;
using Xunit;

namespace Renrato.Tests
{
    [Collection( "database" )]
    public class ScreenTests
    {
        [Fact]
        public void EveryScreenOpensWithItsLabelsAndRecord()
        {
            // Each insert follows a delete on the same key, so the test can run again on a
            // database left from an earlier run without keeping stale values; the vendor log
            // delete clears every vendor for that year.
            Site.Exec( "delete apsgroup where groupno='SG'; insert apsgroup(groupno,groupname) values('SG','Screen group');" +
                       "delete apsmachine where macno='SM'; insert apsmachine(macno,macname) values('SM','Screen press');" +
                       "delete apspartnerh where partner='SP'; insert apspartnerh(partner,partname) values('SP','Screen partner');" +
                       "delete apsfaclogh where yearno='2040'; insert apsfaclogh(yearno,monthno,totaldays) values('2040','7',17);" +
                       "delete apsvendlogh where yearno='2040'; insert apsvendlogh(vendno,yearno,monthno,totaldays) values('SV','2040','7',18);" +
                       "delete apsprodassessh where passetno='SA'; insert apsprodassessh(passetno,remark) values('SA','Screen assessment');" +
                       "delete apsvendpsseth where pssetno='SS'; insert apsvendpsseth(pssetno,remark) values('SS','Screen set')" );
            // Each entry is a page path relative to the site root, followed by strings its HTML
            // must contain: a label, a value from the seeded rows, and a link or marker. The
            // factory and vendor log lists are matched by their seeded totaldays of 17 and 18
            // rather than by a name.
            var screens = new[]
            {
                new[] { "PS/apsgrouplist.aspx", "Groups", "Screen group", "apsgroupeditsave.aspx?groupno=SG&style=0" },
                new[] { "PS/apsmachinelist.aspx", "Machines", "Screen press", "apsmachineeditsave.aspx?macno=SM&style=0" },
                new[] { "APS/apspartnerlist.aspx", "Partners", "Screen partner", "../PS/apspartneredit.aspx?partner=SP" },
                new[] { "APS/apsfacloglist.aspx", "Factory logs", "17", "../PS/apsfaclogedit.aspx?yearno=2040&monthno=7" },
                new[] { "APS/apsvendloglist.aspx", "Vendor logs", "18", "../PS/apsvendlogedit.aspx?vendno=SV&yearno=2040&monthno=7" },
                new[] { "PS/apsprodassesslist.aspx", "Production assessments", "Screen assessment", "apsprodassessedit.aspx?passetno=SA" },
                new[] { "PS/apsgroupedit.aspx?groupno=SG", "Group name", "value=\"Screen group\"", "apsgroupeditsave.aspx?style=0&groupno=SG" },
                new[] { "PS/apsmachineedit.aspx?macno=SM", "Machine name", "value=\"Screen press\"", "apsmachineeditsave.aspx?style=0&macno=SM" },
                new[] { "PS/apspartneredit.aspx?partner=SP", "Partner name", "Person no.", "apspartneredititem.aspx?partner=SP" },
                new[] { "PS/apsfaclogedit.aspx?yearno=2040&monthno=7", "Total days", "Add line", "apsfaclogedititem.aspx?yearno=2040&monthno=7" },
                new[] { "PS/apsvendlogedit.aspx?vendno=SV&yearno=2040&monthno=7", "Persons", "Add line", "apsvendlogedititem.aspx?vendno=SV&yearno=2040&monthno=7" },
                new[] { "PS/apsprodassessedit.aspx?passetno=SA", "Assessment no.", "History", "apsprodassessitem.aspx?passetno=SA" },
                new[] { "PS/apsvendpssetedit.aspx?pssetno=SS", "Set no.", "value=\"Screen set\"", "History" },
            };
            foreach ( string[] screen in screens )
            {
                // Paths get a ../ prefix because the client's base address ends in the PS folder;
                // PS/apsgrouplist.aspx resolves back into PS, while APS/apspartnerlist.aspx
                // reaches the sibling APS folder.
                string html = Site.Get( "../" + screen[0] );
                // This is a plain substring test, so a short value such as 17 also passes if it
                // appears anywhere else on the page; the failure message names the page and the
                // missing string.
                for ( int i = 1; i < screen.Length; i++ ) { Assert.True( html.Contains( screen[i] ), screen[0] + " lacks " + screen[i] ); }
            }
        }

        [Fact]
        public void FlowScreenShowsApprovalStateAndHistory()
        {
            // Seeds FA with dook 1 and one history row, and FB with dook 0 and an alert for the
            // assessment function, after clearing earlier rows for those keys.
            Site.Exec( "delete apsprodassessh where passetno in ('FA','FB'); delete apsprodassesshist where passetno='FA'; delete asyalert where refno='FB';" +
                       "insert apsprodassessh(passetno,dook) values('FA',1); insert apsprodassessh(passetno,dook) values('FB',0);" +
                       "insert apsprodassesshist(passetno,dodt,doby,dotype,remark) values('FA','2041-01-02','boss','approve','fine');" +
                       "insert asyalert(refno,funcno,dotype) values('FB','PS_BA_PRODASSESS','check')" );
            // These paths are already relative to the PS base address, so they need no ../ prefix.
            string approved = Site.Get( "apsprodassessedit.aspx?passetno=FA" );
            Assert.Contains( "<p>Approved</p>", approved );
            // The history row must render as adjacent cells in the order date, by, type, remark,
            // with no whitespace between them.
            Assert.Contains( "<td>2041-01-02</td><td>boss</td><td>approve</td><td>fine</td>", approved );
            // FB must show its alert's dotype after the waiting label.
            Assert.Contains( "<p>Waiting for: check</p>", Site.Get( "apsprodassessedit.aspx?passetno=FB" ) );
        }
    }
}
