<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Telririx.SmoothNooz.Web._Default" %>
<!DOCTYPE html>
<html>
<head><title>SmoothNooz</title></head>
<body>
    <form id="form1" runat="server">
        <a href="SmoothNooz.aspx">Open the newspaper viewer</a>
    </form>
</body>
</html>
