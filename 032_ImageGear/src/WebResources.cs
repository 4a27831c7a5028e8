using System.Web.UI;

// The client scripts and styles the controls register (PageView: GetScriptReferences and the header link;
// ImGearThumbnailList: GetScriptReferences), under the names they open them by.
[assembly: WebResource("ImageGear.Web.Client.ImageGear.ps.js", "text/javascript")]
[assembly: WebResource("ImageGear.Web.Client.ImageGear.pv.js", "text/javascript")]
[assembly: WebResource("ImageGear.Web.Client.ImageGear.ar.js", "text/javascript")]
[assembly: WebResource("ImageGear.Web.Client.css.ImageGear.css", "text/css")]
[assembly: WebResource("AddOn/JSON/json2.js", "text/javascript")]
[assembly: WebResource("CommonNamespace.js", "text/javascript")]
[assembly: WebResource("ThumbnailList.js", "text/javascript")]
[assembly: WebResource("Scripts/xoLib/Base64.js", "text/javascript")]
