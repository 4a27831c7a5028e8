using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Controls;
using Microsoft.Win32;
using System.Windows;

namespace A
{
    /// <summary>
    /// Base class for annotation operations.
    /// </summary>
    internal abstract class AnnotationOperation
    {
        /// <summary>
        /// Annotation page the annotation operation relates to.
        /// </summary>
        protected ImGearARTPage page;

        /// <summary>
        /// Viewer - control that implements image viewing.
        /// </summary>
        protected AnnotationToolManager viewer;

        /// <summary>
        /// Limiter of annotation in range of the image.
        /// </summary>
        private ImageAreaLimiter interactionLimiter;

        #region Abstract methods

        /// <summary>
        /// Handles the pointer movement of the operation.
        /// </summary>
        /// <param name="points">View points of the pointer movement.</param>
        /// <param name="doubleClick">Indicates whether the user double-clicked the mouse.</param>
        public abstract void Track(ImGearPoint[] points, bool doubleClick);

        /// <summary>
        /// Finishes the operation.
        /// </summary>
        /// <param name="points">View points of the pointer movement.</param>
        /// <param name="doubleClick">Indicates whether the user double-clicked the mouse.</param>
        public abstract void Finish(ImGearPoint[] points, bool doubleClick);
        #endregion

        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="viewer">Viewer.</param>
        /// <param name="page">Annotation page, to which annotation tools will be bound.</param>
        protected AnnotationOperation(AnnotationToolManager viewer, ImGearARTPage page)
        {
            // Both fields are set before the limiter is built, because the limiter is given this
            // viewer and page.
            this.viewer = viewer;
            this.page = page;

            InteractionLimiter = new ImageAreaLimiter(this.viewer, this.page);
        }

        /// <summary>
        /// Converts viewer points to image points.
        /// </summary>
        /// <param name="pointsToConvert">View points.</param>
        /// <returns>Image points.</returns>
        protected ImGearPoint[] ConvertToImagePoints(ImGearPoint[] pointsToConvert)
        {
            // The input is copied into a new array so that the in-place conversion below leaves
            // the caller's view points unchanged.
            ImGearPoint[] imagePoints = new ImGearPoint[pointsToConvert.Length];
            for (int i = 0; i < pointsToConvert.Length; ++i)
            {
                imagePoints[i].X = pointsToConvert[i].X;
                imagePoints[i].Y = pointsToConvert[i].Y;
            }
            // Converts the copy in place from device (view) coordinates to image coordinates; an
            // empty input gives an empty result.
            this.page.ConvertCoordinates(this.viewer.J, this.viewer.J.NF, ImGearCoordConvModes.DEVICE_TO_IMAGE, imagePoints);
            return imagePoints;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Limiter of annotation in range of the image.
        /// </summary>
        protected ImageAreaLimiter InteractionLimiter
        {
            get
            {
                return this.interactionLimiter;
            }

            set
            {
                this.interactionLimiter = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns an indication whether specified access rights for new annotation marks are allowed.
        /// </summary>
        /// <param name="rights">Access rights test.</param>
        /// <returns><b>true</b>, if specified access rights are allowed.</returns>
        internal bool IsAccessAllowed(ImGearARTAccessRights rights)
        {
            // With no page or no access controller, every right is treated as allowed.
            if (null != this.page)
            {
                if (null != this.page.AccessController)
                {
                    return this.page.AccessController.IsAccessAllowed(rights);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns an indication whether specified access rights are allowed for specified annotation mark.
        /// </summary>
        /// <param name="rights">Access rights test.</param>
        /// <param name="mark">Annotation mark.</param>
        /// <returns><b>true</b>, if specified access rights are allowed.</returns>
        internal bool IsAccessAllowed(ImGearARTAccessRights rights, ImGearARTMark mark)
        {
            // With no page or no access controller, every right is treated as allowed for any
            // mark.
            if (null != this.page)
            {
                if (null != this.page.AccessController)
                {
                    return this.page.AccessController.IsAccessAllowed(rights, mark);
                }
            }

            return true;
        }
        #endregion
    }
}
