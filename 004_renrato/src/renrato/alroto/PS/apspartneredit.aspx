<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apspartneredit" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apspartneredit") %></title><script src="../aps.js"></script></head>
<body onload="apsEdit('apspartneredititem.aspx?partner=<%= Server.UrlEncode(partner) %>', true)"><h1><%= Tag("apspartneredit") %></h1>
<%= FieldsHtml(null, "partner", "partname", "jzno", "remark") %>
<%= LinesHtml("pers_no", "lastname") %>
<button onclick="apsSave()"><%= Tag("save") %></button> <button onclick="apsSave(3)"><%= Tag("delete") %></button>
<p id="answer"></p>
</body></html>
