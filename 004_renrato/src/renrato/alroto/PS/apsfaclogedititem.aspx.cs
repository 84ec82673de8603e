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
	/// Summary description for apsfaclogedititem.
	/// </summary>
	public class apsfaclogedititem : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			
			string saveflag = Request.QueryString["save"];
			string DBStr = (string)Session["DBStr"];

			// save=1 posts an XML body to be saved. Any other value returns the record for monthno
			// and yearno.
			if (saveflag != null && saveflag == "1")
			{
				XmlDocument xmlDoc = new XmlDocument();
				// The whole request body is parsed as XML. Malformed input throws here, before the
				// content type is set.
				xmlDoc.Load(Request.InputStream);
				
				Response.ContentType="text/xml";
				Response.Write(renrato.Components.PS.VApsfaclogXML.Saveitem(xmlDoc, DBStr));		
			}
			else
			{
				string monthno = Request.QueryString["monthno"];
				string yearno = Request.QueryString["yearno"];

				Response.ContentType="text/xml";
				// The declaration is written here, so Getitem's output must not carry its own.
				Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
				Response.Write(renrato.Components.PS.VApsfaclogXML.Getitem(monthno, yearno, DBStr));		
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
