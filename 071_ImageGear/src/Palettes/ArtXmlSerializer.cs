/*
 * Reads and writes annotation pages as XML: whole documents, single pages or single mark objects.
 * It uses XmlSerializer with ArtPageConverter to convert between the XML classes and
 * PageCollection or Mark. To read or change one page inside a multi-page document, FindPageRegion
 * and FindPageRegions first scan the stream with XmlTextReader and record the line and column of
 * the page boundaries. ReadPage and SavePage then reread the stream line by line with StreamReader
 * and cut or splice the text at those positions. Line numbers count from wherever the caller left
 * the stream, and the scanners put it back there.
 */
using Annotations;
using Annotations.Attributes;
using AnnotationCollections;
using App.ByteConversion;
using HistoryActions;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats;
using Resources;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace Palettes
{
    internal class ArtXmlSerializer
    {
        private ViewerEventSet document;

        public const string XmlDeclaration = "<?xml version=\"1.0\"?>\n";

        public const string PageElementName = "ARTPage";

        public const string DocumentElementName = "ARTDocument";

        public const string DocumentOpenTag = "<ARTDocument xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://tempuri.org/ARTXMLStorage.xsd\">\n";

        public const string DocumentCloseTag = "</ARTDocument>";

        /// <summary>
        /// Set as ArtPageConverter.Callbacks only when LoadDocumentPage imports a page from a full
        /// document, which is the path ReadPage takes.
        /// </summary>
        public ViewerEventSet Document
        {
            get
            {
                return document;
            }
            set
            {
                document = value;
            }
        }

        /// <summary>
        /// Extracts the text of page pageIndex from a multi-page document and loads it on its own.
        /// The start line p.Left is trimmed to begin at the page tag, and lines are copied until
        /// line p.Top, which is cut before the next boundary. When p.Top is 0 the boundary was not
        /// found, and every remaining line is copied. The fragment is wrapped in
        /// ResourceStrings.qB() and qb() and loaded as page 0. The result is null when the page
        /// isn't found or loading fails.
        /// </summary>
        public PageCollection ReadPage(Stream stream, int pageIndex)
        {
            PageCollection result = null;
            long position = stream.Position;
            PixelRegion p = FindPageRegion(stream, pageIndex);
            if (p != null)
            {
                StreamReader streamReader = new StreamReader(stream);
                int num = 0;
                string text;
                while ((text = streamReader.ReadLine()) != null)
                {
                    num++;
                    if (num >= p.Left)
                    {
                        break;
                    }
                }
                string text2 = ResourceStrings.j();
                if (text != null)
                {
                    if (p.Right > 0)
                    {
                        // Right is the 1-based column of the tag's '<'. For a line "  <X",
                        // LinePosition is 4 and Right is 3, so Remove drops the two characters
                        // before '<'.
                        text = text.Remove(0, p.Right - 1);
                    }
                    if (text.Length > 0)
                    {
                        text2 = text + ResourceStrings.qa();
                    }
                    while ((text = streamReader.ReadLine()) != null)
                    {
                        num++;
                        if (p.Top > 0 && num >= p.Top)
                        {
                            // Bottom is likewise the column of the boundary's '<', so keeping
                            // Bottom - 1 characters ends the fragment just before that tag.
                            text = text.Remove(p.Bottom - 1, text.Length - (p.Bottom - 1));
                            text2 += text;
                            break;
                        }
                        text2 = text2 + text + ResourceStrings.qa();
                    }
                    text2 = ResourceStrings.qB() + text2 + ResourceStrings.qb();
                    byte[] array = ByteStringCodec.a(text2);
                    if (array != null)
                    {
                        MemoryStream memoryStream = new MemoryStream(array, writable: false);
                        result = LoadDocumentPage(memoryStream, 0);
                    }
                }
            }
            // The StreamReader has read ahead, so the caller's position is restored whether or not
            // a page was found.
            stream.Position = position;
            if (result != null)
            {
                result.A(false);
            }
            return result;
        }

        /// <summary>
        /// Parses the stream as one page element with no document wrapper and no Callbacks on the
        /// converter.
        /// </summary>
        public static PageCollection DeserializePage(Stream stream, int pageIndex)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTPageXML));
            ImGearARTPageXML obj = (ImGearARTPageXML)xmlSerializer.Deserialize(stream);
            return new ArtPageConverter().ImportPage(obj);
        }

        /// <summary>
        /// Parses a single mark object and returns the djq member of the converted result.
        /// </summary>
        public Mark DeserializeMarkObject(Stream stream)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTMarkObjectXML));
            ImGearARTMarkObjectXML obj = (ImGearARTMarkObjectXML)xmlSerializer.Deserialize(stream);
            return new ArtPageConverter().ConvertMarkObject(obj).djq;
        }

        /// <summary>
        /// OVERWRITE truncates at the current position and writes a full document built from the
        /// page. The other modes splice the serialized page into the existing text: the head up to
        /// a cut point, then the new page, then the tail from a resume point. That text is written
        /// back from the starting position. If the stream can't be scanned, a full document is
        /// written at the starting position without truncating.
        /// </summary>
        public void SavePage(PageCollection page, Stream stream, ImGearSavingModes mode, int pageIndex)
        {
            // Nothing is written when the page has an owner whose A(AccessFlags.AdminAccess())
            // check returns false.
            if (page.Owner() != null && !page.Owner().A(AccessFlags.AdminAccess()))
            {
                return;
            }
            if (mode == ImGearSavingModes.OVERWRITE)
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTDocumentXML));
                ImGearARTDocumentXML documentXml = ArtPageConverter.ExportDocument(page);
                // Truncating first means a shorter new document leaves no old bytes after it.
                stream.SetLength(stream.Position);
                xmlSerializer.Serialize(stream, documentXml);
                return;
            }
            long position = stream.Position;
            RegionSet p = FindPageRegions(stream, pageIndex);
            if (p == null)
            {
                stream.Position = position;
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTDocumentXML));
                ImGearARTDocumentXML documentXml = ArtPageConverter.ExportDocument(page);
                xmlSerializer.Serialize(stream, documentXml);
                return;
            }
            try
            {
                PixelRegion p2 = new PixelRegion();
                PixelRegion p3 = new PixelRegion();
                ImGearSavingModes effectiveMode = mode;
                // A REPLACE or INSERT index past the existing pages has no Tertiary region, so the
                // page is appended instead.
                if ((mode == ImGearSavingModes.REPLACE || mode == ImGearSavingModes.INSERT) && p.Tertiary == null)
                {
                    effectiveMode = ImGearSavingModes.APPEND;
                }
                // p2.Top/Bottom is the head cut point (line, column of '<') and p3.Left/Right is
                // the tail resume point. REPLACE cuts at the target page's start and resumes at
                // its end, which drops the old page. INSERT cuts and resumes at the same start, so
                // the new page lands before it. APPEND cuts and resumes at the closing document
                // tag held in Secondary.
                switch (effectiveMode)
                {
                    case ImGearSavingModes.REPLACE:
                        p2.Left = 1;
                        p2.Right = 1;
                        p2.Top = p.Tertiary.Left;
                        p2.Bottom = p.Tertiary.Right;
                        p3.Left = p.Tertiary.Top;
                        p3.Right = p.Tertiary.Bottom;
                        break;
                    case ImGearSavingModes.INSERT:
                        p2.Left = 1;
                        p2.Right = 1;
                        p2.Top = p.Tertiary.Left;
                        p2.Bottom = p.Tertiary.Right;
                        p3.Left = p.Tertiary.Left;
                        p3.Right = p.Tertiary.Right;
                        break;
                    case ImGearSavingModes.APPEND:
                        p2.Left = 1;
                        p2.Right = 1;
                        p2.Top = p.Secondary.Top;
                        p2.Bottom = p.Secondary.Bottom;
                        p3.Left = p.Secondary.Top;
                        p3.Right = p.Secondary.Bottom;
                        break;
                }
                StreamReader streamReader = new StreamReader(stream);
                int num = 0;
                string text;
                string text2 = ResourceStrings.j();
                string text3 = ResourceStrings.j();
                // Whole lines are copied up to the cut line. That line is kept whole in text2 for
                // the same-line case below, and only its first p2.Bottom - 1 characters join the
                // head.
                while ((text = streamReader.ReadLine()) != null)
                {
                    num++;
                    if (num >= p2.Top)
                    {
                        text2 = text;
                        text = text.Remove(p2.Bottom - 1, text.Length - (p2.Bottom - 1));
                        text3 += text;
                        break;
                    }
                    text3 = text3 + text + ResourceStrings.qa();
                }
                // The new page is serialized to memory and reread line by line so its text can be
                // spliced.
                MemoryStream memoryStream = new MemoryStream();
                WritePage(page, memoryStream);
                memoryStream.Position = 0L;
                StreamReader streamReader2 = new StreamReader(memoryStream);
                // The first line (the declaration XmlSerializer writes) and the second (the page's
                // opening line) are discarded, and ResourceStrings.qC() goes in their place. When
                // no line follows them, ResourceStrings.qc() becomes the whole page text.
                text = streamReader2.ReadLine();
                text = streamReader2.ReadLine();
                bool flag = true;
                string text4 = ResourceStrings.j();
                if (text != null)
                {
                    text4 += ResourceStrings.qC();
                    while ((text = streamReader2.ReadLine()) != null)
                    {
                        text4 = text4 + text + ResourceStrings.qa();
                        flag = false;
                    }
                }
                if (flag)
                {
                    text4 = ResourceStrings.qc();
                }
                text3 += text4;
                if (num < p3.Left)
                {
                    while (num < p3.Left && (text = streamReader.ReadLine()) != null)
                    {
                        num++;
                    }
                    if (text != null)
                    {
                        text2 = text.Remove(0, p3.Right - 1);
                    }
                }
                else
                {
                    text2 = text2.Remove(0, p2.Bottom - 1);
                }
                text3 = text3 + text2 + ResourceStrings.qa();
                // The rest of the old text after the resume line is copied unchanged.
                while ((text = streamReader.ReadLine()) != null)
                {
                    num++;
                    text3 = text3 + text + ResourceStrings.qa();
                }
                // All old text has been read into text3 before anything is written, so overwriting
                // in place loses no unread input. SetLength then removes old bytes left over when
                // the new text is shorter.
                byte[] array = ByteStringCodec.a(text3);
                if (array != null)
                {
                    stream.Position = position;
                    stream.Write(array, 0, array.Length);
                }
                stream.SetLength(stream.Position);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Serializes one page as a stand-alone page element. SavePage uses this text for splicing.
        /// </summary>
        public static void WritePage(PageCollection page, Stream stream)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTPageXML));
            ImGearARTPageXML o = ArtPageConverter.ToPageXml(page);
            xmlSerializer.Serialize(stream, o);
        }

        /// <summary>
        /// Serializes a single mark through ArtPageConverter.ToMarkObjectXmlFromItem.
        /// </summary>
        public void WriteMarkObject(Mark mark, Stream stream)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTMarkObjectXML));
            ImGearARTMarkObjectXML o = ArtPageConverter.ToMarkObjectXmlFromItem(mark);
            xmlSerializer.Serialize(stream, o);
        }

        /// <summary>
        /// First parses the stream as a full document and imports page pageIndex, or page 0 when
        /// the index is past the end, with Document as the converter's Callbacks. A document with
        /// no pages gives null. An ImGearException with ART_NONAME_GROUP is rethrown. Any other
        /// failure rewinds the stream and parses it as a single page, and null is returned if that
        /// fails too.
        /// </summary>
        private PageCollection LoadDocumentPage(Stream stream, int pageIndex)
        {
            PageCollection result = null;
            bool flag = false;
            long position = stream.Position;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTDocumentXML));
                ImGearARTDocumentXML imGearARTDocumentXML = (ImGearARTDocumentXML)xmlSerializer.Deserialize(stream);
                // A null ARTPage array throws here, which also leads to the single-page fallback.
                if (imGearARTDocumentXML != null && imGearARTDocumentXML.ARTPage.Length != 0)
                {
                    int num = 0;
                    if (imGearARTDocumentXML.ARTPage.Length > pageIndex)
                    {
                        num = pageIndex;
                    }
                    ArtPageConverter converter = new ArtPageConverter();
                    converter.Callbacks = Document;
                    result = converter.ImportPage(imGearARTDocumentXML.ARTPage[num]);
                }
            }
            catch (ImGearException ex)
            {
                if (ex.ErrorCode == ImGearErrorCodes.ART_NONAME_GROUP)
                {
                    throw;
                }
                flag = true;
            }
            catch (Exception)
            {
                flag = true;
            }
            if (flag)
            {
                try
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTPageXML));
                    stream.Position = position;
                    ImGearARTPageXML obj = (ImGearARTPageXML)xmlSerializer.Deserialize(stream);
                    result = new ArtPageConverter().ImportPage(obj);
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the pageIndex-th element named ResourceStrings.qD(), counting from 0. Left and
        /// Right get its line and '&lt;' column. Top and Bottom get the start of the next such
        /// element or the closing ResourceStrings.qd() tag. For that end tag the column is
        /// LinePosition - 2, because the reported position follows "&lt;/". When no end is seen,
        /// Top stays 0 and dev gets the stream position. The result is null if the page isn't found
        /// or the XML can't be read.
        /// </summary>
        private static PixelRegion FindPageRegion(Stream stream, int pageIndex)
        {
            long position = stream.Position;
            PixelRegion p = null;
            int num = 0;
            try
            {
                XmlTextReader xmlReader = new XmlTextReader(stream);
                // With no resolver, the reader does not fetch external resources while scanning.
                xmlReader.XmlResolver = null;
                IXmlLineInfo xmlLineInfo = xmlReader;
                bool skipped = false;
                // Skip() already moves to the next node, so Read() is not called after it.
                // Otherwise the node following each skipped page would be missed.
                while (skipped || xmlReader.Read())
                {
                    skipped = false;
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if (xmlReader.Name == ResourceStrings.qD())
                        {
                            if (num == pageIndex)
                            {
                                p = new PixelRegion();
                                p.Left = xmlLineInfo.LineNumber;
                                p.Right = xmlLineInfo.LinePosition - 1;
                            }
                            else if (num == pageIndex + 1)
                            {
                                p.Top = xmlLineInfo.LineNumber;
                                p.Bottom = xmlLineInfo.LinePosition - 1;
                                break;
                            }
                            xmlReader.Skip();
                            skipped = true;
                            num++;
                        }
                    }
                    else if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == ResourceStrings.qd() && p != null)
                    {
                        p.Top = xmlLineInfo.LineNumber;
                        p.Bottom = xmlLineInfo.LinePosition - 2;
                        break;
                    }
                }
                if (p != null && p.Top == 0)
                {
                    p.dev = stream.Position;
                }
            }
            catch (Exception)
            {
                p = null;
            }
            stream.Position = position;
            return p;
        }

        /// <summary>
        /// One scan gathers the regions SavePage needs. Primary runs from the first page's start to
        /// the second page's start. Tertiary holds the pageIndex-th page's start and its end: the
        /// next page's start, or the closing tag if it is the last page. Secondary holds the last
        /// page's start in Left/Right, with LinePosition not reduced, and the closing tag in
        /// Top/Bottom. Tertiary stays null when no page has that index, and the result is null on
        /// any read error.
        /// </summary>
        private RegionSet FindPageRegions(Stream stream, int pageIndex)
        {
            RegionSet p = new RegionSet();
            long position = stream.Position;
            int num = 0;
            try
            {
                XmlTextReader xmlTextReader = new XmlTextReader(stream);
                xmlTextReader.XmlResolver = null;
                IXmlLineInfo xmlLineInfo = xmlTextReader;
                PixelRegion p2 = new PixelRegion();
                bool skipped = false;
                while (skipped || xmlTextReader.Read())
                {
                    skipped = false;
                    if (xmlTextReader.NodeType == XmlNodeType.Element)
                    {
                        if (xmlTextReader.Name == ResourceStrings.qD())
                        {
                            if (p.Primary == null)
                            {
                                p.Primary = new PixelRegion();
                                p.Primary.Left = xmlLineInfo.LineNumber;
                                p.Primary.Right = xmlLineInfo.LinePosition - 1;
                            }
                            if (num == 1)
                            {
                                p.Primary.Top = xmlLineInfo.LineNumber;
                                p.Primary.Bottom = xmlLineInfo.LinePosition - 2;
                            }
                            if (num == pageIndex)
                            {
                                p.Tertiary = new PixelRegion();
                                p.Tertiary.Left = xmlLineInfo.LineNumber;
                                p.Tertiary.Right = xmlLineInfo.LinePosition - 1;
                            }
                            if (num == pageIndex + 1)
                            {
                                p.Tertiary.Top = xmlLineInfo.LineNumber;
                                p.Tertiary.Bottom = xmlLineInfo.LinePosition - 1;
                            }
                            p2.Left = xmlLineInfo.LineNumber;
                            p2.Right = xmlLineInfo.LinePosition;
                            xmlTextReader.Skip();
                            skipped = true;
                            num++;
                        }
                    }
                    else if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name == ResourceStrings.qd())
                    {
                        if (p2 != null)
                        {
                            p2.Top = xmlLineInfo.LineNumber;
                            p2.Bottom = xmlLineInfo.LinePosition - 2;
                        }
                        // The closing tag ends the target page only when the target is the last
                        // page, meaning its start was recorded and no following page set its end.
                        // The scan stops at the closing tag either way.
                        if (p.Tertiary == null || p.Tertiary.Top != 0 || num != pageIndex + 1)
                        {
                            break;
                        }
                        p.Tertiary.Top = xmlLineInfo.LineNumber;
                        p.Tertiary.Bottom = xmlLineInfo.LinePosition - 2;
                        break;
                    }
                }
                // When no closing tag was read, Secondary.Top stays 0 and dev records where the
                // stream stopped.
                if (p2 != null && p2.Top == 0)
                {
                    p2.dev = stream.Position;
                }
                p.Secondary = p2;
            }
            catch (Exception)
            {
                p = null;
            }
            stream.Position = position;
            return p;
        }
    }
}
