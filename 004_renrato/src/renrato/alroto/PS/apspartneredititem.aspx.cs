/*
 * Serves one partner record as XML. A request without save=1 returns the apspartnerh header
 * together with its apspartneri member rows. A request with save=1 reads an XML body and writes it
 * back in one transaction: it applies the header row's editmode, then deletes all of the partner's
 * member rows and reinserts the nested ones, so the posted list replaces the stored list. The
 * reply is "ok:" plus the partner code, or the exception message after a rollback.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace renrato.alroto.PS
{
	/// <summary>
	/// Summary description for apspartneredititem.
	/// </summary>
	public class apspartneredititem : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
            string saveflag = Request.QueryString["save"];
            string DBStr = (string)Session["DBStr"];

            Response.ContentType = "text/xml";
            if (saveflag != null && saveflag == "1")
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(Request.InputStream);
                // Every single quote in the posted document is doubled and the text is parsed
                // again, so values spliced into the quoted SQL literals below keep their quotes.
                // The partner code echoed in the reply carries the doubled quotes as well.
                xmlDoc.LoadXml(xmlDoc.InnerXml.Replace("'", "''"));

                string sql = "";
                string r = "";
                SqlCommand cmd = com.midarex.elvavan.DataAccessLayer.SqlHelper.GetTranCommand1(DBStr);
                try
                {
					XmlNamespaceManager nsmgr = renrato.Components.common.ConvertXml.getNamespaceManager_rsz(xmlDoc.NameTable);
                    //主记录
					XmlElement xmlRoot = (XmlElement)xmlDoc.SelectSingleNode(@"//rs:data/z:row", nsmgr); 
                    string partner = xmlRoot.GetAttribute("partner");
                    // editmode 1 inserts the header, 2 updates it and 3 deletes it. With any other
                    // value the header stays as it is, but the member rows are still replaced.
                    switch (xmlRoot.GetAttribute("editmode"))
                    {
                        case "1":
                            sql = "insert apspartnerh(partner,partname,jzno,remark,createby,lasteditby) values('" + partner + "',N'" + xmlRoot.GetAttribute("partname") + "','" + xmlRoot.GetAttribute("jzno") + "',N'" + xmlRoot.GetAttribute("remark") + "','" + xmlRoot.GetAttribute("createby") + "','" + xmlRoot.GetAttribute("lasteditby") + "')";
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                            break;
                        case "2":
                            sql = "update apspartnerh set partname=N'" + xmlRoot.GetAttribute("partname") + "',jzno='" + xmlRoot.GetAttribute("jzno") + "',remark=N'" + xmlRoot.GetAttribute("remark") + "',lasteditby='" + xmlRoot.GetAttribute("lasteditby") + "',lasteditdt=getdate() where partner='" + partner + "'";
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                            break;
                        case "3":
                            cmd.CommandText = "delete apspartnerh where partner='" + partner + "'";
                            cmd.ExecuteNonQuery();
                            break;
                    }
                    //清除详细资料
                    cmd.CommandText = "delete apspartneri where partner='" + partner + "'";
                    // This delete runs for every editmode, so saving a header with no nested rows
                    // leaves the partner with no members.
                    cmd.ExecuteNonQuery();
                    //详细资料 (none are written back under a deleted header)
					XmlNodeList xmlNodes = xmlDoc.SelectNodes(@"//z:row[not(@editmode='3')]/z:row",nsmgr);
                    // Each selected row inserts one pers_no under the header's partner code, in
                    // document order.
                    for (int i = 0; i < xmlNodes.Count; i++)
                    {
                        xmlRoot = (XmlElement)xmlNodes[i];
                        sql = "insert apspartneri(partner,pers_no) values('" + partner + "','" + xmlRoot.GetAttribute("pers_no") + "')";
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                    r = "ok:" + partner;
                    // The commit is inside the try, so a commit failure also goes to the catch and
                    // its rollback.
                    com.midarex.elvavan.DataAccessLayer.SqlHelper.SqlCommit(cmd);
                }
                catch (Exception err)
                {
                    // The exception text is written back as the reply instead of a fixed error
                    // code.
                    r = err.Message;
                    com.midarex.elvavan.DataAccessLayer.SqlHelper.SqlRollback(cmd);
                }
                Response.Write(r);
            }
            else
            {
                string partner = Request.QueryString["partner"];

                // A null partner is bound as an empty string. The join to abajizhong is a left
                // outer join, so a header with no matching jzno is still returned.
                DataSet ds1 = com.midarex.elvavan.DataAccessLayer.SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select a.*,b.jzdesc from apspartnerh a left outer join abajizhong b on a.jzno=b.jzno where a.partner=@partner", new SqlParameter("@partner", partner ?? ""));
                // The inner join to apepersdocu leaves out member rows whose pers_no has no
                // matching person.
                DataSet ds2 = com.midarex.elvavan.DataAccessLayer.SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select a.*,b.lastname from apspartneri a inner join apepersdocu b on a.pers_no=b.pers_no where a.partner=@partner", new SqlParameter("@partner", partner ?? ""));
                string strxml = renrato.Components.common.ConvertXml.AddChildNodes2(ds1, ds2);
                if (ds1 != null) ds1.Dispose();
                if (ds2 != null) ds2.Dispose();

                // The XML declaration is written ahead of the string built by AddChildNodes2.
                Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                Response.Write(strxml);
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
