<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.APS.apsvendloglist" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsvendloglist") %></title><script src="../aps.js"></script></head>
<body><h1><%= Tag("apsvendloglist") %></h1>
<%= ListHtml(Rows("select vendno,yearno,monthno,dodt,totaldays,persum,remark from apsvendlogh order by yearno,monthno,vendno"), "../PS/apsvendlogedit.aspx", null, "vendno", "yearno", "monthno") %>
<p id="answer"></p>
</body></html>
