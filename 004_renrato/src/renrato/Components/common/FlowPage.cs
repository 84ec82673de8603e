using System.Data;
using System.Data.SqlClient;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.common
{
	/// <summary>
	/// A screen whose document goes through approval: Page_Load reads whether the document is
	/// approved (dook), the step it waits for (asyalert) and its approval history.
	/// </summary>
	public class FlowPage : NoFlowPage
	{
		protected bool Approved;
		protected string PendingStep = "";
		protected DataTable History = new DataTable();

		protected void Page_Load(string table, string histTable, string keyField, string keyValue, string funcno)
		{
			Page_Load(funcno);
			if (string.IsNullOrEmpty(keyValue)) return;
			SqlParameter key = new SqlParameter("@key", keyValue);
			DataSet header = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select dook from " + table + " where " + keyField + "=@key", key);
			Approved = header.Tables[0].Rows.Count > 0 && System.Convert.ToInt32(header.Tables[0].Rows[0]["dook"]) == 1;
			DataSet alert = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select dotype from asyalert where funcno=@funcno and refno=@key", new SqlParameter("@funcno", funcno), new SqlParameter("@key", keyValue));
			if (alert.Tables[0].Rows.Count > 0) PendingStep = (string)alert.Tables[0].Rows[0]["dotype"];
			History = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select dodt,doby,dotype,remark from " + histTable + " where " + keyField + "=@key order by dodt", new SqlParameter("@key", keyValue)).Tables[0];
		}

		/// <summary>The document's approval state, the step it waits for, and its history.</summary>
		protected string FlowHtml()
		{
			string state = Approved ? Tag("approved") : PendingStep.Length > 0 ? Tag("pending") + ": " + PendingStep : "";
			return "<p>" + Text(state) + "</p><h2>" + Text(Tag("history")) + "</h2>" + ListHtml(History, null, null);
		}
	}
}
