<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.APS.apspartnerlist" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apspartnerlist") %></title><script src="../aps.js"></script></head>
<body><h1><%= Tag("apspartnerlist") %></h1>
<%= ListHtml(Rows("select partner,partname,jzno,remark from apspartnerh order by partner"), "../PS/apspartneredit.aspx", null, "partner") %>
<p id="answer"></p>
</body></html>
