/*
 * Moves marks by the offset between the first two mouse points, after converting them to device
 * coordinates. With a mark given at construction, only that mark moves. Otherwise every selected
 * mark with View and Move rights shifts, after the offset has passed through InteractionLimiter.C
 * together with the selection's bounding rectangle. J.KF(true) is called after any nonzero move,
 * and MouseMove does nothing, so the whole move happens in MouseDown.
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
    internal class MoveInteractionHandler : MarkInteractionHandler
    {
        /// <summary>
        /// Null means the current selection is moved; otherwise only this mark moves.
        /// </summary>
        ImGearARTMark _singleMark;

        public MoveInteractionHandler(YHE ear, ImGearARTPage page, ImGearARTMark singleMark)
            : base(ear, page)
        {
            _singleMark = singleMark;
        }

        public override void MouseDown(IG.ImGearPoint[]pointsArray, bool shiftPressed)
        {
            IG.ImGearPoint[] tmpArray = ConvertPoints(pointsArray);

            int horizOffset = 0, verticalOffset = 0;

            // With fewer than two points the offsets stay zero, so nothing moves and KF is not
            // called. For example, converted points (10,20) and (15,18) give offsets 5 and -2.
            if (tmpArray.Length > 1)
            {
                horizOffset = tmpArray[1].X - tmpArray[0].X;
                verticalOffset = tmpArray[1].Y - tmpArray[0].Y;

                if(_singleMark==null)
                {
                    IG.IImGearRectangle rect = GetBoundingRectangle();
                    // The offsets are passed by reference, so C may change them before any mark
                    // moves. The rect is null when no viewable mark is selected.
                    InteractionLimiter.C(rect, ref horizOffset, ref verticalOffset);
                }
            }


            if (horizOffset != 0 || verticalOffset != 0)
            {
                if (_singleMark != null)
                {
                    if (CheckAccess(ImGearARTAccessRights.View | ImGearARTAccessRights.Move, _singleMark))
                    {
                        _singleMark.Move(horizOffset, verticalOffset);
                    }
                }
                else
                {
                    // A mark moves only if it passes the access check and is selected.
                    foreach(ImGearARTMark mark in m_Pages)
                    {
                        if (CheckAccess(ImGearARTAccessRights.View | ImGearARTAccessRights.Move, mark))
                        {
                            if (m_Pages.MarkIsSelected(mark))
                            {
                                mark.Move(horizOffset, verticalOffset);
                            }
                        }
                    }
                }

                m_Editor.J.KF(true);
            }
        }

        public override void MouseMove(IG.ImGearPoint[] pointsArray, bool shiftPressed)
        {
           //no mouse move interaction for multiple or single moves...
        }

        /// <summary>
        /// Unites the bounds of the selected, viewable marks. It starts from the first such mark's
        /// bounds and joins each later mark's top-left and bottom-right corners. It returns null
        /// when no mark qualifies, and because only View is checked, marks without Move rights
        /// still widen the rectangle.
        /// </summary>
        private IG.IImGearRectangle GetBoundingRectangle()
        {
            IG.IImGearRectangle rect = null;
            foreach (ImGearARTMark mark in m_Pages)
            {
                if (CheckAccess(ImGearARTAccessRights.View, mark))
                {
                    if (m_Pages.MarkIsSelected(mark))
                    {
                        if (rect != null)
                        {
                            rect.Join(new ImGearPoint(mark.Bounds.Left, mark.Bounds.Top));
                            rect.Join(new ImGearPoint(mark.Bounds.Right, mark.Bounds.Bottom));
                        }
                        else
                        {
                            rect = new IG.ImGearRectangle(mark.Bounds);
                        }
                    }
                }
            }

            return rect;
        }
	}
}
