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
	/// Summary description for apsvendlogedit.
	/// </summary>
	public class apsvendlogedit : renrato.Components.common.NoFlowPage
	{
		protected string vendno = "";
		protected string monthno = "";
		protected string yearno = "";
		protected string flowtype = "";
		protected string firstpri = "";
		protected string firstflow = "";
		protected bool havedoneo = false;
		protected bool havedoner = false;
		protected bool gthavepd = false;
		protected bool getqtyoversto = false;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The query values are read before base.Page_Load runs. A missing key replaces the ""
			// default with null, and the boolean fields keep false.
			vendno = Request.QueryString["vendno"];
			yearno = Request.QueryString["yearno"];
			monthno = Request.QueryString["monthno"];
			flowtype = Request.QueryString["flowtype"];

			base.Page_Load();
			if(!IsPostBack)
			base.LoadLanguageTags("PS");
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
