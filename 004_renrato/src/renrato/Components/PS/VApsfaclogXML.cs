/*
 * Reads and saves a monthly log document keyed by year and month, with a header, items and a
 * history table. Getitem parses both keys as integers and compares them with the stored columns
 * converted to int, so "3" and "03" find the same rows. Saveitem uses the same XML shape as the
 * other save methods. A success flag, checked in finally, picks commit or rollback. The last
 * region runs the Apsfaclog_sp procedure for a date range, either straight into the database or
 * saving its XML result to a file.
 */
using System;
using System.Xml;
using System.Data.SqlClient;
using System.Data;
using MSXML;

using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.common;

namespace renrato.Components.PS
{
	public class VApsfaclogXML 
	{
    #region public
    /// <summary>
    /// int.Parse throws on an empty or non-numeric month or year, which returns "error"; only the
    /// parsed integers reach the SQL text.
    /// </summary>
    public static string Getitem(string monthno,string yearno,string DBStr)
    {
      DataSet ds1,ds2;
      string strxml;
      try
      {
        ds1=SqlHelper.ExecuteDataset(DBStr,CommandType.Text,"select a.*,b.lname from apsfaclogh a left outer join asyuser b on a.doby=b.userno where convert(int,a.monthno)="+int.Parse(monthno)+" and convert(int,a.yearno)="+int.Parse(yearno)+"");
        ds2=SqlHelper.ExecuteDataset(DBStr,CommandType.Text,"select * from apsfaclogi where convert(int,monthno)="+int.Parse(monthno)+" and convert(int,yearno)="+int.Parse(yearno)+" order by sortno");
        strxml=ConvertXml.AddChildNodes2(ds1,ds2);
        if(ds1 !=null) ds1.Dispose();
        if(ds2 !=null) ds2.Dispose();
        return strxml;
      }
      catch 
      {
        return "error";
      }
    }


    /// <summary>
    /// The year and month come only from the header row; inserted items take them from there, while
    /// other item modes find their rows by seqno.
    /// </summary>
    public static string Saveitem(XmlDocument xmlDoc,string DBStr)
    {
      XmlElement nNode ;
      XmlNodeList nNodelist;
      string itemno="",strsql;
      string monthno,yearno,dodt;
      bool isSuccess = false;
      SqlCommand cmd = SqlHelper.GetTranCommand1(DBStr);
      try
      {
        xmlDoc.LoadXml(xmlDoc.InnerXml.Replace("'","''"));    
        XmlNamespaceManager ns = ConvertXml.getNamespaceManager_rsz(xmlDoc.NameTable);
        nNode = (XmlElement)xmlDoc.SelectSingleNode("//rs:data/z:row",ns);
        monthno = nNode.GetAttribute("monthno");
        yearno = nNode.GetAttribute("yearno");        
        // A blank month becomes "0" and a blank year becomes empty, and these values are what the
        // header and item statements store and match.
        if(monthno.Trim().Length == 0) monthno = "0";
        if(yearno.Trim().Length == 0) yearno = "";
        dodt = TypeCheck.SubString(nNode.GetAttribute("dodt"),0,10);
        switch(nNode.GetAttribute("editmode"))
        {
          // Unlike the assessment save, there is no workflow check and no sequence number; year
          // and month alone identify the header.
          case "1":
                  strsql = "insert apsfaclogh(yearno,monthno,dodt,doby,totaldays,remark,createby,createdt,lasteditby,lasteditdt) values('" + 
                    yearno + "','" + monthno + "',@dodt," +
                    "N'" + nNode.GetAttribute("doby") + "',@totaldays," + 
                    "N'" + nNode.GetAttribute("remark") +  "'," + 
                    "'" + nNode.GetAttribute("createby") + "',getdate()," + 
                    "'" + nNode.GetAttribute("lasteditby") + "'," + 
                    "getdate())";
                  
                          cmd.CommandText = strsql;
                          cmd.Parameters.AddWithValue("@totaldays", nNode.GetAttribute("totaldays"));
                          cmd.Parameters.AddWithValue("@dodt", dodt);
                          cmd.ExecuteNonQuery();
                      break;
                  case "2":
                  strsql = "update apsfaclogh set totaldays=@totaldays," +
                    "dodt=@dodt,doby=N'" + nNode.GetAttribute("doby") + "'," + 
                    "remark=N'" + nNode.GetAttribute("remark") + "'," +
                    "lasteditby='" + nNode.GetAttribute("lasteditby") + "',lasteditdt=getdate() where " + 
                    "monthno='" + monthno + "' and yearno='" + yearno + "'";
                  cmd.CommandText = strsql;
                  cmd.Parameters.AddWithValue("@totaldays", nNode.GetAttribute("totaldays"));
                  cmd.Parameters.AddWithValue("@dodt", dodt);
                  cmd.ExecuteNonQuery();
                  break;
                // Deletes header, history and items, but does not return, so the item loop below
                // still applies any nested rows after the deletes.
                case "3":
                  cmd.CommandText = "delete apsfaclogh where monthno='" + monthno + "' and yearno='" + yearno + "'";
                  cmd.ExecuteNonQuery();
                  cmd.CommandText = "delete apsfacloghist where monthno='" + monthno + "' and yearno='" + yearno + "'";
                  cmd.ExecuteNonQuery();
                  cmd.CommandText = "delete apsfaclogi where monthno='" + monthno + "' and yearno='" + yearno + "'";
                  cmd.ExecuteNonQuery();
                  break;
          default:
            break;
        }

        // Nested rows under the header are the log items; parameters are cleared per item because
        // the header branch left @totaldays and @dodt on the command.
        nNodelist = xmlDoc.SelectNodes("//z:row/z:row" ,ns);
        for(int i=0;i<nNodelist.Count;i++) 
        {
          nNode=(XmlElement)nNodelist[i];
          cmd.Parameters.Clear();
          switch(nNode.GetAttribute("editmode"))
          {
            case "0" :
              strsql = "update apsfaclogi set sortno=@sortno" + 
                " where seqno='" + nNode.GetAttribute("seqno") + "'";
              cmd.CommandText = strsql;
              cmd.Parameters.AddWithValue("@sortno", nNode.GetAttribute("sortno"));
              cmd.ExecuteNonQuery();
              break;
            case "1" :
              // New items are tied to the header through the year and month read from the header
              // row, not through their own attributes.
              strsql = "insert apsfaclogi(yearno,monthno,sortno,daysum,remark,sdate,edate," +
                "createby,createdt,lasteditby,lasteditdt) values('" + 
                yearno + "','" + monthno + "'," + 
                "@sortno,@daysum," + 
                "N'" + nNode.GetAttribute("remark") + "',@sdate," + 
                "@edate,N'" +  
                nNode.GetAttribute("createby") + "',getdate(),N'" + 
                nNode.GetAttribute("lasteditby") + "'," + 
                "getdate())";
              cmd.CommandText = strsql;
              cmd.Parameters.AddWithValue("@sortno", nNode.GetAttribute("sortno"));
              cmd.Parameters.AddWithValue("@daysum", nNode.GetAttribute("daysum"));
              cmd.Parameters.AddWithValue("@sdate", nNode.GetAttribute("sdate"));
              cmd.Parameters.AddWithValue("@edate", nNode.GetAttribute("edate"));
              cmd.ExecuteNonQuery();
              break;
            case "2" :
              strsql = "update apsfaclogi set sortno=@sortno" + 
                ",daysum=@daysum,sdate=@sdate" +
                ",edate=@edate," +
                "remark=N'" + nNode.GetAttribute("remark") +
                "',lasteditby=N'" + nNode.GetAttribute("lasteditby") + 
                "',lasteditdt=getdate()" +
                " where seqno='" + nNode.GetAttribute("seqno") + "'";
              cmd.CommandText = strsql;
              cmd.Parameters.AddWithValue("@sortno", nNode.GetAttribute("sortno"));
              cmd.Parameters.AddWithValue("@daysum", nNode.GetAttribute("daysum"));
              cmd.Parameters.AddWithValue("@sdate", nNode.GetAttribute("sdate"));
              cmd.Parameters.AddWithValue("@edate", nNode.GetAttribute("edate"));
              cmd.ExecuteNonQuery();
              break;
            case "3" :
              cmd.CommandText="delete apsfaclogi where seqno='" + nNode.GetAttribute("seqno") + "'";
              cmd.ExecuteNonQuery();
              break;
            default:
              break;
          }			
        }
        // The success text carries the month only; for month "3" it is "ok:3".
        itemno="ok:"+monthno;
        isSuccess=true;
      }
      catch
      {
        itemno="10";
      }
      finally
      {
        // isSuccess becomes true only after every statement has run, so any exception above ends
        // in a rollback.
        if(isSuccess)
        {
          SqlHelper.SqlCommit(cmd);
        }
        else
        {
          SqlHelper.SqlRollback(cmd);
        }
      }
      return itemno;
    }
    #endregion

    #region APSFACLOG_SP
    // 每日汇总Apsfaclog_sp存储过程
    public void DofaclogToDB(string fromdate,string todate, string DBStr)
    {
      // The two dates are passed, in that order, as the procedure's parameter values.
      SqlHelper.ExecuteNonQuery(DBStr,"Apsfaclog_sp",new object[] {fromdate,todate});
    }

    // 每日汇总Apsfaclog_sp存储过程并保存XML
    public void Dofaclog(string XMLpath,string fromdate,string todate, string DBStr)
    { 
      // Any exception is caught and ignored, so the caller gets no result telling whether the file
      // at XMLpath was written.
      try
      {
        ADOAccessSQL _ADO = ADOAccessSQL.getInstance(DBStr);
        MSXML.DOMDocument _dom = new MSXML.DOMDocumentClass();
        _dom = _ADO.getXmlSP("Apsfaclog_sp",new object[] {fromdate,todate});
        // Writes the XML document returned by the procedure call to XMLpath.
        _dom.save(XMLpath);
				
      }
      catch
      {
      }
    }
    #endregion
	}
}
