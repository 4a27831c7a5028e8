<%@ Page Language="C#" %>
<%@ Register Assembly="ImageGear.Web" Namespace="ImageGear.Web.UI" TagPrefix="ig" %>
<!DOCTYPE html>
<%-- A WebForms page with 032's PageView server control (bin/ImageGear.Web.dll), beside the MVC viewer: it shows the
     document named by ?doc= (a file under App_Data/Images) through the image service of this site. No ART marks
     (ArtEnableMode None): the control reads them through an ImageDataProvider, and this site's provider,
     ViewingSessionProvider, is a markup (layer) provider. --%>
<html>
<head runat="server">
    <title>PageView</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <ig:PageView ID="PageView1" runat="server" Width="600px" Height="800px" ArtEnableMode="None"
                     ImageHandlerUrl="~/ImageGearService.svc" />
    </form>
</body>
</html>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        PageView1.DocumentIdentifier = Request.QueryString["doc"];
    }
</script>
