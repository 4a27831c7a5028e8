/*
 * Sorts an input stream into one of three kinds and routes the check to match. A zip package goes
 * to IsOpenXmlSupported. Text whose first line starts with a marker from the resource table goes
 * to IsXmlSupported. Anything else goes to OfficeFileSignature.IsSupportedFileType. Subclasses
 * implement the two abstract checks and can use MatchesXml to look for a processing instruction,
 * an element with a given attribute and a following element. All of this shares one Stream, which
 * the constructor and IsSupported rewind to 0; the zip test relies on that.
 */
using System;
using System.IO;
using System.Xml;

namespace A
{
    internal abstract class OfficeFormatDetector
    {
        // Zip header signature
        private static readonly byte[] ZipSignature = { 0x50, 0x4B, 0x03, 0x04 };

        private Stream _stream;
        private OfficeFormatBase.OfficeFormatType _expectedFormat;

        protected abstract bool IsOpenXmlSupported();

        protected abstract bool IsXmlSupported();

        public OfficeFormatDetector(OfficeFormatBase.OfficeFormatType expectedFormat, Stream stream)
        {
            ExpectedFormat = expectedFormat;
            Stream = stream;
            Stream.Seek(0, SeekOrigin.Begin);
        }

        protected Stream Stream
        {
            get
            {
                return _stream;
            }
            set
            {
                _stream = value;
            }
        }

        protected OfficeFormatBase.OfficeFormatType ExpectedFormat
        {
            get
            {
                return _expectedFormat;
            }
            set
            {
                _expectedFormat = value;
            }
        }

        public bool IsSupported(OfficeFormatBase format)
        {
            try
            {
                bool isZipPackage = IsZipPackage();
                // The XML test runs only when the zip test failed. IsXmlText rewinds the stream
                // itself, after IsZipPackage has consumed 4 bytes.
                bool isXmlText = !isZipPackage && IsXmlText();

                // Reports markup to the format object before the support check runs, so it is set
                // even when that check then fails.
                format.SetXmlMarkup(isZipPackage | isXmlText);

                bool isSupported = false;
                if (isZipPackage)
                {
                    isSupported = IsOpenXmlSupported();
                }
                else if (isXmlText)
                {
                    isSupported = IsXmlSupported();
                }
                else
                {
                    isSupported = OfficeFileSignature.IsSupportedFileType(ExpectedFormat, Stream);
                }

                return isSupported;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Rewinds on every exit so the next reader of the shared stream sees it from the
                // start.
                Stream.Seek(0, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Reads from the current position, which is 0 only because the constructor and IsSupported
        /// rewind. A stream shorter than 4 bytes leaves zeros in buf and fails.
        /// </summary>
        protected bool IsZipPackage()
        {
            var buf = new byte[4];
            Stream.Read(buf, 0, 4);

            return ZipSignature[0] == buf[0] && 
                ZipSignature[1] == buf[1] && 
                ZipSignature[2] == buf[2] && 
                ZipSignature[3] == buf[3];
        }

        protected bool IsXmlText()
        {
            Stream.Seek(0, SeekOrigin.Begin);
            // The StreamReader is not disposed, because disposing it would close Stream. Its
            // buffering moves the position past the first line, which the finally in IsSupported
            // undoes.
            string firstLine = new StreamReader(Stream).ReadLine();
            if (!string.IsNullOrEmpty(firstLine))
            {
                // Ignores leading whitespace and case. An empty stream makes ReadLine return null,
                // which gives false.
                return firstLine.TrimStart().ToLowerInvariant()
                    .StartsWith(OfficeResourceHelper.GetString(787));
            }

            return false;
        }

        /// <summary>
        /// True only if all three hold: a processing instruction named from the resource table with
        /// value instructionValue comes before elementName, that element carries
        /// attributeName=attributeValue, and, when childElementName is set, an element of that name
        /// appears anywhere after it. Malformed XML or any other exception gives false.
        /// </summary>
        protected bool MatchesXml(string instructionValue, string elementName, 
            string attributeName, string attributeValue, string childElementName)
        {
            bool matches = false;
            try
            {
                Stream.Position = 0;
                // Disposing this reader leaves Stream open, since XmlReader.Create with default
                // settings does not close its input.
                using (XmlReader reader = XmlReader.Create(Stream))
                {
                    bool hasInstruction = false;
                    bool hasAttribute = false;
                    bool hasChildElement = false;

                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.ProcessingInstruction && 
                            reader.Name == OfficeResourceHelper.GetString(798) && 
                            reader.Value == instructionValue)
                        {
                            hasInstruction = true;
                            continue;
                        }

                        // If elementName appears before the instruction, the scan stops and the
                        // result is false.
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == elementName)
                        {
                            if (!hasInstruction)
                            {
                                break;
                            }

                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if (reader.Name == attributeName && reader.Value == attributeValue)
                                {
                                    hasAttribute = true;
                                }
                            }

                            // With no child name the scan does not stop, so a later elementName
                            // that carries the attribute also counts.
                            if (string.IsNullOrEmpty(childElementName))
                            {
                                hasChildElement = true;
                            }
                            else
                            {
                                if (!hasAttribute)
                                {
                                    break;
                                }

                                // Moves back from the attribute list to the element so that Read
                                // continues with the nodes after it.
                                reader.MoveToElement();
                                while (reader.Read())
                                {
                                    if (reader.NodeType == XmlNodeType.Element && 
                                        reader.Name == childElementName)
                                    {
                                        hasChildElement = true;
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }

                    matches = hasInstruction & hasAttribute & hasChildElement;
                }
            }
            catch
            {
                matches = false;
            }

            return matches;
        }
    }
}
