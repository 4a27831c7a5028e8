/*
 * Detects an Excel workbook in an Office package stream. AB hands five looked-up strings to the
 * base class's AB overload. Z rewinds the stream, opens it as a package, and follows the first
 * relationship of one type to its target part. Z reports true only when that part's content type
 * matches one of four accepted types.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;


namespace A
{
	/// <summary>
	/// Detects Excel documents in a stream
	/// </summary>
	internal class ExcelWorkbookDetector : OfficeStreamDetector
	{
		private static readonly string s_relationshipType = LOC.B( 5329 );
		private static readonly string s_contentType1 = LOC.B( 8893 );
		private static readonly string s_contentType2 = LOC.B( 9043 );
		private static readonly string s_contentType3 = LOC.B( 9148 );
		private static readonly string s_contentType4 = LOC.B( 9304 );

		public ExcelWorkbookDetector( Stream stream ) : base( OfficeFormatHandler.OfficeDocumentKind.C, stream )
		{
		} // Constructor

		protected override bool AB()
		{
			return AB( LOC.B( 8716 ), LOC.B( 8757 ), LOC.B( 8774 ), LOC.B( 8785 ), LOC.B( 8874 ) );
		}

		protected override bool Z()
		{
			// Package.Open reads from the current position, so earlier reads by other checks must
			// be undone first.
			Stream.Seek( 0L, SeekOrigin.Begin );
			try
			{
				using ( Package package = Package.Open( Stream ) )
				{
					// Only the first relationship of this type is examined; later ones are
					// ignored.
					PackageRelationship relationship = package.GetRelationshipsByType( s_relationshipType ).FirstOrDefault();
					if ( relationship != null )
					{
						string partName = relationship.TargetUri.OriginalString;
						if ( !string.IsNullOrEmpty( partName ) )
						{
							// A target without the prefix gets it added before the URI is built;
							// an already prefixed target is left unchanged.
							if ( !partName.StartsWith( LOC.B( 775 ), StringComparison.Ordinal ) )
								partName = LOC.B( 775 ) + partName;

							PackagePart part = package.GetPart( new Uri( partName, UriKind.Relative ) );
							// Matching ignores case, so a differently cased content type still
							// counts as a match.
							return string.Compare( part.ContentType, s_contentType1, StringComparison.OrdinalIgnoreCase ) == 0
								|| string.Compare( part.ContentType, s_contentType2, StringComparison.OrdinalIgnoreCase ) == 0
								|| string.Compare( part.ContentType, s_contentType3, StringComparison.OrdinalIgnoreCase ) == 0
								|| string.Compare( part.ContentType, s_contentType4, StringComparison.OrdinalIgnoreCase ) == 0;
						}
					}
				}
			}
			catch ( IOException )
			{
				// Only IOException and FileFormatException, such as a stream that is not a valid
				// package, count as "not Excel". Other exceptions reach the caller.
				return false;
			}
			catch ( FileFormatException )
			{
				return false;
			}
			// Reached when no relationship exists or its target string is empty.
			return false;
		}
	} // class ExcelWorkbookDetector

} // namespace A
