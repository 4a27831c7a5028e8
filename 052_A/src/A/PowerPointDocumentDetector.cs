/*
 * Decides whether a stream is a package whose related part has an accepted content type. Z rewinds
 * base.Stream, follows the first package relationship of type MainPartRelationshipType, and
 * compares the target part's content type, ignoring case, with six fixed strings. The constructor
 * passes OfficeDocumentKind.B to OfficeStreamDetector, and AB always returns false.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using static A.OfficeFormatHandler;
using ImageGear.Formats.Office;

namespace A
{
	internal class PowerPointDocumentDetector : OfficeStreamDetector
	{
		public PowerPointDocumentDetector(Stream stream) : base(OfficeDocumentKind.B, stream)
		{
		}

		protected override bool Z()
		{
			// Position the stream
			long position = base.Stream.Seek(0L, SeekOrigin.Begin);
			// Only the six exception types caught below become false; any other exception reaches
			// the caller.
			try
			{
				// Open the package stored in the passed stream.
				using (var package = Package.Open(base.Stream))
				{
					// FirstOrDefault yields null when the package has no relationship of that
					// type.
					var relationship = package.GetRelationshipsByType(PowerPointDocumentDetector.MainPartRelationshipType).FirstOrDefault<PackageRelationship>();

					if (relationship == null)
					{
						return false;
					}

					var path = relationship.TargetUri.OriginalString;

					// Make the path absolute if it is not
					if (string.IsNullOrEmpty(path))
					{
						return false;
					}

					// A target that does not already start with JOC.B(775) gets it prepended
					// before being wrapped in a relative Uri.
					if (!path.StartsWith(JOC.B(775), StringComparison.Ordinal))
					{
						path = JOC.B(775) + path;
					}

					// Get the specified part
					var part = package.GetPart(new Uri(path, UriKind.Relative));

					// This is a whole-string ordinal comparison, so a content type with any extra
					// text does not match.
					return ((string.Compare(part.ContentType, PowerPointDocumentDetector.ContentType1, StringComparison.OrdinalIgnoreCase) == 0)
						|| (string.Compare(part.ContentType, PowerPointDocumentDetector.ContentType2, StringComparison.OrdinalIgnoreCase) == 0)
						|| (string.Compare(part.ContentType, PowerPointDocumentDetector.ContentType3, StringComparison.OrdinalIgnoreCase) == 0)
						|| (string.Compare(part.ContentType, PowerPointDocumentDetector.ContentType4, StringComparison.OrdinalIgnoreCase) == 0)
						|| (string.Compare(part.ContentType, PowerPointDocumentDetector.ContentType5, StringComparison.OrdinalIgnoreCase) == 0)
						|| (string.Compare(part.ContentType, PowerPointDocumentDetector.ContentType6, StringComparison.OrdinalIgnoreCase) == 0));
				}
			}
			catch (IOException)
			{
				// In this case we cannot load the package; report failure
				return false;
			}
			catch (FileFormatException)
			{
				return false;
			}
			catch (UriFormatException)
			{
				return false;
			}
			catch (System.Xml.XmlException)
			{
				return false;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		protected override bool AB()
		{
			return false;
		}

		private static readonly string MainPartRelationshipType = JOC.B(5230);

		private static readonly string ContentType1 = JOC.B(9353);

		private static readonly string ContentType2 = JOC.B(9519);

		private static readonly string ContentType3 = JOC.B(9677);

		private static readonly string ContentType4 = JOC.B(9807);

		private static readonly string ContentType5 = JOC.B(9928);

		private static readonly string ContentType6 = JOC.B(10088);
	}
}
