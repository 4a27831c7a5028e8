/*
 * Decides whether a stream holds an Excel workbook by overriding two checks of
 * OfficeStreamDetector. AB hands five JOC.B values to a base AB overload. Z opens the stream as an
 * Open Packaging Conventions package, follows its first relationship of type
 * OfficeDocumentRelationshipType to the target part, and accepts the stream only when that part's
 * content type matches one of four stored types. IO, format and invalid-operation failures while
 * reading the package all give false instead of an exception.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Office;
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace A
{
  /// <summary>
  /// Recognises Excel workbooks; it has the same shape as WordDocumentDetector but with spreadsheet content types.
  /// </summary>
  internal class ExcelDocumentDetector : OfficeStreamDetector
  {
    private const string ProgId = "progid=\"Excel.Sheet\"";
    private const string RootElement = "Workbook";
    private const string NamespaceAttribute = "xmlns";
    private const string SpreadsheetNamespace = "urn:schemas-microsoft-com:office:spreadsheet";
    private const string WorksheetElement = "Worksheet";
    /// <summary>
    /// Read with key 5230, the same key WordDocumentDetector.Z passes to GetRelationshipsByType.
    /// </summary>
    private static readonly string OfficeDocumentRelationshipType = JOC.B(5230);
    /// <summary>
    /// These four content types are the only ones Z accepts for the part the relationship points
    /// at.
    /// </summary>
    private static readonly string WorkbookContentType = JOC.B(8794);
    private static readonly string TemplateContentType = JOC.B(8944);
    private static readonly string MacroWorkbookContentType = JOC.B(9049);
    private static readonly string MacroTemplateContentType = JOC.B(9205);

    public ExcelDocumentDetector(Stream stream)
      : base(OfficeFormatHandler.OfficeDocumentKind.C, stream)
    {
    }

    protected override bool AB()
    {
      // Unlike the Word detector, which passes an empty string, the fifth argument here is a JOC.B
      // value.
      return this.AB(JOC.B(8617), JOC.B(8658), JOC.B(8675), JOC.B(8686), JOC.B(8775));
    }

    protected override bool Z()
    {
      // Rewinds the stream so the package read starts at the beginning of the data, wherever an
      // earlier check left the position.
      this.Stream.Seek(0L, SeekOrigin.Begin);
      try
      {
        using (Package package = Package.Open(this.Stream))
        {
          // FirstOrDefault yields null when the package has no such relationship; that case falls
          // through to the final return false.
          PackageRelationship firstOrDefault = package.GetRelationshipsByType(ExcelDocumentDetector.OfficeDocumentRelationshipType).FirstOrDefault<PackageRelationship>();
          if (firstOrDefault != null)
          {
            string originalString = firstOrDefault.TargetUri.OriginalString;
            if (!string.IsNullOrEmpty(originalString))
            {
              // A target that doesn't already start with the JOC.B(775) value gets it prefixed, so
              // both spellings of a target resolve to the same part URI.
              if (!originalString.StartsWith(JOC.B(775), StringComparison.Ordinal))
                originalString = JOC.B(775) + originalString;
              // GetPart throws InvalidOperationException when no part exists at that URI; the
              // catch below turns this into false.
              PackagePart part = package.GetPart(new Uri(originalString, UriKind.Relative));
              // Matching ignores case, and one match among the four types is enough.
              return string.Compare(part.ContentType, ExcelDocumentDetector.WorkbookContentType, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, ExcelDocumentDetector.TemplateContentType, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, ExcelDocumentDetector.MacroWorkbookContentType, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, ExcelDocumentDetector.MacroTemplateContentType, StringComparison.OrdinalIgnoreCase) == 0;
            }
          }
        }
      }
      catch (IOException ex)
      {
        // A stream that isn't a zip package makes Package.Open throw FileFormatException, which
        // derives from FormatException and lands in the next catch.
        return false;
      }
      catch (FormatException)
      {
        return false;
      }
      catch (InvalidOperationException)
      {
        return false;
      }
      // Reached when there is no matching relationship or its target string is empty.
      return false;
    }
  }
}
