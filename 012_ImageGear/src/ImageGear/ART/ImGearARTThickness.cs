namespace ImageGear.ART
{
    /// <summary>
    /// ImGear ART thickness class.
    /// </summary>
    /// <remarks>
    /// This class is used to specify thickness of objects.
    /// </remarks>
    /// <seealso cref='ImGearARTLength'/>
    public struct ImGearARTThickness
    {

        int bottom;
        int left;
        int right;
        int top;
        /// <summary>
        /// Creates new ImGearARTThickness with all sides setted to specified value.
        /// </summary>
        /// <param name="uniformLength">Value to assign to all sides.</param>
        public ImGearARTThickness(int uniformLength)
        {
            this = new ImGearARTThickness();
            this.Left = uniformLength;
            this.Top = uniformLength;
            this.Right = uniformLength;
            this.Bottom = uniformLength;
        }
        /// <summary>
        /// Creates new ImGearARTThickness with specified value for each side.
        /// </summary>
        /// <param name="left">Value to assign to left side.</param>
        /// <param name="top">Value to assign to top side.</param>
        /// <param name="right">Value to assign to right side.</param>
        /// <param name="bottom">Value to assign to bottom side.</param>
        public ImGearARTThickness(int left, int top, int right, int bottom)
        {
            this = new ImGearARTThickness();
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }
        /// <summary>
        /// Compares all four sides by value.
        /// </summary>
        public static bool operator ==(ImGearARTThickness t1, ImGearARTThickness t2)
        {
            return t1.Left == t2.Left && t1.Right == t2.Right && t1.Top == t2.Top && t1.Bottom == t2.Bottom;
        }
        public static bool operator !=(ImGearARTThickness t1, ImGearARTThickness t2)
        {
            return !(t1 == t2);
        }
        /// <summary>
        /// Gets or sets bottom side thickness.
        /// </summary>
        /// <remarks>
        /// Element accessor - get Bottom.
        /// Element accessor - set Bottom.
        /// </remarks>
        /// <seealso cref='ImGearARTLength'/>
        public int Bottom
        {
            get
            {
                return this.bottom;
            }

            set
            {
                this.bottom = value;
            }
        }

        /// <summary>
        /// Gets or sets left side thickness.
        /// </summary>
        /// <remarks>
        /// Element accessor - get Left.
        /// Element accessor - set Left.
        /// </remarks>
        /// <seealso cref='ImGearARTLength'/>
        public int Left
        {
            get
            {
                return this.left;
            }

            set
            {
                this.left = value;
            }
        }

        /// <summary>
        /// Gets or sets right side thickness.
        /// </summary>
        /// <remarks>
        /// Element accessor - get Right.
        /// Element accessor - set Right.
        /// </remarks>
        /// <seealso cref='ImGearARTLength'/>
        public int Right
        {
            get
            {
                return this.right;
            }

            set
            {
                this.right = value;
            }
        }

        /// <summary>
        /// Gets or sets top side thickness.
        /// </summary>
        /// <remarks>
        /// Element accessor - get Top.
        /// Element accessor - set Top.
        /// </remarks>
        public int Top
        {
            get
            {
                return this.top;
            }

            set
            {
                this.top = value;
            }
        }
        public override bool Equals(object obj)
        {
            if (obj is ImGearARTThickness)
                return (ImGearARTThickness)obj == this;
            return false;
        }
        public bool Equals(ImGearARTThickness t)
        {
            return t == this;
        }
        public override int GetHashCode()
        {
            // Uses the default struct hash, which is built from the field values, so thicknesses
            // that compare equal also hash alike.
            return base.GetHashCode();
        }
    }
} // ImageGear.ART
