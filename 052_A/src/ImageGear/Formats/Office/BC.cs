using System;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;

namespace ImageGear.Formats.Office
{
    /// <summary>
    /// Enumerates Excel formats.
    /// </summary>
    public enum ImGearExcelFormats
    {
        /// <summary>
        /// <para>The MS Excel 2007 XML format.</para>
        /// </summary>
        MSExcel2007XML,
        /// <summary>
        /// <para>The MS Excel 2003 XML format.</para>
        /// </summary>
        MSExcel2003XML,
        /// <summary>
        /// <para>The MS Excel 97 binary format.</para>
        /// </summary>
        MSExcel97
    }

    /// <summary>
    /// Specifies the order in which worksheet's rows/columns combinations
    /// that fit on the page are rendered.
    /// </summary>
    public enum ImGearExcelPageOrder
    {
        /// <summary>
        /// <para>Down, then over.</para>
        /// </summary>
        DownThenOver,
        /// <summary>
        /// <para>Over, then down.</para>
        /// </summary>
        OverThenDown
    }

    /// <summary>
    /// Specifies errors that can be returned from ImageGear Office converter DLL.
    /// </summary>
    public enum ImGearOfficeCoreErrorCodes
    {
        /// <summary>
        /// Values run 0 to 13 in declaration order, so OC_DOCUMENT_CONVERSION_FAILURE is 8 and
        /// OC_LIM_IS_FULL is 13. Inserting or moving a member shifts every later value.
        /// </summary>
        OC_NO_ERROR,
        OC_INVALID_INPUT_LOCATION,
        OC_INVALID_OUTPUT_LOCATION,
        OC_INVALID_PARAMETER,
        OC_INVALID_DOCUMENT_TYPE,
        OC_OUT_OF_MEMORY,
        OC_DOCUMENT_LOAD_FAILED,
        /// <summary>
        /// The name the Word document's loader uses for OC_DOCUMENT_LOAD_FAILED (same value).
        /// </summary>
        OC_DOCUMENT_LOAD_FAILURE = OC_DOCUMENT_LOAD_FAILED,
        OC_DOCUMENT_NOT_FOUND,

        OC_DOCUMENT_CONVERSION_FAILURE,
        /// <summary>
        /// The name the Word document's loader uses for OC_DOCUMENT_CONVERSION_FAILURE (same value).
        /// </summary>
        OC_CONVERSION_LOAD_FAILURE = OC_DOCUMENT_CONVERSION_FAILURE,
        OC_DOCUMENT_REPAGINATE_FAILURE,
        OC_LIM_NOT_FOUND,
        OC_DOCUMENT_INVALID_PROPERTIES,

        OC_CACHE_FILE_EMPTY,

        OC_LIM_IS_FULL,
        /// <summary>
        /// The name the Word document gives code 13 (same value): the PowerPoint document and PowerPointFormatHandler
        /// handle a native 13 at the same places, with the same message.
        /// </summary>
        OC_INVALID_KEY = OC_LIM_IS_FULL,

        /// <summary>
        /// Fixed values, set apart from the sequential codes. They stay the same however many
        /// members are added above.
        /// </summary>
        OC_VALUE_ABOVE_MAX = 1000,
        OC_VALUE_BELLOW_MIN = 1001
    }

    /// <summary>
    /// Enumerates PowerPoint formats.
    /// </summary>
    public enum ImGearPowerPointFormats
    {
        /// <summary>
        /// <para>The MS PowerPoint 2007 XML format</para>
        /// </summary>
        MSPowerPoint2007XML,
        /// <summary>
        /// <para>The MS PowerPoint 97 binary format.</para>
        /// </summary>
        MSPowerPoint97
    }

    /// <summary>
    /// Specifies the algorithm used when extracting text from PowerPoint documents together with
    /// other attributes, such as location.
    /// If possible, <see cref="ParagraphOrder"/> method will reverse paragraphs that don't match the
    /// text direction to read them right-to-left
    /// <para></para>
    /// <para>Default value for <b>Method</b> property of <see cref="ImGearPowerPointTextExtractionParams"/> class is
    /// <see cref="ParagraphOrder"/>.</para>
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Im", Justification = "We have own naming rules.")]
    public enum ImGearPowerPointTextExtractionMethod : int
    {
        /// <summary>
        /// <para>
        /// Extract text in paragraph order. This means that if two boxes are present on the slide
        /// and they overlap horizontally, the text in the lower one is extracted last.
        /// </para>
        /// </summary>
        ParagraphOrder,
        /// <summary>
        /// <para>
        /// Extract text in line break order. This means that if two boxes overlap horizontally,
        /// the lines are merged and extracted in order of their appearance on a page.
        /// </para>
        /// <para>
        /// <b>Rationale</b>: a scanned document may contain visual elements, like text blocks,
        /// arranged in line-by-line order as they appear on the page. However, the document producer's
        /// algorithm may associate text from each such visual block with a different text block in the text layer.
        /// When we encounter a scanned document containing two such blocks that are aligned horizontally
        /// we will extract text from the block in the image layer that's displayed to the left and
        /// <i>then</i> the text from the block that is displayed to the right.
        /// This is <i>paragraph-by-paragraph</i> text extraction.
        /// Generally, this is the first method to try when extracting text from raster documents,
        /// however, when used for other documents, there will be instances where text that can
        /// be seen together jagged fragmentary pieces.
        /// </para>
        /// </summary>
        LineBreakOrder
    }

    /// <summary>
    /// Enumerates Word formats.
    /// </summary>
    public enum ImGearWordFormats
    {
        /// <summary>
        /// <para>The MS Word 2007 XML format</para>
        /// </summary>
        MSWord2007XML,
        /// <summary>
        /// <para>The MS Word 2003 XML format</para>
        /// </summary>
        MSWord2003XML,
        /// <summary>
        /// <para>The MS Word 97 binary format.</para>
        /// </summary>
        MSWord97,
        /// <summary>
        /// <para>RTF format.</para>
        /// </summary>
        MSRichText
    }

    /// <summary>
    /// Specifies the type of a line ending to be used when converting from imaging document to text documents.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Im", Justification = "ImageGear has own naming rules.")]
    public enum ImGearWordLineEndingType : int
    {
        /// <summary>
        /// <para>The Carriage return \r and Line feed \n.</para>
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CRLF", Justification = "This name is most appropriate.")]
        CRLF,
        /// <summary>
        /// <para>The Line feed \n.</para>
        /// </summary>
        LF,
        /// <summary>
        /// <para>The Carriage return \r.</para>
        /// </summary>
        CR,
        /// <summary>
        /// <para>The Line feed \n and Carriage return \r.</para>
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "LFCR", Justification = "This name is most appropriate.")]
        LFCR
    }

    /// <summary>
    /// Specifies in which order the text is to be extracted from a page.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Im", Justification = "ImageGear has own naming rules.")]
    [Flags]
    public enum ImGearWordTextExtractionAreas : int
    {
        /// <summary>
        /// <para>Identifies page's header area.</para>
        /// </summary>
        Header = 1, // CNvOfficeDocConverter::ImGearExtractionAreas::Header
        /// <summary>
        /// <para>Identifies page's body.</para>
        /// </summary>
        Body = 2, // CNvOfficeDocConverter::ImGearExtractionAreas::Body
        /// <summary>
        /// <para>Identifies page's footer area.</para>
        /// </summary>
        Footer = 4 // CNvOfficeDocConverter::ImGearExtractionAreas::Footer
    }

    /// <summary>
    /// Specifies the algorithm used when extracting text from Word documents.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Im", Justification = "ImageGear has own naming rules.")]
    public enum ImGearWordTextExtractionMethod : int
    {
        /// <summary>
        /// <para>
        /// Extract text in paragraph order. This means that if two boxes are present on the page
        /// and they overlap horizontally, the text in the lower one is extracted last.
        /// </para>
        /// </summary>
        ParagraphOrder,
        /// <summary>
        /// <para>
        /// Extract text in line break order. This means that if two boxes overlap horizontally,
        /// the lines are merged and extracted in order of their appearance on a page.
        /// </para>
        /// <para>
        /// <b>Rationale</b>: a scanned document may contain visual elements, like text blocks, 
        /// arranged in line-by-line order as they appear on the page. However, the document producer's 
        /// algorithm may associate text from each such visual block with a different text block in the text layer.
        /// When we encounter a scanned document containing two such blocks that are aligned horizontally
        /// we will extract text from the block in the image layer that's displayed to the left and
        /// <i>then</i> the text from the block that is displayed to the right.
        /// This is <i>paragraph-by-paragraph</i> text extraction.
        /// Generally, this is the first method to try when extracting text from raster documents,
        /// however, when used for other documents, there will be instances where text that can
        /// be seen together jagged fragmentary pieces.
        /// </para>
        /// </summary>
        LineBreakOrder,
    }

    /// <summary>
    /// Specifies the render options to be used when exporting documents using ImageGear APIs.
    /// </summary>
    public enum ImGearWordRenderOptions : int
    {
        /// <summary>
        /// <para>No special actions are taken.</para>
        /// </summary>
        Default,

        /// <summary>
        /// <para>
        /// Forces use of opaque background when rendering header/footer area.
        /// </para>
        /// <para>
        /// Note that this will yield bad results if header/footer area of the document
        /// is designed to be aligned with the body part.
        /// </para>
        /// </summary>
        OpaqueHeadersFooters
    }

    /// <summary>
    /// Specifies document types supported by ImageGear's ImGearOfficeConverterRootObject interface.
    /// </summary>
    public enum WorkerDocumentType
    {
        /// <summary>
        /// <para>
        /// Adobe Portable Document Format (PDF)
        /// </para>
        /// </summary>
        PDF,
        /// <summary>
        /// <para>
        /// Microsoft Word 2007 Open XML format (OOXML)
        /// </para>
        /// </summary>
        MSWord2007XML,
        /// <summary>
        /// <para>
        /// Microsoft Word 2003 XML format (OOXML)
        /// </para>
        /// </summary>
        MSWord2003XML,
        /// <summary>
        /// <para>
        /// Microsoft Word 97 format
        /// </para>
        /// </summary>
        MSWord97,
        /// <summary>
        /// <para>
        /// Microsoft Excel 2007 Open XML format (OOXML)
        /// </para>
        /// </summary>
        MSExcel2007XML,
        /// <summary>
        /// <para>
        /// Microsoft Excel 2003 XML format (OOXML)
        /// </para>
        /// </summary>
        MSExcel2003XML,
        /// <summary>
        /// <para>
        /// Microsoft Excel 97 format
        /// </para>
        /// </summary>
        MSExcel97,
        /// <summary>
        /// <para>
        /// Microsoft PowerPoint 2007 Open XML format (OOXML)
        /// </para>
        /// </summary>
        MSPowerPoint2007XML,
        /// <summary>
        /// <para>
        /// Microsoft PowerPoint 97 format
        /// </para>
        /// </summary>
        MSPowerPoint97,
        /// <summary>
        /// <para>
        /// Microsoft RichText format
        /// </para>
        /// </summary>
        MSRichText,
    }
}
