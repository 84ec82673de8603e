/*
 * Runs a stored procedure on a connection string and returns its first result table as an MSXML
 * DOM document built by ConvertXml.ToRowset. Instances are cached by connection string in a static
 * dictionary.
 */
using System.Collections.Generic;
using System.Data;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.common
{
	/// <summary>
	/// Runs stored procedures and hands their rows back as rowset XML documents; one instance per
	/// connection string.
	/// </summary>
	public class ADOAccessSQL
	{
		/// <summary>
		/// The cache is shared by all threads; getInstance locks it, and entries are never removed.
		/// </summary>
		private static readonly Dictionary<string, ADOAccessSQL> instances = new Dictionary<string, ADOAccessSQL>();
		private readonly string DBStr;

		private ADOAccessSQL(string DBStr)
		{
			this.DBStr = DBStr;
		}

		public static ADOAccessSQL getInstance(string DBStr)
		{
			lock (instances)
			{
				// A connection string that is not yet cached gets a new instance. Equal strings
				// share one instance, and a string that differs only in case gets its own.
				if (!instances.ContainsKey(DBStr)) instances[DBStr] = new ADOAccessSQL(DBStr);
				return instances[DBStr];
			}
		}

		public MSXML.DOMDocument getXmlSP(string spName, params object[] parameterValues)
		{
			DataSet ds = SqlHelper.ExecuteDataset(DBStr, CommandType.StoredProcedure, spName, SqlHelper.StoredProcedureParameters(parameterValues));
			MSXML.DOMDocument dom = new MSXML.DOMDocument();
			// Only the first table is converted, and any further result sets are dropped. The XML
			// is passed as a string because System.Xml and MSXML documents cannot share nodes.
			dom.loadXML(ConvertXml.ToRowset(ds.Tables[0]).OuterXml);
			return dom;
		}
	}
}
