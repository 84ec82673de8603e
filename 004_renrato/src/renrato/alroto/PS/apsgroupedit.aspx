<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apsgroupedit" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsgroupedit") %></title><script src="../aps.js"></script></head>
<body><h1><%= Tag("apsgroupedit") %></h1>
<% System.Data.DataTable record = Rows("select groupno,groupname,remark from apsgroup where groupno=@groupno", new System.Data.SqlClient.SqlParameter("@groupno", groupno ?? "")); %>
<%= FieldsHtml(record.Rows.Count > 0 ? record.Rows[0] : null, "groupno", "groupname", "remark") %>
<button onclick="apsDelete('apsgroupeditsave.aspx?style=0&groupno=<%= Server.UrlEncode(groupno) %>')"><%= Tag("delete") %></button>
<p id="answer"></p>
</body></html>
