<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apsprodassesslist" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8"><title><%= Tag("apsprodassesslist") %></title><script src="../aps.js"></script></head>
<body><h1><%= Tag("apsprodassesslist") %></h1>
<%= ListHtml(Rows("select passetno,dodt,sdate,edate,dook,remark from apsprodassessh order by passetno"), "apsprodassessedit.aspx", null, "passetno") %>
<p id="answer"></p>
</body></html>
