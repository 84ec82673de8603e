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
	/// Summary description for apsvendpssetedit.
	/// </summary>
	public class apsvendpssetedit : renrato.Components.common.FlowPage
	{
		protected string pssetno = "";
		protected string gthavepd = "";
		protected string getqtyoversto = "";

		private void Page_Load(object sender, System.EventArgs e)
		{
			pssetno = Request.QueryString["pssetno"];

			// Passes the header table, history table, key column, key value and function code to
			// the base setup. pssetno is read from the query first.
			base.Page_Load("apsvendpsseth", "apsvendpssethist", "pssetno", pssetno, "PS_BA_VENDPSSET");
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
