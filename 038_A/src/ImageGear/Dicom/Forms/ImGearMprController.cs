using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Formats.DICOM;
using ImageGear.Windows.Forms;

namespace ImageGear.Dicom.Forms
{
    /// <summary>
    /// Base of the axial, coronal and sagittal MPR controllers. A controller shows one plane of the
    /// slice stack in its page view: slices of (Right - Left) x (Bottom - Top) pixels, numbered
    /// Z1 .. Z2 - 1. Reference lines on its page mark where the other planes cut the slice, and
    /// the views linked to a line show the plane through that line.
    /// </summary>
    public abstract class ImGearMprController
    {
        private readonly ImGearPageView pageView;
        private readonly ImGearARTForms artForms;
        private readonly ImGearMprSettings settings = new ImGearMprSettings();
        private ImGearDocumentPageArray pages;
        private ImGearMprViewType pagesViewType;
        private int pageNumber;
        private int left;
        private int right;
        private int top;
        private int bottom;
        private int z1;
        private int z2;

        static ImGearMprController()
        {
            // The reference lines are dragged through VFB and drawn through UFB, found by the
            // mark's user type.
            ImGearARTFormsMarkController.RegisterCustomController(typeof(A.WFB).Name, new A.VFB());
            ImGearARTCustomDrawingController.RegisterCustomController(typeof(A.WFB).Name, new A.UFB());
        }

        protected ImGearMprController(ImGearPageView pageView)
        {
            if (pageView == null)
                throw new ArgumentNullException("pageView");
            this.pageView = pageView;
            this.artForms = new ImGearARTForms(pageView);
        }

        public ImGearPageView PageView
        {
            get { return pageView; }
        }

        /// <summary>
        /// The annotation layer of the page view that holds the reference lines.
        /// </summary>
        internal ImGearARTForms LB
        {
            get { return artForms; }
        }

        public ImGearMprSettings Settings
        {
            get { return settings; }
        }

        public ImGearDocumentPageArray Pages
        {
            get { return pages; }
        }

        /// <summary>
        /// The plane the slice stack was acquired in.
        /// </summary>
        public ImGearMprViewType PagesViewType
        {
            get { return pagesViewType; }
        }

        protected abstract ImGearMprViewType ControllerType { get; }

        /// <summary>
        /// The reference line drawn for the given view type, or null.
        /// </summary>
        internal abstract A.WFB FB(IGMprViewType viewType);

        /// <summary>
        /// The views linked to the reference line of the given view type, or null.
        /// </summary>
        internal abstract ICollection<ImGearPageView> GB(IGMprViewType viewType);

        protected internal abstract int CalculatePageCount();

        protected internal abstract IImGearSize CalculateInitialSize(out int pageCount);

        public int Left
        {
            get { return left; }
            set { left = value; }
        }

        public int Right
        {
            get { return right; }
            set { right = value; }
        }

        public int Top
        {
            get { return top; }
            set { top = value; }
        }

        public int Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }

        public int Z1
        {
            get { return z1; }
            set { z1 = value; }
        }

        public int Z2
        {
            get { return z2; }
            set { z2 = value; }
        }

        /// <summary>
        /// The number of slices of this plane in the whole stack.
        /// </summary>
        public int PageCount
        {
            get { return pages == null || pages.Count == 0 ? 0 : CalculatePageCount(); }
        }

        /// <summary>
        /// The slice shown. Setting it renders the slice into the page view and the planes through
        /// the reference lines into the linked views.
        /// </summary>
        public int PageNumber
        {
            get { return pageNumber; }
            set
            {
                pageNumber = value;
                ShowPage();
            }
        }

        /// <summary>
        /// Gives the controller the slice stack, acquired in the given plane, and shows its first
        /// slice over the whole stack.
        /// </summary>
        public void SetPages(ImGearDocumentPageArray pageCollection, ImGearMprViewType collectionViewType)
        {
            pages = pageCollection;
            pagesViewType = collectionViewType;
            ResetBounds();
            pageNumber = z1;
            ShowPage();
        }

        /// <summary>
        /// Brings the controller back to the whole stack and puts the oblique line back on the
        /// slice diagonal.
        /// </summary>
        public void ConfigureObliqueLine()
        {
            ResetBounds();
            A.WFB oblique = FB(IGMprViewType.Oblique);
            if (oblique != null)
            {
                oblique.StartPoint = new ImGearPoint(0, 0);
                oblique.EndPoint = new ImGearPoint(Math.Max(right - left - 1, 0), Math.Max(bottom - top - 1, 0));
                oblique.CoordChanged = false;
            }
        }

        /// <summary>
        /// The part of the current slice that the given plane shows: the reference line of that
        /// plane, or the whole slice for this controller's own plane. Coordinates are relative to
        /// the slice (Left, Top).
        /// </summary>
        internal ImGearRectangle GetDisplayArea(IGMprViewType viewType)
        {
            A.WFB line = FB(viewType);
            if (line != null)
            {
                return new ImGearRectangle(line.StartPoint, line.EndPoint);
            }
            return new ImGearRectangle(0, 0, right - left, bottom - top);
        }

        /// <summary>
        /// Renders the plane through the given area of the current slice, from its start to its
        /// end, over the depth range Z1 .. Z2 - 1: one image row per depth, sampled along the line.
        /// With show set, the views linked to the reference line that covers this area get the page.
        /// </summary>
        public ImGearRasterPage GetRenderedPage(ImGearRectangle area, bool show)
        {
            if (pages == null || pages.Count == 0)
                return null;

            ImGearRasterPage page = RenderLine(area.StartPoint, area.EndPoint);
            if (show)
            {
                foreach (IGMprViewType viewType in Enum.GetValues(typeof(IGMprViewType)))
                {
                    A.WFB line = FB(viewType);
                    ICollection<ImGearPageView> views = GB(viewType);
                    if (line == null || views == null)
                        continue;
                    ImGearRectangle lineArea = new ImGearRectangle(line.StartPoint, line.EndPoint);
                    if (lineArea.Left != area.Left || lineArea.Top != area.Top || lineArea.Right != area.Right || lineArea.Bottom != area.Bottom)
                        continue;
                    foreach (ImGearPageView view in views)
                    {
                        view.Page = page;
                        view.Update();
                    }
                }
            }
            return page;
        }

        public void MouseDown(object sender, MouseEventArgs e)
        {
            artForms.MouseDown(sender, e);
        }

        public void MouseUp(object sender, MouseEventArgs e)
        {
            artForms.MouseUp(sender, e);
            UpdateChangedLines();
        }

        public void MouseMove(object sender, MouseEventArgs e)
        {
            artForms.MouseMove(sender, e);
            UpdateChangedLines();
        }

        /// <summary>
        /// The line mark at the given index of the annotation page.
        /// </summary>
        internal A.WFB OB(int index)
        {
            return artForms.Page.MarkGet(index) as A.WFB;
        }

        /// <summary>
        /// Adds a line to the annotation page in image coordinates and gives its index.
        /// </summary>
        internal int PB(A.WFB mark)
        {
            mark.Z1 = z1;
            mark.Z2 = z2;
            mark.CoordChanged = false;
            int index = artForms.Page.AddMark(mark, ImGearARTCoordinatesType.IMAGE_COORD);
            UpdateLinkedViews();
            return index;
        }

        /// <summary>
        /// A horizontal line across the middle of the slice, dragged up and down.
        /// </summary>
        internal A.WFB QB(IImGearRGBQuad color)
        {
            int width = right - left;
            int middle = (bottom - top) / 2;
            return new A.WFB(new ImGearPoint(0, middle), new ImGearPoint(Math.Max(width - 1, 0), middle), color, IGMprLineResizeMode.Vertical);
        }

        /// <summary>
        /// A vertical line down the middle of the slice, dragged left and right.
        /// </summary>
        internal A.WFB RB(IImGearRGBQuad color)
        {
            int height = bottom - top;
            int middle = (right - left) / 2;
            return new A.WFB(new ImGearPoint(middle, 0), new ImGearPoint(middle, Math.Max(height - 1, 0)), color, IGMprLineResizeMode.Horizontal);
        }

        /// <summary>
        /// A line along the slice diagonal whose ends move freely.
        /// </summary>
        internal A.WFB SB(IImGearRGBQuad color)
        {
            return new A.WFB(new ImGearPoint(0, 0), new ImGearPoint(Math.Max(right - left - 1, 0), Math.Max(bottom - top - 1, 0)), color, IGMprLineResizeMode.Both);
        }

        private void ResetBounds()
        {
            if (pages == null || pages.Count == 0)
            {
                left = right = top = bottom = z1 = z2 = 0;
                return;
            }
            int count;
            IImGearSize size = CalculateInitialSize(out count);
            left = 0;
            top = 0;
            right = size.Width;
            bottom = size.Height;
            z1 = 0;
            z2 = count;
        }

        private void ShowPage()
        {
            if (pages == null || pages.Count == 0)
                return;
            pageView.Page = RenderSlice(pageNumber);
            UpdateLinkedViews();
            pageView.Update();
        }

        /// <summary>
        /// After a line was dragged, the views linked to it show the plane through its new place.
        /// </summary>
        private void UpdateChangedLines()
        {
            bool changed = false;
            foreach (IGMprViewType viewType in Enum.GetValues(typeof(IGMprViewType)))
            {
                A.WFB line = FB(viewType);
                if (line != null && line.CoordChanged)
                {
                    line.CoordChanged = false;
                    changed = true;
                }
            }
            if (changed)
                UpdateLinkedViews();
        }

        private void UpdateLinkedViews()
        {
            foreach (IGMprViewType viewType in Enum.GetValues(typeof(IGMprViewType)))
            {
                ICollection<ImGearPageView> views = GB(viewType);
                A.WFB line = FB(viewType);
                if (views == null || line == null || views.Count == 0)
                    continue;
                ImGearRasterPage page = RenderLine(line.StartPoint, line.EndPoint);
                foreach (ImGearPageView view in views)
                {
                    view.Page = page;
                    view.Update();
                }
            }
        }

        /// <summary>
        /// Slice z of this plane, inside Left .. Right and Top .. Bottom.
        /// </summary>
        private ImGearRasterPage RenderSlice(int z)
        {
            int width = Math.Max(right - left, 1);
            int height = Math.Max(bottom - top, 1);
            ImGearRasterPage page = CreatePage(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    CopyVoxel(page, x, y, left + x, top + y, z);
                }
            }
            return page;
        }

        /// <summary>
        /// The plane through a line of the slice: one row per depth Z1 .. Z2 - 1, sampled at every
        /// pixel step along the line.
        /// </summary>
        private ImGearRasterPage RenderLine(ImGearPoint start, ImGearPoint end)
        {
            int dx = end.X - start.X;
            int dy = end.Y - start.Y;
            int steps = Math.Max(Math.Abs(dx), Math.Abs(dy));
            int width = steps + 1;
            int height = Math.Max(z2 - z1, 1);
            ImGearRasterPage page = CreatePage(width, height);
            for (int i = 0; i < width; i++)
            {
                int x = left + start.X + (steps == 0 ? 0 : (int)Math.Round((double)dx * i / steps));
                int y = top + start.Y + (steps == 0 ? 0 : (int)Math.Round((double)dy * i / steps));
                for (int z = z1; z < z1 + height; z++)
                {
                    CopyVoxel(page, i, z - z1, x, y, z);
                }
            }
            return page;
        }

        private ImGearRasterPage CreatePage(int width, int height)
        {
            ImGearPage first = pages[0];
            ImGearRasterPage page = new ImGearRasterPage(width, height, first.DIB.ColorSpace, first.DIB.ChannelDepths, true);
            ImGearRasterPage raster = first as ImGearRasterPage;
            if (raster != null)
                page.DICOMDisplaySettings = raster.DICOMDisplaySettings;
            return page;
        }

        /// <summary>
        /// Copies the stack pixel at (x, y) of slice z of this plane to (toX, toY) of the page. A
        /// point outside the stack leaves the pixel black.
        /// </summary>
        private void CopyVoxel(ImGearRasterPage page, int toX, int toY, int x, int y, int z)
        {
            int pageIndex;
            int column;
            int row;
            if (pagesViewType == ControllerType
              || (pagesViewType != ImGearMprViewType.Axial && pagesViewType != ImGearMprViewType.Coronal && pagesViewType != ImGearMprViewType.Sagittal))
            {
                // The plane the stack was acquired in (or another one): its pages as they are.
                pageIndex = z;
                column = x;
                row = y;
            }
            else if (ControllerType == ImGearMprViewType.Sagittal
              || (ControllerType == ImGearMprViewType.Coronal && pagesViewType == ImGearMprViewType.Sagittal))
            {
                // One slice per page column: a row of the slice runs down the page rows, its
                // height across the pages.
                pageIndex = y;
                column = z;
                row = x;
            }
            else
            {
                // One slice per page row: a row of the slice runs along the page row, its height
                // across the pages.
                pageIndex = y;
                column = x;
                row = z;
            }
            if (pageIndex < 0 || pageIndex >= pages.Count)
                return;
            ImGearDIB dib = pages[pageIndex].DIB;
            if (column < 0 || row < 0 || column >= dib.Width || row >= dib.Height)
                return;
            page.DIB.UpdatePixelFrom(toX, toY, dib.GetPixelCopy(column, row));
        }
    }
}
