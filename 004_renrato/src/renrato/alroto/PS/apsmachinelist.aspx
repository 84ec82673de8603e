<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apsmachinelist" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsmachinelist") %></title><script src="../aps.js"></script></head>
<body><h1><%= Tag("apsmachinelist") %></h1>
<%= ListHtml(Rows("select macno,macname,groupno,remark from apsmachine order by macno"), "apsmachineedit.aspx", "apsmachineeditsave.aspx", "macno") %>
<p id="answer"></p>
</body></html>
