/*
 * Holds a viewing session's identifier and the document and markup identifiers it points to.
 */
using System.Web;

namespace HTML5Viewer.Models
{
    public class ViewingSession
    {
        public string viewingSessionId { get; set; }
        public string DocumentId { get; set; }
        public string MarkupId { get; set; }
    }
}
