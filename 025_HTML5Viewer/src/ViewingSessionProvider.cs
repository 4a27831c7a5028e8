/*
 * Keeps viewing sessions in memory and hands out image and art connections that turn session
 * identifiers into document and markup identifiers. CreateViewingSession must run first, because
 * both connections look a session up by the identifier it returns.
 */
using HTML5Viewer.Models;
using ImageGear.Web.DataProviders;
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Web;

namespace HTML5Viewer
{
    public class ViewingSessionProvider:MarkupFileImageDataProvider
    {
        /// <summary>
        /// Sessions exist only in this instance's memory, keyed by a generated GUID string; nothing
        /// here removes entries.
        /// </summary>
        ConcurrentDictionary<string, ViewingSession> viewingSessions = new ConcurrentDictionary<string, ViewingSession>();

        public string CreateViewingSession(ViewingSession sessionReq)
        {
            string viewSessionId = Guid.NewGuid().ToString();
            // The identifier is written back into the caller's object, and that same object is
            // what gets stored.
            sessionReq.viewingSessionId = viewSessionId;
            viewingSessions[viewSessionId]=sessionReq;
            return viewSessionId;
        }

        public ViewingSession GetViewingSession(string documentIdentifier)
        {
            if (!viewingSessions.ContainsKey(documentIdentifier))
                throw new Exception("ViewingSession doesn't exist!");
            return viewingSessions[documentIdentifier];
        }

        public override ImageGear.Web.DataProviders.MarkupImageDataConnection OpenImageData(NameValueCollection connectionContextData = null)
        {
            return new ViewingSessionImageDataConnectionn(this, connectionContextData);
        }

        public override ImageGear.Web.DataProviders.MarkupArtDataConnection OpenArtData(NameValueCollection connectionContextData = null)
        {
            return new ViewingSessionArtDataConnection(this,connectionContextData);
        }
    }
}
