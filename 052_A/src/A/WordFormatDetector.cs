/*
 * Decides whether a stream holds a Word document, through two checks that the OfficeStreamDetector
 * base calls. AB hands four LOC.B strings and an empty constant to the base AB overload. Z opens
 * the stream as an Open Packaging Conventions (zip) package and follows its first relationship of
 * one type to a part. The stream is a Word document only if that part's content type matches one
 * of four values.
 */
using System;
using System.Linq;
using System.IO;
using System.IO.Packaging;

namespace A
{
    internal class WordFormatDetector : OfficeStreamDetector
    {

        private const string progid = "progid=\"Word.Document\"";
        private const string wordDocument = "w:wordDocument";
        private const string nsw_word = "xmlns:w";
        private const string namespace_word = "http://schemas.microsoft.com/office/word/2003/wordml";

        private const string inlineXMLSchemaUriTopicOmitted = "";

        private const string tagDocumentOfficeXML = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        private const string documentContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
        private const string documentContentTypeTemplate = "application/vnd.openxmlformats-officedocument.wordprocessingml.template.main+xml";
        private const string documentContentTypeEnabled = "application/vnd.ms-word.document.macroEnabled.main+xml";
        private const string documentContentTypeTemplateEnabled = "application/vnd.ms-word.template.macroEnabledTemplate.main+xml";

        /// <summary>
        /// Tags the base detector with OfficeFormatHandler.market.doc, so the stream is tested
        /// against the Word entry.
        /// </summary>
        public WordFormatDetector(System.IO.Stream streamInIsText)
            : base(OfficeFormatHandler.market.doc, streamInIsText)
        {
        }

        protected override bool AB()
        {
            // The result comes entirely from the base overload; this override only supplies the
            // five values to look for.
            return AB(
                LOC.B(5135),
                LOC.B(5180),
                LOC.B(5209),
                LOC.B(5224),
                WordFormatDetector.inlineXMLSchemaUriTopicOmitted);
        }

        protected override bool Z()
        {
            // Rewinds so the package is read from the first byte, whatever position earlier checks
            // left the stream at.
            long pos = Stream.Seek(0, SeekOrigin.Begin);
            try
            {
                using (Package doc = Package.Open(Stream))
                {
                    PackageRelationshipCollection docPart = doc.GetRelationshipsByType(LOC.B(5329));
                    // A package with no relationship of this type cannot be this kind of document,
                    // so the check fails early.
                    if (null == docPart || 0 == docPart.Count())
                        return false;

                    // Only the first matching relationship is followed. OriginalString keeps the
                    // target exactly as written in the package.
                    string docPartUri = docPart.ElementAt(0).TargetUri.OriginalString;
                    if (string.IsNullOrEmpty(docPartUri))
                        return false;

                    // GetPart needs a part name that starts with the LOC.B(775) prefix, so a bare
                    // target such as "x.xml" becomes LOC.B(775) + "x.xml".
                    if (!docPartUri.StartsWith(LOC.B(775), StringComparison.Ordinal))
                        docPartUri = LOC.B(775) + docPartUri;

                    PackagePart pckPart = doc.GetPart(new Uri(docPartUri, UriKind.Relative));
                    // Content types are compared ordinally and case-insensitively. Any one match
                    // is enough; a part with another type falls through to false.
                    if (string.Compare(pckPart.ContentType, LOC.B(5495), StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(pckPart.ContentType, LOC.B(5657), StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(pckPart.ContentType, LOC.B(5819), StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(pckPart.ContentType, LOC.B(5928), StringComparison.OrdinalIgnoreCase) == 0)
                        return true;
                }
            }
            catch (IOException)
            {
                // Non-zip or damaged input shows up as IOException or FileFormatException and
                // means not Word; other exceptions propagate.
                return false;
            }
            catch (FileFormatException)
            {
                return false;
            }
            return false;
        }

    }
}
