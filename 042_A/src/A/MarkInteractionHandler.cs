/*
 * Base class for mouse-driven mark interactions on one page. Subclasses receive point arrays
 * through MouseDown and MouseMove, can map them from image to device coordinates through the
 * editor's J view, and check each action against the page's access controller. The constructor
 * stores the editor and the page, then builds a GIE from both, which subclasses read through
 * InteractionLimiter.
 */
using System.Windows.Controls;
using System.Windows;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using System.Resources;

using IG = ImageGear.Core;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.TextFormatting;
namespace A
{
    internal abstract class MarkInteractionHandler
    {
        protected MarkInteractionHandler(YHE ear, ImGearARTPage page)
        {
            m_Editor = ear;
            m_Pages = page;
            InteractionLimiter = new GIE(m_Editor, m_Pages);
        }

        protected ImGearARTPage m_Pages;
        protected YHE m_Editor;

        public abstract void MouseDown(IG.ImGearPoint[] pointsArray, bool shiftPressed);

        public abstract void MouseMove(IG.ImGearPoint[] pointsArray, bool shiftPressed);

        /// <summary>
        /// Returns a new array, so the caller's points are left unchanged. An empty input gives an
        /// empty result, and a null input throws on Length.
        /// </summary>
        protected IG.ImGearPoint[] ConvertPoints(IG.ImGearPoint[] pointsArray)
        {


            IG.ImGearPoint[] tmpArray = new ImGearPoint[pointsArray.Length];
            for (int i = 0; i < pointsArray.Length; i++)
            {
                tmpArray[i].X = pointsArray[i].X;
                tmpArray[i].Y = pointsArray[i].Y;
            }

            // The conversion writes back into tmpArray. The explicit cast throws if J.NF does not
            // implement IImGearPageDisplay.
            m_Pages.ConvertCoordinates(m_Editor.J, (IImGearPageDisplay)m_Editor.J.NF, ImGearCoordConvModes.IMAGE_TO_DEVICE, tmpArray);

            return tmpArray;
        }

        private GIE _interactionLimiter;
        protected GIE InteractionLimiter
        {
            get { return _interactionLimiter; }
            set { _interactionLimiter = value; }
        }

        /// <summary>
        /// As with the static helpers, a null page or controller grants every right.
        /// </summary>
        internal bool CheckAccess(ImGearARTAccessRights rights)
        {
            if (m_Pages != null)
            {
                if (m_Pages.AccessController != null)
                {
                    return m_Pages.AccessController.IsAccessAllowed(rights);
                }
            }
            return true;
        }
        internal bool CheckAccess(ImGearARTAccessRights rights, ImGearARTMark mark)
        {
            if (m_Pages != null)
            {
                if (m_Pages.AccessController != null)
                {
                    return m_Pages.AccessController.IsAccessAllowed(rights, mark);
                }
            }
            return true;
        }
    }
}
