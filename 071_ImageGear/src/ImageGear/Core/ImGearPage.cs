using System;
using Palettes;

namespace ImageGear.Core
{
    /// <summary>
    /// Represents a data type that defines how a transparent color of all pages that belong to the specific document displays.
    /// </summary>
    public class ImGearTransparency
    {
        /// <summary>
        /// Gets the color that displays for transparent pixels.
        /// </summary>
        /// <value>
        /// A sequence of bits that represents the color that displays for transparent pixels.
        /// </value>
        public IImGearRGBQuad DisplayColor;
        /// <summary>
        /// Only red, green and blue are set; Reserved keeps whatever the new quad starts with.
        /// </summary>
        public ImGearTransparency(byte redDisplayColor, byte greenDisplayColor, byte blueDisplayColor)
        {
            // DisplayColor is a public field, so callers may later replace it or set it to null.
            DisplayColor = new ImGearRGBQuad();
            DisplayColor.Red = redDisplayColor;
            DisplayColor.Green = greenDisplayColor;
            DisplayColor.Blue = blueDisplayColor;
        }
    }

    /// <summary>
    /// Represents an object that contains image information and raster data.
    /// </summary>
    public abstract class ImGearPage : System.ICloneable 
    {
        /// <summary>
        /// Null after the parameterless constructor until SetDIB assigns a DIB.
        /// </summary>
        internal ImGearDIB m_dib;

        /// <summary>
        /// Set and cleared only through SetDocument and ClearDocument, which keep a page in at most
        /// one document.
        /// </summary>
        ImGearDocument m_owner;

        private ImGearMetadataHead m_metadata;

        public ImGearTransparency Transparency;

        /// <summary>
        /// User object data.
        /// </summary>
        internal object userData;

        /// <summary>
        /// Implements the ICloneable interface and creates a copy of the current object instance.
        /// </summary>
        /// <returns>The new object instance (copy of the current instance).</returns>
        public abstract ImGearPage Clone();

		/// <summary>
		/// Gets or sets the value that defines the page orientation in relation to its upright position.
		/// </summary>
		/// <value>
		/// An object that represents the page orientation.
		/// The default value of this property is <see cref="ImGearOrientation">ImGearOrientation</see>.Value property set to <see cref="ImGearOrientationModes">ImGearOrientationModes</see>.TOP_LEFT.
		/// </value>
		public IImGearOrientation Orientation = new ImGearOrientation(ImGearOrientationModes.TOP_LEFT);

        /// <summary>
        /// Creates a new object.
        /// </summary>
		/// <param name="width">Horizontal dimension of the page, in pixels.</param>
		/// <param name="height">Vertical dimension of the page, in pixels.</param>
        /// <param name="colorSpace">Value that defines how the page color will be represented.</param>
        /// <param name="channelDepths">Value that defines the color depth of each channel of a pixel.</param>
        /// <param name="allocatePixels">Value that defines whether the pixel data will be allocated.</param>
        /// <returns>The new object created with the <B>ImGearPage</B> constructor.</returns>
        protected ImGearPage(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocatePixels)
        {
            // The DIB is built here from the size, color space and channel depths, and pixel
            // memory is allocated only when allocatePixels is true.
            m_dib = ImGearDIB.A(width, height, colorSpace, channelDepths, allocatePixels);
            m_metadata = new ImGearMetadataHead();
        }

        /// <summary>
        /// Creates a new object.
        /// </summary>
        /// <param name="dib">The target DIB.</param>
        internal ImGearPage(ImGearDIB dib)
        {
            // The page keeps its own copy, so later changes to the caller's DIB do not reach the
            // page.
            m_dib = dib.Clone();
            m_metadata = new ImGearMetadataHead();
        }

        /// <summary>
        /// Creates a <B>ImGearPage</B> object.
        /// </summary>
        internal ImGearPage()
        {
            m_metadata = new ImGearMetadataHead();
        }

        /// <summary>
        /// Unlike the DIB constructor, this one stores the given DIB, metadata and orientation as
        /// they are, so they are shared with the caller.
        /// </summary>
        internal ImGearPage(ImGearDIB dib, ImGearMetadataHead metadata, IImGearOrientation orientation)
        {
            m_dib = dib;
            m_metadata = metadata;
            Orientation = orientation;
        }

        #region Implementation of System.ICloneable

        /// <summary>
        /// The explicit interface member forwards to the typed abstract Clone, so both calls give
        /// the same copy.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// Gets the internal representation of the page image data.
        /// </summary>
        /// <value>An ImGearDIB object.</value>
        public ImGearDIB DIB
        {
            get { return m_dib; }
            internal set { m_dib = value; }
        }

        /// <summary>
        /// Sets the internal representation of the page image data.
        /// </summary>
        internal void SetDIB(ImGearDIB dib)
        {
            // The reference is stored without copying, so the caller and the page share the DIB
            // afterwards.
            m_dib = dib;
        }

        /// <summary>
        /// The page's DIB under the name the format code uses; setting it works like SetDIB.
        /// </summary>
        internal ImGearDIB VC
        {
            get { return m_dib; }
            set { m_dib = value; }
        }

        /// <summary>
        /// Replaces the page's DIB, as SetDIB does.
        /// </summary>
        internal void AttachDIB(ImGearDIB dib)
        {
            SetDIB(dib);
        }

        internal void A(ImGearDIB dib)
        {
            SetDIB(dib);
        }

        internal ImGearMetadataHead InternalMetadata
        {
            get { return m_metadata; }
        }

        /// <summary>
        /// Crops the page (see ImGearProcessing.Crop).
        /// </summary>
        internal void Crop(int left, int top, int width, int height)
        {
            Processing.ImGearProcessing.Crop(this, left, top, width, height);
        }

        /// <summary>
        /// Resizes the page (see ImGearProcessing.Resize).
        /// </summary>
        internal void Resize(int width, int height, Processing.ImGearInterpolationOptions options)
        {
            Processing.ImGearProcessing.Resize(this, width, height, options);
        }

        /// <summary>
        /// Gets the additional information associated with the image page data.
        /// </summary>
        /// <value>
        /// An <see cref="ImGearMetadataHead">ImGearMetadataHead</see> class 
        /// that contains a collection of metadata blocks
        /// for storing additional information about the image data.
        /// </value>
        public ImGearMetadataHead Metadata
        {
            get { return m_metadata; }
        }

        /// <summary>
        /// Gets a reference to a container object that owns the page.
        /// </summary>
        /// <value>
        /// Reference to a container object that owns the page.
        /// If a page is not in the collection, this value equals to a pointer to the null object.
        /// </value>
        public ImGearDocument Document
        {
            get { return m_owner; }
        }
        /// <summary>
        /// Assigns a reference to the owning container object to the object.
        /// </summary>
        /// <param name="owner">Reference to the owning container.</param>
        internal virtual void SetDocument(ImGearDocument owner)
        {
            // A page may belong to only one document; it must be cleared before it is assigned to
            // another.
            if(m_owner!=null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.OWNER_ALREADY_ASSIGNED);
            }
            m_owner = owner;
        }

        /// <summary>
        /// Frees what the page holds outside managed memory; pages backed by a native engine
        /// extend it. The base page holds nothing of the kind.
        /// </summary>
        internal virtual void ReleaseResources()
        {
        }

        /// <summary>
        /// Frees the page's native resources when its document lets it go.
        /// </summary>
        internal void ReleasePage()
        {
            ReleaseResources();
        }

        /// <summary>
        /// Joins the page to a document; the page array calls it, and format pages extend it.
        /// </summary>
        internal virtual void WB(ImGearDocument owner)
        {
            SetDocument(owner);
        }

        /// <summary>
        /// Releases the page from its document; the page array calls it, and format pages extend
        /// it.
        /// </summary>
        internal virtual void XB()
        {
            ClearDocument();
        }

        /// <summary>
        /// Removes the reference to the  container object.
        /// </summary>
        internal virtual void ClearDocument()
        {
            // Clearing a page that has no owner is reported as an error, not ignored, so
            // unbalanced calls show up.
            if (m_owner == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.OWNER_NOT_ASSIGNED);
            }
            m_owner = null;
        }
        /// <summary>
        /// Subclasses override these to refuse operations; the base page permits resize and
        /// transform.
        /// </summary>
        internal virtual bool CanResize()
        {
            return true;
        }

        /// <summary>
        /// Whether the page holds pixels or drawing; a page that is no vector page holds pixels.
        /// </summary>
        internal virtual ImGearPageKind GetKind()
        {
            return this is ImGearVectorPage ? ImGearPageKind.Vector : ImGearPageKind.Raster;
        }

        internal virtual bool CanTransform()
        {
            return true;
        }

        /// <summary>
        /// Whether a display paints its background around and under the page; the base page
        /// asks for it.
        /// </summary>
        internal virtual bool NeedsBackground()
        {
            return true;
        }

        /// <summary>
        /// Whether the page carries annotations a display must compose; the base page holds
        /// none.
        /// </summary>
        internal virtual bool ContainsAnnotations()
        {
            return false;
        }

        /// <summary>
        /// Returning false means the base page does not handle the region, and the caller handles
        /// it.
        /// </summary>
        internal virtual bool HandlesRegion(BinaryStream stream, int dx, int dy, int mode)
        {
            return false;
        }
    }
}
