/*
 * Holds the identifier, page number and captions that name a document or one of its pages. The
 * string fields are set through the constructors or the internal properties, with no checks on
 * their values.
 */
namespace ImageGear.Web
{
    internal class PageIdentifier
    {
        string documentIdentifier;

        string pageCaption;

        string documentCaption;

        string pageNumber;

        /// <summary>
        /// Leaves all four fields null until they are set through the properties.
        /// </summary>
        public PageIdentifier()
        {
        }

        public PageIdentifier(string documentIdentifier, string pageNumber, string pageCaption, string documentCaption)
        {
            this.DocumentIdentifier = documentIdentifier;
            this.PageNumber = pageNumber;
            this.PageCaption = pageCaption;
            this.DocumentCaption = documentCaption;
        }

        /// <summary>
        /// Leaves PageNumber and PageCaption null.
        /// </summary>
        public PageIdentifier(string documentIdentifier, string documentCaption)
        {
            this.DocumentIdentifier = documentIdentifier;
            this.DocumentCaption = documentCaption;
        }

        internal string DocumentIdentifier
        {
            get { return documentIdentifier; }
            set { documentIdentifier = value; }
        }

        /// <summary>
        /// Returns null for a null or empty DocumentIdentifier instead of passing it to
        /// A.EncodingHelper.EncodeUrlToken; the value is computed on every read and not stored.
        /// </summary>
        internal string EncodedDocumentIdentifier
        {
            get
            {
                if (!string.IsNullOrEmpty(this.DocumentIdentifier))
                {
                    return A.EncodingHelper.EncodeUrlToken(this.DocumentIdentifier);
                }
                return null;
            }
        }

        internal string PageCaption
        {
            get { return this.pageCaption; }
            set { this.pageCaption = value; }
        }

        internal string DocumentCaption
        {
            get { return documentCaption; }
            set { documentCaption = value; }
        }

        internal string PageNumber
        {
            get { return this.pageNumber; }
            set { this.pageNumber = value; }
        }

    }
}
