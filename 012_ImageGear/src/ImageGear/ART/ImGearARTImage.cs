/*
 * Implements an image annotation mark that keeps its bounds, display settings, border and image
 * source in an ImGearARTImageXML record, and draws a loaded ImGearPage through a page display
 * object. One constructor reads such a record and tries its in-memory byte array, then its
 * multi-part paged buffer, then its file name. Another reads a mark-info record whose drawings
 * carry orientation, fit and alignment codes, an embedded page or a file name. Property setters
 * check access rights, write into the record, usually flag the change tracker found in
 * Mark.InternalData, raise a property-changed event, and push display settings into the page
 * display once it exists. ResetState serializes the page back into the record when no file name is
 * set, and WriteToXml encodes orientation, aspect ratio, fit and alignment into integer attributes
 * that the mark-info constructor decodes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.ComponentModel;

// Core namespace
using ImageGear.Core;

// Display Namespace
using ImageGear.Display;

// Vector Namespace
using ImageGear.Vector;

// Formats Namespace
using ImageGear.Formats;
    
namespace ImageGear.ART
{
	/// <summary> This class is a ImGearARTImage Annotation object. </summary>
	public class ImGearARTImage : ImGearARTMark
	{
        /// <summary>
        /// Null until a non-null page is first assigned. Page reads through it, the display-setting
        /// setters push their values into it when it exists, and Draw lays it out and renders it.
        /// The second Draw overload passes it by reference, so the renderer may assign a different
        /// display.
        /// </summary>
        private IImGearPageDisplay m_pageDisplay = null;
        
        // Creates the instance of ImGearImageXML class
        private XML.ImGearARTImageXML m_artXML = A.F.CreateXMLimage();

        #region Constructors
        ///////////////////////////////////////////////////////////////////////
        // Constructors
        ///////////////////////////////////////////////////////////////////////

        /// <summary> Constructor (internal) </summary>
        /// <param name="artXML"> ART XML class, see ImGearARTImageXML </param>
        internal ImGearARTImage(XML.ImGearARTImageXML artXML) : base(ImGearARTMarkType.IMAGE)
        {
            // The record created by the field initializer is replaced by the given one before
            // GetStreams reads its Data and PagedData, so the streams come from the deserialized
            // record.
            m_artXML = artXML;
            // Slot 0 holds the raw byte array and slot 1 the paged data, and either may be null.
            // The loop tries them in that order and stops at the first one that yields a page.
            Stream[] dataDeserializationStreams = GetStreams();
            // Try to load the image from a byte array
            // There's a sharing priality in the storing data format:
            // 1.存储数据  data
            // 2. Store page data;
            // 3. Store filename
            for (int i = 0; i < dataDeserializationStreams.Length; i++)
            {
                if (dataDeserializationStreams[i] != null)
                {
                    try
                    {
                        // When the vector annotations filter is registered, its AspectRatio
                        // control parameter is set from the record before loading, so a vector
                        // page is read with the stored ratio; the parameter is reset to 1 after a
                        // load that does not throw.
                        if (ImGearFileFormats.Filters.Contains(ImGearFormats.VECTOR_ANNOTATIONS))
                        {
                            IImGearFormat filter = ImGearFileFormats.Filters.Get(ImGearFormats.VECTOR_ANNOTATIONS);
                            ImGearControlParameter parameter = filter.Parameters.GetByName("AspectRatio");
                            // The record holds a double, narrowed to float here; the same float is
                            // passed to every SetView_Matrix call below.
                            float vectorAspectRatio = (float)m_artXML.AspectRatio;
                            parameter.Value = vectorAspectRatio;
                            // set keepAspectRatio 
                            Page = ImGearFileFormats.LoadPage(dataDeserializationStreams[i], 0);
                            // Only vector pages get views built or recolored from the mark's user
                            // data; any other page goes straight to the aspect-ratio reset.
                            if (Page is ImGearVectorPage)
                            {
                                ImGearVectorData vector = (Page as ImGearVectPage).VectorData;
                                // The graphics type is switched to WINAPI before any view is added
                                // or recolored from the user data.
                                vector.GraphicsType = ImGearVectGraphics.WINAPI;

                                //find user-data
                                if (m_artXML.Mark.UserData != null)
                                {
                                    // User data is a semicolon-separated list of view records,
                                    // each a comma-separated field list parsed by SetView_Matrix.
                                    // For example "a;;b" gives three entries: the empty middle one
                                    // is skipped but still uses up index 1, so b is handled with
                                    // index 2, which SetView_Matrix uses when it recolors an
                                    // existing view.
                                    string[] saArr = m_artXML.Mark.UserData.Split(new char[] { ';' });
                                    for (int nIndex = 0; nIndex < saArr.Length; nIndex++)
                                    {
                                        if (saArr[nIndex] != "")
                                        {
                                            SetView_Matrix(vector, saArr[nIndex], vectorAspectRatio, nIndex);
                                        }
                                    }
                                }
                                //clear
                                m_artXML.Mark.UserData = "";
                            }
                            // After a load through the filter, the record's ratio and the filter
                            // parameter are both reset to 1, so the AspectRatio property assigned
                            // after the loop reads 1 rather than the stored value. This happens
                            // whether or not a vector page resulted, and is skipped when LoadPage
                            // throws.
                            m_artXML.AspectRatio = 1;
                            parameter.Value = (float)m_artXML.AspectRatio;
                        }
                        else
                        {
                            // Without the vector filter the stream is loaded as it is, with no
                            // aspect-ratio parameter and no view handling.
                            Page = ImGearFileFormats.LoadPage(dataDeserializationStreams[i], 0);
                        }
                        // A loaded page ends the loop, so the paged data is not read when the raw
                        // data already produced a page.
                        if (Page != null)
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // A stream that fails to load raises a warning with the exception text
                        // formatted into it, instead of throwing, and the loop moves on to the
                        // next stream.
                        ImGearWarning.Raise(ImGearErrorCodes.ART_FORMAT_DOES_NOT_MATCH_ITS_ID, string.Format(ARTRes.strWARNING_WRONG_ART_STREAM_AT_DESERIALIZATION, e));
                    }
                }
            }
			// 
			if ( Page==null )
			{
				// The file name is used only when neither stream gave a page. The record already
				// holds this name, so the setter sees no change and raises no event. It still
				// clears the record's Data and, as Page is null, opens and loads the file, keeping
				// the name if loading fails.
				if ( m_artXML.FileName!=null )
				{
					FileName = m_artXML.FileName;
				}
			}

            // Each value is read from the same record the setter writes to, so the setters find it
            // unchanged and only run their access check. A page display created by an earlier Page
            // assignment already received these settings from SetPageDisplayProperties.
            Orientation = (ImGearOrientationModes)m_artXML.Orientation;
            FitMode = (ImGearFitModes)m_artXML.FitMode;
            AlignmentH = (ImGearAlignmentHModes)m_artXML.AlignmentH;
            AlignmentV = (ImGearAlignmentVModes)m_artXML.AlignmentV;
            AspectRatio = m_artXML.AspectRatio;

            if (Page != null)
            {
                // Apply Transparent Color
                if (m_artXML.TransparentColor != null)
                {
                    // SavePage stores the page's transparent display color in the record, and it
                    // is reapplied here as a new transparency, but only onto a page that actually
                    // loaded.
                    Page.Transparency = new ImGearTransparency(m_artXML.TransparentColor.Red, m_artXML.TransparentColor.Green, m_artXML.TransparentColor.Blue);
                }
            }
            // close all
            for (int i = 0; i < dataDeserializationStreams.Length; i++)
            {
                // Every non-null stream is closed once loading is over, whether it produced the
                // page, was skipped or threw.
                if ( dataDeserializationStreams[i]!=null )
                {
                    // close/release resources
                    dataDeserializationStreams[i].Close();
                }
            }
        }

        /// <summary>
        /// Builds the mark from a mark-info record. Bounds are copied, each drawing is examined for
        /// orientation settings, embedded page data or a file name, and the display settings are
        /// applied at the end. With loadImage true only image-data drawings are taken; with it
        /// false only image-name drawings are.
        /// </summary>
        internal ImGearARTImage(ImGearARTMarkInfo imageXml, bool loadImage)
            : base(ImGearARTMarkType.IMAGE)
        {
			// This constructor keeps the record created by the field initializer and fills its
			// bounds from the mark info.
			m_artXML.Bounds = A.F.CreateXMLRect(imageXml.Bounds);

            // Parse data
            ImGearOrientationModes orientation = ImGearOrientationModes.TOP_LEFT;
            // These are the defaults used when no orientation drawing is present: aspect ratio 1,
            // fit to device, centered both ways.
            double aspectRatio = 1; 
            ImGearFitModes fitMode = ImGearFitModes.FIT_TO_DEVICE;
            ImGearAlignmentHModes alignH = ImGearAlignmentHModes.CENTER;
            ImGearAlignmentVModes alignV = ImGearAlignmentVModes.CENTER;

            // When several drawings of one kind appear, the last one wins, because each assignment
            // overwrites the previous local value, page or file name.
            foreach (IART.ARTDrawing drawing in imageXml.Drawings)
            {
                if (drawing.Object is IART.ARTImageOrientation)
                {
                    // Orientation
                    IART.ARTImageOrientation orientationCfg = (IART.ARTImageOrientation)drawing.Object;
                    // Codes 1 to 8 map to the orientation modes in the same order WriteToXml uses
                    // to encode them. Any other code leaves the orientation as it was.
                    switch (orientationCfg.ImageOrientation)
                    {
                        case 1:
                            orientation = ImGearOrientationModes.TOP_LEFT;
                            break;
                        case 2:
                            orientation = ImGearOrientationModes.RIGHT_TOP;
                            break;
                        case 3:
                            orientation = ImGearOrientationModes.BOTTOM_RIGHT;
                            break;
                        case 4:
                            orientation = ImGearOrientationModes.LEFT_BOTTOM;
                            break;
                        case 5:
                            orientation = ImGearOrientationModes.TOP_RIGHT;
                            break;
                        case 6:
                            orientation = ImGearOrientationModes.RIGHT_BOTTOM;
                            break;
                        case 7:
                            orientation = ImGearOrientationModes.BOTTOM_LEFT;
                            break;
                        case 8:
                            orientation = ImGearOrientationModes.LEFT_TOP;
                            break;
                    }

                    // Attribute 2 stores the aspect ratio scaled by 100000. For example 150000
                    // gives 1.5, while zero or a negative value keeps the default of 1.
                    if (orientationCfg.Attributes[2] > 0)
                    {
                        aspectRatio = orientationCfg.Attributes[2] / 100000.0;
                    }

                    // Attribute 0 is cast directly to the fit mode with no range check.
                    fitMode = (ImGearFitModes)orientationCfg.Attributes[0];
                    // Attribute 1 packs both alignments: the low four bits are the vertical mode
                    // and the next four the horizontal one, so 0x21 yields vertical 0x01 and
                    // horizontal 0x20. WriteToXml builds it by adding the two enum values, so the
                    // split matches only while those values stay within their own four bits.
                    alignV = (ImGearAlignmentVModes)(orientationCfg.Attributes[1] & 0x0F);
                    alignH = (ImGearAlignmentHModes)(orientationCfg.Attributes[1] & 0xF0);
                }

                else if (drawing.Object is IART.ARTImageData && loadImage)
                {
                    IART.ARTImageData dataXml = (IART.ARTImageData)drawing.Object;

                    // The drawing's page object is cast to ImGearPage and assigned through Page,
                    // which creates or updates the page display. A null page is ignored by the
                    // setter.
                    Page = (ImGearPage)dataXml.Page;
                }

                else if (drawing.Object is IART.ARTImageName && !loadImage)
                {
                    IART.ARTImageName nameXml = (IART.ARTImageName)drawing.Object;
                    // The name is written directly into the record rather than through FileName,
                    // so no file is opened and no event is raised here.
                    m_artXML.FileName = nameXml.Name;
                }
            }

            //load image
            if (loadImage)
            {
                // After the drawings, the record's raw data and then its paged data are tried in
                // order. A page loaded from either replaces one taken from an image-data drawing,
                // and a failure only raises a warning.
                foreach (Stream dataDeserializationStream in GetStreams())
                {
                    if (dataDeserializationStream != null)
                    {
                        try
                        {
                            Page = ImGearFileFormats.LoadPage(dataDeserializationStream, 0);
                            if (Page != null)
                                break;
                        }
                        catch (Exception e)
                        {
                            ImGearWarning.Raise(ImGearErrorCodes.ART_FORMAT_DOES_NOT_MATCH_ITS_ID, string.Format(ARTRes.strWARNING_WRONG_ART_STREAM_AT_DESERIALIZATION, e));
                        }
                    }
                }
            }
            // Here the parsed values can differ from what the fresh record holds. When they do,
            // the setters update the record, flag the tracker if present, raise events and push
            // the value to an existing page display.
            Orientation = orientation;
            FitMode = fitMode;
            AlignmentH = alignH;
            AlignmentV = alignV;
            AspectRatio = aspectRatio;
        }

        /// <summary> Constructor </summary>
        /// <param name="rect"> Bounding rectangle. </param>
        public ImGearARTImage( IImGearRectangle rect ) : base(ImGearARTMarkType.IMAGE)
		{
			// Only the bounds are set. The mark has no page, and Draw paints the not-found
			// placeholder, until Page or FileName is assigned.
			m_artXML.Bounds = A.F.CreateXMLRect(rect);
		}
        /// <summary> Constructor </summary>
        /// <param name="rect"> Bounding rectangle. </param>
        /// <param name="fileName"> The image file name. </param>
        public ImGearARTImage( IImGearRectangle rect, string fileName ) : base(ImGearARTMarkType.IMAGE)
		{
			// Assigning FileName tries to load the file at once. If it cannot be opened or read,
			// the name is kept and the mark stays without a page.
			m_artXML.Bounds = A.F.CreateXMLRect(rect);
			FileName = fileName;
		}
        /// <summary> Constructor </summary>
        /// <param name="rect"> Bounding rectangle. </param>
        /// <param name="page"> The image page. </param>
        public ImGearARTImage( IImGearRectangle rect, ImGearPage page ) : base(ImGearARTMarkType.IMAGE)
		{
			m_artXML.Bounds = A.F.CreateXMLRect(rect);
			// A null page is ignored by the setter, leaving the mark without a page display.
			Page = page;
		}
		#endregion


		#region Properties
		///////////////////////////////////////////////////////////////////////
		// Properties
		///////////////////////////////////////////////////////////////////////

		/// <summary> The selection outline type of the image annotation. Read only property, returns <see cref="ImGearARTSelectionType.Rectangle">Rectangle</see>  </summary>
		public override ImGearARTSelectionType SelectionType
		{
			// The selection outline is a rectangle whatever the orientation or content.
			get
			{
	            CheckAccess(ImGearARTAccessRights.View);
				return ImGearARTSelectionType.Rectangle;
			}
		}

		/// <summary> X coordinate of the upper left corner of the annotation. </summary>
        public int X
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_artXML.Bounds.X;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Move);
                // Assigning the current value returns early, so a no-op assignment produces no
                // tracker flag and no event.
                if (m_artXML.Bounds.X != value)
                {
                    int oldValue = X;
                    m_artXML.Bounds.X = value;
                    // The change tracker is optional: it is found only when Mark.InternalData
                    // implements A.IImageMarkChangeTracker. X and Y set its position flag.
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        data.IsPositionChanged = true;
                    }
                    // The event carries both values, and oldValue was read before the record was
                    // written.
                    this.OnPropertyChanged("X", oldValue, value);
                }
            }
        }

		/// <summary> Y coordinate of the upper left corner of the annotation. </summary>
        public int Y
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_artXML.Bounds.Y;
            }
            set
            {
                // Moving needs the Move right, while Width and Height need Resize, so a mark may
                // be movable without being resizable.
                CheckAccess(ImGearARTAccessRights.Move);
                if (m_artXML.Bounds.Y != value)
                {
                    int oldValue = Y;
                    m_artXML.Bounds.Y = value;
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        data.IsPositionChanged = true;
                    }
                    this.OnPropertyChanged("Y", oldValue, value);
                }
            }
        }

		/// <summary> Width of the bounding rectangle. </summary>
        public int Width
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_artXML.Bounds.Width;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Resize);
                if (m_artXML.Bounds.Width != value)
                {
                    int oldValue = Width;
                    m_artXML.Bounds.Width = value;
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        // Size changes set a flag of their own, separate from the position flag
                        // that X and Y set.
                        data.IsSizeChanged = true;
                    }
                    this.OnPropertyChanged("Width", oldValue, value);
                }
            }
        }

		/// <summary> Height of the bounding rectangle. </summary>
        public int Height
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_artXML.Bounds.Height;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Resize);
                if (m_artXML.Bounds.Height != value)
                {
                    int oldValue = Height;
                    m_artXML.Bounds.Height = value;
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        data.IsSizeChanged = true;
                    }
                    this.OnPropertyChanged("Height", oldValue, value);
                }
            }
        }

        //Visible
        /// <summary> Defines whether the annotation is visible or not. </summary>
        /// <remarks> For better runt-time performance it is recommended to 
		/// change visibility only for unlocked annotations. </remarks>
        public override bool Visible
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_artXML.Mark.Visible;
            }
            set
            {
                // Showing or hiding needs the Edit right, not Move or Resize.
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_artXML.Mark.Visible != value)
                {
                    bool oldValue = Visible;
                    m_artXML.Mark.Visible = value;
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        data.IsVisibilityChanged = true;
                    }
                    this.OnPropertyChanged("Visible", oldValue, value);
                }
            }
        }

		/// <summary> Type of this annotation: ImGearARTMarkType.IMAGE. </summary>
        public override ImGearARTMarkType Type
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // Returns whatever integer the record holds, as written by VersionInitialize, cast
                // to the mark type.
                return (ImGearARTMarkType)m_artXML.Mark.Type;
            }
        }

		/// <summary> Bounding rectangle of the image annotation. </summary>
		public override ImGearRectangle Bounds 
		{ 
			get
			{
	            CheckAccess(ImGearARTAccessRights.View);
				// A new rectangle is built from the record's four integers on each call, so
				// changing the returned object does not move the mark.
				return new ImGearRectangle( m_artXML.Bounds.X, m_artXML.Bounds.Y, m_artXML.Bounds.Width, m_artXML.Bounds.Height );
			}
		}

		/// <summary> Image page object. </summary>
        public ImGearPage Page
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // The page is held only by the page display, so there is no page until the first
                // non-null assignment creates one.
                if (m_pageDisplay == null)
                {
                    return null;
                }
                return (m_pageDisplay.Page);
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                // Null is ignored rather than clearing the page, so once a page is set it can be
                // replaced but not removed through this property.
                if (value == null)
                    return;

                // The first assignment builds the display and copies the stored settings into it.
                // It raises an event without old or new values and, unlike a later replacement,
                // does not set the content flag.
                if (m_pageDisplay == null)
                {
                    m_pageDisplay = new ImGearPageDisplay(value);
                    SetPageDisplayProperties();
                    this.OnPropertyChanged("Page");
                    return;
                }

                // Assigning the same page object does nothing. A different one is swapped into the
                // existing display, the settings are pushed again and the content flag is set.
                if (m_pageDisplay.Page != value)
                {
                    m_pageDisplay.Page = value;
                    SetPageDisplayProperties();

                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        data.IsContentChanged = true;
                    }
                    this.OnPropertyChanged("Page");
                }
            }
        }

		/// <summary> Related image file name.  </summary>
        /// <remarks> The file name of this annotation object on the disk. 
		/// Set to an empty string to clear it. </remarks>
        public string FileName
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_artXML.FileName;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                // Null clears only the name and leaves Data, PagedData and the loaded page alone.
                // An event is raised only if a name had been set.
                if (value == null)
                {
                    if (m_artXML.FileName != null)
                    {
                        string oldValue = FileName;
                        m_artXML.FileName = null;
                        this.OnPropertyChanged("FileName", oldValue, value);
                    }
                    return;
                }
                else
                {
                    // Any non-null value, even the current name, first clears the embedded Data,
                    // so the file becomes the image source; PagedData is left as it is.
                    string oldValue = FileName;
                    bool fileNameChanged = (oldValue != value);

                    // Clear existing data
                    m_artXML.Data = null;

                    // Set new value
                    m_artXML.FileName = value;
                    // The file is read only for a non-empty name that differs from the old one, or
                    // when no page is loaded yet. An empty string just clears Data and keeps the
                    // current page.
                    if (value != string.Empty &&
                        (fileNameChanged || (Page == null)))
                    {
                        // Read the file data
                        try
                        {
                            // The file is opened read-only with read sharing, and only a non-empty
                            // file is parsed. Any exception from opening or loading is caught and
                            // ignored, so the previous page stays and the new name remains stored.
                            using (System.IO.FileStream fileStream = new FileStream(value, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                            {
                                if (0 < fileStream.Length)
                                {
                                    Page = ImGearFileFormats.LoadPage(fileStream, 0);
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    // The tracker flag and event follow only a real name change. Setting the same
                    // name again to load a missing page raises no FileName event, though the Page
                    // setter raises its own.
                    if (fileNameChanged)
                    {
                        A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                        if (data != null)
                        {
                            data.IsContentChanged = true;
                        }
                        this.OnPropertyChanged("FileName", oldValue, value);
                    }
                }
            }
        }

        /// <summary>Orientation of the annotated bitmap.</summary>
        /// <remarks>
        /// Specifies how the displayed annotation should be rotated or mirrored. 
        /// Its purpose is to simplify applying of orientation - one can 
        /// apply the orientation once and from this point on can work in their 
        /// coordinates without involving the details of orientation.
        /// In other words, coordinate system of this annotation now is within
        /// the rotated (but not mirrored) image, not of the original image.
        /// </remarks>
        public ImGearOrientationModes Orientation
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return (ImGearOrientationModes)m_artXML.Orientation;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                // The enum is stored as its integer value. WriteToXml converts it to the separate
                // 1-to-8 code used in mark-info records.
                if (m_artXML.Orientation != (int)value)
                {
                    ImGearOrientationModes oldValue = Orientation;
                    m_artXML.Orientation = (int)value;
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        data.IsOrientationChanged = true;
                    }
                    this.OnPropertyChanged("Orientation", oldValue, value);

                    // Without a page display the value lives only in the record;
                    // SetPageDisplayProperties copies it over when a page is first assigned.
                    if (m_pageDisplay == null)
                        return;

                    m_pageDisplay.Orientation.Value = value;
                }
            }
        }

		/// <summary> The fit mode of the annotative bitmap inside its bounding rectangle.</summary>
        public ImGearFitModes FitMode
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return (ImGearFitModes)m_artXML.FitMode;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_artXML.FitMode != (int)value)
                {
                    ImGearFitModes oldValue = FitMode;
                    m_artXML.FitMode = (int)value;
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        data.IsFitModeChanged = true;
                    }
                    this.OnPropertyChanged("FitMode", oldValue, value);

                    if (m_pageDisplay == null)
                        return;

                    // Before each render Draw recomputes the fit mode and both alignments from the
                    // record through ART_FIT_PARAM and overwrites these display values.
                    m_pageDisplay.Layout.FitMode = value;
                }
            }
        }

        /// <summary> Horizontal align type of the annotation. </summary>
        public ImGearAlignmentHModes AlignmentH
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return (ImGearAlignmentHModes)m_artXML.AlignmentH;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_artXML.AlignmentH != (int)value)
                {
                    ImGearAlignmentHModes oldValue = AlignmentH;
                    m_artXML.AlignmentH = (int)value;
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        // Horizontal and vertical alignment share this one tracker flag.
                        data.IsAlignmentChanged = true;
                    }
                    this.OnPropertyChanged("AlignmentH", oldValue, value);

                    if (m_pageDisplay == null)
                        return;

                    m_pageDisplay.Layout.Alignment.Horizontal = value;
                }
            }
        }

        /// <summary> Vertical align type of the annotation.  </summary>
        public ImGearAlignmentVModes AlignmentV
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return (ImGearAlignmentVModes)m_artXML.AlignmentV;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (m_artXML.AlignmentV != (int)value)
                {
                    ImGearAlignmentVModes oldValue = AlignmentV;
                    m_artXML.AlignmentV = (int)value;
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        data.IsAlignmentChanged = true;
                    }
                    this.OnPropertyChanged("AlignmentV", oldValue, value);

                    if (m_pageDisplay == null)
                        return;

                    m_pageDisplay.Layout.Alignment.Vertical = value;
                }
            }
        }

        /// <summary> Aspect ratio (image width to height ratio) of the annotation.  </summary>
        public double AspectRatio
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return m_artXML.AspectRatio;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                // The doubles are compared exactly, so any difference, however small, counts as a
                // change.
                if (m_artXML.AspectRatio != value)
                {
                    double oldValue = AspectRatio;
                    m_artXML.AspectRatio = value;
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        data.IsAspectRatioChanged = true;
                    }
                    this.OnPropertyChanged("AspectRatio", oldValue, value);

                    if (m_pageDisplay == null)
                        return;

                    // The ratio reaches the display's layout here and through
                    // SetPageDisplayProperties; Draw does not change it.
                    m_pageDisplay.Layout.AspectRatio.Value = value;
                }
            }
        }

		/// <summary> Border settings. </summary>
        public ImGearARTBorder Border
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // Every read obtains a border object for the record's line, which may be null. A
                // non-null one has this mark subscribed to both of its change events, which are
                // forwarded only while its Line still equals the record's border.
                ImGearARTBorder borderInfo = A.F.CreateBorder(m_artXML.Border);
                if (borderInfo != null)
                {
                    borderInfo.PropertyChanged += new PropertyChangedEventHandler(OnBorderPropertyChanged);
                    borderInfo.ARTPropertyChanged += new ARTPropertyChangedEventHandler(OnBorderARTPropertyChanged);
                }
                return borderInfo;
            }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (value != null)
                {
                    // Only the Line of the given border is stored. If it equals the current line,
                    // nothing changes and no event is raised.
                    if (m_artXML.Border != value.Line)
                    {
                        // oldValue comes through the getter, so that border object is also
                        // subscribed to this mark's handlers.
                        ImGearARTBorder oldValue = Border;
                        m_artXML.Border = value.Line;
                        A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                        if (data != null)
                        {
                            data.IsBorderChanged = true;
                        }
                        this.OnPropertyChanged("Border", oldValue, value);
                    }
                }
                else if ((m_artXML.Border != null))
                {
                    ImGearARTBorder oldValue = Border;
                    m_artXML.Border = null;
                    A.IImageMarkChangeTracker data = m_artXML.Mark.InternalData as A.IImageMarkChangeTracker;
                    if (data != null)
                    {
                        data.IsBorderChanged = true;
                    }
                    this.OnPropertyChanged("Border", oldValue, value);
                }
            }
        }

		#endregion

		#region Methods.Private 
		///////////////////////////////////////////////////////////////////////
		// Methods Private
		///////////////////////////////////////////////////////////////////////

        // Apply the annotation's display settings to the page display.
        private void SetPageDisplayProperties()
        {
            // Runs after each page assignment that creates or swaps the display. It copies all
            // five stored settings, so the page is shown with the mark's orientation, fit,
            // alignments and ratio.
            m_pageDisplay.Orientation.Value = Orientation;
            m_pageDisplay.Layout.FitMode = FitMode;
            m_pageDisplay.Layout.Alignment.Horizontal = AlignmentH;
            m_pageDisplay.Layout.Alignment.Vertical = AlignmentV;
            m_pageDisplay.Layout.AspectRatio.Value = AspectRatio;
        }

        private void OnBorderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events from a border object whose line no longer matches the record's border are
            // ignored, for example one fetched before the border was replaced.
            if (((ImGearARTBorder)sender).Line == m_artXML.Border)
            {
                this.OnPropertyChanged("Border");
            }
        }

        private void OnBorderARTPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
        {
            if (((ImGearARTBorder)sender).Line == m_artXML.Border)
            {
                // Nested names are prefixed, so a Width change on the border is reported as
                // Border.Width with the border's old and new values.
                this.OnPropertyChanged("Border." + e.PropertyName, e.OldPropertyValue, e.NewPropertyValue);
            }
        }

        // Vector View Exist
        private bool IsVectorViewExist(ImGearVectorData vector, string sKey)
        {
            // A linear search of the views by name; vector data with no views returns false.
            for (int nIndex = 0; nIndex < vector.ViewCount; nIndex++)
            {
                ImGearVectorView view = vector.GetView(nIndex);
                if (sKey == view.GetName())
                {
                    return true;
                }
            }
            return false;
        }
        // Set View's Matrix and other VectorView properties.
        private void SetView_Matrix(ImGearVectorData vector, string saText, float vectorAspectRatio, int nViewIndex)
        {
            // Field 0 is the view name, fields 1 to 16 the matrix and fields 17 to 20 the red,
            // green, blue and alpha bytes. A record needs at least 21 fields, and each color field
            // must parse as a byte from 0 to 255, or parsing throws.
            string[] Value = saText.Split(new Char[] { ',' });

            //BkColor
            if (IsVectorViewExist(vector, Value[0]))
            {
                ImGearVectorColor imGearVectorColor = new ImGearVectorColor();
                imGearVectorColor.m_r = byte.Parse(Value[17]);
                imGearVectorColor.m_g = byte.Parse(Value[18]);
                imGearVectorColor.m_b = byte.Parse(Value[19]);
                imGearVectorColor.m_a = byte.Parse(Value[20]);
                vector.GetView(nViewIndex).SetBkGnd(imGearVectorColor);
            }
            else
            {
                // With no views at all there is no template to copy from, so the record is
                // ignored.
                if (vector.ViewCount == 0)
                {
                    return;
                }
                // View 0 is the template: the new view takes its content, look point, lighting
                // switch, eight light sources and min-max box.
                ImGearVectorView vectorView = vector.GetView(0);
                ImGearVectorView mdView = vector.CreateView();

                mdView.SetName(Value[0]);
                mdView.Content = vectorView.Content;
                mdView.SetLookPoint(vectorView.GetLookPoint());
                mdView.LightingEnabled = vectorView.LightingEnabled;

                //CreateLightSourceTheSameWithView
                for (int nIndex = 0; nIndex < 8; nIndex++)
                {
                    ImGearVectorLightSource lightSource = vectorView.GetLightSource(nIndex);
                    ImGearVectorLightSource mdLightSource = mdView.GetLightSource(nIndex);
                    mdLightSource.AmbientColor = lightSource.AmbientColor;
                    mdLightSource.CutoffAngle = lightSource.CutoffAngle;
                    mdLightSource.DiffuseColor = lightSource.DiffuseColor;
                    mdLightSource.Direction = lightSource.Direction;
                    mdLightSource.Enabled = lightSource.Enabled;
                    mdLightSource.Exponent = lightSource.Exponent;
                    mdLightSource.Position = lightSource.Position;
                    mdLightSource.SpecularColor = lightSource.SpecularColor;

                    float nSx = 0, nSy = 0, nSz = 0;
                    lightSource.GetAttenuation(ref nSx, ref nSy, ref nSz);
                    mdLightSource.SetAttenuation(nSx, nSy, nSz);
                }
                //Matrix
                float[] matrix = new float[16];
                // Matrix elements come from fields 1 to 16 in order, parsed by float.Parse under
                // the current culture.
                for (int nIndex = 0; nIndex < 16; nIndex++)
                {
                    matrix[nIndex] = float.Parse(Value[nIndex + 1]);
                }
                //Focus
                ImGearVectorMinMax vMinMax = vectorView.GetMinMax();
                // Focus starts at 80 percent of the template's minimum z; for example a zmin of
                // -50 gives -40.
                float focus = vMinMax.m_zmin * 0.8f;
                bool bType = IsOrthoMatrix(matrix);
                // For a matrix that IsOrthoMatrix accepts, focus and element 14 are multiplied by
                // 10, so a focus of -40 becomes -400 and an element 14 of 2.5 becomes 25.
                if (bType)
                {
                    focus *= 10;
                    matrix[14] *= 10;
                }

                // The new view receives the template's min-max box first, then the focus and the
                // matrix.
                mdView.SetMinMax(vectorView.GetMinMax());
                mdView.Focus = focus;
                mdView.SetMatrix(matrix);

                //BkColor
                ImGearVectorColor imGearVectorColor = new ImGearVectorColor();
                imGearVectorColor.m_r = byte.Parse(Value[17]);
                imGearVectorColor.m_g = byte.Parse(Value[18]);
                imGearVectorColor.m_b = byte.Parse(Value[19]);
                imGearVectorColor.m_a = byte.Parse(Value[20]);
                mdView.SetBkGnd(imGearVectorColor);

                // The same background is applied to template view 0 as well as to the new view.
                vectorView.SetBkGnd(imGearVectorColor);
            }
        }

        // A matrix is orthogonal when its first 12 elements are all 0 except exactly three of magnitude 1.
        private bool IsOrthoMatrix(float[] matrix)
        {
            // Entries count as zero or one within a tolerance of 0.0001, and elements 12 to 15 are
            // never examined. The identity passes, since its fourth 1 is element 15, while any
            // entry such as 0.5 returns false at once.
            int nUnitCount = 0;
            for (int nIndex = 0; nIndex < 12; nIndex++)
            {
                float absValue = Math.Abs(matrix[nIndex]);
                if (absValue < 0.0001f)
                {
                    continue;
                }
                if (Math.Abs(1f - absValue) < 0.0001f)
                {
                    nUnitCount++;
                }
                else
                {
                    return false;
                }
            }
            return nUnitCount == 3;
        }

        /// <summary>
        /// Packs the active view's background into one int with red in the top byte, then green,
        /// blue and alpha; for example 255, 0, 128, 255 gives 0xFF0080FF, which is negative as an
        /// int. Returns 0 when there is no page or the page is not a vector page.
        /// </summary>
        public int GetViewBkColor()
        {
            CheckAccess(ImGearARTAccessRights.View);
            int nRetVal = 0;
            if (Page is ImGearVectPage)
            {
                ImGearVectorData vector = (Page as ImGearVectPage).VectorData;
                ImGearVectorColor imGearVectorColor = vector.GetView(vector.ActiveViewIndex).GetBkGnd();
                nRetVal = (imGearVectorColor.m_r << 24) + (imGearVectorColor.m_g << 16) + (imGearVectorColor.m_b << 8) + imGearVectorColor.m_a;
            }
            return nRetVal;
        }

        //////////////////////////////////////
        //
        // Get the initialization stream.
        private Stream[] GetStreams()
        {
            // Slot 0 wraps Data in a memory stream and slot 1 wraps PagedData's parts in a
            // ViewPageStream. A slot is null when its data is missing or empty, and paged data
            // with an empty first part counts as empty. Each call creates new streams.
            Stream[] dataDeserializationStreams = new Stream[2];
            // The raw data
            dataDeserializationStreams[0] = (m_artXML.Data != null && m_artXML.Data.Length != 0) ? new MemoryStream(m_artXML.Data) : null;
            // The page data
            dataDeserializationStreams[1] = (m_artXML.PagedData != null && m_artXML.PagedData.DataPart != null && m_artXML.PagedData.DataPart.Length != 0 && m_artXML.PagedData.DataPart[0].Length != 0) ? new ViewPageStream(m_artXML.PagedData.DataPart) : null;

            return dataDeserializationStreams;
        }

		///////////////////////////////////////////////////////////////////////
		// Internal methods.  
		///////////////////////////////////////////////////////////////////////

        // Store bounds and orientation settings to the record
        internal override void WriteToXml(ImGearARTMarkInfo imageRecord)
        {
            // Writes what the mark-info constructor reads: the bounds, then one orientation
            // drawing whose code and attributes that constructor decodes.
            imageRecord.Bounds = A.F.CreateRect(m_artXML.Bounds);
            IART.ARTImageOrientation orientationCfg = new IART.ARTImageOrientation();
            // An orientation outside the eight listed modes leaves ImageOrientation at whatever
            // value the new ARTImageOrientation starts with.
            switch (Orientation)
            {
                case ImGearOrientationModes.TOP_LEFT:
                    orientationCfg.ImageOrientation = 1;
                    break;
                case ImGearOrientationModes.RIGHT_TOP:
                    orientationCfg.ImageOrientation = 2;
                    break;
                case ImGearOrientationModes.BOTTOM_RIGHT:
                    orientationCfg.ImageOrientation = 3;
                    break;
                case ImGearOrientationModes.LEFT_BOTTOM:
                    orientationCfg.ImageOrientation = 4;
                    break;
                case ImGearOrientationModes.TOP_RIGHT:
                    orientationCfg.ImageOrientation = 5;
                    break;
                case ImGearOrientationModes.RIGHT_BOTTOM:
                    orientationCfg.ImageOrientation = 6;
                    break;
                case ImGearOrientationModes.BOTTOM_LEFT:
                    orientationCfg.ImageOrientation = 7;
                    break;
                case ImGearOrientationModes.LEFT_TOP:
                    orientationCfg.ImageOrientation = 8;
                    break;
            }

            // A ratio of exactly 1 is not written, so attribute 2 keeps its initial value, and the
            // reader uses 1 unless that value is positive. Other ratios are truncated after
            // scaling, 1.5 giving 150000 and 0.333333 giving 33333.
            if (AspectRatio != 1)
            {
                orientationCfg.Attributes[2] = (int)(AspectRatio * 100000.0);
            }
            orientationCfg.Attributes[0] = (int)FitMode;
            // The two alignments are added into attribute 1, which the reader splits again with
            // the masks 0x0F and 0xF0.
            orientationCfg.Attributes[1] = (int)AlignmentH + (int)AlignmentV;
            imageRecord.AddDrawing(ARTRes.strIMAGE_ORIENTATION_DRAWING, orientationCfg);
        }

        /// <summary>
        /// Returns the record object itself, so a caller's changes to it reach this mark directly.
        /// </summary>
        internal XML.ImGearARTImageXML GetImageXML()
        {
            return m_artXML;
        }

        /// <summary>
        /// The state handed to the base class is that same record object.
        /// </summary>
        internal override object GetState()
        {
            return GetImageXML();
        }

        // Save page to xml
        private void SavePage()
        {
            // Serializes the page into a ViewPageStream: a vector page in the vector-annotations
            // format, and only when that filter is registered, any other page as packed TIFF.
            if (Page != null)
            {
                using (ViewPageStream stream = new ViewPageStream())
                {
                    if (Page is ImGearVectorPage)
                    {
                        if (ImGearFileFormats.Filters.Contains(ImGearFormats.VECTOR_ANNOTATIONS))
                        {
                            ImGearFileFormats.SavePage(Page, stream, 0, ImGearSavingModes.AS_IS, ImGearSavingFormats.VECTOR_ANNOTATIONS);
                        }
                    }
                    else
                    {
                        ImGearFileFormats.SavePage(Page, stream, 0, ImGearSavingModes.AS_IS, ImGearSavingFormats.TIF_PACKED);
                    }

                    // Store the transparency
                    if (Page.Transparency != null)
                    {
                        // The transparent color is saved separately so the record constructor can
                        // reapply it. A page without transparency leaves any previously stored
                        // color in place.
                        m_artXML.TransparentColor = A.F.CreateXMLrgb(Page.Transparency.DisplayColor);
                    }

                    // Store the data
                    m_artXML.Data = null;
                    // Both fields are cleared before storing, so afterwards at most one is set.
                    // Neither is set when the stream is empty, as when a vector page is skipped
                    // because the filter is missing.
                    m_artXML.PagedData = null;
                    if (stream.Length > 0)
                    {
                        // If there's only one part - it's simple Base64Binary data
                        byte[][] parts = stream.Parts;
                        // A single part is stored as plain Data, and several parts go into
                        // PagedData, which GetStreams turns back into a ViewPageStream.
                        if (parts.Length == 1)
                        {
                            m_artXML.Data = parts[0];
                        }
                        else // More than one part, store PagedData
                        {
                            m_artXML.PagedData = new XML.ImGearBigByteArrayPage();
                            m_artXML.PagedData.DataPart = parts;
                        }
                    }
                }
            }
        }

        #endregion

        #region Public methods
        ///////////////////////////////////////////////////////////////////////
		// Methods Public
		///////////////////////////////////////////////////////////////////////
		// Clone

        public override object Clone()
        {
            CheckAccess(ImGearARTAccessRights.View);

            // The copy itself comes from the base clone; this override only adjusts the
            // transparency of the copy's page.
            ImGearARTImage cloneImage = (ImGearARTImage)base.Clone();

            if (Page != null)
            {
                // When this page has transparency and the clone's page came back without it, the
                // same display color is applied to the clone's page. A clone with no page is left
                // alone.
                if (Page.Transparency != null)
                {
                    // preserve page transparency when it was not serialized
                    if (cloneImage.Page != null && cloneImage.Page.Transparency == null)
                        cloneImage.Page.Transparency = new ImGearTransparency(Page.Transparency.DisplayColor.Red, Page.Transparency.DisplayColor.Green, Page.Transparency.DisplayColor.Blue);
                }
            }
            return cloneImage;
        }

        #endregion

        // ImGearARTImage Implement
		#region Internal methods: Paint, HitTest, SetBaseType
		///////////////////////////////////////////////////////////////////////
		// Internal methods: Paint, HitTest, SetBaseType
		///////////////////////////////////////////////////////////////////////

        // Implement the OnPaint method.
        internal override void Draw(A.MB artRenderParam, Graphics graph)
        {
            // artImageRectangle, obtained from the context's R for Bounds, is the area used for
            // the page, the placeholder and the border alike.
            Rectangle artImageRectangle = artRenderParam.Context.R(Bounds);

            // Paint the associated image
            if (Page != null)
            {
                // Calculate the "clip rect"
                int artBmpScaleFlag = artRenderParam.ComputedRegion;
                Rectangle clipRect = artImageRectangle;
                // A ComputedRegion of -1 skips clipping and uses the whole mark rectangle.
                // Otherwise a destination rectangle gives a quick return when the mark does not
                // intersect it. Without one, a set and non-empty graphics clip is intersected with
                // the mark and its bounds truncated to integers.
                if (artRenderParam.ComputedRegion != -1)
                {
                    if (artRenderParam.DestinationRectangle != null)
                    {
                        // Quick clip
                        Rectangle viewerApplyRect = new Rectangle(artRenderParam.DestinationRectangle.Left, artRenderParam.DestinationRectangle.Top, artRenderParam.DestinationRectangle.Width, artRenderParam.DestinationRectangle.Height);
                        if (!artImageRectangle.IntersectsWith(viewerApplyRect))
                            return;
                    }
                    else if (!graph.IsClipEmpty && graph.Clip != null)
                    {
                        // Accurate clip
                        using (Region graphClip = graph.Clip.Clone())
                        {
                            // The intersection is done on a clone of the clip region, which the
                            // using block disposes.
                            graphClip.Intersect(clipRect);
                            RectangleF rect = graphClip.GetBounds(graph);
                            clipRect.X = (int)rect.X;
                            clipRect.Y = (int)rect.Y;
                            clipRect.Width = (int)rect.Width;
                            clipRect.Height = (int)rect.Height;
                        }
                    }
                    // Already clipped
                    artBmpScaleFlag = -1;
                }

                // Combine the orientation
                m_pageDisplay.Layout.DeviceRect.Left = artImageRectangle.Left;
                // The display is laid out to the mark rectangle and clipped to clipRect, with
                // background mode NONE.
                m_pageDisplay.Layout.DeviceRect.Top = artImageRectangle.Top;
                m_pageDisplay.Layout.DeviceRect.Right = artImageRectangle.Right;
                m_pageDisplay.Layout.DeviceRect.Bottom = artImageRectangle.Bottom;
                m_pageDisplay.Layout.ClipRect.Left = clipRect.Left;
                m_pageDisplay.Layout.ClipRect.Top = clipRect.Top;
                m_pageDisplay.Layout.ClipRect.Right = clipRect.Right;
                m_pageDisplay.Layout.ClipRect.Bottom = clipRect.Bottom;
                m_pageDisplay.Background.Mode = ImGearBackgroundModes.NONE;

                // The display's orientation is saved, combined with the one built from the
                // context's AB for this render, and restored after drawing, so the stored
                // orientation survives each paint.
                ImGearOrientationModes oldOrientation = m_pageDisplay.Orientation.Value;
                m_pageDisplay.Orientation.Value = (ImGearOrientation.Combine(new ImGearOrientation(artRenderParam.Context.AB), new ImGearOrientation(oldOrientation)).Value);

                // Fit mode
                ART_FIT_PARAM fitParam = new ART_FIT_PARAM();
                // Fit mode and alignments are recomputed from the record and the context's AB and
                // written to the display; unlike orientation they are not restored afterwards.
                fitParam.Set(artRenderParam.Context.AB, (ImGearFitModes)m_artXML.FitMode, (ImGearAlignmentHModes)m_artXML.AlignmentH, (ImGearAlignmentVModes)m_artXML.AlignmentV);
                m_pageDisplay.Layout.Alignment.Horizontal = fitParam.HorizontalAlignment;
                m_pageDisplay.Layout.Alignment.Vertical = fitParam.VerticalAlignment;
                m_pageDisplay.Layout.FitMode = fitParam.FitMode;

                // Render
                if (m_pageDisplay.InternalUseOnly() is ImGearPageDisplay)
                    ((ImGearPageDisplay)m_pageDisplay.InternalUseOnly())._DrawBxs(null, graph, false, false, -1);

                // Restore orientation
                m_pageDisplay.Orientation.Value = oldOrientation;
            }
            else
            {
                // Paint "Not Found" image
                HatchBrush brush = new HatchBrush(HatchStyle.DiagonalCross, Color.Red, Color.Transparent);
                // Without a page the mark rectangle is filled with a red diagonal-cross hatch and
                // overlaid with a not-found caption.
                graph.FillRectangle(brush, artImageRectangle);

                // Draw the picture with text "Not Found"
                ImGearOrientation graphOrietation = OrientationDifference(artRenderParam.Context.AB, Orientation);
                StringFormat drawFormat = new StringFormat();
                drawFormat.Alignment = StringAlignment.Center;
                drawFormat.LineAlignment = StringAlignment.Center;
                float nWidth = 0;
                float nHeight = 0;
                // The caption bitmap is sized in the unrotated frame: under a transposing
                // orientation, width and height are swapped so it fits the mark after RotateFlip.
                // For example a 200 by 50 mark gets a 50 by 200 bitmap.
                if (ImGearPageDisplay.IsTransposed(graphOrietation.Value))
                {
                    nWidth = artImageRectangle.Height;
                    nHeight = artImageRectangle.Width;
                }
                else
                {
                    nWidth = artImageRectangle.Width;
                    nHeight = artImageRectangle.Height;
                }

                // If the color CreateColor returns for white equals black, the fill color becomes
                // red instead; colorBack is used only for this comparison.
                Color colorBack = artRenderParam.CreateColor(255, 255, 255);
                Color colorText = Color.FromArgb(0, 0, 0);
                if (colorText.ToArgb() == colorBack.ToArgb())
                {
                    colorText = Color.Red;
                }

                // The bitmap is filled with the fill color, the caption is drawn in white, and the
                // fill color is then made transparent, so only the white text lands over the
                // hatch.
                SolidBrush brushBack = new SolidBrush(colorText);

                Bitmap imgNotFound = new Bitmap((int)nWidth, (int)nHeight, graph);
                Graphics notFoundgraph = Graphics.FromImage(imgNotFound);
                notFoundgraph.FillRectangle(brushBack, 0, 0, nWidth, nHeight);
                RectangleF rcText = new RectangleF(0, 0, nWidth, nHeight);
                notFoundgraph.DrawString(ARTRes.strIMGEAR_IS_NOT_FOUND, new Font(ARTRes.strIMGEAR_IS_NOT_FOUND_FONT, 16), new SolidBrush(Color.White), rcText, drawFormat);

                // RotateFlip applies the type mapped from the orientation difference before the
                // bitmap is drawn at the mark's top-left corner.
                RotateFlipType RotateType = ImGearPageDisplay.mappingRotateFlipType(graphOrietation.Value);
                imgNotFound.RotateFlip(RotateType);
                imgNotFound.MakeTransparent(colorText);
                graph.DrawImage(imgNotFound, artImageRectangle.Left, artImageRectangle.Top);

                notFoundgraph.Dispose();
                imgNotFound.Dispose();
            }

            // Paint the border
            if ((Border != null) && Border.Color != null && Border.Width != 0)
            {
                // The border is drawn over the page or the placeholder, and only when it exists,
                // has a color and a non-zero width; the width goes through the context's V before
                // the pen is built.
                float nPenWidth = artRenderParam.Context.V(Border.Width);

                Pen borderPen = new Pen(artRenderParam.CreateColor(255, Border.Color.Red, Border.Color.Green, Border.Color.Blue), nPenWidth);
                ImGearARTBorder.DASHSTYLE(borderPen, Border.Style);
                graph.DrawRectangle(borderPen, artImageRectangle);
            }
        }

        internal override void Draw(A.IMarkRenderer artDisplay, A.K artRenderParam, A.G paintDC)
        {
            if (artDisplay != null)
            {
                // Rendering is passed to the supplied renderer, which gets the page display by
                // reference and may assign it. A null renderer draws nothing.
                artDisplay.Draw(this, artRenderParam, paintDC, ref m_pageDisplay);
            }
        }

        // The orientation that, combined with second, gives first (first = Combine(result, second)).
        private static ImGearOrientation OrientationDifference(ImGearOrientationModes first, ImGearOrientationModes second)
        {
            // Tries the eight modes in this order and returns the first whose combination with
            // second equals first. If none matches, first itself is returned.
            foreach (ImGearOrientationModes mode in new ImGearOrientationModes[] {
                ImGearOrientationModes.TOP_LEFT, ImGearOrientationModes.TOP_RIGHT, ImGearOrientationModes.BOTTOM_RIGHT, ImGearOrientationModes.BOTTOM_LEFT,
                ImGearOrientationModes.LEFT_TOP, ImGearOrientationModes.RIGHT_TOP, ImGearOrientationModes.RIGHT_BOTTOM, ImGearOrientationModes.LEFT_BOTTOM })
            {
                if (ImGearOrientation.Combine(new ImGearOrientation(mode), new ImGearOrientation(second)).Value == first)
                    return new ImGearOrientation(mode);
            }
            return new ImGearOrientation(first);
        }

        // Implement the HitTest method
        // This function calculates if a point is in the image mark based on current rectangle.
        internal override ImGearARTMarkHitTest HitTest(ImGearPoint viewerPoint, A.MB artRenderParam, bool bFast)
        {
            // Convert the coordinates
            ImGearPoint pointOnBmp = artRenderParam.Context.ViewToImage(viewerPoint);

            // The viewer point is mapped into image coordinates and tested against the bounds
            // alone; border width and bFast play no part.
            if (Bounds.Contains(pointOnBmp))
            {
                return ImGearARTMarkHitTest.ONMARK;
            }
            return ImGearARTMarkHitTest.OUTSIDE;
        }

        // Set inner type
        internal override void VersionInitialize(ImGearARTMarkType imGearARTMarkType)
        {
            // Stores the type as an integer in the record, which the Type property reads back.
            m_artXML.Mark.Type = (int)imGearARTMarkType;
        }

        #endregion

        #region ARTImage Move, Rotate, Flip, Scale, GetBounds
        /// <summary> Adjust the annotation's location. </summary>
        /// <param name="offsetX"> Horizontal offset.</param>
        /// <param name="offsetY"> Vertical offset.</param>
        public override void Move(int offsetX, int offsetY)
        {
            // BeginChange and EndChange bracket the two coordinate writes, and the moved
            // notification follows with the original offsets.
            CheckAccess(ImGearARTAccessRights.Move);
            BeginChange();
            X += offsetX;
            Y += offsetY;
            EndChange();
            OnMarkMoved(offsetX, offsetY);
        }

        /// <summary> Rotate the annotation image around an arbitrary center. </summary>
        /// <param name="center"> 
        /// Point coordinates of an arbitrary center of rotation. </param>
        /// <param name="rotationAngle"> Angle of rotation. </param>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            ImGearRectangle boundingRect = A.F.CreateRect(m_artXML.Bounds);
            // Bounds are recomputed by RotateRectangleCounterClockwise and the orientation by
            // NextOrientationClockwise for the same angle. The bounds are written before the
            // orientation, all inside one BeginChange and EndChange bracket.
            boundingRect = RotateRectangleCounterClockwise(center, boundingRect, rotationAngle);

            BeginChange();
            X = boundingRect.Left;
            Y = boundingRect.Top;
            Width = boundingRect.Width;
            Height = boundingRect.Height;
            Orientation = NextOrientationClockwise((ImGearOrientationModes)m_artXML.Orientation, rotationAngle);
            EndChange();
            OnMarkRotated(center, rotationAngle);
        }

        /// <summary> Flip/Mirror the annotation image along horizontal/vertical/both axes.</summary>
        /// <param name="center"> Defines the location of axes. </param>
        /// <param name="flipMode"> 
        /// Determines which axes the annotation should be flipped around. 
        /// </param>
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            ImGearRectangle boundingRect = A.F.CreateRect(m_artXML.Bounds);
            // The flip uses the NextOrientationClockwise overload that takes a flip mode, so the
            // mirroring is folded into the stored orientation.
            boundingRect = FlipRectangle(center, boundingRect, flipMode);

            BeginChange();
            X = boundingRect.Left;
            Y = boundingRect.Top;
            Width = boundingRect.Width;
            Height = boundingRect.Height;
            Orientation = NextOrientationClockwise((ImGearOrientationModes)m_artXML.Orientation, flipMode);
            EndChange();
            OnMarkFlipped(center, flipMode);
        }

        /// <summary> Scale the bounding rectangle of annotation image. </summary>
        /// <param name="scaleX"> Horizontal scaling coefficient. Multiplier.  </param>
        /// <param name="scaleY"> Vertical scaling coefficient. Multiplier.  </param>
        public override void Scale(double scaleX, double scaleY)
        {
            // Access is checked by the X, Y, Width and Height setters this method calls, which
            // need Move and Resize. The BeginChange result decides whether EndChange runs.
            bool needUpdateDisplayRes = BeginChange();
            ImGearRectangle boundingRect = A.F.CreateRect(m_artXML.Bounds);
            boundingRect = ScaleRectangle(boundingRect, scaleX, scaleY);

            X = boundingRect.Left;
            Y = boundingRect.Top;
            Width = boundingRect.Width;
            Height = boundingRect.Height;

            // The border width is recomputed from the stored line width by EnlargeLine and written
            // through a border object obtained from the getter.
            if (m_artXML.Border != null)
            {
                Border.Width = EnlargeLine(m_artXML.Border.Width, scaleX, scaleY);
            }

            // EndChange is called only after a BeginChange that returned true, and its result is
            // not used.
            if (needUpdateDisplayRes)
            {
                bool afterUpdate = EndChange();
            }
            OnMarkScaled(scaleX, scaleY);
        }

        /// <summary>
        /// Gets the bounding rectangle for the specific page display which may be larger than object 'Bounds' 
        /// because of border width.(For example, add a border to the object, the GetRenderBounds function can
        /// give the rectangle which has included the border's width, however, the 'Bounds' property only gives
        /// the fixed rectangle which didn't include the border's width)
        /// </summary>
        /// <param name="pageDisplay">The bounding rectangle page display.</param>
        /// <returns>Returns the bounding rectangle the object.</returns>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            // The border allowance is half of what displayResolutions.J returns for the border
            // width, plus one, and zero when there is no border or no border color; J returning 6
            // gives 4 through integer division.
            A.N displayResolutions = new A.N(pageDisplay);
            int borderWidth;
            if ((Border == null) || (Border.Color == null))
                borderWidth = 0;
            else
                borderWidth = displayResolutions.J(Border.Width) / 2 + 1;

            // Both corners of the bounds, widened by that allowance on every side, are passed to
            // I, then the selection points go to H, and C supplies the result.
            displayResolutions.I(new ImGearPoint(X - borderWidth, Y - borderWidth));
            displayResolutions.I(new ImGearPoint(X + Width + borderWidth, Y + Height + borderWidth));
            displayResolutions.H(SelectionType, SelectionPoints, 4, Bounds, 4);

            return displayResolutions.C();
        }


        #endregion
        #region Callbacks region
        ///////////////////////////////////////////////////////////////////////
        // Call back functions region
        ///////////////////////////////////////////////////////////////////////
        
        internal override void ResetState()
        {
            // Prepares the record for saving. When the file name is null or empty the page is
            // serialized into Data or PagedData; otherwise the file name alone identifies the
            // image.
            if (m_artXML != null)
            {
                if (string.IsNullOrEmpty(FileName))
                {
                    SavePage();
                }
                // Update the changed objects
                if (m_artXML.Mark != null)
                {
                    // User data is replaced with the result of RC before XC receives the mark
                    // record.
                    m_artXML.Mark.UserData = RC();
                    //for specify attributes
                    XC(m_artXML.Mark);
                }
            }
        }

        internal override void ApplyState(A.NB loadContext)
        {
            // m_UserData is cleared, and the record's user data is passed to TC and VC only when
            // it is non-empty. A record whose UserData the record constructor has already consumed
            // and emptied skips that branch.
            m_UserData = null;

            if (m_artXML != null)
            {
                // Deserialize specific attributes
                if (m_artXML.Mark != null && m_artXML.Mark.UserData != null && m_artXML.Mark.UserData.Length > 0)
                {
                    TC(m_artXML.Mark.UserData);
                    VC(m_artXML.Mark);
                }
            }
        }

        #endregion
    }
}
