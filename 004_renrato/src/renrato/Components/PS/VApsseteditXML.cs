/*
 * Reads and saves a vendor setting document made of a header row in apsvendpsseth and item rows in
 * apsvendpsseti, exchanging both as rowset XML. GetItem runs three queries on one command to build
 * the header and item XML, adding an ifset flag taken from apsvendpssetitype. SaveItem takes the
 * edited XML and works out or creates the document number. It then applies the header action and
 * each item action inside one transaction, committing once at the end or rolling back on any
 * exception. Depending on whether a flow is configured for Funcno, it either marks the header done
 * or replaces the document's workflow alert.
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
    public class VApsseteditXML
	{
		/// <summary>
		/// Function code used both to look up the approval flow and as the funcno key of the alert
		/// rows written and deleted in SaveItem.
		/// </summary>
		private const string Funcno = "PS_BA_VENDPSSET";

		#region 匯出XML
		/// <summary>
		/// Returns the header and item XML for one document, or the literal "error" if any query or
		/// the conversion throws.
		/// </summary>
		public static string GetItem(string pssetno, string DBStr)
		{
			string back = "";
			object lObj = null;
			SqlCommand lCmd = hl.DataAccessLayer.SqlHelper.GetCommand1(DBStr);

			try
			{
				// The parameter is added once and reused by all three queries below, which is why
				// the command text is swapped without clearing parameters; a null number is sent
				// as an empty string.
				lCmd.Parameters.AddWithValue("@pssetno", pssetno ?? "");
				// Counts whole-plant type rows, those with no owning item and vendor TOTAL, to
				// derive the ifset flag.
				lCmd.CommandText = "select count(*) as counts from apsvendpssetitype where pssetno=@pssetno and oseqno='' and vendno='TOTAL'";
				lObj = lCmd.ExecuteScalar();
				// Any positive count gives "Y" and zero gives "N"; the flag is then injected as a
				// constant column so the header row carries it.
				if (Convert.ToInt16(lObj) > 0)
				{
					back = "Y";
				}
				else
				{
					back = "N";
				}

				// The adapter wraps the same command, so each Fill runs whatever CommandText was
				// set just before it.
				SqlDataAdapter lAdap = new SqlDataAdapter(lCmd);
				DataSet lDs = new DataSet();
				lCmd.CommandText = "select a.*,b.lname,'" + back + "' as ifset from apsvendpsseth a left outer join asyuser b on a.doby=b.userno where pssetno=@pssetno";
				lAdap.Fill(lDs);


				DataSet lDsItem = new DataSet();
				// Items come back in sortno order with the vendor name joined in; a vendor missing
				// from aacvend leaves vendname null.
				lCmd.CommandText = "select a.*,b.vendname from apsvendpsseti a left outer join aacvend b on a.vendno=b.vendno where pssetno=@pssetno order by sortno";
				lAdap.Fill(lDsItem);

				// Combines the header and item result sets into the returned XML string.
				string strxml = cmm.ConvertXml.AddChildNodes2(lDs, lDsItem);

				lDs.Dispose();
				lDsItem.Dispose();
				hl.DataAccessLayer.SqlHelper.EndCommand(lCmd);
				return strxml;
			}
			catch
			{
				hl.DataAccessLayer.SqlHelper.EndCommand(lCmd);
				return "error";
			}

		}



		#endregion 匯出XML

		#region 按确定XML
		/// <summary>
		/// Applies one edit submitted as rowset XML and returns "ok:" plus the document number, or
		/// a numeric error code string after rolling back.
		/// </summary>
		public static string SaveItem(XmlDocument lDom, string DBStr)
		{
			XmlElement lNode;
			XmlNodeList lNodeList;
			bool havealert = false;
			string pssetno = "";
			string strSql1 = "";
			string dodt = "";
			string sdate = "";
			string edate = "";
			DateTime mdate;
			mdate = new DateTime();

			// All writes below share this transactional command, so header, item and alert changes
			// commit or roll back together.
			SqlCommand lCmd = hl.DataAccessLayer.SqlHelper.GetTranCommand1(DBStr);
			try
			{

				XmlNamespaceManager nsmgr = cmm.ConvertXml.getNamespaceManager_rsz(lDom.NameTable);
				// The first row under rs:data is the header; its editmode picks the header action
				// and its other attributes supply the field values.
				lNode = (XmlElement)lDom.SelectSingleNode("//xml/rs:data/z:row", nsmgr);

				cmm.VasyAlert lVasyA = new cmm.VasyAlert();
				lVasyA.setDBStr = DBStr;
				// Read before any write, this decides whether a saved header is marked dook=1 at
				// once or handed to the workflow through an alert row.
				havealert = lVasyA.HaveFlow(lCmd, Funcno);

				// Only the first ten characters of each date attribute are kept, so a value
				// carrying a time part is cut to its date portion.
				dodt = cmm.TypeCheck.SubString(lNode.GetAttribute("dodt"), 0, 10);
				sdate = cmm.TypeCheck.SubString(lNode.GetAttribute("sdate"), 0, 10);
				edate = cmm.TypeCheck.SubString(lNode.GetAttribute("edate"), 0, 10);

				// An empty pssetno means a new document: a number is drawn from the pssetno
				// sequence, dated by dodt when that is a valid date and by the current time
				// otherwise.
				if (lNode.GetAttribute("pssetno").Length == 0)
				{
					if (lNode.GetAttribute("dodt").Length == 0)
					{
						mdate = DateTime.Now;
					}
					else if (!cmm.TypeCheck.IsDate(lNode.GetAttribute("dodt")))
					{
						mdate = DateTime.Now;
					}
					else
					{
						mdate = Convert.ToDateTime(cmm.TypeCheck.SubString(lNode.GetAttribute("dodt"), 0, 10));
					}
					sy.VasySeqNo l = new sy.VasySeqNo();
					l.setDBStr = DBStr;
					pssetno = l.NextSeqno("pssetno", mdate, lCmd);
				}
				else
				{
					pssetno = lNode.GetAttribute("pssetno");
				}

				// Header action: "1" inserts, "2" updates, "3" deletes the document and everything
				// under it; any other value leaves the header alone but still processes the items.
				switch (lNode.GetAttribute("editmode"))
				{
					case "1":
						strSql1 = "insert apsvendpsseth(pssetno,dodt,doby,pstot,pertot,fytot,devtot,othtot,sdate,edate,remark,note1,createby,createdt,lasteditby,lasteditdt) values(@pssetno,@dodt,@doby,"
							+ "@pstot,@pertot,@fytot,@devtot,@othtot,@sdate"
							+ ",@edate,@remark,@note1,@createby,getdate(),@lasteditby,getdate())";
						lCmd.Parameters.Clear();
						lCmd.Parameters.AddWithValue("@pssetno", pssetno);
						lCmd.Parameters.AddWithValue("@dodt", dodt);
						lCmd.Parameters.AddWithValue("@doby", lNode.GetAttribute("doby"));
						lCmd.Parameters.AddWithValue("@pstot", Convert.ToDouble(lNode.GetAttribute("pstot")));
						lCmd.Parameters.AddWithValue("@pertot", Convert.ToDouble(lNode.GetAttribute("pertot")));
						lCmd.Parameters.AddWithValue("@fytot", Convert.ToDouble(lNode.GetAttribute("fytot")));
						lCmd.Parameters.AddWithValue("@devtot", Convert.ToDouble(lNode.GetAttribute("devtot")));
						lCmd.Parameters.AddWithValue("@othtot", Convert.ToDouble(lNode.GetAttribute("othtot")));
						lCmd.Parameters.AddWithValue("@sdate", sdate);
						lCmd.Parameters.AddWithValue("@edate", edate);
						lCmd.Parameters.AddWithValue("@remark", lNode.GetAttribute("remark"));
						lCmd.Parameters.AddWithValue("@note1", lNode.GetAttribute("note1"));
						lCmd.Parameters.AddWithValue("@createby", lNode.GetAttribute("createby"));
						lCmd.Parameters.AddWithValue("@lasteditby", lNode.GetAttribute("lasteditby"));
						lCmd.CommandText = strSql1;
						lCmd.ExecuteNonQuery();

						// Without a configured flow the document is approved immediately.
						if (!havealert)
						{
							strSql1 = "update apsvendpsseth set dook=1 where pssetno=@pssetno";
							lCmd.Parameters.Clear();
							lCmd.Parameters.AddWithValue("@pssetno", pssetno);
							lCmd.CommandText = strSql1;
							lCmd.ExecuteNonQuery();
						}
						else
						{
							lCmd.Parameters.Clear();
							// The next flow step for mode "m" becomes the alert's dotype.
							string nextFlow = Convert.ToString(lVasyA.GetNextFlow(lCmd, Funcno, "m")) ?? "";
							lCmd.Parameters.Clear();
							lCmd.Parameters.AddWithValue("@pssetno", pssetno);
							lCmd.Parameters.AddWithValue("@dotype", nextFlow);
							lCmd.Parameters.AddWithValue("@refby", lNode.GetAttribute("createby"));
							lCmd.Parameters.AddWithValue("@refcreateby", lNode.GetAttribute("createby"));
							// Deleting before inserting means a repeat save replaces the earlier
							// alert for this document instead of stacking a second one.
							lCmd.CommandText = "delete asyalert where funcno=N'" + Funcno + "' and refno=@pssetno;" 
							+ "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark) values(@pssetno,'PS_BA_VENDPSSET','pssetno',@dotype,@refby,@refcreateby,N'新增單據')";
							lCmd.ExecuteNonQuery();
						}
						break;
					case "2":
						strSql1 = "update apsvendpsseth set pstot=@pstot"
							+ ",dodt=@dodt,doby=@doby,pertot=@pertot"
							+ ",fytot=@fytot,devtot=@devtot"
							+ ",othtot=@othtot"
							+ ",sdate=@sdate,edate=@edate,remark=@remark,note1=@note1"
							+ ",lasteditby=@lasteditby,lasteditdt=getdate() "
							+ "where pssetno=@pssetno";

						lCmd.Parameters.Clear();
						lCmd.Parameters.AddWithValue("@pstot", Convert.ToDouble(lNode.GetAttribute("pstot")));
						lCmd.Parameters.AddWithValue("@dodt", dodt);
						lCmd.Parameters.AddWithValue("@doby", lNode.GetAttribute("doby"));
						lCmd.Parameters.AddWithValue("@pertot", Convert.ToDouble(lNode.GetAttribute("pertot")));
						lCmd.Parameters.AddWithValue("@fytot", Convert.ToDouble(lNode.GetAttribute("fytot")));
						lCmd.Parameters.AddWithValue("@devtot", Convert.ToDouble(lNode.GetAttribute("devtot")));
						lCmd.Parameters.AddWithValue("@othtot", Convert.ToDouble(lNode.GetAttribute("othtot")));
						lCmd.Parameters.AddWithValue("@sdate", sdate);
						lCmd.Parameters.AddWithValue("@edate", edate);
						lCmd.Parameters.AddWithValue("@remark", lNode.GetAttribute("remark"));
						lCmd.Parameters.AddWithValue("@note1", lNode.GetAttribute("note1"));
						lCmd.Parameters.AddWithValue("@lasteditby", lNode.GetAttribute("lasteditby"));
						lCmd.Parameters.AddWithValue("@pssetno", pssetno);
						lCmd.CommandText = strSql1;
						lCmd.ExecuteNonQuery();

						if (!havealert)
						{
							strSql1 = "update apsvendpsseth set dook=1 where pssetno=@pssetno";
							lCmd.Parameters.Clear();
							lCmd.Parameters.AddWithValue("@pssetno", pssetno);
							lCmd.CommandText = strSql1;
							lCmd.ExecuteNonQuery();
						}
						else
						{
							lCmd.Parameters.Clear();
							string nextFlow = Convert.ToString(lVasyA.GetNextFlow(lCmd, Funcno, "m")) ?? "";
							lCmd.Parameters.Clear();
							lCmd.Parameters.AddWithValue("@pssetno", pssetno);
							lCmd.Parameters.AddWithValue("@dotype", nextFlow);
							// On update the alert is raised by the last editor, while refcreateby
							// still records the creator.
							lCmd.Parameters.AddWithValue("@refby", lNode.GetAttribute("lasteditby"));
							lCmd.Parameters.AddWithValue("@refcreateby", lNode.GetAttribute("createby"));
							lCmd.CommandText = "delete asyalert where funcno=N'" + Funcno + "' and refno=@pssetno;" 
							+ "insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark) values(@pssetno,'PS_BA_VENDPSSET','pssetno',@dotype,@refby,@refcreateby,N'修改單據')";
							lCmd.ExecuteNonQuery();
						}
						break;
					// Removes the alert, header, history, item and type rows of the document in
					// one batch.
					case "3":
						lCmd.Parameters.Clear();
						lCmd.Parameters.AddWithValue("@pssetno", pssetno);
						lCmd.Parameters.AddWithValue("@delno", lNode.GetAttribute("pssetno"));
						lCmd.CommandText = "delete asyalert where funcno=N'" + Funcno + "' and refno=@pssetno;" 
							+ "delete apsvendpsseth where pssetno=@delno;delete apsvendpssethist where pssetno=@delno;delete apsvendpsseti where pssetno=@delno;delete apsvendpssetitype where pssetno=@delno";
						lCmd.ExecuteNonQuery();
						// Jumps straight to the commit, skipping the item loop since the items
						// were just deleted.
						goto LastLine;
					default:
						break;
				}



				// Each item row is nested under the header row; its editmode chooses the action
				// and its seqno identifies an existing row.
				lNodeList = lDom.SelectNodes("//z:row/z:row", nsmgr);
				for (int i = 0; i < lNodeList.Count; i++)
				{
					lNode = (XmlElement)lNodeList[i];
					switch (lNode.GetAttribute("editmode"))
					{
						// Mode "0" means the item was only reordered, so just sortno is written.
						case "0":
							strSql1 = "update apsvendpsseti set sortno=@sortno where seqno=@seqno";
							lCmd.Parameters.Clear();
							lCmd.Parameters.AddWithValue("@sortno", lNode.GetAttribute("sortno"));
							lCmd.Parameters.AddWithValue("@seqno", lNode.GetAttribute("seqno"));
							lCmd.CommandText = strSql1;
							lCmd.ExecuteNonQuery();
							break;
						case "1":
							strSql1 = "insert apsvendpsseti(pssetno,vendno,sortno,pssum,persum,fysum,devsum,othsum,remark,createby,createdt,lasteditby,lasteditdt) values(@pssetno,@vendno,@sortno,"
								+ "@pssum,@persum,@fysum,@devsum,@othsum,@remark"
								+ ",@createby,getdate(),@lasteditby,getdate())";
							lCmd.Parameters.Clear();
							// New items always attach to the resolved document number, not to any
							// pssetno on the item row.
							lCmd.Parameters.AddWithValue("@pssetno", pssetno);
							lCmd.Parameters.AddWithValue("@vendno", lNode.GetAttribute("vendno"));
							lCmd.Parameters.AddWithValue("@sortno", lNode.GetAttribute("sortno"));
							lCmd.Parameters.AddWithValue("@pssum", Convert.ToDouble(lNode.GetAttribute("pssum")));
							lCmd.Parameters.AddWithValue("@persum", Convert.ToDouble(lNode.GetAttribute("persum")));
							lCmd.Parameters.AddWithValue("@fysum", Convert.ToDouble(lNode.GetAttribute("fysum")));
							lCmd.Parameters.AddWithValue("@devsum", Convert.ToDouble(lNode.GetAttribute("devsum")));
							lCmd.Parameters.AddWithValue("@othsum", Convert.ToDouble(lNode.GetAttribute("othsum")));
							lCmd.Parameters.AddWithValue("@remark", lNode.GetAttribute("remark"));
							lCmd.Parameters.AddWithValue("@createby", lNode.GetAttribute("createby"));
							lCmd.Parameters.AddWithValue("@lasteditby", lNode.GetAttribute("lasteditby"));
							lCmd.CommandText = strSql1;
							lCmd.ExecuteNonQuery();
							break;
						// Updates match by seqno alone and leave the item's pssetno unchanged.
						case "2":
							strSql1 = "update apsvendpsseti set vendno=@vendno,sortno=@sortno,pssum="
								+ "@pssum,persum=@persum,fysum=@fysum,devsum=@devsum,othsum=@othsum,remark=@remark,lasteditby="
								+ "@lasteditby,lasteditdt=getdate() where seqno=@seqno";
							lCmd.Parameters.Clear();
							lCmd.Parameters.AddWithValue("@vendno", lNode.GetAttribute("vendno"));
							lCmd.Parameters.AddWithValue("@sortno", lNode.GetAttribute("sortno"));
							lCmd.Parameters.AddWithValue("@pssum", Convert.ToDouble(lNode.GetAttribute("pssum")));
							lCmd.Parameters.AddWithValue("@persum", Convert.ToDouble(lNode.GetAttribute("persum")));
							lCmd.Parameters.AddWithValue("@fysum", Convert.ToDouble(lNode.GetAttribute("fysum")));
							lCmd.Parameters.AddWithValue("@devsum", Convert.ToDouble(lNode.GetAttribute("devsum")));
							lCmd.Parameters.AddWithValue("@othsum", Convert.ToDouble(lNode.GetAttribute("othsum")));
							lCmd.Parameters.AddWithValue("@remark", lNode.GetAttribute("remark"));
							lCmd.Parameters.AddWithValue("@lasteditby", lNode.GetAttribute("lasteditby"));
							lCmd.Parameters.AddWithValue("@seqno", lNode.GetAttribute("seqno"));
							lCmd.CommandText = strSql1;
							lCmd.ExecuteNonQuery();
							break;
						case "3":
							lCmd.Parameters.Clear();
							lCmd.Parameters.AddWithValue("@seqno", lNode.GetAttribute("seqno"));
							lCmd.CommandText = "delete apsvendpsseti where seqno=@seqno";
							lCmd.ExecuteNonQuery();
							break;
					}
				}
			// Reached both after the item loop and from the delete branch; the single commit
			// covers every statement run above.
			LastLine:
				hl.DataAccessLayer.SqlHelper.SqlCommit(lCmd);
				return "ok:" + pssetno;
			}
			catch (Exception ex)
			{
				hl.DataAccessLayer.SqlHelper.SqlRollback(lCmd);
				string error = "10";
				// The search starts at character 5 of the message, and later matches overwrite
				// earlier ones, so float (40) outranks column name (30), which outranks datetime
				// (20), over the default 10; a message containing both datetime and float returns
				// 40.
				if (ex.Message.IndexOf("datetime", 5) > 0)
				{
					error = "20";
				}
				if (ex.Message.IndexOf("column name", 5) > 0)
				{
					error = "30";
				}
				if (ex.Message.IndexOf("float", 5) > 0)
				{
					error = "40";
				}

				return error;
			}





		}
		#endregion 按确定XML
	}
}
