<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apsmachineedit" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsmachineedit") %></title><script src="../aps.js"></script></head>
<body><h1><%= Tag("apsmachineedit") %></h1>
<% System.Data.DataTable record = Rows("select macno,macname,groupno,remark from apsmachine where macno=@macno", new System.Data.SqlClient.SqlParameter("@macno", macno ?? "")); %>
<%= FieldsHtml(record.Rows.Count > 0 ? record.Rows[0] : null, "macno", "macname", "groupno", "remark") %>
<button onclick="apsDelete('apsmachineeditsave.aspx?style=0&macno=<%= Server.UrlEncode(macno) %>')"><%= Tag("delete") %></button>
<p id="answer"></p>
</body></html>
