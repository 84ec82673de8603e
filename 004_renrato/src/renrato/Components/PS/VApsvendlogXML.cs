/*
 * Reads and writes a vendor's monthly log: a header row in apsvendlogh and item rows in
 * apsvendlogi, keyed by vendno, yearno and monthno. Getitem queries both tables and passes the two
 * DataSets to ConvertXml.AddChildNodes2 to build one XML string, returning "error" on any failure.
 * Saveitem takes a document whose rs:data/z:row element is the header and whose nested z:row
 * elements are items, applies each row's editmode on one transaction command, and commits only if
 * every statement ran. DofaclogToDB and Dofaclog both call the stored procedure Apsfaclog_sp with
 * a date range; Dofaclog also saves the XML result to a file.
 */
using System;
using System.Data;
using System.Xml;

namespace renrato.Components.PS {
	/// <summary>
	/// Summary description for VApsvendlogXML.
	/// </summary>
	public class VApsvendlogXML {
        public VApsvendlogXML() {
        }

        //根据标识得到该记录约束项目的XML字符串
        public static string Getitem(string vendno, string monthno, string yearno, string DBStr) {
            DataSet ds1;
            DataSet ds2;
            try
            {
                // monthno and yearno go through int.Parse and are matched against
                // convert(int,...). A null or non-numeric value therefore throws and ends as
                // "error", and padded forms still match: "03" parses to 3 and finds a stored "3"
                // or "03". vendno is bound as a parameter, and null is sent as an empty string.
                ds1 = com.midarex.elvavan.DataAccessLayer.SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select a.*,b.lname,c.vendname as deptname from apsvendlogh a left outer join asyuser b on a.doby=b.userno left outer join aacvend c on a.vendno=c.vendno where convert(int,a.monthno)=" + int.Parse(monthno) + " and convert(int,a.yearno)=" + int.Parse(yearno) + " and a.vendno=@vendno", new System.Data.SqlClient.SqlParameter("@vendno", vendno ?? ""));
                // Items use the same key filter and are ordered by sortno, so they reach
                // AddChildNodes2 in that order.
                ds2 = com.midarex.elvavan.DataAccessLayer.SqlHelper.ExecuteDataset(DBStr, CommandType.Text, "select * from apsvendlogi where convert(int,monthno)=" + int.Parse(monthno) + " and convert(int,yearno)=" + int.Parse(yearno) + " and vendno=@vendno order by sortno", new System.Data.SqlClient.SqlParameter("@vendno", vendno ?? ""));
                string strxml = renrato.Components.common.ConvertXml.AddChildNodes2(ds1, ds2);
                if (ds1 != null) ds1.Dispose();
                if (ds2 != null) ds2.Dispose();
                return strxml;
            }
            catch //数据库操作错误
            {
                // An exception from parsing, querying or building the XML becomes the literal
                // "error", which callers receive in place of XML.
                return "error";
            }
        }

        private static void SetParams(System.Data.SqlClient.SqlCommand cmd, params string[] namesAndValues) {
            cmd.Parameters.Clear();
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
                cmd.Parameters.AddWithValue(namesAndValues[i], namesAndValues[i + 1] ?? "");
        }

        public static string Saveitem(XmlDocument xmlDoc, string DBStr) {
            string sql = "";
            string r = "";
            Boolean flag = false;
            // The command is obtained before the try, so a failure to get it reaches the caller
            // instead of producing "10". Every statement below runs on this one command, which
            // lets the finally block commit or roll back all of them together.
            System.Data.SqlClient.SqlCommand cmd = com.midarex.elvavan.DataAccessLayer.SqlHelper.GetTranCommand1(DBStr);

            try {
                // The namespace manager resolves the rs and z prefixes used by both XPath queries.
                XmlNamespaceManager nsmgr = renrato.Components.common.ConvertXml.getNamespaceManager_rsz(xmlDoc.NameTable);
                //第一种模式
                XmlElement xmlRoot = (XmlElement)xmlDoc.SelectSingleNode(@"//rs:data/z:row", nsmgr);
                //主记录
                string monthno = xmlRoot.GetAttribute("monthno");
                // If the document has no header row, xmlRoot is null here. The resulting exception
                // gives the "10" result and a rollback.
                string vendno = xmlRoot.GetAttribute("vendno");
                string yearno = xmlRoot.GetAttribute("yearno");
                // A blank monthno becomes "0", so both the header key and the returned "ok:0" use
                // that value.
                if (monthno.Trim().Length == 0)
                    monthno = "0";
                if (yearno.Trim().Length == 0)
                    yearno = "";
                string dodt = renrato.Components.common.TypeCheck.SubString(xmlRoot.GetAttribute("dodt"), 0, 10);
                // editmode 1 inserts the header, 2 updates it and 3 deletes it. Any other value
                // leaves the header unchanged, and processing moves on to the items.
                switch (xmlRoot.GetAttribute("editmode")) {
                    case "1":
                        sql = "insert apsvendlogh(vendno,yearno,monthno,dodt,doby,totaldays,remark,createby,lasteditby,persum) values(@vendno,@yearno,@monthno,@dodt,@doby,@totaldays,@remark,@createby,@lasteditby,@persum)";
                        cmd.CommandText = sql;
                        SetParams(cmd, "@vendno", vendno, "@yearno", yearno, "@monthno", monthno, "@dodt", dodt, "@doby", xmlRoot.GetAttribute("doby"), "@totaldays", xmlRoot.GetAttribute("totaldays"), "@remark", xmlRoot.GetAttribute("remark"), "@createby", xmlRoot.GetAttribute("createby"), "@lasteditby", xmlRoot.GetAttribute("lasteditby"), "@persum", xmlRoot.GetAttribute("persum"));
                        cmd.ExecuteNonQuery();
                        break;
                    case "2":
                        sql = "update apsvendlogh set totaldays=@totaldays,dodt=@dodt,doby=@doby,persum=@persum,remark=@remark,lasteditby=@lasteditby,lasteditdt=getdate() where monthno=@monthno and vendno=@vendno and yearno=@yearno";
                        cmd.CommandText = sql;
                        SetParams(cmd, "@totaldays", xmlRoot.GetAttribute("totaldays"), "@dodt", dodt, "@doby", xmlRoot.GetAttribute("doby"), "@persum", xmlRoot.GetAttribute("persum"), "@remark", xmlRoot.GetAttribute("remark"), "@lasteditby", xmlRoot.GetAttribute("lasteditby"), "@monthno", monthno, "@vendno", vendno, "@yearno", yearno);
                        cmd.ExecuteNonQuery();
                        break;
                    case "3":
                        // The parameters are bound once and reused by all three deletes. These
                        // remove the header, its apsvendloghist rows and its items under the same
                        // vendno, yearno and monthno key.
                        SetParams(cmd, "@monthno", monthno, "@vendno", vendno, "@yearno", yearno);
                        cmd.CommandText = "delete apsvendlogh where monthno=@monthno and vendno=@vendno and yearno=@yearno";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "delete apsvendloghist where monthno=@monthno and vendno=@vendno and yearno=@yearno";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "delete apsvendlogi where monthno=@monthno and vendno=@vendno and yearno=@yearno";
                        cmd.ExecuteNonQuery();
                        break;
                }
                //第二种模式
                XmlNodeList xmlNodes = xmlDoc.SelectNodes(@"//z:row/z:row", nsmgr);
                // Inserts take the key from the header attributes read above, while editmodes 0, 2
                // and 3 find an existing item by seqno alone.
                for (int i = 0; i < xmlNodes.Count; i++) {
                    xmlRoot = (XmlElement)xmlNodes[i];
                    switch (xmlRoot.GetAttribute("editmode")) {
                        case "0":
                            // editmode 0 changes only the sortno of the item with this seqno.
                            sql = "update apsvendlogi set sortno=@sortno where seqno=@seqno";
                            cmd.CommandText = sql;
                            SetParams(cmd, "@sortno", xmlRoot.GetAttribute("sortno"), "@seqno", xmlRoot.GetAttribute("seqno"));
                            cmd.ExecuteNonQuery();
                            break;
                        case "1":
                            sql = "insert apsvendlogi(vendno,yearno,monthno,sortno,daysum,remark,sdate,edate,createby,createdt,lasteditby,lasteditdt) values(@vendno,@yearno,@monthno,@sortno,@daysum,@remark,@sdate,@edate,@createby,getdate(),@lasteditby,getdate())";
                            cmd.CommandText = sql;
                            SetParams(cmd, "@vendno", vendno, "@yearno", yearno, "@monthno", monthno, "@sortno", xmlRoot.GetAttribute("sortno"), "@daysum", xmlRoot.GetAttribute("daysum"), "@remark", xmlRoot.GetAttribute("remark"), "@sdate", xmlRoot.GetAttribute("sdate"), "@edate", xmlRoot.GetAttribute("edate"), "@createby", xmlRoot.GetAttribute("createby"), "@lasteditby", xmlRoot.GetAttribute("lasteditby"));
                            cmd.ExecuteNonQuery();
                            break;
                        case "2":
                            sql = "update apsvendlogi set sortno=@sortno,daysum=@daysum,sdate=@sdate,edate=@edate,remark=@remark,lasteditby=@lasteditby,lasteditdt=getdate() where seqno=@seqno";
                            cmd.CommandText = sql;
                            SetParams(cmd, "@sortno", xmlRoot.GetAttribute("sortno"), "@daysum", xmlRoot.GetAttribute("daysum"), "@sdate", xmlRoot.GetAttribute("sdate"), "@edate", xmlRoot.GetAttribute("edate"), "@remark", xmlRoot.GetAttribute("remark"), "@lasteditby", xmlRoot.GetAttribute("lasteditby"), "@seqno", xmlRoot.GetAttribute("seqno"));
                            cmd.ExecuteNonQuery();
                            break;
                        case "3":
                            cmd.CommandText = "delete apsvendlogi where seqno=@seqno";
                            SetParams(cmd, "@seqno", xmlRoot.GetAttribute("seqno"));
                            cmd.ExecuteNonQuery();
                            break;
                    }
                }
                // This is reached only after every header and item statement has run; setting flag
                // then tells the finally block to commit.
                r = "ok:" + monthno;
                flag = true;
            }
            catch {
                // Any failure, whether a missing node or a database error, yields "10" and leaves
                // flag false, so the finally block rolls back.
                r = "10";
            }
            finally {
                if (flag) com.midarex.elvavan.DataAccessLayer.SqlHelper.SqlCommit(cmd);
                else com.midarex.elvavan.DataAccessLayer.SqlHelper.SqlRollback(cmd);
            }

            return r;
        }

        /// <summary>
        /// Passes the stored procedure name and both dates to SqlHelper.ExecuteNonQuery; nothing is
        /// returned to the caller.
        /// </summary>
        public void DofaclogToDB(string fromdate, string todate, string DBStr) {
            com.midarex.elvavan.DataAccessLayer.SqlHelper.ExecuteNonQuery(DBStr, "Apsfaclog_sp", fromdate, todate);
        }

        //产生每天XML数据
        public void Dofaclog(string XMLpath, string fromdate, string todate, string DBStr) {
            try {
                renrato.Components.common.ADOAccessSQL ADOdbSQL = renrato.Components.common.ADOAccessSQL.getInstance(DBStr);
                // The new DOMDocument is replaced by getXmlSP's result on the next line. Errors
                // from the query or from saving to XMLpath are swallowed by the empty catch, so
                // the caller gets no sign of failure.
                MSXML.DOMDocument ixd = new MSXML.DOMDocument();
                ixd = ADOdbSQL.getXmlSP("Apsfaclog_sp", fromdate, todate);
                ixd.save(XMLpath);
            }
            catch {
            }
        }
	}
}
