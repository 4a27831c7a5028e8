using System.Collections;
using ImageGear.ART;

namespace ImageGear.Windows.Controls.Annotations.ART
{
    /// <summary>
    /// The page view's mark commands (cut, copy, paste, delete, order, thickness), carried out on
    /// the selected marks of the view's annotation page.
    /// </summary>
    internal class MarkTool
    {
        private readonly EAHandlerMGR manager;

        public MarkTool(EAHandlerMGR manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// The first selected mark of the page, or null when none is selected.
        /// </summary>
        public ImGearARTMark GetSelectedMark()
        {
            ImGearARTPage page = manager.Page;
            if (page == null)
                return null;
            foreach (ImGearARTMark mark in page)
            {
                if (page.MarkIsSelected(mark))
                    return mark;
            }
            return null;
        }

        private ArrayList GetSelectedMarks()
        {
            ArrayList marks = new ArrayList();
            ImGearARTPage page = manager.Page;
            if (page != null)
            {
                foreach (ImGearARTMark mark in page)
                {
                    if (page.MarkIsSelected(mark))
                        marks.Add(mark);
                }
            }
            return marks;
        }

        /// <summary>
        /// Whether the page holds marks to paste.
        /// </summary>
        public bool CanPaste
        {
            get { return manager.Page != null && manager.Page.PasteCount > 0; }
        }

        public void Cut()
        {
            ArrayList marks = GetSelectedMarks();
            if (marks.Count == 0)
                return;
            manager.Page.CutMarks(marks);
            manager.Refresh();
        }

        public void Copy()
        {
            ArrayList marks = GetSelectedMarks();
            if (marks.Count == 0)
                return;
            manager.Page.CopyMarks(marks);
        }

        public void Paste()
        {
            if (!CanPaste)
                return;
            manager.Page.PasteMarks();
            manager.Refresh();
        }

        public void Delete()
        {
            ArrayList marks = GetSelectedMarks();
            if (marks.Count == 0)
                return;
            manager.Page.RemoveMarks(marks);
            manager.Refresh();
        }

        public void BringToFront()
        {
            foreach (ImGearARTMark mark in GetSelectedMarks())
                manager.Page.MarkBringToFront(mark);
            manager.Refresh();
        }

        public void SendToBack()
        {
            foreach (ImGearARTMark mark in GetSelectedMarks())
                manager.Page.MarkSendToBack(mark);
            manager.Refresh();
        }

        /// <summary>
        /// Gives the selected marks the line or border thickness; marks without one keep theirs.
        /// </summary>
        public void SetMarkThickness(int thickness)
        {
            foreach (ImGearARTMark mark in GetSelectedMarks())
            {
                if (mark is ImGearARTLine)
                    ((ImGearARTLine)mark).Width = thickness;
                else if (mark is ImGearARTCurve)
                    ((ImGearARTCurve)mark).Width = thickness;
                else if (mark is ImGearARTPolyline)
                    ((ImGearARTPolyline)mark).Width = thickness;
                else if (mark is ImGearARTEllipse)
                    ((ImGearARTEllipse)mark).Border = WithWidth(((ImGearARTEllipse)mark).Border, thickness);
                else if (mark is ImGearARTRectangle)
                    ((ImGearARTRectangle)mark).Border = WithWidth(((ImGearARTRectangle)mark).Border, thickness);
                else if (mark is ImGearARTPolygon)
                    ((ImGearARTPolygon)mark).Border = WithWidth(((ImGearARTPolygon)mark).Border, thickness);
            }
            manager.Refresh();
        }

        private static ImGearARTBorder WithWidth(ImGearARTBorder border, int width)
        {
            border.Width = width;
            return border;
        }
    }
}
