<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apsvendpssetedit" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsvendpssetedit") %></title><script src="../aps.js"></script></head>
<body><h1><%= Tag("apsvendpssetedit") %></h1>
<% System.Data.DataTable record = Rows("select pssetno,dodt,doby,sdate,edate,pstot,pertot,fytot,devtot,othtot,remark,note1 from apsvendpsseth where pssetno=@pssetno", new System.Data.SqlClient.SqlParameter("@pssetno", pssetno ?? "")); %>
<%= FieldsHtml(record.Rows.Count > 0 ? record.Rows[0] : null, "pssetno", "dodt", "doby", "sdate", "edate", "pstot", "pertot", "fytot", "devtot", "othtot", "remark", "note1") %>
<%= ListHtml(Rows("select vendno,sortno,pssum,persum,fysum,devsum,othsum,remark from apsvendpsseti where pssetno=@pssetno order by sortno", new System.Data.SqlClient.SqlParameter("@pssetno", pssetno ?? "")), null, null) %>
<%= FlowHtml() %>
<p id="answer"></p>
</body></html>
