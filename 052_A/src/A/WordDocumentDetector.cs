/*
 * Decides whether a stream holds a Word document, through the same two overrides as
 * ExcelDocumentDetector. AB passes four JOC.B values and an empty string to the base overload. Z
 * reads the stream as a package and checks the content type of the part named by the first
 * relationship of the JOC.B(5230) type. Z differs in two ways: it fetches that relationship by
 * index after a count check, and it catches only IOException. A non-package stream or a missing
 * target part therefore raises an exception to the caller instead of returning false.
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
  internal class WordDocumentDetector : OfficeStreamDetector
  {
    private const string ProgId = "progid=\"Word.Document\"";
    private const string RootElement = "w:wordDocument";
    private const string NamespaceAttribute = "xmlns:w";
    private const string WordMLNamespace = "http://schemas.microsoft.com/office/word/2003/wordml";
    private const string EmptyValue = "";
    private const string OfficeDocumentRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
    private const string DocumentContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
    private const string TemplateContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.template.main+xml";
    private const string MacroDocumentContentType = "application/vnd.ms-word.document.macroEnabled.main+xml";
    private const string MacroTemplateContentType = "application/vnd.ms-word.template.macroEnabledTemplate.main+xml";

    public WordDocumentDetector(Stream stream)
      : base(OfficeFormatHandler.OfficeDocumentKind.A, stream)
    {
    }

    protected override bool AB()
    {
      return this.AB(JOC.B(5036), JOC.B(5081), JOC.B(5110), JOC.B(5125), "");
    }

    protected override bool Z()
    {
      // Rewinds so Package.Open reads from the start of the data.
      this.Stream.Seek(0L, SeekOrigin.Begin);
      try
      {
        using (Package package = Package.Open(this.Stream))
        {
          PackageRelationshipCollection relationshipsByType = package.GetRelationshipsByType(JOC.B(5230));
          // The count check covers a package with no matching relationship before ElementAt(0) is
          // reached.
          if (relationshipsByType == null || relationshipsByType.Count<PackageRelationship>() == 0)
            return false;
          string originalString = relationshipsByType.ElementAt<PackageRelationship>(0).TargetUri.OriginalString;
          if (string.IsNullOrEmpty(originalString))
            return false;
          // Prefixes the JOC.B(775) value when the target lacks it, so it forms the same part URI
          // either way.
          if (!originalString.StartsWith(JOC.B(775), StringComparison.Ordinal))
            originalString = JOC.B(775) + originalString;
          // GetPart throws InvalidOperationException for a missing part, which the IOException
          // catch below doesn't handle.
          PackagePart part = package.GetPart(new Uri(originalString, UriKind.Relative));
          // Any one of the four JOC.B content types, compared without regard to case, identifies a
          // Word document.
          return string.Compare(part.ContentType, JOC.B(5396), StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, JOC.B(5558), StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, JOC.B(5720), StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, JOC.B(5829), StringComparison.OrdinalIgnoreCase) == 0;
        }
      }
      catch (IOException ex)
      {
        return false;
      }
    }
  }
}
