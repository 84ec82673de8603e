/*
 * Reads and saves a production assessment document, made of one header row and its item rows, as
 * rowset XML. GetItem derives a Y/N flag from the item-type table. It then loads the header and
 * the items into two DataSets and has ConvertXml.AddChildNodes2 join them into one string.
 * SaveItem takes the same shape back on one transaction command: it writes the header by its edit
 * mode, then applies each nested item row by its own edit mode, and finally commits. VasyAlert
 * decides whether a saved header is marked done at once or is sent on as a workflow alert.
 */
using System;
using System.Xml;
using System.Data.SqlClient;
using System.Data;
using MSXML;

using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.common;
using renrato.Components.SY;
namespace renrato.Components.PS
{
	public class VApasseditXML
	{
		public VApasseditXML()
		{
		}

		/// <summary>
		/// Key for this document type in the workflow lookups and in the asyalert rows written by
		/// SaveItem.
		/// </summary>
		private const string Funcno="PS_BA_PRODASSESS";
		/// <summary>
		/// Returns the header-plus-items XML, or "error" on any exception; EndCommand releases the
		/// command on both paths.
		/// </summary>
		public static string GetItem(string passetno,string DBStr)
		{
			string ifset="";
			DataSet ds1=new DataSet();
			object totalRows=null;
			System.Data.SqlClient.SqlCommand Command1= SqlHelper.GetCommand1(DBStr);
			try
			{
				// The one @passetno parameter serves all three statements, because the same
				// command object runs them in turn.
				Command1.Parameters.AddWithValue("@passetno",passetno);
				// Only the summary row counts here: empty oseqno and vendno 'TOTAL'. A count too
				// large for Int16 makes Convert throw, so the method returns "error".
				Command1.CommandText="select count(*) as counts from apsprodassessitype where passetno=@passetno and oseqno='' and vendno='TOTAL'";
				totalRows=Command1.ExecuteScalar();
				if(Convert.ToInt16(totalRows)>0)
				{
					ifset="Y";
				}
				else 
				{
					ifset="N";
				}
				// The Y/N flag is spliced in as a constant column, so every header row carries it
				// into the XML.
				Command1.CommandText="select a.*,b.lname,'"+ifset+"' as ifset from apsprodassessh a left outer join asyuser b on a.doby=b.userno where passetno=@passetno";
				// The adapter keeps a reference to Command1, so changing CommandText below makes
				// the second Fill run the item query with the same @passetno.
				SqlDataAdapter myadapter=new SqlDataAdapter(Command1);
				ds1=new DataSet();
				myadapter.Fill(ds1);
				DataSet ds2=new DataSet();			
				Command1.CommandText="select a.*,b.vendname from apsprodassessi a left outer join aacvend b on a.vendno=b.vendno where passetno=@passetno order by sortno" ;			
				myadapter.Fill(ds2);
				string  strxml=ConvertXml.AddChildNodes2(ds1,ds2);
				if(ds1 !=null)ds1.Dispose();
				if(ds2 !=null)ds2.Dispose();
				SqlHelper.EndCommand(Command1);
				return strxml;
			}
			catch 
			{
				SqlHelper.EndCommand(Command1);
				return "error";
			}		
			
		}
		
		/// <summary>
		/// Returns "ok:" plus the document number on success. On failure it rolls back and returns
		/// a code chosen from the exception message.
		/// </summary>
		public static string SaveItem(System.Xml.XmlDocument lDom ,string DBStr)
		{
			System.Xml.XmlElement nNode ;
			XmlNodeList nNodelist;
			bool ifflow=false;
			string passetno="";
			string strsql="";
			string dodt="",sdate="",edate="";
			DateTime mydate=new DateTime();

			System.Data.SqlClient.SqlCommand Command1=SqlHelper.GetTranCommand1(DBStr);
			try
			{
				// Reloads the document with every single quote doubled so attribute values fit
				// inside the N'...' literals built below; the caller's XmlDocument is changed too.
				lDom.LoadXml(lDom.InnerXml.Replace("'","''"));  
				System.Xml.XmlNamespaceManager NamespaceManager1 = ConvertXml.getNamespaceManager_rsz(lDom.NameTable);
				// Only the first header row is read. If there is none, nNode is null, the next
				// GetAttribute throws, and the save rolls back with "10".
				nNode=(XmlElement)lDom.SelectSingleNode("//xml/rs:data/z:row",NamespaceManager1);

				VasyAlert myalert=new VasyAlert();
				myalert.setDBStr=DBStr;
				// HaveFlow runs on the transaction command, and its answer picks between the
				// dook=1 update and the alert rewrite in the insert and update branches.
				ifflow=myalert.HaveFlow(Command1,Funcno);

				// Keeps the first 10 characters, so a value shaped yyyy-MM-ddThh:mm:ss becomes
				// yyyy-MM-dd.
				dodt=TypeCheck.SubString(nNode.GetAttribute("dodt"),0,10);
				sdate=TypeCheck.SubString(nNode.GetAttribute("sdate"),0,10);
				edate=TypeCheck.SubString(nNode.GetAttribute("edate"),0,10);
				// The dates are cut after the quotes were doubled, so they go as parameters.
				Command1.Parameters.AddWithValue("@dodt",dodt);
				Command1.Parameters.AddWithValue("@sdate",sdate);
				Command1.Parameters.AddWithValue("@edate",edate);
				// A header without a number gets a new one from VasySeqNo. The document date is
				// used when it is present and valid; otherwise the current time is used.
				if(nNode.GetAttribute("passetno").Length ==0)
				{
					if(nNode.GetAttribute("dodt").Length==0)
						mydate= DateTime.Now;
					else if(!TypeCheck.IsDate(nNode.GetAttribute("dodt")))
						mydate= DateTime.Now;
					else
						mydate= Convert.ToDateTime(TypeCheck.SubString(nNode.GetAttribute("dodt"),0,10));

					renrato.Components.SY.VasySeqNo myseqno=new renrato.Components.SY.VasySeqNo();
					myseqno.setDBStr=DBStr;
					passetno=myseqno.NextSeqno("passetno",mydate,Command1);
				}
				else
					passetno=nNode.GetAttribute("passetno");
			
				#region 简述
				// Header edit modes: "1" inserts, "2" updates and "3" deletes the whole document.
				// Any other value leaves the header alone and goes straight to the items.
				switch(nNode.GetAttribute("editmode"))
				{
					case "1":         
							Command1.CommandText ="insert apsprodassessh(passetno,dodt,doby,sdate,edate,remark,note1,createby,createdt,lasteditby,lasteditdt) values(" +
								"N'" +passetno+ "',@dodt," +
								"N'"+nNode.GetAttribute("doby")+ "',@sdate,@edate," +
								"N'"+nNode.GetAttribute("remark")+ "',N'"+nNode.GetAttribute("note1")+ "',"+
								"N'"+nNode.GetAttribute("createby")+ "',getdate()," +
								"N'"+nNode.GetAttribute("lasteditby")+ "'," +
								"getdate())";
							Command1.ExecuteNonQuery();
							// Without a workflow the new header is marked dook=1 at once. With a
							// workflow any earlier alert for this number is removed and one new
							// alert is inserted, with its dotype taken from GetNextFlow.
							if(!ifflow)
							{
								strsql="update apsprodassessh set dook=1 where passetno='"+passetno+ "'";
								Command1.CommandText =strsql;
								Command1.ExecuteNonQuery();
							}
							else
							{
								Command1.CommandText ="delete asyalert where funcno=N'"+Funcno+ "' and refno=N'"+ passetno+ "';"+
									"insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark) values('"+
									passetno+ "','"+Funcno+ "','passetno',N'"+myalert.GetNextFlow(Command1,Funcno,"m")+"',"+
									"N'"+nNode.GetAttribute("createby")+"',N'"+nNode.GetAttribute("createby")+ "',N'新增單據')";
								Command1.ExecuteNonQuery();
							}
							break;
					case "2"://修改表頭				
							strsql="update apsprodassessh set dodt=@dodt,doby=N'"+nNode.GetAttribute("doby")+ "'," +
								"sdate=@sdate,edate=@edate," +
								"remark=N'"+nNode.GetAttribute("remark")+ "'," +
								"note1=N'"+nNode.GetAttribute("note1")+ "'," +				
								"lasteditby=N'"+nNode.GetAttribute("lasteditby")+ "'," +
								"lasteditdt=getdate() " +
								"where passetno='"+ passetno+ "'";	
							Command1.CommandText =strsql;
							Command1.ExecuteNonQuery();
							// Same choice as for an insert, except the alert's refby is the last
							// editor rather than the creator.
							if(!ifflow)
							{
								strsql="update apsprodassessh set dook=1 where passetno='"+passetno+ "'";
								Command1.CommandText =strsql;
								Command1.ExecuteNonQuery();
							}
							else
							{
								Command1.CommandText ="delete asyalert where funcno=N'"+Funcno+ "' and refno=N'"+ passetno+ "';"+
									"insert asyalert(refno,funcno,reffld,dotype,refby,refcreateby,remark) values('"+
									passetno+ "','"+Funcno+ "','passetno',N'"+myalert.GetNextFlow(Command1,Funcno,"m")+"',"+
									"N'"+nNode.GetAttribute("lasteditby")+"',N'"+nNode.GetAttribute("createby")+ "',N'修改單據')";
								Command1.ExecuteNonQuery();
							}
							break;
					// Removes the alert, header, history, items and item types in one batch, then
					// commits and returns at once, so nested item rows are never read.
					case "3":
							Command1.CommandText ="delete asyalert where funcno=N'"+Funcno+ "' and refno=N'"+ passetno+ "';"+
								"delete apsprodassessh where passetno='"+nNode.GetAttribute("passetno")+ "';"+
								"delete apsprodassesshist where passetno='"+nNode.GetAttribute("passetno")+ "';"+
								"delete apsprodassessi where passetno='"+nNode.GetAttribute("passetno")+ "';"+
								"delete apsprodassessitype where passetno='"+nNode.GetAttribute("passetno")+ "'";
							Command1.ExecuteNonQuery();
							SqlHelper.SqlCommit(Command1);
							return "ok:"+passetno;
					default:
						break;
				}
				#endregion
				#region 简述
				// Matches rows nested inside another row, which are the items under the header.
				nNodelist = lDom.SelectNodes("//z:row/z:row" ,NamespaceManager1);
				for(int i=0;i<nNodelist.Count;i++) 
				{
					nNode=(XmlElement)nNodelist[i];
					// Each item starts with no parameters, so the header's date parameters and the
					// previous item's @sortno are not carried over or added twice.
					Command1.Parameters.Clear();
					switch(nNode.GetAttribute("editmode"))
					{
						// Mode "0" only reorders an existing item, found by seqno.
						case "0" :
							strsql="update apsprodassessi set sortno=@sortno " +
								" where seqno='"+nNode.GetAttribute("seqno")+"'";
							Command1.CommandText =strsql;
							Command1.Parameters.AddWithValue("@sortno",nNode.GetAttribute("sortno"));
							Command1.ExecuteNonQuery();
							break;
						case "1" :
							Command1.CommandText ="insert apsprodassessi(passetno,vendno,sortno,chanass,assqty,remark,createby,createdt,lasteditby,lasteditdt)" +
								" values(N'"+passetno+ "',N'"+nNode.GetAttribute("vendno")+ "',N'"+nNode.GetAttribute("sortno")+ "',"
								+ Convert.ToDouble(nNode.GetAttribute("chanass"))+","+Convert.ToDouble(nNode.GetAttribute("assqty"))+
								",N'"+nNode.GetAttribute("remark")+"'" +
								",N'"+nNode.GetAttribute("createby")+ "',getdate()," +
								"N'"+nNode.GetAttribute("lasteditby")+ "',getdate())";
							Command1.ExecuteNonQuery();
							break;
						case "2" :						
							Command1.CommandText ="update apsprodassessi " +
								"set vendno=N'"+nNode.GetAttribute("vendno")+ "',sortno=N'"+nNode.GetAttribute("sortno")+ "'," +
								"chanass="+Convert.ToDouble(nNode.GetAttribute("chanass"))+","+ 
								"assqty="+Convert.ToDouble(nNode.GetAttribute("assqty"))+","+ 
								"remark=N'"+nNode.GetAttribute("remark")+"'" +
								",lasteditby=N'"+nNode.GetAttribute("lasteditby")+ "'," +
								"lasteditdt=getdate() where seqno='"+nNode.GetAttribute("seqno")+ "'";
							Command1.ExecuteNonQuery();
							break;
						case "3" :
							Command1.CommandText="delete apsprodassessi where seqno='"+nNode.GetAttribute("seqno")+ "'";
							Command1.ExecuteNonQuery();
							break;
						default:
							break;
					}			
				}
				#endregion
				// The commit comes only after the header and every item statement have run.
				SqlHelper.SqlCommit(Command1);
				return "ok:"+passetno;
			}
			catch(Exception e) 
			{
				SqlHelper.SqlRollback(Command1);
				string ss="10";
				// Each check searches from index 5, and later matches overwrite earlier ones, so a
				// message naming both datetime and float gives "40".
				if(e.Message.IndexOf("datetime",5)>0)
					ss="20";
				if(e.Message.IndexOf("column name",5)>0)
					ss="30";
				if(e.Message.IndexOf("float",5)>0)
					ss="40";
				return ss;
			}
		}
	}
}
