/*
 * Maps an incoming viewing-session identifier to the session's DocumentId before the base
 * markup-file image connection opens the document.
 */
using HTML5Viewer.Models;
using ImageGear.Web.DataProviders;
using System.Collections.Specialized;
using System.Web;

namespace HTML5Viewer
{
    public class ViewingSessionImageDataConnectionn:MarkupFileImageDataConnection
    {
         public ViewingSessionImageDataConnectionn(ViewingSessionProvider provider, NameValueCollection connectionContextData = null) : base(provider, connectionContextData) { }

         public override MarkupImageDocumentDataConnection OpenDocument(string documentIdentifier, NameValueCollection documentContextData)
         {
             // An identifier that CreateViewingSession never returned makes GetViewingSession
             // throw here.
             ViewingSession session= ((ViewingSessionProvider)this.Provider).GetViewingSession(documentIdentifier);
             return base.OpenDocument(session.DocumentId, documentContextData);
         }


    }
}
