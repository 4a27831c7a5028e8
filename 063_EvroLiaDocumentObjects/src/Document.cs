/*
 * Represents the root of a document tree: a document type, an ordered list of pages and an
 * optional logical root unit. Pages enter and leave through the add, insert and remove methods,
 * which keep each page's Parent pointing at this document and detach a page from its previous
 * parent first. A static constructor registers the page, block, line, word, character and proposal
 * types with XmlStore. The static read methods and WriteToXmlFile move the tree to and from XML
 * through XmlStore.
 */
using System.Collections.Generic;
using EvroLia.DocumentObjects.Generic;
using EvroLia.Serialization;
using EvroLia.Messaging;
using System.IO;

namespace EvroLia.DocumentObjects
{
    [XmlSerializableAttribute("Document")]
    public class Document: IDocumentObjectWithChildren
    {
        #region variables

        protected DocumentType _documentType;
        /// <summary>
        /// The order of this list is the page order seen through GetPage, GetPageIndex, Children
        /// and Pages.
        /// </summary>
        protected DocumentObjectList<Page> _pages = new DocumentObjectList<Page>();
        protected LogicalUnit _logicalRoot;

        #endregion

        #region constructors

        /// <summary>
        /// A static constructor runs once before the first use of Document, so these registrations
        /// happen before ReadFromXmlFile, ReadFromXmlStream or any instance member runs.
        /// </summary>
        static Document()
        {
            XmlStore.RegisterType(typeof(TextProperty));
            XmlStore.RegisterType(typeof(Page));
            XmlStore.RegisterType(typeof(TextBlock));
            XmlStore.RegisterType(typeof(PhotoBlock));
            XmlStore.RegisterType(typeof(LineDrawingBlock));
            XmlStore.RegisterType(typeof(TextLine));
            XmlStore.RegisterType(typeof(TextLineSegment));
            XmlStore.RegisterType(typeof(Word));
            XmlStore.RegisterType(typeof(Character));
            XmlStore.RegisterType(typeof(CharacterProposal));
        }

        public Document()
        {
        }

        public Document(DocumentType type)
        {
            _documentType = type;
        }

        #endregion

        #region public methods

        public override string ToString()
        {
           return string.Format("Document {0},  {1} pages", _documentType, _pages.Count);
        }

        /// <summary>
        /// Copies through each child's CloneData: the type is copied, the logical root is cloned
        /// only when present, and each cloned page is attached with AddChild so its Parent becomes
        /// the new document.
        /// </summary>
        public virtual IDocumentObject CloneData()
        {
            Document resultDoc = new Document();
            resultDoc._documentType = this._documentType;
            if (this._logicalRoot != null)
            {
                LogicalUnit clonedLogicalRoot = (LogicalUnit)(this._logicalRoot.CloneData());
                resultDoc.LogicalRoot = clonedLogicalRoot;
            }

            foreach (Page origPage in this.Children)
            {
                Page resultPage = (Page)(((Page)origPage).CloneData());
                resultDoc.AddChild(resultPage);
            }
            return resultDoc;
        }

        /// <summary>
        /// Returns a fixed 0; the document holds no confidence value of its own.
        /// </summary>
        public virtual int GetTotalConfidence()
        {
            return 0;
        }

        /// <summary>
        /// True when there are no pages or every page reports an empty final result; the loop stops
        /// at the first non-empty page.
        /// </summary>
        public bool FinalResultEmpty()
        {
            bool empty = false;

            if (_pages == null)
            {
                empty = true;
            }
            else if(_pages.Count == 0)
            {
                empty = true;
            }
            else
            {
                bool notEmpty = false;
                foreach (Page page in _pages)
                {
                    if (!page.FinalResultEmpty())
                    {
                        notEmpty = true;
                        break;
                    }
                }
                empty = !notEmpty;
            }
            return empty;
        }

        #endregion

        #region public properties

        public DocumentType TypeOfDocument
        {
            get
            {
                return _documentType;
            }
            set
            {
                _documentType = value;
            }
        }

        /// <summary>
        /// Hands out the internal list itself, so pages added or removed through it skip the Parent
        /// updates made by AddPage and RemovePage.
        /// </summary>
        public List<Page> Pages
        {
            get
            {
                return _pages;
            }
        }

        [XmlReferenceListAttribute]
        public LogicalUnit LogicalRoot
        {
            get
            {
                return _logicalRoot;
            }
            set
            {
                _logicalRoot = value;
            }
        }
        #endregion

        #region IDocumentObjectWithChildren implementation

        [XmlChildrenAttribute]
        public IEnumerable<IDocumentObject> Children
        {
            get { return _pages; }
        }

        /// <summary>
        /// returns the number of pages (=children) the document has
        /// </summary>
        public int GetNumberOfPages()
        {
            return _pages.Count;
        }

        public int GetNumberOfChildren()
        {
            return _pages.Count;
        }

        /// <summary>
        /// returns a specified page
        /// </summary>
        public Page GetPage(int i)
        {
            return _pages[i];
        }

        public IDocumentObject GetChild(int i)
        {
            return _pages[i];
        }

        /// <summary>
        /// returns index of a specified page
        /// </summary>
        public int GetPageIndex(Page pageCandidate)
        {
            if (pageCandidate == null)
            {
                return -1;
            }
            return _pages.IndexOf(pageCandidate);
        }

        public int GetChildIndex(IDocumentObject childCandidate)
        {
            Page candidateAsPage = childCandidate as Page;
            if (candidateAsPage == null)
            {
                return -1;
            }
            return _pages.IndexOf(candidateAsPage);
        }

        /// <summary>
        /// adds a page to the document
        /// </summary>
        public void AddPage(Page page)
        {
            if(page == null)
            {
                throw new Hint(HintType.invalidParameterNullRef); 
            }
            // Detaching first moves a page instead of sharing it between parents; a page already
            // in this document is removed and appended again, so it ends up last.
            if(page.Parent != null)
            {
                page.Parent.RemoveChild(page);
            }
            _pages.Add(page);
            page.Parent = this;
        }

        [XmlAddChildMethodAttribute]
        public virtual void AddChild(IDocumentObject child)
        {
            // Both a null argument and a non-Page child raise the same null-reference Hint, since
            // the as cast yields null for either.
            Page castedPage = child as Page;
            if (castedPage == null)
            {
                throw new Hint(HintType.invalidParameterNullRef); 
            }
            if (castedPage.Parent != null)
            {
                castedPage.Parent.RemoveChild(child);
            }
            _pages.Add(castedPage);
            castedPage.Parent = this;
        }

        /// <summary>
        /// inserts a page at a specified position in the document
        /// </summary>
        public void InsertPage(int i, Page page)
        {
            // Only positions of existing pages are accepted, so i equal to the page count throws
            // and AddPage must be used to append. The check uses the count before the page is
            // detached: for [P0, P1, P2], InsertPage(2, P0) removes P0 and then inserts at 2,
            // giving [P1, P2, P0].
            if (i < 0 || i >= _pages.Count)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            if (page.Parent != null)
            {
                page.Parent.RemoveChild(page);
            }
            _pages.Insert(i, page);
            page.Parent = this;
        }

        /// <summary>
        /// removes a page from the document if it is child
        /// </summary>
        public bool RemovePage(Page pageCandidate)
        {
            if (pageCandidate == null)
            {
                return false;
            }
            pageCandidate.Parent = null;
            return _pages.Remove(pageCandidate);
        }

        public bool RemoveChild(IDocumentObject childCandidate)
        {
            Page candidateAsPage = childCandidate as Page;
            if (candidateAsPage == null)
            {
                return false;
            }
            candidateAsPage.Parent = null;
            return _pages.Remove(candidateAsPage);
        }

        /// <summary>
        /// removes a page from the document at a specified position
        /// </summary>
        public void RemovePage(int i)
        {
            // An index outside the list throws from the indexer before anything changes.
            _pages[i].Parent = null;
            _pages.RemoveAt(i);
        }

        public void RemoveChild(int i)
        {
            _pages[i].Parent = null;
            _pages.RemoveAt(i);
        }

        /// <summary>
        /// False for any object that does not implement IDocumentObjectWithParent, null included;
        /// otherwise the result is its HasAncestor check against this document.
        /// </summary>
        public bool HasDescendant(IDocumentObject otherDocObj)
        {
            IDocumentObjectWithParent parentCandidate = otherDocObj as IDocumentObjectWithParent;
            return parentCandidate != null && parentCandidate.HasAncestor(this);
        }

        #endregion

        #region XML interaction

        /// <summary>
        /// A missing file throws FileNotFoundException; a file whose root object is not a Document
        /// yields null because of the as cast.
        /// </summary>
        public static Document ReadFromXmlFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                return XmlStore.FromFile(fileName, typeof(Document)) as Document;
            }
            else
            {
                throw new FileNotFoundException("File not found: ", fileName);
            }
        }

        /// <summary>
        /// No existence check here; as with the file variant, a result that is not a Document comes
        /// back as null.
        /// </summary>
        public static Document ReadFromXmlStream(Stream stream)
        {
            return XmlStore.FromStream(stream, typeof(Document)) as Document;
        }

        public void WriteToXmlFile(string fileName)
        {
            XmlStore.ToFile(fileName, this);
        }

        #endregion
    }
}
