using System;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Represents the auxiliary data in the creating mark mode.
    /// </summary>
    public class ImGearARTFormsCreateMarkData
    {
        private ImGearARTForms annotator;
        private ImGearARTFormsMouseEventArgs mousedata;
        /// <summary>
        /// Caller-supplied data that this class never reads. It is handed back as given and may be
        /// null.
        /// </summary>
        private object customdata;

        ///<overloads>
        /// Initializes a new instance of the ImGearARTFormsCreateMarkData class.
        ///</overloads>
        ///<summary>
        /// Initializes a new instance of the ImGearARTFormsCreateMarkData class.
        ///</summary>
        internal ImGearARTFormsCreateMarkData(ImGearARTFormsMouseEventArgs mousedata, ImGearARTForms annotator, Object customdata)
        {
            // These go through the private setters. Annotator and MouseArgs are fixed after
            // construction; only CustomData can be changed later.
            this.MouseArgs = mousedata;
            this.Annotator = annotator;
            this.CustomData = customdata;
        }

        /// <summary>
        /// Gets the annotator object.
        /// </summary>
        public ImGearARTForms Annotator
        {
            get
            {
                return this.annotator;
            }
            private set
            {
                this.annotator = value;
            }
        }

        /// <summary>
        /// Gets the mouse data.
        /// </summary>
        public ImGearARTFormsMouseEventArgs MouseArgs
        {
            get
            {
                return this.mousedata;
            }
            private set
            {
                this.mousedata = value;
            }
        }
        /// <summary>
        /// Gets or sets the user data object.
        /// </summary>
        public Object CustomData
        {
            get
            {
                return this.customdata;
            }
            set
            {
                this.customdata = value;
            }
        }
    }
}
