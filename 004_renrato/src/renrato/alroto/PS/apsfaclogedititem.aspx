<%@ Page language="c#" AutoEventWireup="false" Inherits="renrato.alroto.PS.apsfaclogedititem" %>
