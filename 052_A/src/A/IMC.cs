/*
 * Detects a second family of OPC packages with the same steps as AOC.Z. It rewinds, opens the
 * package, takes the first relationship of the NOC.B(5230) type and adds the NOC.B(775) prefix to
 * its target when missing. It then compares the target part's content type, here against four
 * values. AB hands four NOC.B strings and an empty string to the base class's own check.
 */
using A;
using ImageGear.Formats.InternalFormats;
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace A
{
  internal class IMC : MKC
  {
    private const string WordProgIdMarker = "progid=\"Word.Document\"";
    private const string WordMlRootElement = "w:wordDocument";
    private const string WordMlNamespaceAttribute = "xmlns:w";
    private const string WordMlNamespace = "http://schemas.microsoft.com/office/word/2003/wordml";
    private const string EmptyMarker = "";
    private const string OfficeDocumentRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
    private const string DocumentContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
    private const string TemplateContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.template.main+xml";
    private const string MacroDocumentContentType = "application/vnd.ms-word.document.macroEnabled.main+xml";
    private const string MacroTemplateContentType = "application/vnd.ms-word.template.macroEnabledTemplate.main+xml";

    public IMC(Stream stream)
      : base(KKC.IKC.A, stream)
    {
    }

    /// <summary>
    /// Passes the strings straight to the inherited five-argument AB; how they are matched is up to
    /// the base class.
    /// </summary>
    protected override bool AB() => this.AB(NOC.B(5036), NOC.B(5081), NOC.B(5110), NOC.B(5125), "");

    protected override bool Z()
    {
      this.Stream.Seek(0L, SeekOrigin.Begin);
      try
      {
        using (Package package = Package.Open(this.Stream))
        {
          PackageRelationshipCollection relationshipsByType = package.GetRelationshipsByType(NOC.B(5230));
          // A null or empty collection means the package has no such relationship, so detection
          // fails.
          if (relationshipsByType == null || relationshipsByType.Count<PackageRelationship>() == 0)
            return false;
          // Only the first relationship is used when several exist.
          string originalString = relationshipsByType.ElementAt<PackageRelationship>(0).TargetUri.OriginalString;
          if (string.IsNullOrEmpty(originalString))
            return false;
          if (!originalString.StartsWith(NOC.B(775), StringComparison.Ordinal))
            originalString = NOC.B(775) + originalString;
          PackagePart part = package.GetPart(new Uri(originalString, UriKind.Relative));
          // Ordinal, case-insensitive comparison; any one of the four content types counts as a
          // match.
          return string.Compare(part.ContentType, NOC.B(5396), StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, NOC.B(5558), StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, NOC.B(5720), StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, NOC.B(5829), StringComparison.OrdinalIgnoreCase) == 0;
        }
      }
      catch (IOException)
      {
        // Only IOException and FormatException are caught here; an InvalidOperationException,
        // which GetPart raises when no part exists at the URI, reaches the caller.
        return false;
      }
      catch (FormatException)
      {
        return false;
      }
    }
  }
}
