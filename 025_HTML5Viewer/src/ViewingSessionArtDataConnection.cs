/*
 * Redirects markup-layer access from a viewing-session identifier to that session's stored
 * MarkupId. Both overrides look up the session through the owning ViewingSessionProvider, then
 * pass MarkupId to the base markup-file connection in place of the incoming identifier.
 */
using HTML5Viewer.Models;
using ImageGear.Web.DataProviders;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;

namespace HTML5Viewer
{
    public class ViewingSessionArtDataConnection:MarkupFileArtDataConnection
    {
        public ViewingSessionArtDataConnection(ViewingSessionProvider provider, NameValueCollection connectionContextData = null) : base(provider, connectionContextData) { }

        public override MarkupArtDocumentDataConnection OpenDocument(string documentIdentifier, string markupLayerRecordId, NameValueCollection contextData)
        {
            // The cast assumes Provider is the ViewingSessionProvider given to the constructor; an
            // identifier with no stored session makes GetViewingSession throw.
            ViewingSession session = ((ViewingSessionProvider)this.Provider).GetViewingSession(documentIdentifier);
            return base.OpenDocument(session.MarkupId, markupLayerRecordId, contextData);
        }

        public override List<ImageGear.Web.MarkupLayers.MarkupLayerInfo> List(string documentIdentifier, NameValueCollection contextData = null)
        {
            ViewingSession session = ((ViewingSessionProvider)this.Provider).GetViewingSession(documentIdentifier);
            return base.List(session.MarkupId, contextData);
        }

    }
}
