<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<%-- The viewer page (HomeController.Index): asks ViewingSession/Create for a viewing-session id for a document under
     App_Data/Images (and its markup layer), then shows the session's first page from the image service. --%>
<html>
<head>
    <meta charset="utf-8" />
    <title>HTML5 Viewer</title>
</head>
<body>
    <form id="session" action="<%= Url.Content("~/ViewingSession/Create") %>" method="post">
        <label>Document <input type="text" name="DocumentId" /></label>
        <label>Markup <input type="text" name="MarkupId" /></label>
        <input type="submit" value="View" />
    </form>
    <div id="viewer"><img id="page" alt="" /></div>
    <script type="text/javascript">
        document.getElementById('session').onsubmit = function () {
            var form = this, request = new XMLHttpRequest();
            var body = 'DocumentId=' + encodeURIComponent(form.DocumentId.value) +
                       '&MarkupId=' + encodeURIComponent(form.MarkupId.value);
            request.open('POST', form.action, true);
            request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            request.onload = function () {
                var session = JSON.parse(request.responseText);
                document.getElementById('page').src = '<%= Url.Content("~/ImageGearService.svc") %>/Document/' +
                    encodeURIComponent(session.id) + '/Page/0/Image/Full';
            };
            request.send(body);
            return false;
        };
    </script>
</body>
</html>
