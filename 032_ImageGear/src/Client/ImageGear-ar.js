// The annotation part of the PageView client (registered when ArtEnableMode is ReadOnly or ReadWrite): the page's
// marks as the server sends them (artContents) and whether they may be written (artEnableWrite); saveState hands
// artContents back to the server.
ImageGear.Web.UI.addProperties(ImageGear.Web.UI.PageView, ['artContents', 'artEnableWrite']);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
