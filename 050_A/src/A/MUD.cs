/*
 * Wraps one prepared image for OCR. Recognize runs the engine once per zone, or once over the
 * whole image when no zones are set, and stores each result as a WUD in outputPages in zone order.
 * It also gathers the detected languages into H. Text, GetLetters and the PDF path (CreatePDFPage
 * to M) only read those stored results, so their output comes from the last Recognize call and
 * holds no recognized text before the first one. LocateZones recognizes one rectangle and then
 * replaces the zone collection with one rectangle per recognized paragraph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ImageGear.Core;
using ImageGear.OCR;
using ImageGear.Formats.PDF;
namespace A
{
    // Represents the result of OCR recognition.  
    internal class MUD : ImGearOCRPage
    {
        private const ImGearColorSpaceIDs GrayColorSpace = (ImGearColorSpaceIDs)1;
        private const ImGearErrorCodes LicenseErrorCode = (ImGearErrorCodes)1;

        readonly object lockobj = new object();
        internal readonly KUD Engine;
        private readonly ImGearOCRZoneCollection zones;
        private bool disposed;
        PreparedOcrImage image;
        /// <summary>
        /// One WUD per zone, in the order Recognize visited the zones. GetLetters uses each entry's
        /// position as its zone index. The list is cleared at the start of every Recognize.
        /// </summary>
        private readonly List<WUD> outputPages = new List<WUD>();
        /// <summary>
        /// This is a verbatim literal, so the default separator is the two characters backslash and
        /// n, not a line break. Text falls back to the same two characters when the separator is
        /// null or empty.
        /// </summary>
        private string zoneSep = @"\n";
        /// <summary>
        /// Stays null until Recognize assigns the deduplicated language list, and DetectedLanguages
        /// throws while it is null.
        /// </summary>
        internal ImGearOCRLanguage[] H=null;
        /// <summary>
        /// Image is checked first, then engine, then zones. A null image or engine raises
        /// ArgumentNullException, and null zones raise ArgumentException.
        /// </summary>
        internal MUD(KUD engine, PreparedOcrImage image, ImGearOCRZoneCollection zones)
        {
            this.disposed = false;
            if (image == null) throw new ArgumentNullException("image");
            if (engine == null) throw new ArgumentNullException("engine");
            Engine = engine;
            if (zones == null) throw new System.ArgumentException("Zones must not be null");
            this.zones = zones;
            this.image = image;

        }
       
        private class LineGroup
        {
            public int Bottom = 0;
            public List<RecognizedLine> Groups = new List<RecognizedLine>();

            public LineGroup(RecognizedLine wordGroup, int bottom)
            {
                Groups.Add(wordGroup);
                Bottom = bottom;
            }
        }
        /// <summary>
        /// Writes one page's text into sb as one output line per recognized line, ordered by the
        /// Bottom of the rectangle VUD.G returns, smallest first. A line whose Bottom is
        /// Int32.MinValue joins the group before it, so it is written right after that line. For
        /// example, bottoms 120, MinValue, 80 form the groups {120, MinValue} and {80}, which are
        /// written as 80, then 120, then the MinValue line.
        /// </summary>
        private void AppendPageText(StringBuilder sb, RecognitionResult page)
        {
            
            List<LineGroup> lines = new List<LineGroup>();
            foreach (RecognizedLine wordGroup in VUD.D(page))
            {
                RecognizedLine wordGroup2 = wordGroup; 
                ImGearRectangle rect=VUD.G(wordGroup2);

                // If such a line comes first there is no group to join, so it opens its own group
                // with Bottom Int32.MinValue, which sorts ahead of every other group.
                if (rect.Bottom == Int32.MinValue)              
                {
                    if (lines.Count != 0)
                    {
                        lines.Last().Groups.Add(wordGroup2);
                        continue;
                    }
                }
                lines.Add(new LineGroup(wordGroup2, rect.Bottom));
                
            }
            // List.Sort is not stable, so groups with equal Bottom values can come out in either
            // order.
            lines.Sort((LineGroup a, LineGroup b) => { return a.Bottom.CompareTo(b.Bottom); });
            foreach (LineGroup line in lines)
            {
                foreach (RecognizedLine wordGroup in line.Groups)
                {
                    foreach (CharacterBox word in VUD.F(wordGroup))
                    {
                        sb.Append(VUD.B(word.RtUtf8));
                    }
                    sb.AppendLine();
                }
            }
            // Removes the last two characters, which are the final line break when AppendLine
            // writes CR LF. The length test means nothing is removed from a builder of two
            // characters or fewer.
            if (sb.Length > 2) sb.Remove(sb.Length - 2, 2);
        }
        /// <summary>
        /// Adds one ImGearOCRLetter for each CharacterBox of every run of every line, each tagged
        /// with zoneIndex. After a line, one more letter built by ImGearOCRLetter.K from lastSymbol
        /// is added.
        /// </summary>
        private void AppendPageLetters(List<ImGearOCRLetter> result, RecognitionResult page, UInt16 zoneIndex)
        {
		    CharacterBox lastSymbol=null;
                    foreach (RecognizedLine wordGroup in VUD.D(page))
                    {
                        foreach (CharacterRun textLine in wordGroup.I)
                        {
                            ImGearOCRFontFlags flags = VUD.H(textLine);
                            // Reset at the start of each run, so an empty final run leaves it null
                            // and no extra letter follows that line.
                            lastSymbol = null;
                            foreach (CharacterBox symbol in textLine.Y)
                            {
                                lastSymbol = symbol;
                                ImGearOCRLetter pNewLetter = ImGearOCRLetter.J(symbol, textLine);
                                pNewLetter.ZoneIndex = zoneIndex;
                                result.Add(pNewLetter);
                            }
                        }
                        if (lastSymbol != null)
                        {
                            ImGearOCRLetter pnewLetter = ImGearOCRLetter.K(lastSymbol);
                            pnewLetter.ZoneIndex = zoneIndex;
                            result.Add(pnewLetter);
                        }
                    }
        }


        

        /// <summary>
        /// Returns the stored list itself, so any change a caller makes to it changes what Text,
        /// GetLetters and M read.
        /// </summary>
        internal List<WUD> K
        {
            get
            {
                return this.outputPages;
            }
        }
        /// <summary>
        /// Joins every stored page's text with the separator between pages and none after the last.
        /// Three pages give text1, separator, text2, separator, text3, and no pages give an empty
        /// string.
        /// </summary>
        public override string Text
        {
            get
            {
                if (disposed) throw new ObjectDisposedException(typeof(MUD).FullName);
                StringBuilder sb = new StringBuilder();
                List<WUD> pages = K;
                string separator = string.IsNullOrEmpty(ZoneSeparator) ? "\\n" : ZoneSeparator;
                for (int i = 0; i < pages.Count - 1; i++)
                {
                    this.AppendPageText(sb, pages[i].Doc);
                    sb.Append(separator);
                }
                if (0 < pages.Count)
                    this.AppendPageText(sb, pages[pages.Count - 1].Doc);
                return sb.ToString();
            }
        }
        public override ImGearOCRZoneCollection Zones
        {
            get 
            {
                return zones;
            }
        }
        public override ImGearOCR Parent
        {
            get 
            { 
                return Engine; 
            }
        }
        public override string ZoneSeparator
        {
            get
            {
                return zoneSep;
            }
            set
            {
                zoneSep = value;
            }
        }
        /// <summary>
        /// Throws until a Recognize call has assigned H. After that it returns an array, which is
        /// empty when no language string matched.
        /// </summary>
        public override ImGearOCRLanguage[] DetectedLanguages
        {
            get 
            {
                if (H == null) throw new ImGearOCRException("Language detection has not been activated on recognition. ");
                return H; 
            }
        }
        /// <summary>
        /// The returned page is the one M measures for the writer's size and resolution, and the
        /// one it writes as the image when VisibleImage is set.
        /// </summary>
        private ImGearRasterPage GetEffectiveImage()
        {
            ImGearRasterPage imageToOCR = this.image.ExportTransformedOriginal();
            // The page is converted to gray before being written to the PDF; the conversion works
            // on the page returned by image.ExportTransformedOriginal().
            if (imageToOCR.DIB.ColorSpace.Value != GrayColorSpace)
            {
                ImageGear.Processing.ImGearRasterProcessing.ConvertColorSpace(imageToOCR, new ImGearColorSpace(GrayColorSpace));
            }

            return imageToOCR;
        }

        /// <summary>
        /// Writes the results of the last Recognize onto pdfPage through a new OcrPdfPageWriter.
        /// Before any Recognize, outputPages is empty, so no text runs are written.
        /// </summary>
        protected override void CreatePDFPage(ImGearPDFDocument outputDocument, ImGearPDFPage pdfPage, ImGearOCRPDFOutputOptions options)
        {
            IOcrPdfPageWriter renderer = new OcrPdfPageWriter(outputDocument, pdfPage);
            this.M(this.outputPages, renderer, options);
        }
        /// <summary>
        /// Drives the writer in a fixed order. First it sets size, resolution and font settings,
        /// then calls U, then passes the optional serif and courier fonts. Next comes one V call
        /// per run with non-empty text, then W when VisibleImage is set, then X. Null options fall
        /// back to defaults, a missing original image or engine raises ObjectDisposedException, and
        /// the Ocr license feature is required. Unlike Recognize, AsianOcr alone does not pass this
        /// check.
        /// </summary>
        internal void M(List<WUD> pages, IOcrPdfPageWriter textRenderer, ImGearOCRPDFOutputOptions options)
        {
            if (textRenderer==null) throw new ArgumentNullException("textRenderer");
            if (options == null)
            {
                options = new ImGearOCRPDFOutputOptions();
            }
            if (image.OriginalImage == null) throw new System.ObjectDisposedException(GetType().FullName);
            if (Engine == null) throw new System.ObjectDisposedException(GetType().FullName);
            if (!ITD.B(ImGearOCRLicenseFeature.Ocr)) ImGearException.ThrowError(LicenseErrorCode, BVD.B(19654));
            // fonts
            ImGearPDEFontCreateFlags flags = OcrPdfHelper.GetFontCreateFlags(options);
            ImGearRasterPage imageToOCR = this.GetEffectiveImage();

 
        ImGearDIB imageDIB = imageToOCR.DIB;
        
        // store Page and Resolution data in textRenderer so that it can be reused
        textRenderer.PageWidth = imageDIB.Width;
        textRenderer.PageHeight = imageDIB.Height;
        textRenderer.ResolutionX = imageDIB.I();
        textRenderer.ResolutionY = imageDIB.J();
        textRenderer.UnicodeText = options.UseUnicodeText;
        textRenderer.OptimizeForPDFA = options.OptimizeForPdfa;
        textRenderer.FontCreateFlags = flags;

        // add page to PDF
        textRenderer.U();

        if (null != options.FontSerif)
            textRenderer.Y(options.FontSerif);
        if (null != options.FontCourier)
            textRenderer.Z(options.FontCourier);

        // FontSizes, RenderingModes and FontNames for each zone
        foreach (RecognizedLine wordGroup in VUD.E(pages))
            foreach (CharacterRun textLine in wordGroup.I)
            {
                ImGearOCRFontFlags flags1 = VUD.H(textLine);

                ImGearRectangle rect = VUD.G(textLine.Y);

                StringBuilder sb = new StringBuilder();
                foreach (CharacterBox word in textLine.Y) sb.Append(VUD.B(word.RtUtf8));
                string text = sb.ToString();
                if (!string.IsNullOrEmpty(text))
                {
                    // The box takes its left edge and width from the symbols' rectangle, and its
                    // other two arguments from the run's LB and IB.
                    ImGearRectangle textRect =
                      new ImGearRectangle(rect.Left, textLine.LB, rect.Width, textLine.IB);
                    textRenderer.V(text, textRect, flags1, options.VisibleText);
                }
            }

        // image
        if (options.VisibleImage)
            textRenderer.W(imageToOCR, options.ImageCompression, options.VisibleText);

        // end page
        textRenderer.X();
        }

        public override ImGearOCRImage Image
        {
            get
            {
                return this.image;
            }
        }
        /// <summary>
        /// Only sets the flag and releases nothing. Within this class, only Text, GetLetters and
        /// Recognize check it.
        /// </summary>
        public override void Dispose()
        {
            this.disposed = true;
        }
        /// <summary>
        /// Collects the letters of every stored page in order, using each page's position as the
        /// zone index. The ushort cast wraps for positions above 65535.
        /// </summary>
        public override ImGearOCRLetter[] GetLetters()
        {
            if (disposed) throw new ObjectDisposedException(typeof(MUD).FullName);

            List<ImGearOCRLetter> result = new List<ImGearOCRLetter>();
            List<WUD> pages = K;
            for (int i = 0; i < pages.Count; i++) //pages.Count is zones.Count
            {                
                AppendPageLetters(result, pages[i].Doc, (ushort)i);
            }
            return result.ToArray();
        }
      


       /// <summary>
       /// Deletes every underscore and parses the rest case-insensitively, so "ab_cd" is parsed as
       /// "abcd". A numeric string parses to that number. Text matching no member makes Enum.Parse
       /// throw ArgumentException, which becomes the default value, while a null string fails at
       /// Split.
       /// </summary>
       internal static ImageGear.OCR.ImGearOCRLanguage N(string lang)
        {
            string[] subStr=lang.Split('_');
            lang = String.Join("", subStr);
            try
            {
                return (ImageGear.OCR.ImGearOCRLanguage)Enum.Parse(typeof(ImageGear.OCR.ImGearOCRLanguage), lang, true);
            }
            catch (System.ArgumentException )
            {
                return default(ImageGear.OCR.ImGearOCRLanguage);
            }
        }
        /// <summary>
        /// Splits page.Q into groups on '|' and each group into entries on ';', skipping empty
        /// entries. It keeps, in order and with repeats, every entry that N maps to a non-default
        /// value, so "a;b|;c" gives a, b, c when all three parse. An entry mapping to the default
        /// value is dropped like an unknown one.
        /// </summary>
        internal static List<ImageGear.OCR.ImGearOCRLanguage> O(RecognitionResult page)
        {
            List<ImageGear.OCR.ImGearOCRLanguage> result = new List<ImageGear.OCR.ImGearOCRLanguage>();
            
            String[] alts=page.Q.Split('|');
            
            foreach (String alt in alts)
            {
                if (String.IsNullOrEmpty(alt)) continue;
                String[] langs = alt.Split(';');
                foreach (String lang1 in langs)
                {
                    if (String.IsNullOrEmpty(lang1)) continue;
                    ImageGear.OCR.ImGearOCRLanguage lang = MUD.N(lang1);
                    if(lang!=default(ImageGear.OCR.ImGearOCRLanguage)) result.Add(lang);
                }
            }
            return result;
        }
        /// <summary>
        /// Locate zones on the image.
        /// </summary>
        /// <remarks>
        /// This method causes the engine to locate zones on the image and to generate a zone collection. These zones may be used to iterate through individual letters (<see cref="GetLetters"/>).
        /// </remarks>
        public override void LocateZones()
        {
                LocateZones(new ImGearRectangle(this.image.Width, this.image.Height));
        }
        /// <summary>
        /// Locate zones in the specified rectangle.
        /// </summary>
        /// <param name="rect">
        /// Search rectangle.
        /// </param>
        /// <remarks>
        /// This method causes the engine to locate zones in the specified rectangle and to generate a zone collection. Additional zones added with <see cref="ImGearOCRZoneCollection.Add(ImGearOCRZone)"/> are removed. These zones may be used to iterate through individual letters (<see cref="GetLetters"/>).
        /// </remarks>
        public override void LocateZones(ImGearRectangle rect)
        {
            // With exactly one zone, Recognize uses that zone's own Filter and FilterPlus rather
            // than the engine settings it uses when no zones exist.
            zones.Clear();
          
            ImGearOCRZone zone = new ImGearOCRZone(rect);
            zones.Add(zone);
            this.Recognize();

            // outputPages still holds this single-rectangle recognition, so Text, GetLetters and M
            // reflect it until Recognize runs over the new zones.
            zones.Clear();

            if (null!=K)
            {
                List<WUD> pages = K;
                bool start = true;
                ImGearRectangle union = new ImGearRectangle();
                for (int i = 0; i < pages.Count; i++) //pages.Count is zones.Count
                {
                foreach (RecognizedRegion block in pages[i].Doc.P)
                    foreach (RecognizedParagraph paragraph in block.I)
                    {
                        foreach (RecognizedLine wordGroup in paragraph.I)
                            foreach (CharacterRun textLine in wordGroup.I)
                                foreach (CharacterBox word in textLine.Y)
                                {
                                    // Only words with a box that has all four of its edges set
                                    // add their box to the union.
                                    if(word.HasCBBox==false) continue;
                                    if(!(word.CBBox.HasLty && (word.CBBox.HasRby && word.CBBox.HasLtx &&  word.CBBox.HasRbx))) continue;

                                    ImGearRectangle letterRect = new ImGearRectangle();
                                    letterRect.Top = word.CBBox.Lty;
                                    letterRect.Bottom = word.CBBox.Rby;
                                    letterRect.Left = word.CBBox.Ltx;
                                    letterRect.Right = word.CBBox.Rbx;
                                    if (start)
                                    {
                                        union.CopyFrom(letterRect);
                                        start = false;
                                    }
                                    else
                                        union.Union(letterRect);                                    
                                }

                        // One zone is produced per paragraph, grown by one pixel on each side. If
                        // no word in the paragraph passed the checks, no zone is added for it.
                        if (!start)
                        {
                            // For example, one word box spanning left 10, top 20, right 50, bottom
                            // 40 yields a zone spanning 9, 19, 51, 41.
                            union.Inflate(1, 1);
                            ImGearOCRZone newZone;
                            newZone = new ImGearOCRZone(union);
                            zones.Add(newZone);
                        }

                        // Resetting the flag makes the next paragraph seed a fresh union through
                        // CopyFrom instead of growing this one.
                        start = true;
                    }
                }
            }
        }
        /// <summary>
        /// Recognize text.
        /// </summary>
        public override void Recognize()
        {
            // Either the Ocr or the AsianOcr license feature is enough here. With an empty zone
            // collection, one whole-image zone carrying the engine settings' Filter and PlusFilter
            // is used, and it is never added to Zones.
            if (this.disposed) throw new ObjectDisposedException(typeof(MUD).FullName);
            if (!ITD.B(ImGearOCRLicenseFeature.Ocr) && !ITD.B(ImGearOCRLicenseFeature.AsianOcr)) 
                ImGearException.ThrowError(LicenseErrorCode, BVD.B(9234));

            // Cleared before any engine call, so if a zone throws, the list holds only the zones
            // finished before it.
            this.outputPages.Clear();

            IEnumerable<ImGearOCRZone> zones;
            if (Zones.Count == 0)
            {
                // no zones: use whole image with default filters
                zones = new ImGearOCRZone[] { new ImGearOCRZone(new ImGearRectangle(this.image.Width, this.image.Height)) 
                                            { Filter = Parent.Settings.Filter, FilterPlus=Parent.Settings.PlusFilter }
                };
            
            }
            else
            {
                zones = Zones;
            }

            // Read once before the loop, and the same page goes to the engine for every zone.
            ImGearRasterPage imageToOCR = this.image.ProcessedImage;
            


            foreach (ImGearOCRZone zone in zones)
            {
                ImageGear.OCR.ImGearOCRFilter filter = zone.Filter;
                string filterPlus = zone.FilterPlus;
                RecognitionOptions op = new RecognitionOptions();                
                op.Zone = zone;
                op.AutoOrient = Parent.Preprocessing.OrientationMode == ImageGear.OCR.ImGearOCROrientationMode.AUTO;
                op.UseIcr = Parent.Settings.UseOCRAFont; 

                Engine.L(imageToOCR, op);
                RecognitionResult result = Engine.G();
                RecognitionResult rPage;
                // With post-filtering on, the result goes through the zone's Filter and FilterPlus
                // with an empty string list. Otherwise it is stored as returned.
                if (Engine.Settings.PostFilteringEnabled)
                {
                    rPage = RecognizedTokenFilter.Filter(filter, filterPlus, new List<string>(), result);
                }
                else
                {
                    rPage = result;
                }
              
                
                // Reads the unfiltered result. OcrOrientationHelper.A maps a nonzero T of 90, 180
                // or 270 to LEFT, DOWN or RIGHT, and any other value to NO with a warning; the
                // mode is then applied to the image.
                if (result.T != 0)
                {
                    ImageGear.OCR.ImGearOCROrientationMode or_mode = OcrOrientationHelper.A(result.T);
                    image.Orient(or_mode);
                }

                WUD oPage = new WUD(new ImGearRectangle(zone.Rect), rPage);

            this.outputPages.Add(oPage);
            }

            List<ImageGear.OCR.ImGearOCRLanguage> langs = new List<ImageGear.OCR.ImGearOCRLanguage>();

            // The set drops repeats while the list keeps first-seen order, so pages reporting
            // "a;b" and "b|c" give a, b, c.
            HashSet<ImageGear.OCR.ImGearOCRLanguage> addedLangs = new HashSet<ImageGear.OCR.ImGearOCRLanguage>();
            foreach (WUD page in this.outputPages)
            {
                foreach (ImageGear.OCR.ImGearOCRLanguage lang in O(page.Doc))
                {
                    if(!addedLangs.Contains(lang))
                    {
                        addedLangs.Add(lang);
                        langs.Add(lang);
                    }
                }
            }
            // Assigned even when empty, so DetectedLanguages stops throwing after the first
            // Recognize.
            H = langs.ToArray();
        }
    }
}
