<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.APS.apsfacloglist" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsfacloglist") %></title><script src="../aps.js"></script></head>
<body><h1><%= Tag("apsfacloglist") %></h1>
<%= ListHtml(Rows("select yearno,monthno,dodt,totaldays,remark from apsfaclogh order by yearno,monthno"), "../PS/apsfaclogedit.aspx", null, "yearno", "monthno") %>
<p id="answer"></p>
</body></html>
