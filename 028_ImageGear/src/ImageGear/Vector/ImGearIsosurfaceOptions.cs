namespace ImageGear.Vector
{
    using ImageGear.Core;

    /// <summary>IsosurfaceOptions class that encapsulates options</summary>
    public sealed class ImGearIsosurfaceOptions
    {
        private double m_isoValue;
        private int m_nExcluLower;
        private int m_nExcluUpper;
        private bool m_bDoNorms;
        private bool m_bFlipNorms;
        private bool m_bAddCoverSlices;
        private bool m_bLimitDepth;
        private int m_nMaxSurfaceDepth;
        private bool m_bDecimY;
        private int m_nDecimYFactor;
        private bool m_bDecimZ;
        private int m_nDecimZFactor;

        // Default constructor
        public ImGearIsosurfaceOptions()
        {
            // The defaults give an iso level of 120, no exclusion range, normals on, cover panels
            // on, and no depth limit or decimation.
            m_isoValue = 120.0;

            m_nExcluLower = 0;  // Not exclude by default
            m_nExcluUpper = 0;  // Not exclude by default
            m_bDoNorms = true;

            m_bFlipNorms = false;
            m_bAddCoverSlices = true;
            m_bLimitDepth = false;
            m_nMaxSurfaceDepth = 20;
            m_bDecimY = false;
            m_nDecimYFactor = 1;    // Not decimate by default
            m_bDecimZ = false;
            m_nDecimZFactor = 1;    // Not decimate by default
        }

        /// <summary>Gets or sets the initial isovalue, in a range of VOI defined by function ImGear3DVisualization.GenerateIsosurface</summary>
        public double IsoValue
        {
            get { return m_isoValue; }
            set { m_isoValue = value;}
        }

        /// <summary>Gets or sets the low exclusion range of the isovalue, in a range of VOI defined by function ImGear3DVisualization.GenerateIsosurface</summary>
        public int LowExcluRange
        {
            get { return m_nExcluLower; }
            // A lower bound above a nonzero upper bound only warns, and the value is still stored
            // despite the message. An upper bound of 0 counts as unset and skips the check;
            // GenerateIsosurface still throws if the bounds are inverted.
            set
            {
                if ((0 != m_nExcluUpper) &&
                    (value > m_nExcluUpper))
                {
                    ImGearWarning.Warn(ImGearErrorCodes.OutOfRange,
                                "Lower bound : " + value + " is bigger than Upper bound : " + m_nExcluUpper + " ImGearIsosurfaceOptions will use previous value");
                }

                m_nExcluLower = value;
            }
        }

        /// <summary>Gets or sets the high exclusion range of the isovalue, in a range of VOI defined by function ImGear3DVisualization.GenerateIsosurface</summary>
        public int HighExcluRange
        {
            get { return m_nExcluUpper; }
            // A lower bound of 0 counts as unset, so any upper value is then accepted without a
            // warning; an inverted pair still stores the value.
            set
            {
                if (0 != m_nExcluLower)
                {
                    if (value < m_nExcluLower)
                    {
                        ImGearWarning.Warn(ImGearErrorCodes.OutOfRange,
                                    "Upper bound : " + value + " is smaller than Lower bound : " + m_nExcluLower + " ImGearIsosurfaceOptions will use previous value");
                    }
                }

                m_nExcluUpper = value;
            }
        }


        /// <summary>
        /// Gets or sets a value that specifies whether the normal vectors are calculated to make a shaded surface display look good.
        /// Calculating these vectors takes some additional time.
        /// </summary>
        public bool IsDoNorms
        {
            get { return m_bDoNorms; }
            set { m_bDoNorms = value; }
        }



        /// <summary>Gets or sets whether the normal vectors are pointing outward (into the VOI).</summary>
        public bool IsFlipNorms
        {
            get { return m_bFlipNorms; }
            set { m_bFlipNorms = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies whether to cover up the cross sections at the extremes of the volume.
        /// This adds two thin panels of the surface indicator color to the vector model.
        /// This ensures that the interior of the surface is colored in that indicator color.
        /// </summary>
        public bool IsAddCoverSlices
        {
            get { return m_bAddCoverSlices; }
            set { m_bAddCoverSlices = value; }
        }


        /// <summary>Gets or sets whether to limit the depth of a surface.</summary>
        public bool IsLimitDepth
        {
            get { return m_bLimitDepth; }
            set { m_bLimitDepth = value; }
        }

        /// <summary>
        /// Gets or sets the maximum depth of a surface in voxels.
        /// Only used if ImGearIsosurfaceOptions.IsLimitDepth is set to True.
        /// </summary>
        public int SurfaceDepth
        {
            get { return m_nMaxSurfaceDepth; }
            // Throws on zero or negative values, so a stored depth is always at least 1.
            set
            {
                if (value <= 0)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, "Maximum depth must be positive.");
                }

                m_nMaxSurfaceDepth = value;
            }
        }


        /// <summary>Gets or sets whether the current surface is decimated in y direction.</summary>
        public bool IsDecimateY
        {
            get { return m_bDecimY; }
            set { m_bDecimY = value; }
        }

        /// <summary>
        /// Gets or sets the decimation factor in y direction.
        /// It defaults to 1, which means every y level is computed.
        /// 2 means every other one is computed, and so on.
        /// </summary>
        public int YDecimFactor
        {
            get { return m_nDecimYFactor; }
            // Throws on zero or negative values; the factor multiplies the row count of the bounds
            // buffer, so it must stay at least 1.
            set
            {
                if (value <= 0)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, "Decimation factor must be positive.");
                }

                m_nDecimYFactor = value; 
            }
        }

        /// <summary>Gets or sets whether the current surface is decimated in z direction.</summary>
        public bool IsDecimateZ
        {
            get { return m_bDecimZ; }
            set { m_bDecimZ = value; }
        }


        /// <summary>
        /// Gets or sets the decimation factor in z direction.
        /// It defaults to 1, which means every z level is computed.
        /// 2 means every other one is computed, and so on.
        /// </summary>
        public int ZDecimFactor
        {
            get { return m_nDecimZFactor; }
            // Throws on zero or negative values; the factor multiplies the slice count of the
            // bounds buffer, so it must stay at least 1.
            set
            {
                if (value <= 0)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, "Decimation factor must be positive.");
                }

                m_nDecimZFactor = value;
            }
        }
    }
}
