using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace ImageGear.Formats.Office
{
    /// <summary>
    /// Represents an object that stores the options for converting a Word document to a TEXT file format.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Im", Justification = "ImageGear has own naming rules.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This is logical groupping.")]
    public class ImGearWordTextExtractionOptions
    {
        /// <summary>
        /// Plain holder of settings; values are stored as given with no checks.
        /// </summary>
        private ImGearWordTextExtractionAreas m_areas;
        private ImGearWordTextExtractionMethod m_method;
        private Encoding m_encoding;
        private ImGearWordLineEndingType m_lineEnding;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearWordTextExtractionOptions"/> class.
        /// </summary>
        public ImGearWordTextExtractionOptions() : this(ImGearWordTextExtractionAreas.Header | ImGearWordTextExtractionAreas.Body | ImGearWordTextExtractionAreas.Footer, ImGearWordTextExtractionMethod.ParagraphOrder, Encoding.UTF8, ImGearWordLineEndingType.CRLF)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ImGearWordTextExtractionOptions class with the specified options.
        /// </summary>
        /// <param name="areas">Identifies document areas to scan for text translation. This property applies to both PDF and non PDF output files.</param>
        /// <param name="method">Identifies the method to use for determining text order. This property applies to only non PDF output files.</param>
        /// <param name="encoding">Identifies the encoding to use when converting ANSI text to UNICODE text.</param>
        /// <param name="lineEnding">Identifies the line ending type for converted text files.</param>
        public ImGearWordTextExtractionOptions(ImGearWordTextExtractionAreas areas, ImGearWordTextExtractionMethod method, Encoding encoding, ImGearWordLineEndingType lineEnding)
        {
            Areas = areas;
            Method = method;
            // A null encoding is accepted and stored without checks.
            Encoding = encoding;
            LineEnding = lineEnding;
        }

        /// <summary>
        /// Identifies document areas to scan for text translation
        /// </summary>
        /// <value>The areas of the document</value>
        public ImGearWordTextExtractionAreas Areas { get { return m_areas; } set { m_areas = value; } }

        /// <summary>
        /// Identifies the method to use for determining text order
        /// </summary>
        /// <value>The text extraction method</value>
        public ImGearWordTextExtractionMethod Method { get { return m_method; } set { m_method = value; } }

        /// <summary>
        /// Identifies the encoding to use when converting ANSI text to UNICODE text
        /// </summary>
        /// <value>The encoding</value>
        public Encoding Encoding { get { return m_encoding; } set { m_encoding = value; } }

        /// <summary>
        /// Identifies the line ending type for converted text files
        /// </summary>
        /// <value>The line ending type</value>
        public ImGearWordLineEndingType LineEnding { get { return m_lineEnding; } set { m_lineEnding = value; } }

    }

}
