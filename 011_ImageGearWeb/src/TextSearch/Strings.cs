namespace ImageGear.Web.TextSearch
{
    /// <summary>
    /// These ids go into JavaScriptSerializer output, so renaming one breaks reading JSON that was
    /// already stored.
    /// </summary>
    static class Strings
    {
        // Could not get the text for the page as requested
        public const string CANT_GET_PAGE = "Cannot get page";

        /// JSON Serialization DataContract Names
        public const string TEXT_DOCUMENT_INTERNAL_ID = "TE";
        public const string TEXT_PAGE_INTERNAL_ID = "TP";
        public const string TEXT_ERROR_PAGE_INTERNAL_ID = "TPE";
    }
}
