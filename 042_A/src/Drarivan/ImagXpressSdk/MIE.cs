using System.Windows.Controls;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Controls;
using ImageGear.ART;


namespace A
{
    /// <summary>
    /// This class handles the context menu for the shape classes, namely
    /// Line, Polygon, Curve, Rectangle, Ellipse, FreeForm, and Protractor. 
    /// </summary>
    internal class MIE: AnnotatorContextMenu
    {
        /// <summary>
        /// The shape commands below read and change this curve instead of a mark held by the base
        /// class.
        /// </summary>
        private ImGearARTCurve curve = null;

        #region Constructor / Destructor

        /// <summary>
        /// Constructor for all of the shapes.  
        /// </summary>
        /// <param name="annotator">A reference to the annotator object.</param>
        /// <param name="newShape">reference to the new shape.</param>
        public MIE(AnnotatorView annotator, ImGearARTCurve newShape)
            : base(annotator)
        {
            curve = newShape;
        }

        #endregion

        #region Transform

        protected override void K(ref MenuItem menu)
        {
            // If the Width option is clicked, check the width of the Line.
            if (menu.Command == annotator.SH)
            {
                // A negative result from TF is treated as no width, so that entry is never
                // checked.
                int width = annotator.TF(menu.CommandParameter);

                if (width >= 0)
                {
                    if (curve.Width == width)
                    {
                        menu.IsChecked = true;
                    }
                }
            }

            // If the Style option is clicked, check the style of the Line.
            else if (menu.Command == annotator.VH)
            {
                // A parameter of another type leaves the style entry unchecked rather than
                // throwing.
                if (menu.CommandParameter is ImGearARTPenStyle)
                {
                    ImGearARTPenStyle style = (ImGearARTPenStyle)menu.CommandParameter;

                    if (curve.Style == style)
                    {
                        menu.IsChecked = true;
                    }
                }
            }

            // Otherwise, default to the base Transform method.
            else
            {
                base.K(ref menu);
            }
        }
        #endregion


        #region Overriden Commands

        public override void L(int width)
        {
            // Negative widths are ignored and the annotator is not refreshed.
            if (width >= 0)
            {
                curve.Width = width;
                annotator.KF(true);
            }
        }

        public override void O(ImGearARTPenStyle style)
        {
            curve.Style = style;
            annotator.KF(true);
        }

        #endregion

        /// <summary>
        /// Overridden so the base cut, copy, delete and reorder commands act on this curve.
        /// </summary>
        public override ImGearARTMark D()
        {
            return curve;
        }
    }
}
