using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.common
{
	/// <summary>
	/// A screen without approval workflow: it knows the session's connection, its function number
	/// and, once LoadLanguageTags ran, the labels of its module (asylangtag).
	/// </summary>
	public class NoFlowPage : System.Web.UI.Page
	{
		protected string DBStr = "";
		protected string funcno = "";
		protected Dictionary<string, string> LanguageTags = new Dictionary<string, string>();

		protected void Page_Load()
		{
			DBStr = (string)Session["DBStr"];
		}

		protected void Page_Load(string funcno)
		{
			this.funcno = funcno;
			Page_Load();
		}

		protected void LoadLanguageTags(string module)
		{
			DataSet ds = SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select tagname,tagtext from asylangtag where module=@module", new SqlParameter("@module", module));
			foreach (DataRow row in ds.Tables[0].Rows) LanguageTags[(string)row["tagname"]] = (string)row["tagtext"];
		}

		/// <summary>The label of a tag, or the tag's own name where none is loaded.</summary>
		protected string Tag(string name)
		{
			string text;
			return LanguageTags.TryGetValue(name, out text) ? text : name;
		}
	}
}
