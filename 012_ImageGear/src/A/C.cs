/*
 * Reads and writes ART annotation pages as XML text in which `<ARTDocument>` holds a sequence of
 * `<ARTPage>` elements. The two indexer readers scan the stream with an `XmlTextReader` and record
 * where pages begin and end as 1-based line and column pairs, then put the stream back where it
 * was. `LoadPage` cuts one page's text out by those coordinates, wraps it in a new document and
 * deserializes it. `SavePage` splices a freshly serialized page into the existing text before
 * writing the whole result back. The `F` helper converts between ART pages or marks and the
 * XML-serializable classes.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using ImageGear.ART.XML;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Core;
using ImageGear.ART;

namespace A
{
    /// <summary>
    /// Marks a text span as line/column pairs counted from the stream position where scanning
    /// began. A column is the character of a tag's `&lt;`, so it is one past the count of
    /// characters kept before it.
    /// </summary>
    internal class PageIndexer
    {
        public int StartLine;
        public int EndLine;
        public int EndColumn;
        public int StartColumn;
        /// <summary>
        /// `-1` means unset. It is set to the stream position only when scanning finds no end line.
        /// </summary>
        public long EndPosition;

        public PageIndexer()
        {
            this.StartLine = 0;
            this.EndLine = 0;
            this.EndColumn = 0;
            this.StartColumn = 0;
            this.EndPosition = -1;
        }
    }
    /// <summary>
    /// Spans found in one scan: the first page, the page at the requested index, and the last page.
    /// Fields that stay null mean no such page was seen.
    /// </summary>
    internal class PageIndexers
    {
        public PageIndexer FirstPage;
        public PageIndexer LastPage;
        public PageIndexer IndexedPage;
        public PageIndexer Additional;

        public PageIndexers()
        {
            this.FirstPage = null;
            this.LastPage = null;
            this.IndexedPage = null;
            this.Additional = null;
        }
    }
    internal class ArtXmlStorage
    {
        /// <summary>
        /// These texts also appear as literals in `LoadPage`, `SavePage` and the indexer readers,
        /// which do not refer to these constants.
        /// </summary>
        public const string XmlHeader = "<?xml version=\"1.0\"?>\n";
        public const string PageTag = "ARTPage";
        public const string DocumentTag = "ARTDocument";
        public const string DocumentStartTag = "<ARTDocument xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://tempuri.org/ARTXMLStorage.xsd\">\n";
        public const string DocumentEndTag = "</ARTDocument>";

        /// <summary>
        /// Passed to the `F` loader in `LoadDocumentXML` so load events raised while pages are
        /// built reach whoever holds this object.
        /// </summary>
        private ImGearARTLoadEvents loadEvents = new ImGearARTLoadEvents();
        public ArtXmlStorage()
        {

        }
        public ImGearARTLoadEvents LoadEvents
        {
            get
            {
                return this.loadEvents;
            }
            set
            {
                this.loadEvents = value;
            }
        }
        /// <summary>
        /// Returns page `nIndex` of the document starting at the stream's current position, or null
        /// if the page is not found or cannot be parsed. The stream position is restored in every
        /// non-throwing case.
        /// </summary>
        public ImGearARTPage LoadPage(System.IO.Stream f, int nIndex)
        {
            ImGearARTPage page = null;

            long currentpos = f.Position;
            // `ReadIndexer` returns with the stream back at `currentpos`, so the reader below
            // counts lines from the same origin the XML reader used.
            PageIndexer artxmlpage_indexer = ReadIndexer(f, nIndex);
            if (artxmlpage_indexer != null)
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(f);

                int iLine = 0;
                string sData;

                // Leaves `sData` holding the line on which the page's start tag sits.
                while ((sData = reader.ReadLine()) != null)
                {
                    iLine++;
                    if (iLine >= artxmlpage_indexer.StartLine)
                    {
                        break;
                    }
                }
                string xml_document = "";
                if (sData != null)
                {
                    // The start column is 1-based at the `<`, so removing `StartColumn - 1`
                    // characters keeps the tag. Example: for "  <ARTPage>" the column is 3, and
                    // two spaces are removed.
                    if (artxmlpage_indexer.StartColumn > 0)
                    {
                        sData = sData.Remove(0, artxmlpage_indexer.StartColumn - 1);
                    }
                    if (sData.Length > 0)
                    {
                        xml_document = sData + "\n";
                    }

                    while ((sData = reader.ReadLine()) != null)
                    {
                        iLine++;

                        // An end line of 0 means no end was recorded, so lines are copied to the
                        // end of the stream. Otherwise the end line is cut just before the `<` of
                        // the next page or of the closing document tag.
                        if (artxmlpage_indexer.EndLine > 0 && iLine >= artxmlpage_indexer.EndLine)
                        {
                            sData = sData.Remove(artxmlpage_indexer.EndColumn - 1, sData.Length - (artxmlpage_indexer.EndColumn - 1));
                            xml_document += sData;
                            break;
                        }
                        else
                        {
                            xml_document += sData + "\n";
                        }
                    }

                    //header
                    xml_document = "<?xml version=\"1.0\"?>\n<ARTDocument xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://tempuri.org/ARTXMLStorage.xsd\">\n" + xml_document + "</ARTDocument>";

                    // UTF-8 encoding matches the encoding the parser assumes for this declaration.
                    byte[] byte_document = System.Text.Encoding.UTF8.GetBytes(xml_document);
                    if (byte_document != null)
                    {
                        System.IO.MemoryStream mem_stream_document = new System.IO.MemoryStream(byte_document, false);
                        page = LoadDocumentXML(mem_stream_document, 0);
                    }
                }
            }
            // The stream reader may have read ahead, so the position is set back explicitly.
            f.Position = currentpos;
            if (page != null)
            {
                // A page just loaded is reported as having no unsaved mark changes.
                page.MarksChanged = false;
            }
            return page;
        }
        /// <summary>
        /// Expects a bare serialized page at the stream position, with no `&lt;ARTDocument&gt;`
        /// around it.
        /// </summary>
        public static ImGearARTPage LoadPageXML(System.IO.Stream f, int nIndex)
        {
            XmlSerializer oPageSerializer = new XmlSerializer(typeof(ImGearARTPageXML));
            ImGearARTPageXML pageXML = (ImGearARTPageXML)oPageSerializer.Deserialize(f);

            return (new F()).CreateARTPageBase(pageXML);
        }
        /// <summary>
        /// Deserializes a single mark object and returns only the mark that `F` builds from it.
        /// </summary>
        public ImGearARTMark LoadMark(System.IO.Stream f)
        {
            XmlSerializer oMarkSerializer = new XmlSerializer(typeof(ImGearARTMarkObjectXML));
            ImGearARTMarkObjectXML markXML = (ImGearARTMarkObjectXML)oMarkSerializer.Deserialize(f);

            ImGearARTMark mark = (new F()).CreateMarkObject(markXML).Mark;
            return mark;
        }
        /// <summary>
        /// Writes a page into the ART document at the stream's current position. If an access
        /// controller refuses export, nothing is written and no error is raised. `Overwrite`
        /// replaces everything from the current position on. The other modes keep the existing
        /// pages and splice the new one in text form.
        /// </summary>
        public void SavePage(ImGearARTPage page, System.IO.Stream stream, ImGearSavingModes savingMode, int pageIndex)
        {
            bool permission = true;
            if (page.AccessController != null)
            {
                if (!page.AccessController.IsAccessAllowed(ImGearARTAccessRights.Export))
                {
                    permission = false;
                }
            }
            if (permission)
            {
                if (savingMode == ImGearSavingModes.Overwrite)
                {
                    XmlSerializer oDocumentSerializer = new XmlSerializer(typeof(ImGearARTDocumentXML));
                    ImGearARTDocumentXML documentXML = F.CreateXMLDocument(page);

                    // Truncating first removes old bytes past the current position that a shorter
                    // new document would otherwise leave behind.
                    stream.SetLength(stream.Position);
                    oDocumentSerializer.Serialize(stream, documentXML);
                }
                else
                {
                    long current_pos = stream.Position;
                    PageIndexers indexers = ReadSavedDocumentIndexers(stream, pageIndex);
                    // Null means the existing content could not be scanned as XML, for example an
                    // empty stream. In that case a fresh document holding only this page is
                    // written instead.
                    if (indexers != null)
                    {
                        try
                        {
                            PageIndexer position_ARTPage = new PageIndexer();
                            PageIndexer position_ARTDocument = new PageIndexer();
                            ImGearSavingModes mode = savingMode;
                            // A page index past the last page leaves `IndexedPage` null, so
                            // `Replace` and `Insert` turn into `Append`.
                            if (indexers.IndexedPage == null && (mode == ImGearSavingModes.Replace || mode == ImGearSavingModes.Insert))
                            {
                                mode = ImGearSavingModes.Append;
                            }
                            switch (mode)
                            {
                                // Each mode sets two positions: where the copied head of the old
                                // text ends, and where copying of the old text resumes after the
                                // new page. Example with pages 0 to 2 and index 1: `Replace`
                                // resumes at page 2, skipping old page 1. `Insert` resumes at old
                                // page 1, keeping it after the new page.
                                case ImGearSavingModes.Replace:
                                    {
                                        position_ARTPage.StartLine = 1;
                                        position_ARTPage.StartColumn = 1;
                                        position_ARTPage.EndLine = indexers.IndexedPage.StartLine;
                                        position_ARTPage.EndColumn = indexers.IndexedPage.StartColumn;

                                        position_ARTDocument.StartLine = indexers.IndexedPage.EndLine;
                                        position_ARTDocument.StartColumn = indexers.IndexedPage.EndColumn;
                                        break;
                                    }
                                case ImGearSavingModes.Insert:
                                    {
                                        position_ARTPage.StartLine = 1;
                                        position_ARTPage.StartColumn = 1;
                                        position_ARTPage.EndLine = indexers.IndexedPage.StartLine;
                                        position_ARTPage.EndColumn = indexers.IndexedPage.StartColumn;

                                        position_ARTDocument.StartLine = indexers.IndexedPage.StartLine;
                                        position_ARTDocument.StartColumn = indexers.IndexedPage.StartColumn;
                                        break;
                                    }
                                // Head and tail meet at the `<` of the closing document tag, so
                                // the new page lands after every existing page.
                                case ImGearSavingModes.Append:
                                    {
                                        position_ARTPage.StartLine = 1;
                                        position_ARTPage.StartColumn = 1;
                                        position_ARTPage.EndLine = indexers.LastPage.EndLine;
                                        position_ARTPage.EndColumn = indexers.LastPage.EndColumn;

                                        position_ARTDocument.StartLine = indexers.LastPage.EndLine;
                                        position_ARTDocument.StartColumn = indexers.LastPage.EndColumn;
                                        break;
                                    }
                            }

                            System.IO.StreamReader reader = new System.IO.StreamReader(stream);

                            int iLine = 0;
                            string sData;
                            string sCurrentData = "";
                            string xml_document = "";
                            // Copies old text up to the cut point. `sCurrentData` keeps the whole
                            // cut line in case the tail resumes on that same line.
                            while ((sData = reader.ReadLine()) != null)
                            {
                                iLine++;
                                if (iLine >= position_ARTPage.EndLine)
                                {
                                    sCurrentData = sData;
                                    sData = sData.Remove(position_ARTPage.EndColumn - 1, sData.Length - (position_ARTPage.EndColumn - 1));
                                    xml_document += sData;
                                    break;
                                }
                                else
                                {
                                    xml_document += sData + "\n";
                                }
                            }

                            ///Save page as xml
                            System.IO.MemoryStream mem_stream_page = new System.IO.MemoryStream();
                            SavePageXML(page, mem_stream_page);

                            mem_stream_page.Position = 0;
                            System.IO.StreamReader page_reader = new System.IO.StreamReader(mem_stream_page);

                            // With default indented serializer output, these two reads drop the
                            // XML declaration and the root start tag with its namespace
                            // attributes. A bare `<ARTPage>` is written in their place.
                            sData = page_reader.ReadLine();
                            sData = page_reader.ReadLine();

                            bool is_empty_page = true;
                            string xml_page = "";
                            if (sData != null)
                            {
                                xml_page += "<" + "ARTPage" + ">" + "\n";
                                while ((sData = page_reader.ReadLine()) != null)
                                {
                                    xml_page += sData + "\n";
                                    is_empty_page = false;
                                }
                            }
                            // No lines after the root start tag means the page serialized as an
                            // empty element, so a self-closing `ARTPage` tag is used.
                            if (is_empty_page)
                            {
                                xml_page = "<" + "ARTPage" + " />" + "\n";
                            }

                            xml_document += xml_page;

                            // If the tail starts on a later line, lines are skipped up to it and
                            // the text before its start column is dropped. Otherwise the saved cut
                            // line is reused from the cut column on.
                            if (iLine < position_ARTDocument.StartLine)
                            {
                                while (iLine < position_ARTDocument.StartLine && (sData = reader.ReadLine()) != null)
                                {
                                    iLine++;
                                }
                                if (sData != null)
                                {
                                    sCurrentData = sData.Remove(0, position_ARTDocument.StartColumn - 1);
                                }
                            }
                            else
                            {
                                sCurrentData = sCurrentData.Remove(0, position_ARTPage.EndColumn - 1);
                            }
                            xml_document += sCurrentData + "\n";

                            while ((sData = reader.ReadLine()) != null)
                            {
                                iLine++;
                                xml_document += sData + "\n";
                            }

                            // The whole new document is built in memory before writing, so
                            // overwriting the stream from `current_pos` cannot clobber text that
                            // still has to be read.
                            byte[] byte_document = System.Text.Encoding.UTF8.GetBytes(xml_document);
                            if (byte_document != null)
                            {
                                stream.Position = current_pos;
                                stream.Write(byte_document, 0, byte_document.Length);
                            }

                            // Truncating after the write removes any leftover bytes when the new
                            // text is shorter than the old.
                            stream.SetLength(stream.Position);
                        }
                        catch (Exception e)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        stream.Position = current_pos;

                        XmlSerializer document_serializer = new XmlSerializer(typeof(ImGearARTDocumentXML));
                        ImGearARTDocumentXML marksdocument = F.CreateXMLDocument(page);

                        document_serializer.Serialize(stream, marksdocument);
                    }
                }
            }
        }
        public static void SavePageXML(ImGearARTPage page, System.IO.Stream f)
        {
            XmlSerializer page_serializer = new XmlSerializer(typeof(ImGearARTPageXML));
            ImGearARTPageXML pageXML = F.CreateXMLPage(page);

            page_serializer.Serialize(f, pageXML);
        }
        public void SaveMark(ImGearARTMark mark, System.IO.Stream f)
        {
            XmlSerializer oMarkSerializer = new XmlSerializer(typeof(ImGearARTMarkObjectXML));
            ImGearARTMarkObjectXML markXML = F.CreateXMLObject(mark);

            oMarkSerializer.Serialize(f, markXML);
        }
        /// <summary>
        /// Tries the text as a full document and takes page `nIndex`, or page 0 if the index is out
        /// of range. Any other failure falls back to reading it as a single page from the same
        /// position.
        /// </summary>
        private ImGearARTPage LoadDocumentXML(System.IO.Stream f, int nIndex)
        {
            ImGearARTPage page = null;
            bool bFailed = false;

            long pos = f.Position;
            try
            {
                XmlSerializer oDocumentSerializer = new XmlSerializer(typeof(ImGearARTDocumentXML));
                ImGearARTDocumentXML pageDocument = (ImGearARTDocumentXML)oDocumentSerializer.Deserialize(f);

                if (pageDocument != null && pageDocument.ARTPage.Length > 0)
                {
                    int index = 0;
                    if (pageDocument.ARTPage.Length > nIndex)
                    {
                        index = nIndex;
                    }
                    F loader = new F();
                    loader.LoadEvents = this.LoadEvents;
                    page = loader.CreateARTPageBase(pageDocument.ARTPage[index]);
                }
            }
            catch (ImGearException ex)
            {
                // A missing XML ART license is passed to the caller instead of triggering the
                // fallback parse.
                if (ex.ErrorCode == ImGearErrorCodes.XmlArtLicenseNotAvailable)
                {
                    throw;
                }
                bFailed = true;
            }
            catch (Exception ex1)
            {
                bFailed = true;
            }
            if (bFailed)
            {
                try
                {
                    XmlSerializer oPageSerializer = new XmlSerializer(typeof(ImGearARTPageXML));
                    // The first deserialize attempt moved the stream, so it is rewound before the
                    // second attempt.
                    f.Position = pos;
                    ImGearARTPageXML pageXML = (ImGearARTPageXML)oPageSerializer.Deserialize(f);

                    // If this fallback parse fails too, the exception is dropped and null is
                    // returned.
                    page = (new F()).CreateARTPageBase(pageXML);
                }
                catch (Exception ex2)
                {
                }
            }

            return page;
        }
        /// <summary>
        /// Finds where page `nIndex` starts and ends by counting `ARTPage` elements. It returns
        /// null if there are fewer pages or the XML is malformed, and restores the stream position
        /// either way. Entity and DTD references are not resolved because `XmlResolver` is null.
        /// </summary>
        private static PageIndexer ReadIndexer(System.IO.Stream f, int nIndex)
        {
            long pos = f.Position;

            PageIndexer artxmlpage_indexer = null;

            int pageCount = 0;

            try
            {
                XmlReader r = new XmlTextReader(f) { XmlResolver = null };
                IXmlLineInfo i = (IXmlLineInfo)r;
                bool skipped = false;
                // `Skip` already moves past the page's subtree onto the next node. The flag stops
                // `Read` from consuming that node, which could be the next `ARTPage`.
                while (skipped || r.Read())
                {
                    skipped = false;
                    if (r.NodeType == XmlNodeType.Element)
                    {
                        if (r.Name == "ARTPage")
                        {
                            if (pageCount == nIndex)
                            {
                                artxmlpage_indexer = new PageIndexer();
                                artxmlpage_indexer.StartLine = (int)(i.LineNumber);
                                // For an element, `LinePosition` points at the name after `<`, so
                                // subtracting 1 gives the column of the `<` itself.
                                artxmlpage_indexer.StartColumn = (int)(i.LinePosition - 1);
                            }
                            else if (pageCount == nIndex + 1)
                            {
                                //set position on start last tag
                                artxmlpage_indexer.EndLine = (int)(i.LineNumber);
                                artxmlpage_indexer.EndColumn = (int)(i.LinePosition - 1);
                                break;
                            }
                            r.Skip();
                            skipped = true;
                            pageCount++;
                        }
                    }
                    else if (r.NodeType == XmlNodeType.EndElement)
                    {
                        if (r.Name == "ARTDocument")
                        {
                            if (artxmlpage_indexer != null)
                            {
                                artxmlpage_indexer.EndLine = (int)(i.LineNumber);
                                // For an end tag the name follows `</`, so subtracting 2 lands on
                                // its `<`.
                                artxmlpage_indexer.EndColumn = (int)(i.LinePosition - 2);
                                break;
                            }
                        }
                    }
                }
                if (artxmlpage_indexer != null)
                {
                    if (artxmlpage_indexer.EndLine == 0)
                    {
                        artxmlpage_indexer.EndPosition = f.Position;
                    }
                }
            }
            catch (Exception ex)
            {
                artxmlpage_indexer = null;
            }
            f.Position = pos;
            return artxmlpage_indexer;
        }
        /// <summary>
        /// Like `ReadIndexer`, but it also records the first page and a last-page entry. The last
        /// page always exists, and its end is placed at the closing `&lt;/ARTDocument&gt;` tag.
        /// Null is returned when scanning throws, and the stream position is restored either way.
        /// </summary>
        private PageIndexers ReadSavedDocumentIndexers(System.IO.Stream f, int nIndex)
        {
            PageIndexers indexers = new PageIndexers();

            long pos = f.Position;

            int pageCount = 0;

            try
            {
                XmlTextReader r = new XmlTextReader(f) { XmlResolver = null };
                IXmlLineInfo i = r;

                // Updated on every page and closed at the document end tag. With no pages at all,
                // only its end is set, which is still enough for `Append`.
                PageIndexer lastPage = new PageIndexer();

                bool skipped = false;
                while (skipped || r.Read())
                {
                    skipped = false;
                    if (r.NodeType == XmlNodeType.Element)
                    {
                        if (r.Name == "ARTPage")
                        {
                            if (indexers.FirstPage == null)
                            {
                                indexers.FirstPage = new PageIndexer();
                                indexers.FirstPage.StartLine = (int)(i.LineNumber);
                                indexers.FirstPage.StartColumn = (int)(i.LinePosition - 1);
                            }
                            else
                            {
                                if (pageCount == 1)
                                {
                                    //set position on the end of previous page
                                    indexers.FirstPage.EndLine = (int)(i.LineNumber);
                                    indexers.FirstPage.EndColumn = (int)(i.LinePosition - 2);
                                }
                            }
                            //define nIndex page
                            if (pageCount == nIndex)
                            {
                                indexers.IndexedPage = new PageIndexer();
                                indexers.IndexedPage.StartLine = (int)(i.LineNumber);
                                indexers.IndexedPage.StartColumn = (int)(i.LinePosition - 1);
                            }
                            //define nIndex + 1 page
                            if (pageCount == nIndex + 1)
                            {
                                // The indexed page ends at the `<` of the following page. If it is
                                // the last page, the end-tag branch below sets its end instead.
                                indexers.IndexedPage.EndLine = (int)(i.LineNumber);
                                indexers.IndexedPage.EndColumn = (int)(i.LinePosition - 1);
                            }

                            lastPage.StartLine = (int)(i.LineNumber);
                            lastPage.StartColumn = (int)(i.LinePosition);

                            r.Skip();
                            skipped = true;
                            pageCount++;
                        }
                    }
                    else if (r.NodeType == XmlNodeType.EndElement)
                    {
                        if (r.Name == "ARTDocument")
                        {
                            if (lastPage != null)
                            {
                                //set position on the end document
                                lastPage.EndLine = (int)(i.LineNumber);
                                lastPage.EndColumn = (int)(i.LinePosition - 2);
                            }

                            if (indexers.IndexedPage != null)
                            {
                                if (indexers.IndexedPage.EndLine == 0 && pageCount == nIndex + 1)
                                {
                                    //set position on the end document
                                    indexers.IndexedPage.EndLine = (int)(i.LineNumber);
                                    indexers.IndexedPage.EndColumn = (int)(i.LinePosition - 2);
                                }
                            }
                            break;
                        }
                    }
                }
                // When no closing document tag was seen, the stream position after scanning is
                // recorded as a fallback end.
                if (lastPage != null)
                {
                    if (lastPage.EndLine == 0)
                    {
                        lastPage.EndPosition = f.Position;
                    }
                }
                indexers.LastPage = lastPage;
            }
            catch (Exception ex)
            {
                indexers = null;
            }
            f.Position = pos;
            return indexers;
        }
        private static void SaveMarksDocument(ImGearARTPage page, System.IO.Stream f)
        {
            XmlSerializer document_serializer = new XmlSerializer(typeof(ImGearARTDocumentXML));
            ImGearARTDocumentXML pageXML = F.CreateXMLDocument(page);

            document_serializer.Serialize(f, pageXML);
        }
    }
}
