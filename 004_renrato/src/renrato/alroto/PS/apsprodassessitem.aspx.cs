using System;
using System.ComponentModel;
using System.Xml;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace renrato.alroto.PS
{
	/// <summary>
	/// Summary description for apsprodassessitem.
	/// </summary>
	public class apsprodassessitem : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			string saveflag = Request.QueryString["save"];
			string DBStr = (string)Session["DBStr"];

			// Set before either branch, so save responses and read responses are both sent as XML.
			Response.ContentType="text/xml";
			if (saveflag != null && saveflag == "1")
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.Load(Request.InputStream);
                // The save path writes no declaration of its own. The read path writes one before
                // GetItem's output.
                Response.Write(renrato.Components.PS.VApasseditXML.SaveItem(xmlDoc, DBStr));
			}
			else
			{
				string passetno = Request.QueryString["passetno"];
				Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				Response.Write(renrato.Components.PS.VApasseditXML.GetItem(passetno, DBStr));
			}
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
