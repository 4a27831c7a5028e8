using System;
using ImageGear.Core;
using ImageGear.Display;
using System.IO;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Provides data for the <see cref="ImGearPageOrganizerControl.Opened"/> event.
    /// </summary>
    public class FileOpenedEventArgs :
        EventArgs
    {
        /// <summary>
        /// The fields are written only through the private setters, so the event data cannot change
        /// once the constructor returns.
        /// </summary>
        private FileInfo _file;
        private int _pageNumber;
        private ImGearPage _page;
        private ImGearDocument _document;
        private ImGearAnnotationPage _artPage;

        /// <summary>
        /// Constructs a new FileOpenedEventArgs instance.
        /// </summary>
        public FileOpenedEventArgs(FileInfo file, int pageNumber, ImGearPage page, ImGearDocument document, ImGearAnnotationPage artPage)
        {
            // Arguments are stored as given without checks, so any of the objects may be null and
            // handlers should test before use.
            File = file;
            // PageNumber is stored as passed and uses the same numbering as
            // FileOpeningEventArgs.PageNumber, which defaults to 0.
            PageNumber = pageNumber;
            Page = page;
            Document = document;
            ARTPage = artPage;
        }

        /// <summary>
        /// Gets the file of the opened page.
        /// </summary>
        public FileInfo File
        {
            get { return _file; }
            private set { _file = value; }
        }

        /// <summary>
        /// Gets the opened page number.
        /// </summary>
        public int PageNumber
        {
            get { return _pageNumber; }
            private set { _pageNumber = value; }
        }

        /// <summary>
        /// Gets the opened image.
        /// </summary>
        public ImGearPage Page
        {
            get { return _page; }
            private set { _page = value; }
        }

        /// <summary>
        /// Gets the opened document.
        /// </summary>
        public ImGearDocument Document
        {
            get { return _document; }
            private set { _document = value; }
        }

        /// <summary>
        /// Gets the opened annotation page.
        /// </summary>
        public ImGearAnnotationPage ARTPage
        {
            get { return _artPage; }
            private set { _artPage = value; }
        }
    }
}
