<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apsgrouplist" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsgrouplist") %></title><script src="../aps.js"></script></head>
<body><h1><%= Tag("apsgrouplist") %></h1>
<%= ListHtml(Rows("select groupno,groupname,remark from apsgroup order by groupno"), "apsgroupedit.aspx", "apsgroupeditsave.aspx", "groupno") %>
<p id="answer"></p>
</body></html>
