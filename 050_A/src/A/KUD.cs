/*
 * Wraps a recognition engine behind the ImGearOCR API and writes its results out as text or XML.
 * Pages are imported as MUD objects. L prepares a raster page, serializes the current settings to
 * UTF-8 XML through BuildSettingsXml and EscapeCharacterSet, and hands pixels plus XML to the
 * engine; H does this for a zone sized to the whole page and then calls G. The settings and
 * preprocessing objects live as long as the instance and are read on every recognition call. The
 * WriteDirectText overloads share the writer helpers, and WritePageXml, O and WriteBounds turn
 * pixel coordinates into twips (1440 per inch).
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.OCR;
using ImageGear.Processing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;

namespace A {
    internal class KUD : ImGearOCR
    {
        private IRecognitionEngine engine;

        /// <summary>
        /// Created once in the constructor and reset in place by ResetToDefaultSettings, so a
        /// reference obtained from Settings remains the live object. BuildSettingsXml reads the
        /// languages, dictionary and character set from it on each call.
        /// </summary>
        private ImGearOCRSettings settings;

        /// <summary>
        /// Same lifetime as settings. CreatePage passes it to every PreparedOcrImage it builds.
        /// </summary>
        private ImGearOCRPreprocessingSettings preprocessing;

        /// <summary>
        /// Keeps Dispose from disposing the engine twice, and makes ImportPage throw
        /// ObjectDisposedException once set.
        /// </summary>
        private bool isDisposed;

        private readonly Object syncRoot = new Object();

        /// <summary>
        /// The engine passed in becomes owned by this instance and is disposed with it. Settings
        /// and preprocessing start as fresh objects.
        /// </summary>
        internal KUD(IRecognitionEngine engine)
        {
            IsDisposed = false;
            this.engine = engine;
            this.settings = new ImGearOCRSettings();
            this.preprocessing = new ImGearOCRPreprocessingSettings();
        }

        private bool IsDisposed
        {
            get { return this.isDisposed; }
            set { this.isDisposed = value; }
        }

        /// <summary>
        /// Routes to the same Dispose, so the flag keeps the engine from being disposed again when
        /// Dispose was already called explicitly.
        /// </summary>
        ~KUD()
        {
            Dispose();
        }

        /// <summary>
        /// Idempotent: the first call disposes the engine and sets the flag, and later calls do
        /// nothing.
        /// </summary>
        public override void Dispose()
        {
            if (!IsDisposed)
            {
                this.engine.Dispose();
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns the same object for the instance's lifetime. Changes made to it affect the next
        /// BuildSettingsXml call and the DirectTextFormat that WriteDirectText switches on.
        /// </summary>
        public override ImGearOCRSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// The license is checked before the disposal state, so an unlicensed, disposed instance
        /// reports the license error. Either of the two OCR features is enough, because the error
        /// is raised only when ITD.B is false for both.
        /// </summary>
        public override ImGearOCRPage ImportPage(ImGearRasterPage rasterPage)
        {
            if (!ITD.B(ImGearOCRLicenseFeature.Ocr) && !ITD.B(ImGearOCRLicenseFeature.AsianOcr))
            {
                ImGearException.ThrowError(ImGearErrorCodes.ERROR_BASE_LICENSE_DOESNT_EXIST, "OCR");
            }
            if (IsDisposed)
            {
                throw new ObjectDisposedException(typeof(ImGearOCR).FullName);
            }

            return CreatePage(rasterPage);
        }

        public override ImGearOCRPreprocessingSettings Preprocessing
        {
            get { return preprocessing; }
        }

        /// <summary>
        /// The new page gets this instance as its owner, a PreparedOcrImage built from the raster
        /// page and the shared preprocessing settings, and a zone collection created with the
        /// page's resolution.
        /// </summary>
        private MUD CreatePage(ImGearRasterPage page)
        {
            IImGearResolution resolution = page.DIB.ImageResolution;
            PreparedOcrImage image = new PreparedOcrImage(page, Preprocessing, this);
            return new MUD(this, image, new ImGearOCRZoneCollection(resolution));
        }

        /// <summary>
        /// Returns engine.E() unchanged. H calls it immediately after L.
        /// </summary>
        internal RecognitionResult G()
        {
            return engine.E();
        }

        /// <summary>
        /// The zone rectangle is sized to the DIB's full width and height. L must run before G, in
        /// this order.
        /// </summary>
        internal RecognitionResult H(ImGearRasterPage page, bool autoOrient)
        {
           ImGearOCRZone zone = new ImGearOCRZone(new ImGearRectangle(page.DIB.Width, page.DIB.Height));
           RecognitionOptions options = new RecognitionOptions();
           options.Zone = zone;
           options.AutoOrient = autoOrient;
           L(page, options);
           return G();
        }

        /// <summary>
        /// Copies the enabled languages into an array in enumeration order and passes it to the
        /// engine's G. The engine must be an EUD at runtime, or the cast throws
        /// InvalidCastException. WritePageXml writes this value as the Version element.
        /// </summary>
        internal string I
        {
            get
            {
                ImGearOCRLanguage[] languages = new ImGearOCRLanguage[settings.LanguageEnabled.A.Count];
                int index = 0;
                foreach (ImGearOCRLanguage language in settings.LanguageEnabled.A)
                {
                    languages[index++] = language;
                }

                return ((EUD)engine).G(languages);
            }
        }

        /// <summary>
        /// Builds a bracketed character-set string that is spliced into the settings XML.
        /// XML-special characters become entities, and backslash, ']' and '^' get a backslash
        /// prefix. '-' becomes the literal text "&amp;amp;#x2D;". Example: "a-]" becomes
        /// "[a&amp;amp;#x2D;\]]".
        /// </summary>
        private string EscapeCharacterSet(string characterSet)
        {
            string result;
            if (string.IsNullOrEmpty(characterSet))
            {
                // Null or empty input still yields brackets, so the lexicon character-set element
                // receives "[]" rather than no text.
                result = "[]";
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                builder.Append('[');
                foreach (char ch in characterSet)
                {
                    switch (ch)
                    {
                        // Entity escaping is needed because AppendFormat inserts the result into
                        // the XML string without any other escaping.
                        case '&':
                            builder.Append("&amp;");
                            break;

                        case '\'':
                            builder.Append("&apos;");
                            break;

                        case '\"':
                            builder.Append("&quot;");
                            break;

                        case '<':
                            builder.Append("&lt;");
                            break;

                        case '>':
                            builder.Append("&gt;");
                            break;

                        case '-':
                            builder.Append("&amp;#x2D;");
                            break;

                        // Doubling a literal backslash keeps it from being read as the start of
                        // the '\]' or '\^' escapes produced below.
                        case '\\':
                            builder.Append("\\\\");
                            break;

                        case ']':
                            builder.Append("\\]");
                            break;

                        case '^':
                            builder.Append("\\^");
                            break;

                        default:
                            builder.Append(ch);
                            break;
                    }
                }
                builder.Append(']');
                result = builder.ToString();
            }

            return result;
        }

        /// <summary>
        /// Serializes one recognition request into the engine's settings XML and returns it as
        /// UTF-8 bytes. The zone rectangle must be well formed; otherwise ImGearOCRException with
        /// an invalid-parameter code is thrown before any setting is read.
        /// </summary>
        private byte[] BuildSettingsXml(RecognitionOptions options)
        {
            if (!options.Zone.Rect.IsWellFormed())
            {
                throw new ImGearOCRException(ImGearErrorCodes.ERROR_CRLOGIC_INVALID_PARAMETER);
            }
            int languageCount = settings.LanguageEnabled.A.Count;
            ImGearOCRLanguage[] languages;
            // With no languages enabled, the request falls back to WesternEurope rather than
            // sending an empty list.
            if (languageCount == 0)
            {
                languages = new ImGearOCRLanguage[] { ImGearOCRLanguage.WesternEurope };
            }
            else
            {
                languages = new ImGearOCRLanguage[languageCount];
                int index = 0;
                foreach (ImGearOCRLanguage language in settings.LanguageEnabled.A)
                {
                    languages[index++] = language;
                }
            }

            string languageList = EngineLanguageNames.C(languages);
            // Flush runs before Count is read. The path is sent only when the dictionary has
            // entries; otherwise the Dictionary element is written empty.
            settings.UserDictionary.Flush();
            string dictionaryPath = settings.UserDictionary.Count > 0 ? settings.UserDictionary.DictionaryFilePath : string.Empty;
            // A non-empty zone character set overrides the global one. When the zone's set is null
            // or empty the global one is used, and EscapeCharacterSet turns a null or empty result
            // into "[]".
            string characterSet = string.IsNullOrEmpty(options.Zone.UserCharacterSet) ? settings.UserCharacterSet : options.Zone.UserCharacterSet;
            characterSet = EscapeCharacterSet(characterSet);
            StringBuilder xml = new StringBuilder();
            xml.Append("<?xml version=\"1.0\"?>");
            // The ICR layout puts the preprocessing flags in a separate IcrSettings block and uses
            // IcrLexCharSet. The OCR layout puts the same flags inside Region and uses
            // OcrLexCharSet. Both share the OcrSettings block, the reject character '~' and the
            // region rectangle.
            if (options.UseIcr)
            {
                xml.Append("<FormProcessorSettings xmlns=\"http://www.drarivan.com/schemas/imagegear/20050120/imagegearformrecsettings.xsd\">");
                xml.Append("<OcrSettings>");
                xml.Append("<CharacterPreProcessAmount>0</CharacterPreProcessAmount>");
                xml.Append("<CharacterPostProcessAmount>0</CharacterPostProcessAmount>");
                xml.Append("<Regenerated>false</Regenerated>");
                xml.Append("<RecognitionModes>Accurate</RecognitionModes>");
                xml.AppendFormat("<Languages>{0}</Languages>", languageList);
                xml.Append("<SingleColumn>false</SingleColumn>");
                xml.Append("<RejectCharacter>~</RejectCharacter>");
                xml.Append("</OcrSettings>");
                xml.Append("<IcrSettings>");
                xml.Append("<Constrained>false</Constrained>");
                xml.Append("<Despeckle>false</Despeckle>");
                xml.Append("<Deskew>false</Deskew>");
                xml.Append("<RemoveLines>false</RemoveLines>");
                // AutoOrient is emitted only when requested. When false, the element is left out
                // rather than written as false.
                if (options.AutoOrient)
                {
                    xml.Append("<AutoOrient>true</AutoOrient>");
                }
                xml.Append("<PerformanceMeter>off</PerformanceMeter>");
                xml.Append("<TickOptions>none</TickOptions>");
                xml.Append("<RecognitionModes>Accurate</RecognitionModes>");
                xml.Append("<RecognitionSpeeds>FastestRecognitionSpeed</RecognitionSpeeds>");
                xml.Append("</IcrSettings>");
                xml.Append("<RegionsOfInterest>");
                xml.Append("<Region>");
                // The zone's Left, Top, Width and Height are written as they are, under the INCH
                // label, with no conversion in this method.
                xml.AppendFormat("<RectangleF left=\"{0}\" top=\"{1}\" width=\"{2}\" height=\"{3}\" units=\"INCH\" />", options.Zone.Rect.Left, options.Zone.Rect.Top, options.Zone.Rect.Width, options.Zone.Rect.Height);
                xml.AppendFormat("<Dictionary>{0}</Dictionary>", dictionaryPath);
                xml.AppendFormat("<IcrLexCharSet>{0}</IcrLexCharSet>", characterSet);
                xml.Append("<FieldFilter><None /></FieldFilter>");
                xml.Append("<BarcodeFilter><None /></BarcodeFilter>");
                xml.Append("<RecognitionModes>Accurate</RecognitionModes>");
                xml.Append("<RecognitionType>Icr</RecognitionType>");
                xml.Append("<RecognitionModes>Accurate</RecognitionModes>");
                xml.Append("</Region>");
                xml.Append("</RegionsOfInterest>");
                xml.Append("</FormProcessorSettings>");
            }
            else
            {
                xml.Append("<FormProcessorSettings xmlns=\"http://www.drarivan.com/schemas/imagegear/20050120/imagegearformrecsettings.xsd\">");
                xml.Append("<OcrSettings>");
                xml.Append("<CharacterPreProcessAmount>0</CharacterPreProcessAmount>");
                xml.Append("<CharacterPostProcessAmount>0</CharacterPostProcessAmount>");
                xml.Append("<Regenerated>false</Regenerated>");
                xml.Append("<RecognitionModes>Accurate</RecognitionModes>");
                xml.AppendFormat("<Languages>{0}</Languages>", languageList);
                xml.Append("<SingleColumn>false</SingleColumn>");
                xml.Append("<RejectCharacter>~</RejectCharacter>");
                xml.Append("</OcrSettings>");
                xml.Append("<RegionsOfInterest>");
                xml.Append("<Region>");
                xml.Append("<RecognitionType>Ocr</RecognitionType>");
                xml.Append("<Despeckle>false</Despeckle>");
                xml.Append("<Deskew>false</Deskew>");
                xml.Append("<RemoveLines>false</RemoveLines>");
                if (options.AutoOrient)
                {
                    xml.Append("<AutoOrient>true</AutoOrient>");
                }
                xml.Append("<PerformanceMeter>off</PerformanceMeter>");
                xml.Append("<TickOptions>none</TickOptions>");
                xml.Append("<RecognitionModes>Accurate</RecognitionModes>");
                xml.Append("<RecognitionSpeeds>FastestRecognitionSpeed</RecognitionSpeeds>");
                xml.AppendFormat("<RectangleF left=\"{0}\" top=\"{1}\" width=\"{2}\" height=\"{3}\" units=\"INCH\" />", options.Zone.Rect.Left, options.Zone.Rect.Top, options.Zone.Rect.Width, options.Zone.Rect.Height);
                xml.Append("<FieldFilter><None /></FieldFilter>");
                xml.Append("<BarcodeFilter><None /></BarcodeFilter>");
                xml.Append("<TextFilter><None /></TextFilter>");
                xml.AppendFormat("<Dictionary>{0}</Dictionary>", dictionaryPath);
                xml.AppendFormat("<OcrLexCharSet>{0}</OcrLexCharSet>", characterSet);
                xml.Append("<Constrained>false</Constrained>");
                xml.Append("</Region>");
                xml.Append("</RegionsOfInterest>");
                xml.Append("</FormProcessorSettings>");
            }

            // L passes this array's length, a byte count rather than the string length, to the
            // engine. The two differ once the language list, path or character set contains
            // characters that take more than one UTF-8 byte.
            return Encoding.UTF8.GetBytes(xml.ToString());
        }

        /// <summary>
        /// Sends one page and zone to the engine. A page that is neither 1-bit nor 24-bit RGB goes
        /// through the conversion calls, which receive the caller's page object itself. Example: an
        /// 8-bit grayscale page fails both tests, is converted to RGB, and then has its channel
        /// depths set to 8, 8, 8.
        /// </summary>
        internal void L(ImGearRasterPage page, RecognitionOptions options)
        {
            if (page.DIB.BitDepth != 1 && (page.DIB.ColorSpace.Value != ImGearColorSpaceIDs.RGB || page.DIB.BitDepth != 24))
            {
                if (page.DIB.ColorSpace.Value != ImGearColorSpaceIDs.RGB)
                {
                    ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(ImGearColorSpaceIDs.RGB));
                }
                if (page.DIB.BitDepth != 24)
                {
                    ImGearRasterProcessing.ChangeChannelDepths(page, new int[] { 8, 8, 8 });
                }
            }

            // The raster sizes and settings XML are computed before the pixel path is chosen, so
            // an ill-formed zone throws before any bitmap is exported.
            int rasterWidth = page.DIB.I();
            int rasterHeight = page.DIB.J();
            byte[] settingsXml = BuildSettingsXml(options);
            int bitDepth = page.DIB.BitDepth;
            if (bitDepth == 24)
            {
                // The Scan0 pointer is usable only between LockBits and UnlockBits, so the engine
                // call must stay between them. Locking as Format24bppRgb matches the depth of 24
                // reported to the engine, and the using block disposes the bitmap afterwards.
                using (Bitmap bitmap = ImGearFileFormats.ExportPageToBitmap(page))
                {
                    BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                    // The bitmap's own width and height are passed alongside the values from I()
                    // and J(), followed by the XML bytes and their byte count.
                    this.engine.D(data.Scan0, bitmap.Width, bitmap.Height, bitDepth, rasterWidth, rasterHeight, settingsXml, settingsXml.Length);
                    bitmap.UnlockBits(data);
                }
            }
            else if (bitDepth == 1)
            {
                ImGearLicense.G(!ImGearLicense.I);

                IntPtr dib = new JEB().A(page);
                // The pointer from JEB.A goes to the engine with the raster sizes. Afterwards it
                // is passed to IEB.L, but only when it is non-zero.
                this.engine.C(dib, rasterWidth, rasterHeight, settingsXml, settingsXml.Length);
                if (dib != IntPtr.Zero)
                {
                    IEB.L(dib);
                }
            }
            else
            {
                // Any depth other than 24 or 1 at this point, for instance one the conversions
                // above did not bring to 24, ends in ImGearOCRException.
                throw new ImGearOCRException(ImGearErrorCodes.ERROR_IMTOOLS_BITMAP_YET_HANDLE, "Ocr processing for selected zone");
            }
        }

        /// <summary>
        /// Writes text as one double-quoted CSV field, doubling each embedded quote. Null or empty
        /// text writes nothing, not even the quotes. Example: for a"b the loop writes 'a', then two
        /// quotes, moves start to 2, finds no further quote, and writes 'b' and the closing quote,
        /// giving "a""b".
        /// </summary>
        private static void WriteCommaSeparated(TextWriter writer, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                writer.Write('"');
                for (int start = 0; ;)
                {
                    int index = text.IndexOf("\"", start);
                    if (index < 0)
                    {
                        // When the text ends with a quote, start equals the length here, so no
                        // empty substring is written.
                        if (start < text.Length)
                        {
                            writer.Write(text.Substring(start));
                        }
                        writer.Write('"');
                        break;
                    }
                    writer.Write(text.Substring(start, index - start));
                    start = index;
                    writer.Write("\"\"");
                    start += 1;
                }
            }
        }

        /// <summary>
        /// Rebuilds plain text from the region, paragraph, line, word and character nesting. Each
        /// line becomes one output line made of VUD.B applied to every character's RtUtf8, with
        /// nothing inserted between words. One blank line follows each paragraph and two more
        /// follow each region.
        /// </summary>
        private static void WriteFormattedText(TextWriter writer, RecognitionResult document)
        {
            foreach (RecognizedRegion region in document.P)
            {
                foreach (RecognizedParagraph paragraph in region.I)
                {
                    foreach (RecognizedLine line in paragraph.I)
                    {
                        StringBuilder lineText = new StringBuilder();
                        foreach (CharacterRun word in line.I)
                        {
                            foreach (CharacterBox character in word.Y)
                            {
                                lineText.Append(VUD.B(character.RtUtf8));
                            }
                        }
                        writer.WriteLine(lineText.ToString());
                    }

                    writer.WriteLine();
                }

                writer.WriteLine();
                writer.WriteLine();
            }
        }

        /// <summary>
        /// Casts the page to MUD, so any other ImGearOCRPage implementation throws
        /// InvalidCastException. Each WUD in K is written through the overload above and followed
        /// by three blank lines.
        /// </summary>
        private static void WriteFormattedText(TextWriter writer, ImGearOCRPage page)
        {
            foreach (WUD zone in ((MUD)page).K)
            {
                WriteFormattedText(writer, zone.Doc);
                writer.WriteLine();
                writer.WriteLine();
                writer.WriteLine();
            }
        }

        /// <summary>
        /// Writes one Document element for a page: a DocumentInfo header with sizes and the engine
        /// version, then a Page element holding one Block per WUD. The page, its image and its
        /// parent must be a MUD, a PreparedOcrImage and a KUD, or the casts throw.
        /// </summary>
        private static void WritePageXml(XmlWriter writer, ImGearOCRPage page)
        {
            MUD ocrPage = (MUD)page;
            PreparedOcrImage image = (PreparedOcrImage)page.Image;
            KUD ocr = (KUD)page.Parent;
            ImGearRasterPage rasterPage = image.ExportTransformedOriginal();
            ImGearResolution resolution = (ImGearResolution)rasterPage.DIB.ImageResolution;
            // A zero numerator would make every twip conversion below divide by zero, so both axes
            // are set to 96 per inch instead.
            if (resolution.XNumerator == 0 || resolution.YNumerator == 0)
            {
                resolution.Units = ImGearResolutionUnits.INCHES;
                resolution.YNumerator = resolution.XNumerator = 96;
                resolution.YDenominator = resolution.XDenominator = 1;
            }
            // From here on the numerators are per inch, which the 1440 factor in every conversion
            // relies on. Example: 2550 pixels wide at 300/1 gives 2550 * 1 * 1440 / 300 = 12240
            // twips, that is 8.5 inches.
            if (resolution.Units != ImGearResolutionUnits.INCHES)
            {
                resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
            }

            writer.WriteStartElement("Document");
            writer.WriteAttributeString("xmlns", "http://www.drarivan.com/schemas/xps/201002");
            writer.WriteAttributeString("OcrRawXml2Version", "1.0");
            writer.WriteStartElement("DocumentInfo");
            writer.WriteStartElement("PageSize");
            writer.WriteAttributeString("SizeX", rasterPage.DIB.I().ToString());
            writer.WriteAttributeString("SizeY", rasterPage.DIB.J().ToString());
            // PhysicalX and PhysicalY are the DIB Width and Height in twips, while SizeX and SizeY
            // above carry the raw values from I() and J().
            writer.WriteAttributeString("PhysicalX", (rasterPage.DIB.Width * resolution.XDenominator * 1440 / resolution.XNumerator).ToString());
            writer.WriteAttributeString("PhysicalY", (rasterPage.DIB.Height * resolution.YDenominator * 1440 / resolution.YNumerator).ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("OcrImportInfo");
            writer.WriteAttributeString("Name", "ImageGear");
            writer.WriteAttributeString("Host", "");
            writer.WriteAttributeString("Context", "");
            writer.WriteAttributeString("Language", "");
            writer.WriteAttributeString("Source", "");
            // OcrImportInfo repeats the physical twip size as its SizeX and SizeY. Its other
            // attributes are written as empty strings.
            writer.WriteAttributeString("SizeX", (rasterPage.DIB.Width * resolution.XDenominator * 1440 / resolution.XNumerator).ToString());
            writer.WriteAttributeString("SizeY", (rasterPage.DIB.Height * resolution.YDenominator * 1440 / resolution.YNumerator).ToString());
            writer.WriteEndElement();
            writer.WriteElementString("Version", ocr.I);
            writer.WriteEndElement();
            writer.WriteStartElement("Page");
            // Each zone becomes a Block positioned by its ZoneRect, and all zones are converted
            // with the single page resolution computed above.
            foreach (WUD zone in ocrPage.K)
            {
                O(writer, zone.Doc, zone.ZoneRect.Left, zone.ZoneRect.Top, zone.ZoneRect.Right, zone.ZoneRect.Bottom, resolution);
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a Block for one recognition result, then a Line for each entry from VUD.D with
        /// bounds from VUD.G. Inside each Line it writes a Glyphs element for every non-empty word,
        /// or a Def element for a lone '_' or '~'. All bounds go through WriteBounds with the given
        /// resolution.
        /// </summary>
        internal static void O(XmlWriter writer, RecognitionResult document, int left, int top, int right, int bottom, ImGearResolution resolution)
        {
            writer.WriteStartElement("Block");
            WriteBounds(writer, left, top, right, bottom, resolution);
            foreach (RecognizedLine line in VUD.D(document))
            {
                writer.WriteStartElement("Line");
                ImGearRectangle lineRect = VUD.G(line);
                WriteBounds(writer, lineRect.Left, lineRect.Top, lineRect.Right, lineRect.Bottom, resolution);
                foreach (CharacterRun word in line.I)
                {
                    // Empty words are skipped, which also keeps the Y[0] and Y[Count - 1] accesses
                    // below in range.
                    if (word.Y.Count != 0)
                    {
                        // Left and right come from the first and last character boxes. Top and
                        // bottom start at int.MaxValue and int.MinValue, so the first character
                        // replaces both, and the loop leaves the smallest Lty and the largest Rby.
                        // Example: tops 12 and 10 with bottoms 30 and 34 give Top 10 and Bottom
                        // 34.
                        ImGearRectangle wordRect = new ImGearRectangle()
                        {
                            Left = word.Y[0].CBBox.Ltx,
                            Right = word.Y[word.Y.Count - 1].CBBox.Rbx,
                            Top = int.MaxValue,
                            Bottom = int.MinValue
                        };
                        StringBuilder wordText = new StringBuilder();
                        foreach (CharacterBox character in word.Y)
                        {
                            if (character.CBBox.Rby > wordRect.Bottom)
                            {
                                wordRect.Bottom = character.CBBox.Rby;
                            }
                            if (character.CBBox.Lty < wordRect.Top)
                            {
                                wordRect.Top = character.CBBox.Lty;
                            }
                            wordText.Append(VUD.B(character.RtUtf8));
                        }
                        string text = wordText.ToString();
                        // A one-character word of '_' or '~' (the latter is what BuildSettingsXml
                        // sends as RejectCharacter) becomes a Def placeholder. Its SizeX is the
                        // word width in the boxes' own units, not converted to twips like the
                        // other coordinates.
                        if (text.Length == 1 && (text == "_" || text == "~"))
                        {
                            writer.WriteStartElement("Def");
                            writer.WriteAttributeString("SizeX", wordRect.Width.ToString());
                            writer.WriteEndElement();
                            continue;
                        }

                        // All attributes must be written before WriteString, because XmlWriter
                        // cannot add attributes once element content has started.
                        writer.WriteStartElement("Glyphs");
                        WriteBounds(writer, wordRect.Left, wordRect.Top, wordRect.Right, wordRect.Bottom, resolution);
                        WriteFontSize(writer, VUD.I(word), resolution);
                        WriteEmphasis(writer, word.FB);
                        WriteFontStyle(writer, word);
                        writer.WriteString(text);
                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Bold and Italic are written only when the matching flag from VUD.H is set; otherwise
        /// they are omitted rather than written as false.
        /// </summary>
        private static void WriteFontStyle(XmlWriter writer, CharacterRun word)
        {
            ImGearOCRFontFlags flags = VUD.H(word);
            if (flags.HasFlag(ImGearOCRFontFlags.BOLD))
            {
                writer.WriteAttributeString("Bold", "true");
            }
            if (flags.HasFlag(ImGearOCRFontFlags.ITALIC))
            {
                writer.WriteAttributeString("Italic", "true");
            }
        }

        /// <summary>
        /// Uses the Y resolution, because this is a vertical size. Example: size 50 at 300/1 gives
        /// 50 * 1 * 1440 / 300 = 240 twips.
        /// </summary>
        private static void WriteFontSize(XmlWriter writer, int size, ImGearResolution resolution)
        {
            writer.WriteAttributeString("FontRenderingEmSize", (size * resolution.YDenominator * 1440 / resolution.YNumerator).ToString());
        }

        /// <summary>
        /// Scales the value by 100 before writing, so 1 becomes "100" and 0 stays "0".
        /// </summary>
        private static void WriteEmphasis(XmlWriter writer, int emphasis)
        {
            writer.WriteAttributeString("Emphasis", (emphasis * 100).ToString());
        }

        /// <summary>
        /// X coordinates use the X resolution and Y coordinates the Y resolution. Multiplying
        /// before dividing keeps integer precision: left 100 at 300/1 gives 100 * 1440 / 300 = 480,
        /// whereas dividing first would truncate 100 / 300 to 0.
        /// </summary>
        private static void WriteBounds(XmlWriter writer, int left, int top, int right, int bottom, ImGearResolution resolution)
        {
            writer.WriteAttributeString("StartLeft", (left * resolution.XDenominator * 1440 / resolution.XNumerator).ToString());
            writer.WriteAttributeString("StartTop", (top * resolution.YDenominator * 1440 / resolution.YNumerator).ToString());
            writer.WriteAttributeString("EndLeft", (right * resolution.XDenominator * 1440 / resolution.XNumerator).ToString());
            writer.WriteAttributeString("EndTop", (bottom * resolution.YDenominator * 1440 / resolution.YNumerator).ToString());
        }

        /// <summary>
        /// Writes one page to a file in the format chosen by Settings.DirectTextFormat, and a null
        /// page throws before the file is touched. The three text formats open the file for
        /// appending, so existing content is kept. The XML format creates the file afresh through
        /// XmlWriter.Create.
        /// </summary>
        public override void WriteDirectText(ImGearOCRPage page, string filePath)
        {
            if (page == null)
            {
                throw new ArgumentNullException("Document");
            }

            ImGearOCRDirectTextFormat format = this.Settings.DirectTextFormat;
            switch (format)
            {
                case ImGearOCRDirectTextFormat.SimpleText:
                    {
                        TextWriter writer = new StreamWriter(filePath, true);
                        try
                        {
                            writer.Write(page.Text);
                            // The break leaves the switch through the finally block, so the writer
                            // is disposed and the file closed before the method returns.
                            break;
                        }
                        finally
                        {
                            if (writer != null)
                            {
                                ((IDisposable)writer).Dispose();
                            }
                        }
                    }

                case ImGearOCRDirectTextFormat.CommaSeparatedText:
                    {
                        TextWriter writer = new StreamWriter(filePath, true);
                        try
                        {
                            WriteCommaSeparated(writer, page.Text);
                            break;
                        }
                        finally
                        {
                            if (writer != null)
                            {
                                ((IDisposable)writer).Dispose();
                            }
                        }
                    }

                case ImGearOCRDirectTextFormat.FormattedText:
                    {
                        TextWriter writer = new StreamWriter(filePath, true);
                        try
                        {
                            WriteFormattedText(writer, page);
                            break;
                        }
                        finally
                        {
                            if (writer != null)
                            {
                                ((IDisposable)writer).Dispose();
                            }
                        }
                    }

                // Any format value other than the three text formats produces the coordinate XML.
                case ImGearOCRDirectTextFormat.XmlWithCoordinates:
                default:
                    {
                        // The using block disposes the XmlWriter, which closes the file even when
                        // WritePageXml throws.
                        using (XmlWriter writer = XmlWriter.Create(filePath))
                        {
                            writer.WriteStartDocument();
                            // The DocumentWithCoordinates root carries Version "2.0", and
                            // WritePageXml adds the page's Document element beneath it.
                            writer.WriteStartElement("DocumentWithCoordinates");
                            writer.WriteElementString("Version", "2.0");
                            WritePageXml(writer, page);
                            writer.WriteEndElement();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes several pages to one file. Each page is null-checked inside the loop, so earlier
        /// pages are already written when ArgumentNullException is thrown. An empty array writes no
        /// text for the text formats, and a root holding only Version for XML.
        /// </summary>
        public override void WriteDirectText(ImGearOCRPage[] pages, string filePath)
        {
            if (pages == null)
            {
                throw new ArgumentNullException("pages");
            }

            ImGearOCRDirectTextFormat format = this.Settings.DirectTextFormat;
            switch (format)
            {
                case ImGearOCRDirectTextFormat.SimpleText:
                    {
                        TextWriter writer = new StreamWriter(filePath, true);
                        try
                        {
                            for (int index = 0; index < pages.Length; index++)
                            {
                                ImGearOCRPage current = pages[index];
                                if (current == null)
                                {
                                    throw new ArgumentNullException("Document", string.Format("Doc[{0}] is null", index));
                                }

                                writer.Write(current.Text);
                                // A newline separates consecutive pages; none follows the last
                                // one.
                                if (index < pages.Length - 1)
                                {
                                    writer.WriteLine();
                                }
                            }
                            break;
                        }
                        finally
                        {
                            if (writer != null)
                            {
                                ((IDisposable)writer).Dispose();
                            }
                        }
                    }

                case ImGearOCRDirectTextFormat.CommaSeparatedText:
                    {
                        TextWriter writer = new StreamWriter(filePath, true);
                        try
                        {
                            for (int index = 0; index < pages.Length; index++)
                            {
                                ImGearOCRPage current = pages[index];
                                if (current == null)
                                {
                                    throw new ArgumentNullException("Document", string.Format("Doc[{0}] is null", index));
                                }

                                WriteCommaSeparated(writer, current.Text);
                                if (index < pages.Length - 1)
                                {
                                    writer.WriteLine();
                                }
                            }
                            break;
                        }
                        finally
                        {
                            if (writer != null)
                            {
                                ((IDisposable)writer).Dispose();
                            }
                        }
                    }

                case ImGearOCRDirectTextFormat.FormattedText:
                    {
                        TextWriter writer = new StreamWriter(filePath, true);
                        try
                        {
                            for (int index = 0; index < pages.Length; index++)
                            {
                                ImGearOCRPage current = pages[index];
                                if (current == null)
                                {
                                    throw new ArgumentNullException("Document", string.Format("Doc[{0}] is null", index));
                                }

                                // Formatted pages are written back to back here, separated only by
                                // the blank lines WriteFormattedText emits after each zone.
                                WriteFormattedText(writer, current);
                            }
                            break;
                        }
                        finally
                        {
                            if (writer != null)
                            {
                                ((IDisposable)writer).Dispose();
                            }
                        }
                    }

                case ImGearOCRDirectTextFormat.XmlWithCoordinates:
                default:
                    {
                        using (XmlWriter writer = XmlWriter.Create(filePath))
                        {
                            writer.WriteStartDocument();
                            writer.WriteStartElement("DocumentWithCoordinates");
                            writer.WriteElementString("Version", "2.0");
                            for (int index = 0; index < pages.Length; index++)
                            {
                                ImGearOCRPage current = pages[index];
                                if (current == null)
                                {
                                    throw new ArgumentNullException("Document", string.Format("Doc[{0}] is null", index));
                                }

                                WritePageXml(writer, current);
                            }
                            writer.WriteEndElement();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Stream counterpart of the file overload. The writers are flushed but not disposed, which
        /// leaves the caller's stream open, since disposing a StreamWriter would close it.
        /// </summary>
        public override void WriteDirectText(ImGearOCRPage page, Stream stream)
        {
            if (page == null)
            {
                throw new ArgumentNullException("Document");
            }

            switch (this.Settings.DirectTextFormat)
            {
                case ImGearOCRDirectTextFormat.SimpleText:
                    {
                        StreamWriter writer = new StreamWriter(stream);
                        writer.Write(page.Text);
                        // Flush moves the buffered text into the stream; without it the text would
                        // remain in the writer's buffer when the method returns.
                        writer.Flush();
                        break;
                    }

                case ImGearOCRDirectTextFormat.CommaSeparatedText:
                    {
                        StreamWriter writer = new StreamWriter(stream);
                        WriteCommaSeparated(writer, page.Text);
                        writer.Flush();
                        break;
                    }

                case ImGearOCRDirectTextFormat.FormattedText:
                    {
                        StreamWriter writer = new StreamWriter(stream);
                        WriteFormattedText(writer, page);
                        writer.Flush();
                        break;
                    }

                // There is no explicit XmlWithCoordinates case here, and default handles it the
                // same way as any other value.
                default:
                    {
                        XmlWriter writer = XmlWriter.Create(stream);
                        writer.WriteStartDocument();
                        writer.WriteStartElement("DocumentWithCoordinates");
                        writer.WriteElementString("Version", "2.0");
                        WritePageXml(writer, page);
                        writer.WriteEndElement();
                        writer.Flush();
                        break;
                    }
            }
        }

        /// <summary>
        /// Multi-page stream version: the same per-page null checks and ordering as the file
        /// overload, with the writers flushed and the stream left open.
        /// </summary>
        public override void WriteDirectText(ImGearOCRPage[] pages, Stream stream)
        {
            if (pages == null)
            {
                throw new ArgumentNullException("pages");
            }

            ImGearOCRDirectTextFormat format = this.Settings.DirectTextFormat;
            TextWriter textWriter;
            XmlWriter xmlWriter;
            switch (format)
            {
                case ImGearOCRDirectTextFormat.SimpleText:
                    {
                        textWriter = new StreamWriter(stream);
                        for (int index = 0; index < pages.Length; index++)
                        {
                            ImGearOCRPage current = pages[index];
                            if (current == null)
                            {
                                throw new ArgumentNullException("Document", string.Format("Doc[{0}] is null", index));
                            }

                            textWriter.Write(current.Text);
                            if (index < pages.Length - 1)
                            {
                                textWriter.WriteLine();
                            }
                        }
                        textWriter.Flush();
                        break;
                    }

                case ImGearOCRDirectTextFormat.CommaSeparatedText:
                    {
                        textWriter = new StreamWriter(stream);
                        for (int index = 0; index < pages.Length; index++)
                        {
                            ImGearOCRPage current = pages[index];
                            if (current == null)
                            {
                                throw new ArgumentNullException("Document", string.Format("Doc[{0}] is null", index));
                            }

                            WriteCommaSeparated(textWriter, current.Text);
                            if (index < pages.Length - 1)
                            {
                                textWriter.WriteLine();
                            }
                        }
                        textWriter.Flush();
                        break;
                    }

                case ImGearOCRDirectTextFormat.FormattedText:
                    {
                        textWriter = new StreamWriter(stream);
                        for (int index = 0; index < pages.Length; index++)
                        {
                            ImGearOCRPage current = pages[index];
                            if (current == null)
                            {
                                throw new ArgumentNullException("Document", string.Format("Doc[{0}] is null", index));
                            }

                            WriteFormattedText(textWriter, current);
                            // Unlike the file overload, this one also writes a newline between
                            // formatted pages.
                            if (index < pages.Length - 1)
                            {
                                textWriter.WriteLine();
                            }
                        }
                        textWriter.Flush();
                        break;
                    }

                case ImGearOCRDirectTextFormat.XmlWithCoordinates:
                default:
                    {
                        // One root element wraps all pages, each page contributing its own
                        // Document element.
                        xmlWriter = XmlWriter.Create(stream);
                        xmlWriter.WriteStartDocument();
                        xmlWriter.WriteStartElement("DocumentWithCoordinates");
                        xmlWriter.WriteElementString("Version", "2.0");
                        for (int index = 0; index < pages.Length; index++)
                        {
                            ImGearOCRPage current = pages[index];
                            if (current == null)
                            {
                                throw new ArgumentNullException("Document", string.Format("Doc[{0}] is null", index));
                            }

                            WritePageXml(xmlWriter, current);
                        }
                        xmlWriter.WriteEndElement();
                        xmlWriter.Flush();
                        break;
                    }
            }
        }

        /// <summary>
        /// Resets both objects in place instead of replacing them, so references returned earlier
        /// by Settings and Preprocessing see the defaults.
        /// </summary>
        public override void ResetToDefaultSettings()
        {
            this.settings.Reset();
            this.preprocessing.Reset();
        }
    }
}
