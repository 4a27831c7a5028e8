<%@ Application Inherits="HTML5Viewer.MvcApplication" Language="C#" %>
