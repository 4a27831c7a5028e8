namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// Represents the result of a preflight conversion.
    /// </summary>
    public class ImGearPDFPreflightConversionResult
    {       
        /// <summary>
        /// Plain data holder; Document is set only inside the library and stays null unless a
        /// conversion fills it in.
        /// </summary>
        private bool succeeded;
        private string description;
        private ImGearPDFDocument document;
    
        //properties
    
        /// <summary>
        /// The property allow get/set a result of a conversion. If Succeeded is true the conversion was done.
        /// </summary>
        public bool Succeeded
        {
            get { return succeeded; }
            set { succeeded = value; }
        }
    
        /// <summary>
        /// The property describes a conversion result. This description is informal, primarily suitable for logging errors.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    
        /// <summary>
        /// The property contains the conversion result as a document.
        /// May be null.
        /// </summary>
        public ImGearPDFDocument Document
        {
            get { return document; }
            internal set { document = value; }
        }
    
        public ImGearPDFPreflightConversionResult(bool succeeded, string description)
        {
            Succeeded = succeeded;
            Description = description;
            // A new result never carries a document until one is assigned internally.
            Document = null;
        }
    }
}
