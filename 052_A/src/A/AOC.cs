/*
 * Decides whether a stream is an OPC package of the kind this class handles. Z rewinds the stream
 * and opens it with System.IO.Packaging. It follows the first package relationship of the
 * NOC.B(5230) type to its target part and checks that part's content type against six accepted
 * values. Package errors become a plain false, so a damaged or unrelated stream simply fails
 * detection.
 */
using A;
using ImageGear.Formats.InternalFormats;
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace A
{
  internal class AOC : MKC
  {
    /// <summary>
    /// Relationship type looked up on the package root; Z reads only the first relationship of this
    /// type.
    /// </summary>
    private static readonly string OfficeDocumentRelationshipType = NOC.B(5230);
    /// <summary>
    /// Accepted content types for the target part, compared ordinally and ignoring case.
    /// </summary>
    private static readonly string MainContentType1 = NOC.B(9353);
    private static readonly string MainContentType2 = NOC.B(9519);
    private static readonly string MainContentType3 = NOC.B(9677);
    private static readonly string MainContentType4 = NOC.B(9807);
    private static readonly string MainContentType5 = NOC.B(9928);
    private static readonly string MainContentType6 = NOC.B(10088);

    public AOC(Stream stream)
      : base(KKC.IKC.B, stream)
    {
    }

    /// <summary>
    /// This check never matches, so Z is the only way this class recognizes a stream.
    /// </summary>
    protected override bool AB() => false;

    protected override bool Z()
    {
      // Rewind so detection starts from the beginning, however far earlier checks have read.
      this.Stream.Seek(0L, SeekOrigin.Begin);
      try
      {
        using (Package package = Package.Open(this.Stream))
        {
          PackageRelationship packageRelationship = package.GetRelationshipsByType(AOC.OfficeDocumentRelationshipType).FirstOrDefault<PackageRelationship>();
          if (packageRelationship == null)
            return false;
          string originalString = packageRelationship.TargetUri.OriginalString;
          if (string.IsNullOrEmpty(originalString))
            return false;
          // A target without the NOC.B(775) prefix gets it added, so prefixed and unprefixed
          // targets name the same part.
          if (!originalString.StartsWith(NOC.B(775), StringComparison.Ordinal))
            originalString = NOC.B(775) + originalString;
          PackagePart part = package.GetPart(new Uri(originalString, UriKind.Relative));
          return string.Compare(part.ContentType, AOC.MainContentType1, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, AOC.MainContentType2, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, AOC.MainContentType3, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, AOC.MainContentType4, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, AOC.MainContentType5, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(part.ContentType, AOC.MainContentType6, StringComparison.OrdinalIgnoreCase) == 0;
        }
      }
      catch (IOException)
      {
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
    }
  }
}
