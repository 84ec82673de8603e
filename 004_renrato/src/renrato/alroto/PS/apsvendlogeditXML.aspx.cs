using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace renrato.alroto.PS
{
	/// <summary>
	/// Summary description for apsvendlogeditXML.
	/// </summary>
	public class apsvendlogeditXML : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
            // Trim throws when fromdate or todate is missing from the query string.
            string fromdate=Request.QueryString["fromdate"].Trim();
            string todate=Request.QueryString["todate"].Trim();
			string COMPID=(string)Session["COMPID"];
		
			renrato.Components.PS.VApsvendlogXML vapsvendlog=new renrato.Components.PS.VApsvendlogXML();

			string rp;
            // The two dates are joined with a comma into strCON1: fromdate "a" and todate "b" give
            // "a,b".
            rp = "../rpt/CommonRPTMM.asp?rptfile=apsfaclog.rpt&dotype=2&dbname=Apsfaclog_sp&compId=" + COMPID + "&strCON1=" + fromdate + "," + todate;
			Response.Redirect(rp);

		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
