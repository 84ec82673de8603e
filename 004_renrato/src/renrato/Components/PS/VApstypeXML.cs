/*
 * Loads and saves the type breakdown rows in apsvendpssetitype that belong either to one item of a
 * vendor setting document or to the whole document. A row's oseqno holds the owning item key, and
 * an empty oseqno marks a whole-plant row tied only to pssetno; both methods switch between these
 * two scopes. GetapsItem returns the vendor row with the matching type rows attached as rowset
 * XML. Saveaps applies the edited rows in one transaction and then raises the owning item's ifset
 * flag.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using sy = renrato.Components.SY;
using hl = com.midarex.elvavan;
using cmm = renrato.Components.common;

namespace renrato.Components.PS
{
    public class VApstypeXML
    {
        #region 匯出XML
        /// <summary>
        /// Returns XML for the criteria in the SEARCH element, or an empty string when
        /// KEYFIELDVALUE is blank or any step throws.
        /// </summary>
        public static string GetapsItem(XmlDocument DomCON, String DBStr)
        {
			XmlElement lSearchTag = null;
			XmlElement lNode = null;
			XmlNode lNode2 = null;
            String lstrXMLData = "";
			DataSet lDs = null;
			XmlDocument domMdap = null;     

            try
            {
                lSearchTag = (XmlElement)DomCON.SelectSingleNode("//SEARCH"); 

                if (lSearchTag.GetAttribute("KEYFIELDVALUE").Trim().Length > 0)
                {
                    //1.取主索引資料
                    lDs = new DataSet();
					domMdap = new XmlDocument();

					// KEYFIELDVALUE is the vendor number; surrounding spaces are trimmed in SQL,
					// so " V01 " finds V01.
					lDs = hl.DataAccessLayer.SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select a.vendno,a.vendname from aacvend a where a.vendno=rtrim(ltrim(@vendno))", new SqlParameter[] { new SqlParameter("@vendno", lSearchTag.GetAttribute("KEYFIELDVALUE")) });
					domMdap = cmm.ConvertXml.NodesToAttributes(lDs);
					XmlNamespaceManager nsmgr = cmm.ConvertXml.getNamespaceManager_rsz(domMdap.NameTable);
					lNode2 = domMdap.SelectSingleNode("//rs:data/z:row", nsmgr);

					// A non-empty seqno selects the type rows owned by that item; otherwise the
					// whole-plant rows of pssetno are loaded.
					if (lSearchTag.GetAttribute("seqno") != "")
					{
						lDs = new DataSet();
						// Rows without a matching type get an empty description rather than null
						// from the left join.
						lDs = hl.DataAccessLayer.SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select a.*,apstypedesc=case when b.apstypedesc is null then '' else b.apstypedesc end from apsvendpssetitype a left outer join abaapstype b on a.apstype=b.apstype where oseqno=@seqno order by sortno", new SqlParameter[] { new SqlParameter("@seqno", cmm.TypeCheck.ChkSeqno(lSearchTag.GetAttribute("seqno"))) });
					}
					else
					{
						// In the whole-plant scope, a vendor lookup that found nothing is replaced
						// by a synthetic TOTAL row, the same vendor key GetItem counts for ifset,
						// so the result still has a header row.
						if (lNode2 == null)
						{
							lNode = domMdap.CreateElement("z", "row", "#RowsetSchema");
							lNode2 = domMdap.SelectSingleNode("//xml/rs:data", nsmgr);
							lNode.SetAttribute("vendno", "TOTAL");
							lNode.SetAttribute("vendname", "整廠");
							lNode2.AppendChild(lNode);
						}

						lDs = new DataSet();
						lDs = hl.DataAccessLayer.SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select a.*,apstypedesc=case when b.apstypedesc is null then '' else b.apstypedesc end from apsvendpssetitype a left outer join abaapstype b on a.apstype=b.apstype where oseqno='' and pssetno=@pssetno order by sortno", new SqlParameter[] { new SqlParameter("@pssetno", lSearchTag.GetAttribute("pssetno")) });
					}

					// Attaches the type rows to the vendor XML and returns its inner markup.
					lstrXMLData = cmm.ConvertXml.AddChildNodes(domMdap, lDs).InnerXml;
                }
                else
                {
                    lstrXMLData = "";
                }
            }
            catch
            {
                lstrXMLData = "";
            }
			finally
			{
				if (lDs != null) lDs.Dispose();
				if (domMdap != null) domMdap = null;
			}

			return lstrXMLData;
        }
        #endregion 匯出XML

        #region 按确定XML
        /// <summary>
        /// Saves one type list and returns "True" after commit, or "False" after rolling back on
        /// any exception.
        /// </summary>
        public static string Saveaps(XmlDocument lDom, string DBStr)
        {
			XmlElement lNode = null;
			XmlNodeList lNodeList = null;
			string seqno = "";
			string pssetno = "";

            // A transaction command, so a failing row rolls back the rows saved before it.
            SqlCommand lCmd = hl.DataAccessLayer.SqlHelper.GetTranCommand1(DBStr);

            try
            {

				XmlNamespaceManager nsmgr = cmm.ConvertXml.getNamespaceManager_rsz(lDom.NameTable);
				lNode = (XmlElement)lDom.SelectSingleNode("//rs:data/z:row", nsmgr);
				// The header row fixes the scope for the whole call: its item seqno, or empty for
				// the whole-plant rows of pssetno.
				seqno = cmm.TypeCheck.ChkSeqno(lNode.GetAttribute("seqno"));
				pssetno = lNode.GetAttribute("pssetno");

				// Mode "3" on the header clears every type row in the scope and skips the child
				// rows entirely.
				if (lNode.GetAttribute("editmode") == "3")
				{
					lCmd.Parameters.Clear();
					if (seqno != "")
					{
						lCmd.Parameters.AddWithValue("@oseqno", seqno);
						lCmd.CommandText = "delete apsvendpssetitype where oseqno=@oseqno";
					}
					else
					{
						lCmd.Parameters.AddWithValue("@pssetno", pssetno);
						lCmd.CommandText = "delete apsvendpssetitype where oseqno='' and pssetno=@pssetno";
					}
					lCmd.ExecuteNonQuery();
				}
				else
				{
					//save slave
					lNodeList = lDom.SelectNodes("//z:row/z:row", nsmgr);
					for (int i = 0; i < lNodeList.Count; i++)
					{
						lNode = (XmlElement)lNodeList[i];
						// A non-numeric sortno is stored as 0 instead of failing the insert or
						// update.
						if (!cmm.TypeCheck.IsNumeric(lNode.GetAttribute("sortno")))
						{
							lNode.SetAttribute("sortno", "0");
						}
						switch (lNode.GetAttribute("editmode"))
						{
							case "1":
								lCmd.Parameters.Clear();
								lCmd.Parameters.AddWithValue("@pssetno", pssetno);
								lCmd.Parameters.AddWithValue("@vendno", lNode.GetAttribute("vendno"));
								lCmd.Parameters.AddWithValue("@sortno", lNode.GetAttribute("sortno"));
								lCmd.Parameters.AddWithValue("@apstype", lNode.GetAttribute("apstype"));
								lCmd.Parameters.AddWithValue("@pssum", Convert.ToDouble(lNode.GetAttribute("pssum")));
								// New rows inherit the header's scope, so they land under the same
								// item or whole-plant list.
								lCmd.Parameters.AddWithValue("@oseqno", seqno);
								lCmd.Parameters.AddWithValue("@createby", lNode.GetAttribute("createby"));
								lCmd.Parameters.AddWithValue("@lasteditby", lNode.GetAttribute("lasteditby"));
								lCmd.CommandText = "insert apsvendpssetitype(pssetno,vendno,sortno,apstype,pssum,oseqno,createby,lasteditby) values(@pssetno,@vendno,@sortno,@apstype,@pssum,@oseqno,@createby,@lasteditby)";
								lCmd.ExecuteNonQuery();
								break;
							case "2":
								lCmd.Parameters.Clear();
								lCmd.Parameters.AddWithValue("@apstype", lNode.GetAttribute("apstype"));
								lCmd.Parameters.AddWithValue("@sortno", lNode.GetAttribute("sortno"));
								lCmd.Parameters.AddWithValue("@pssum", Convert.ToDouble(lNode.GetAttribute("pssum")));
								lCmd.Parameters.AddWithValue("@lasteditby", lNode.GetAttribute("lasteditby"));
								lCmd.Parameters.AddWithValue("@seqno", cmm.TypeCheck.ChkSeqno(lNode.GetAttribute("seqno")));
								lCmd.CommandText = "update apsvendpssetitype set  apstype=@apstype, sortno=@sortno,pssum=@pssum,lasteditby=@lasteditby where seqno=@seqno";
								lCmd.ExecuteNonQuery();
								break;
							case "3":
								lCmd.Parameters.Clear();
								lCmd.Parameters.AddWithValue("@seqno", cmm.TypeCheck.ChkSeqno(lNode.GetAttribute("seqno")));
								lCmd.CommandText = "delete apsvendpssetitype where seqno=@seqno";
								lCmd.ExecuteNonQuery();
								break;
						}
					}
					// Counts the rows left in the scope after all changes above.
					int counts;
					lCmd.Parameters.Clear();
					lCmd.Parameters.AddWithValue("@pssetno", pssetno);
					lCmd.Parameters.AddWithValue("@oseqno", seqno);
					lCmd.CommandText = "select count(*) from apsvendpssetitype where pssetno=@pssetno and oseqno=@oseqno";
					counts = (int)lCmd.ExecuteScalar();
					if (counts > 0)
					{
						lCmd.Parameters.Clear();
						lCmd.Parameters.AddWithValue("@oseqno", seqno);
						// The item key is converted to text and wrapped in braces before matching,
						// so only a seqno in that braced form marks the item, and in the
						// whole-plant scope the empty oseqno matches no item; the flag is not
						// cleared here when the count is zero.
						lCmd.CommandText = "update apsvendpsseti set ifset='Y' where '{'+convert(varchar(38),seqno)+'}'=@oseqno";
						lCmd.ExecuteNonQuery();
					}
				}




				hl.DataAccessLayer.SqlHelper.SqlCommit(lCmd);
				lDom = null;
				return "True";
			}
			catch
			{
				hl.DataAccessLayer.SqlHelper.SqlRollback(lCmd);
				return "False";
			}
        }
        #endregion 按确定XML
    }
}
