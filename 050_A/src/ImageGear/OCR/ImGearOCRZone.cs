namespace ImageGear.OCR
{
    using ImageGear.Core;
    using System;

#region Using Directives


#endregion

    /// <summary>
    /// ImGearOCRZone class represents the zone in OCR image.
    /// </summary>
    public sealed class ImGearOCRZone
    {
        /// <summary>
        /// Read-only, so the zone's rectangle cannot be replaced after construction.
        /// </summary>
        readonly IImGearRectangle mRect;

        ImGearOCRFilter mFilter;
        string mPlus;
        private string mUserCharacterSet;

        /// <summary>
        /// Initializes a new instance of the ImGearOCRZone class and allow the
        /// caller to specify the rectangle for the zone that that point.
        /// </summary>
        /// <param name="iRect">Rectangle of the zone</param>
        internal ImGearOCRZone(IImGearRectangle iRect)
        {
            // The rectangle reference is stored without copying, so later changes the caller makes
            // to iRect show up in Rect.
            mRect = iRect;
            mFilter = ImGearOCRFilter.DEFAULT;
            // mPlus is left null in both constructors, so FilterPlus returns null until it is set.
            mUserCharacterSet = "";
        }

        /// <summary>
        /// Initializes a new instance of the ImGearOCRZone class which comes out in after
        /// analysis of detected zones.
        /// </summary>
        public ImGearOCRZone()
        {
            // The public constructor gets a default rectangle, because this class offers no way to
            // set one afterwards.
            mRect = new ImGearRectangle();
            mFilter = ImGearOCRFilter.DEFAULT;
            mUserCharacterSet = String.Empty;
        }

        /// <summary>
        /// Gets the ImGearRectangle for this zone.
        /// </summary>
        public IImGearRectangle Rect
        {
            get            { return (mRect); }
        }

        // Allowed Filtering....

        /// <summary>
        /// The specified filter setting for character filtering in zone.
        /// This property is deprecated, please use UserCharacterSet.
        /// </summary>
        [Obsolete("This property is deprecated. Please use UserCharacterSet.")]
        public ImGearOCRFilter Filter
        {
            get            { return (mFilter); }
            set            { mFilter = value; }
        }

        /// <summary>
        /// Identifies the characters to be used when using the PLUS filter option in zone.
        /// This property is deprecated, please use UserCharacterSet.
        /// </summary>
        [Obsolete("This property is deprecated. Please use UserCharacterSet.")]
        public string FilterPlus
        {
            get            { return (mPlus); }
            set            { mPlus = value; }
        }

        /// <summary>
        /// Possible characters for recognition in zone.
        /// </summary>
        public string UserCharacterSet
        {
            get            { return (mUserCharacterSet); }
            set            { mUserCharacterSet = value; }
        }
    }
}
