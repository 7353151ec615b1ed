<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SmoothNooz.aspx.cs" Inherits="Telririx.SmoothNooz.Web.SmoothNooz" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>SmoothNooz</title></head>
<body>
    <form id="form1" runat="server">
        <object data="data:application/x-silverlight-2," type="application/x-silverlight-2" width="100%" height="100%">
            <param name="source" value="ClientBin/SmoothNooz.xap" />
            <param name="initParams" value="<%= FillInitParams() %>" />
        </object>
    </form>
</body>
</html>
