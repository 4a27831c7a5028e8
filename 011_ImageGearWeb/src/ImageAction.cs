namespace ImageGear.Web
{
    /// <summary>
    /// ImageAction enum which describes which resource should be returned in an image message.
    /// </summary>
    public enum ImageAction
    {
        /// <summary>Does nothing</summary>
        DoNothing = 0,
        /// <summary>Returns an HTML stream containing document format and page count</summary>
        QueryDocumentInformation = 1,
        /// <summary>Returns an HTML stream contain the page information the client has requested</summary>
        QueryPageInformation = 2,
        /// <summary>Returns the image the client has requested</summary>
        Full = 3,
        /// <summary>Returns the image the client has requested scaled</summary>
        Scale = 4,
        /// <summary>Returns the image the client has requested scaled and cropped</summary>
        ScaleCrop = 5,
        /// <summary>Returns the image thumbnail the client has requested</summary>
        Thumbnail = 6,
        /// <summary>Returns an XML stream containing the page text the client has requested</summary>
        PageText = 7,
        /// <summary>Returns an XML stream containing the document format</summary>
        QueryDocumentFormat = 8,
        /// <summary>Returns an XML stream containing the annotations of the client has requested</summary>
        GetArtMarks = 9,
    }
}
