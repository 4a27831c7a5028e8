using System;
using System.IO;

namespace ImageGear.Windows.Controls
{
    using ImageGear.Core;

    /// <summary>
    /// Provides data for the <see cref="ImGearPageOrganizerControl.Opening"/> event.
    /// </summary>
    public class FileOpeningEventArgs :
        EventArgs
    {
        /// <summary>
        /// A new instance asks for images to be opened into a new page display, without annotations
        /// or the whole document, starting at page 0.
        /// </summary>
        private FileInfo _file;
        private bool _cancel;
        private bool _openImages;
        private bool _openAnnotations;
        private int _pageNumber;
        private bool _createNewPageDisplayForImage;
        private bool _openDocument;

        /// <summary>
        /// Constructs a new FileOpeningEventArgs instance.
        /// </summary>
        public FileOpeningEventArgs(FileInfo file)
        {
            File = file;
            // Handlers set Cancel to true to stop the file from being opened.
            Cancel = false;
            OpenImages = true;
            OpenAnnotations = false;
            // 0 is the default first page. The value is not range-checked here.
            PageNumber = 0;
            CreateNewPageDisplayForImage = true;
            OpenDocument = false;
        }

        /// <summary>
        /// Gets the file being opened.
        /// </summary>
        public FileInfo File
        {
            get { return _file; }
            private set { _file = value; }
        }

        /// <summary>
        /// Gets or sets whether the file will be opened or not.
        /// </summary>
        public bool Cancel
        {
            get { return _cancel; }
            // The setter is public so that event handlers can change it before the open proceeds.
            set { _cancel = value; }
        }

        /// <summary>
        /// Gets or sets whether to open the images defined in the <see cref="File"/> file; otherwise, false.
        /// </summary>
        public bool OpenImages
        {
            get { return _openImages; }
            set { _openImages = value; }
        }

        /// <summary>
        /// Gets or sets whether to open the annotations defined in the <see cref="File"/> file; otherwise, false.
        /// </summary>
        public bool OpenAnnotations
        {
            get { return _openAnnotations; }
            set { _openAnnotations = value; }
        }

        /// <summary>
        /// Gets or sets the first page of <see cref="File"/> to open.
        /// </summary>
        public int PageNumber
        {
            get { return _pageNumber; }
            set { _pageNumber = value; }
        }

        /// <summary>
        /// Gets or sets whether to load the <see cref="File"/> as a new image, or add it
        /// to the Organizer pages.
        /// </summary>
        public bool CreateNewPageDisplayForImage
        {
            get { return _createNewPageDisplayForImage; }
            set { _createNewPageDisplayForImage = value; }
        }

        /// <summary>
        /// Gets or sets whether the organizer should also load the entire 
        /// <see cref="ImGearDocument"/> of <see cref="File"/> or not.
        /// </summary>
        public bool OpenDocument
        {
            get { return _openDocument; }
            set { _openDocument = value; }
        }
    }
}
