using System;
using System.ComponentModel;
using ImageGear.Core;
namespace ImageGear.ART
{
    // =================================================================================
    /// <summary>
    /// Provides data for property change events, holding the old and new values.
    /// </summary>
    // =================================================================================
    public class ImGearARTPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        #region Private Members
        // ====================================================================
        
        //OldPropertyValue
        private object mOldPropertyValue;
        //NewPropertyValue
        private object mNewPropertyValue;
        
        
        // ====================================================================
        #endregion //Private Members
        #region ImGearARTPropertyChangedEventArgs Constructors

        // ====================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearARTPropertyChangedEventArgs"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the changing property.</param>
        /// <param name="oldPropertyValue">Old value of a property.</param>
        /// <param name="newPropertyValue">New value of a property.</param>
        // ====================================================================
        public ImGearARTPropertyChangedEventArgs(string propertyName, 
            object oldPropertyValue, 
            object newPropertyValue) : base(propertyName)
        {
            // The base class keeps the property name, and this class adds both values so a handler
            // can compare them without reading the mark again.
            OldPropertyValue = oldPropertyValue;
            NewPropertyValue = newPropertyValue;
        }
       
        
        #endregion //ImGearARTPropertyChangedEventArgs Constructors
        #region ImGearARTPropertyChangedEventArgs Properties
        // ====================================================================
        /// <summary>
        /// Gets the old value of the changing property.
        /// </summary>
        /// <value>The old property value.</value>
        // ====================================================================
        public object OldPropertyValue
        {
            // Read-only for handlers; the private setter means the value is fixed once the
            // constructor has run.
            get { return mOldPropertyValue; }
            private set { mOldPropertyValue = value; }
        }
        // ====================================================================
        /// <summary>
        /// Gets the new value of the changed property.
        /// </summary>
        /// <value>The new property value.</value>
        // ====================================================================
        public object NewPropertyValue
        {
            // Reflects the value the property holds after the change, while OldPropertyValue keeps
            // the one it replaced.
            get { return mNewPropertyValue; }
            private set { mNewPropertyValue = value; }
        }
        #endregion //ImGearARTPropertyChangedEventArgs Properties
    }
    

}
namespace ImageGear.ART
{
    using System;
    using ImageGear.Core;
    using ImageGear.ART;
    using System.ComponentModel;
    // =================================================================================
    /// <summary>
    /// Provides data for the Moved event.
    /// </summary>
    // =================================================================================
    public class ImGearARTMarkMoveEventArgs : EventArgs
    {
        #region Private Members
        // ====================================================================
        //Offset X
        private int mOffsetX;
        //Offset Y
        private int mOffsetY;
 
        // ====================================================================
        #endregion //Private Members
        #region ImGearARTMarkMoveEventArgs Constructor

        // ====================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearARTMarkMoveEventArgs"/> class.
        /// </summary>
        /// <param name="x">The x offset.</param>
        /// <param name="y">The y offset.</param>
        // ====================================================================
        internal ImGearARTMarkMoveEventArgs(int x, int y)
        {
            // The constructor is internal, so only this assembly raises move events; handlers
            // receive the shift and cannot build or change one.
            OffsetX = x;
            OffsetY = y;
        }
 
        #endregion //ImGearARTMarkMoveEventArgs Constructor

        #region ImGearARTMarkMoveEventArgs Properties

        // ====================================================================
        /// <summary>
        /// Gets the horizontal amount the ImGearARTMarkBase has shifted.
        /// </summary>
        /// <value>The offset X.</value>
        // ====================================================================
        public int OffsetX
        {
            // Like the other event data here, the private setter leaves the offset fixed for the
            // lifetime of the event object.
            get { return mOffsetX; }
            private set { mOffsetX = value; }
        }
        // ====================================================================
        /// <summary>
        /// Gets the vertical amount the ImGearARTMarkBase has shifted.
        /// </summary>
        /// <value>The offset Y.</value>
        // ====================================================================
        public int OffsetY
        {
            get { return mOffsetY; }
            private set { mOffsetY = value; }
        }
        #endregion //ImGearARTMarkMoveEventArgs Properties

    }
    // =================================================================================
    /// <summary>
    /// Provides data for the Rotated event.
    /// </summary>
    // =================================================================================
    public class ImGearARTMarkRotateEventArgs : EventArgs
    {
        #region Private Members
        // ====================================================================
        
        //Center
        private ImGearPoint mCenter;
        //RotationAngle
        private ImGearRotationValues mRotationAngle;
        
        // ====================================================================
        #endregion //Private Members
        #region ImGearARTMarkRotateEventArgs Constructor

        // ====================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearARTMarkRotateEventArgs"/> class.
        /// </summary>
        /// <param name="center">The center.</param>
        /// <param name="rotationAngle">The rotation angle.</param>
        // ====================================================================
        internal ImGearARTMarkRotateEventArgs(ImGearPoint center, 
            ImGearRotationValues rotationAngle)
        {
            // Center is kept together with the angle because a rotation is only meaningful about a
            // known pivot point.
            Center = center;
            // The angle is an ImGearRotationValues member rather than a free number, so a handler
            // sees only the steps that type defines.
            RotationAngle = rotationAngle;
        } 
       
        #endregion //ImGearARTMarkRotateEventArgs Constructor
        #region ImGearARTMarkRotateEventArgs Properties

        // ====================================================================
        /// <summary>
        /// Gets a value representing the Center of the Mark.
        /// </summary>
        /// <value>The center.</value>
        // ====================================================================
        public ImGearPoint Center
        {
            // Fixed after construction; handlers read the pivot the mark was turned about.
            get { return mCenter; }
            private set { mCenter = value; }
        }
        // ====================================================================
        /// <summary>
        /// Gets a value representing the rotation angle which was used to rotate the Mark.
        /// </summary>
        /// <value>The rotation angle.</value>
        // ====================================================================
        public ImGearRotationValues RotationAngle
        {
            get { return mRotationAngle; }
            private set { mRotationAngle = value; }
        }
        #endregion //ImGearARTMarkRotateEventArgs Properties

    }
    // =================================================================================
    /// <summary>
    /// Provides data for the Flip event.
    /// </summary>
    // =================================================================================
    public class ImGearARTMarkFlipEventArgs : EventArgs
    {
        #region Private Members
        // ====================================================================
        
        //Center
        private ImGearPoint mCenter;
        //FlipMode
        private ImGearFlipModes mFlipMode;
        
        // ====================================================================
        #endregion //Private Members
        #region ImGearARTMarkFlipEventArgs Constructors

        // ====================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearARTMarkFlipEventArgs"/> class.
        /// </summary>
        /// <param name="center">The center.</param>
        /// <param name="flipMode">The FlipMode.</param>
        // ====================================================================
        internal ImGearARTMarkFlipEventArgs(ImGearPoint center, ImGearFlipModes flipMode)
        {
            // As with rotation, the flip is stored together with the point it mirrors about, so a
            // handler can redo or undo it.
            Center = center;
            FlipMode = flipMode;
        } 
       
        #endregion //ImGearARTMarkFlipEventArgs Constructors
        #region ImGearARTMarkFlipEventArgs Properties

        // ====================================================================
        /// <summary>
        /// Gets the Center of the ImGearARTMarkBase.
        /// </summary>
        /// <value>The center.</value>
        // ====================================================================
        public ImGearPoint Center
        {
            // Read-only to handlers; set once by the internal constructor.
            get { return mCenter; }
            private set { mCenter = value; }
        }
        // ====================================================================
        /// <summary>
        /// Gets the Mode used for the flip.
        /// </summary>
        /// <value>The flip mode.</value>
        // ====================================================================
        public ImGearFlipModes FlipMode
        {
            // The mode tells a handler which axis was mirrored; it is fixed once the event object
            // exists.
            get { return mFlipMode; }
            private set { mFlipMode = value; }
        }
        #endregion //ImGearARTMarkFlipEventArgs Properties

    }
    // =================================================================================
    /// <summary>
    /// Provides data for the Scaled event.
    /// </summary>
    // =================================================================================
    public class ImGearARTMarkScaleEventArgs : EventArgs
    {
        #region Private Members
        // ====================================================================
        //Scale X
        private double mScaleX;
        //Scale Y
        private double mScaleY;
       
 
        // ====================================================================
        #endregion //Private Members
        #region ImGearARTMarkScaleEventArgs Constructors

        // ====================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearARTMarkScaleEventArgs"/> class.
        /// </summary>
        /// <param name="scaleX">The scaleX.</param>
        /// <param name="scaleY">The scaleY.</param>
        // ====================================================================
        internal ImGearARTMarkScaleEventArgs(double scaleX, double scaleY)
        {
            // The factors are doubles and are kept separately for each axis, so a scale need not
            // keep the mark's aspect; for example (2.0, 0.5) doubles the width and halves the
            // height.
            ScaleX = scaleX;
            ScaleY = scaleY;
        }
        #endregion //ImGearARTMarkScaleEventArgs Constructors
        #region ImGearARTMarkScaleEventArgs Properties

        // ====================================================================
        /// <summary>
        /// Gets the ScaleX of the ImGearARTMarkBase.
        /// </summary>
        /// <value>The scale X.</value>
        // ====================================================================
        public double ScaleX
        {
            // A factor of 1.0 leaves that axis unchanged; the event keeps whatever value it was
            // given.
            get { return mScaleX; }
            private set { mScaleX = value; }
        }
        // ====================================================================
        /// <summary>
        /// Gets the ScaleY of the ImGearARTMarkBase.
        /// </summary>
        /// <value>The scale Y.</value>
        // ====================================================================
        public double ScaleY
        {
            // Fixed after construction, like ScaleX.
            get { return mScaleY; }
            private set { mScaleY = value; }
        }
        #endregion //ImGearARTMarkScaleEventArgs Properties

    }
}
