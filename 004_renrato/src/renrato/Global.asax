<%@ Application Inherits="renrato.Global" %>
