using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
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

		protected DataTable Rows(string sql, params SqlParameter[] parameters)
		{
			return SqlHelper.ExecuteDataset(DBStr, CommandType.Text, sql, parameters).Tables[0];
		}

		protected static string Text(object value)
		{
			return HttpUtility.HtmlEncode(value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : Convert.ToString(value));
		}

		/// <summary>
		/// A table of the rows under their columns' labels, each row linked to its edit screen (when
		/// one is given) and, with a delete handler, to a delete; keys name the columns of the links.
		/// </summary>
		protected string ListHtml(DataTable rows, string editPage, string deletePage, params string[] keys)
		{
			StringBuilder html = new StringBuilder("<table border=\"1\"><tr>");
			foreach (DataColumn column in rows.Columns) html.Append("<th>").Append(Text(Tag(column.ColumnName))).Append("</th>");
			html.Append(editPage == null ? "</tr>" : "<th></th></tr>");
			foreach (DataRow row in rows.Rows)
			{
				string query = "";
				foreach (string key in keys) query += (query.Length == 0 ? "?" : "&") + key + "=" + HttpUtility.UrlEncode(Convert.ToString(row[key]));
				html.Append("<tr>");
				foreach (DataColumn column in rows.Columns) html.Append("<td>").Append(Text(row[column])).Append("</td>");
				if (editPage != null) html.Append("<td><a href=\"").Append(editPage).Append(query).Append("\">").Append(Text(Tag("edit"))).Append("</a>");
				if (deletePage != null) html.Append(" <a href=\"#\" onclick=\"apsDelete('").Append(deletePage).Append(query).Append("&style=0');return false\">").Append(Text(Tag("delete"))).Append("</a>");
				html.Append(editPage == null ? "</tr>" : "</td></tr>");
			}
			return html.Append("</table>").ToString();
		}

		/// <summary>Labelled inputs for a record's fields, filled from record where one is given.</summary>
		protected string FieldsHtml(DataRow record, params string[] fields)
		{
			StringBuilder html = new StringBuilder();
			foreach (string field in fields)
			{
				string value = record == null ? "" : Text(record[field]);
				html.Append("<p><label>").Append(Text(Tag(field))).Append(" <input data-field=\"").Append(field).Append("\" value=\"").Append(value).Append("\"></label></p>");
			}
			return html.ToString();
		}

		/// <summary>The lines' table: labelled columns and the hidden row that new lines copy.</summary>
		protected string LinesHtml(params string[] fields)
		{
			StringBuilder html = new StringBuilder("<table border=\"1\"><thead><tr>");
			foreach (string field in fields) html.Append("<th>").Append(Text(Tag(field))).Append("</th>");
			html.Append("<th></th></tr></thead><tbody id=\"lines\"><tr id=\"template\" hidden>");
			foreach (string field in fields) html.Append("<td><input data-line=\"").Append(field).Append("\"></td>");
			html.Append("<td><button type=\"button\" onclick=\"apsRemoveLine(this)\">").Append(Text(Tag("removeline"))).Append("</button></td></tr></tbody></table>");
			html.Append("<button type=\"button\" onclick=\"apsAddLine()\">").Append(Text(Tag("addline"))).Append("</button>");
			return html.ToString();
		}
	}
}
