/*
 * Turns DataTables into the rowset XML layout and can nest detail rows under a header row.
 * ToRowset writes a root carrying the four namespace declarations, a schema with one AttributeType
 * per column, and an rs:data element with one z:row for each row. RowElement writes a row's
 * non-null values as attributes and is shared by ToRowset and AddChildNodes2.
 * getNamespaceManager_rsz maps the same prefixes, so XPath queries such as AddChildNodes2's can
 * find the rows.
 */
using System;
using System.Data;
using System.Globalization;
using System.Xml;

namespace renrato.Components.common
{
	/// <summary>
	/// Builds rowset XML (xml/s:Schema/rs:data/z:row, the ADO persistence format) from data sets.
	/// </summary>
	public class ConvertXml
	{
		/// <summary>
		/// The same four identifiers are declared on the root and mapped in
		/// getNamespaceManager_rsz. XPath finds the nodes only while both places match exactly.
		/// </summary>
		public const string SchemaNs = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882";
		public const string DataTypeNs = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882";
		public const string RowsetNs = "urn:schemas-microsoft-com:rowset";
		public const string RowNs = "#RowsetSchema";

		public static XmlNamespaceManager getNamespaceManager_rsz(XmlNameTable nameTable)
		{
			XmlNamespaceManager manager = new XmlNamespaceManager(nameTable);
			manager.AddNamespace("s", SchemaNs);
			manager.AddNamespace("dt", DataTypeNs);
			manager.AddNamespace("rs", RowsetNs);
			manager.AddNamespace("z", RowNs);
			return manager;
		}

		/// <summary>
		/// The header rows of the first set, with every row of the second set nested as child rows
		/// of the first header row.
		/// </summary>
		public static string AddChildNodes2(DataSet header, DataSet detail)
		{
			XmlDocument doc = ToRowset(header.Tables[0]);
			// Selects the first z:row in the document; the result is null when the header table
			// has no rows.
			XmlNode parent = doc.SelectSingleNode("//rs:data/z:row", getNamespaceManager_rsz(doc.NameTable));
			// With no header row or no detail table, the header XML is returned unchanged.
			if (parent != null && detail.Tables.Count > 0)
			{
				// Child rows carry the detail table's own columns, while the schema lists only the
				// header's columns.
				foreach (DataRow row in detail.Tables[0].Rows) parent.AppendChild(RowElement(doc, row));
			}
			return doc.OuterXml;
		}

		public static XmlDocument ToRowset(DataTable table)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("xml");
			root.SetAttribute("xmlns:s", SchemaNs);
			root.SetAttribute("xmlns:dt", DataTypeNs);
			root.SetAttribute("xmlns:rs", RowsetNs);
			root.SetAttribute("xmlns:z", RowNs);
			doc.AppendChild(root);
			XmlElement schema = doc.CreateElement("s", "Schema", SchemaNs);
			schema.SetAttribute("id", "RowsetSchema");
			XmlElement type = doc.CreateElement("s", "ElementType", SchemaNs);
			type.SetAttribute("name", "row");
			type.SetAttribute("content", "eltOnly");
			// Columns are listed by name only; no data types are written.
			foreach (DataColumn column in table.Columns)
			{
				XmlElement attribute = doc.CreateElement("s", "AttributeType", SchemaNs);
				attribute.SetAttribute("name", column.ColumnName);
				type.AppendChild(attribute);
			}
			schema.AppendChild(type);
			root.AppendChild(schema);
			XmlElement data = doc.CreateElement("rs", "data", RowsetNs);
			foreach (DataRow row in table.Rows) data.AppendChild(RowElement(doc, row));
			root.AppendChild(data);
			return doc;
		}

		private static XmlElement RowElement(XmlDocument doc, DataRow row)
		{
			XmlElement element = doc.CreateElement("z", "row", RowNs);
			foreach (DataColumn column in row.Table.Columns)
			{
				object value = row[column];
				// A null value gets no attribute at all, so DBNull and an absent value read back
				// the same.
				if (value == DBNull.Value) continue;
				// A DateTime is written as yyyy-MM-ddTHH:mm:ss with fractions of a second and the
				// zone dropped. Other values use the invariant culture, so 1.5 stays "1.5" under
				// any locale.
				string text = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
				element.SetAttribute(column.ColumnName, text);
			}
			return element;
		}
	}
}
