// The namespace of the thumbnail list's client types (ImGear.Web.UI.ThumbnailList, ImGear.Web.UI.ThumbnailPage).
Type.registerNamespace('ImGear.Web.UI');
if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
