<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apsvendlogedit" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsvendlogedit") %></title><script src="../aps.js"></script></head>
<body onload="apsEdit('apsvendlogedititem.aspx?vendno=<%= Server.UrlEncode(vendno) %>&yearno=<%= Server.UrlEncode(yearno) %>&monthno=<%= Server.UrlEncode(monthno) %>')"><h1><%= Tag("apsvendlogedit") %></h1>
<%= FieldsHtml(null, "vendno", "yearno", "monthno", "dodt", "doby", "totaldays", "persum", "remark") %>
<%= LinesHtml("sortno", "daysum", "sdate", "edate", "remark") %>
<button onclick="apsSave()"><%= Tag("save") %></button> <button onclick="apsSave(3)"><%= Tag("delete") %></button>
<p id="answer"></p>
</body></html>
