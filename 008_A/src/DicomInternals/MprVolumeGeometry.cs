/*
 * Mutable record describing a multiplanar reconstruction volume: the view orientation, an integer
 * size and a floating-point resolution for each of the three axes, and a flag for a reversed slice
 * stack. The properties only store and return values; nothing validates sizes or resolutions or
 * keeps them consistent with one another, so callers must supply coherent figures themselves.
 */
using ImageGear.Formats.DICOM;

namespace DicomInternals
{
    class MprVolumeGeometry
    {
        private ImGearMprViewType _orientation;
        /// <summary>
        /// Sizes are plain ints; zero or negative values are accepted as given.
        /// </summary>
        private int _xSize;
        private int _ySize;
        private int _zSize;
        private double _xResolution;
        private double _yResolution;
        private double _zResolution;
        /// <summary>
        /// Only stored here; any reversal of slice order is done by whatever code reads this flag.
        /// </summary>
        private bool _stackIsReversed;

        public ImGearMprViewType Orientation
        {
            get
            {
                return this._orientation;
            }
            set
            {
                this._orientation = value;
            }
        }
        public int XSize
        {
            get
            {
                return this._xSize;
            }
            set
            {
                this._xSize = value;
            }
        }
        public int YSize
        {
            get
            {
                return this._ySize;
            }
            set
            {
                this._ySize = value;
            }
        }
        public int ZSize
        {
            get
            {
                return this._zSize;
            }
            set
            {
                this._zSize = value;
            }
        }
        public double XResolution
        {
            get
            {
                return this._xResolution;
            }
            set
            {
                this._xResolution = value;
            }
        }
        public double YResolution
        {
            get
            {
                return this._yResolution;
            }
            set
            {
                this._yResolution = value;
            }
        }
        public double ZResolution
        {
            get
            {
                return this._zResolution;
            }
            set
            {
                this._zResolution = value;
            }
        }
        public bool StackIsReversed
        {
            get
            {
                return this._stackIsReversed;
            }
            set
            {
                this._stackIsReversed = value;
            }
        }
    }
}
