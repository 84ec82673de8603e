<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apsfaclogedit" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsfaclogedit") %></title><script src="../aps.js"></script></head>
<body onload="apsEdit('apsfaclogedititem.aspx?yearno=<%= Server.UrlEncode(yearno) %>&monthno=<%= Server.UrlEncode(monthno) %>')"><h1><%= Tag("apsfaclogedit") %></h1>
<%= FieldsHtml(null, "yearno", "monthno", "dodt", "doby", "totaldays", "remark") %>
<%= LinesHtml("sortno", "daysum", "sdate", "edate", "remark") %>
<button onclick="apsSave()"><%= Tag("save") %></button> <button onclick="apsSave(3)"><%= Tag("delete") %></button>
<p id="answer"></p>
</body></html>
