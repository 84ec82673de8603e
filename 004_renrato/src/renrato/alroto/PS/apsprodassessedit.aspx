<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apsprodassessedit" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsprodassessedit") %></title><script src="../aps.js"></script></head>
<body onload="apsEdit('apsprodassessitem.aspx?passetno=<%= Server.UrlEncode(passetno) %>')"><h1><%= Tag("apsprodassessedit") %></h1>
<%= FieldsHtml(null, "passetno", "dodt", "doby", "sdate", "edate", "remark", "note1") %>
<%= LinesHtml("vendno", "sortno", "chanass", "assqty", "remark") %>
<button onclick="apsSave()"><%= Tag("save") %></button> <button onclick="apsSave(3)"><%= Tag("delete") %></button>
<%= FlowHtml() %>
<p id="answer"></p>
</body></html>
