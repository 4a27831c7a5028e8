using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using A;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats.DICOM;
using IGMprViewType = ImageGear.Dicom.Forms.IGMprViewType;
using IGMprLineResizeMode = ImageGear.Dicom.Forms.IGMprLineResizeMode;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Base of the axial, coronal and sagittal MPR controllers. A controller shows one plane of the
    /// slice stack in its page display: slices of (Right - Left) x (Bottom - Top) pixels, numbered
    /// MinimumPageNumber .. MaximumPageNumber. Reference lines on its annotation page mark where the
    /// other planes cut the slice, and the display linked to a line shows the plane through it.
    /// </summary>
    public abstract class ImGearMprController : Control
    {
        /// <summary>
        /// Identifies the <see cref="PageDisplay"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageDisplayProperty =
            DependencyProperty.Register("PageDisplay", typeof(ImGearPresentationPageDisplay), typeof(ImGearMprController), new PropertyMetadata(null, OnPageDisplayChanged));

        /// <summary>
        /// Identifies the <see cref="PageNumber"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageNumberProperty =
            DependencyProperty.Register("PageNumber", typeof(int), typeof(ImGearMprController), new PropertyMetadata(0, OnPageNumberChanged));

        /// <summary>
        /// Identifies the <see cref="MinimumPageNumber"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumPageNumberProperty =
            DependencyProperty.Register("MinimumPageNumber", typeof(int), typeof(ImGearMprController), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="MaximumPageNumber"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumPageNumberProperty =
            DependencyProperty.Register("MaximumPageNumber", typeof(int), typeof(ImGearMprController), new PropertyMetadata(0));

        static ImGearMprController()
        {
            // The reference lines are drawn through MprLinePresentationController and dragged
            // through MprLineAnnotatorController, found by the mark's user type.
            ImGearARTCustomPresentationController.RegisterCustomController(typeof(WFB).Name, new MprLinePresentationController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(WFB).Name, new MprLineAnnotatorController());
        }

        private readonly ImGearMprSettings settings = new ImGearMprSettings();
        private ImGearDocumentPageArray pages;
        private ImGearMprViewType pagesViewType;
        private ImGearARTPage subscribedPage;
        private int left;
        private int right;
        private int top;
        private int bottom;

        /// <summary>
        /// Gets the display of this controller's plane.
        /// </summary>
        public ImGearPresentationPageDisplay PageDisplay
        {
            get { return (ImGearPresentationPageDisplay)GetValue(PageDisplayProperty); }
        }

        /// <summary>
        /// Gets or sets the slice shown.
        /// </summary>
        public int PageNumber
        {
            get { return (int)GetValue(PageNumberProperty); }
            set { SetValue(PageNumberProperty, value); }
        }

        /// <summary>
        /// Gets the first slice that can be shown.
        /// </summary>
        public int MinimumPageNumber
        {
            get { return (int)GetValue(MinimumPageNumberProperty); }
        }

        /// <summary>
        /// Gets the last slice that can be shown.
        /// </summary>
        public int MaximumPageNumber
        {
            get { return (int)GetValue(MaximumPageNumberProperty); }
        }

        /// <summary>
        /// Gets the line colours of this controller.
        /// </summary>
        public ImGearMprSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// Gets the slice stack.
        /// </summary>
        public ImGearDocumentPageArray Pages
        {
            get { return pages; }
        }

        /// <summary>
        /// Gets the plane the slice stack was acquired in.
        /// </summary>
        public ImGearMprViewType PagesViewType
        {
            get { return pagesViewType; }
        }

        /// <summary>
        /// Gets the number of slices of this plane in the whole stack.
        /// </summary>
        public int PageCount
        {
            get { return pages == null || pages.Count == 0 ? 0 : CalculatePageCount(); }
        }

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

        protected abstract ImGearMprViewType ControllerType { get; }

        /// <summary>
        /// The reference line drawn for the given view type, or null.
        /// </summary>
        internal abstract WFB GetMark(IGMprViewType forViewType);

        /// <summary>
        /// The display linked to the reference line of the given view type, or null.
        /// </summary>
        internal abstract ImGearPresentationPageDisplay GetPageDisplay(IGMprViewType forViewType);

        protected internal abstract int CalculatePageCount();

        protected internal abstract IImGearSize CalculateInitialSize(out int pageCount);

        /// <summary>
        /// Gives the controller the slice stack, acquired in the given plane, over the whole stack.
        /// </summary>
        public void SetPages(ImGearDocumentPageArray pageCollection, ImGearMprViewType collectionViewType)
        {
            pages = pageCollection;
            pagesViewType = collectionViewType;
            ClearToFirstPage();
        }

        /// <summary>
        /// Brings the controller back to the whole stack.
        /// </summary>
        internal void ClearToFirstPage()
        {
            int count = 0;
            if (pages != null && pages.Count > 0)
            {
                IImGearSize size = CalculateInitialSize(out count);
                right = size.Width;
                bottom = size.Height;
            }
            else
            {
                right = bottom = 0;
            }
            left = top = 0;
            SetValue(MinimumPageNumberProperty, 0);
            SetValue(MaximumPageNumberProperty, Math.Max(count - 1, 0));
        }

        /// <summary>
        /// Shows the given slice and, in the linked displays, the planes through its reference lines.
        /// </summary>
        internal void ProcessPageUpdate(int pageNumber)
        {
            if (pages == null || pages.Count == 0 || PageDisplay == null)
                return;
            foreach (IGMprViewType viewType in Enum.GetValues(typeof(IGMprViewType)))
            {
                ImGearMprLayout layout = GetCurrentLayoutByViewType(viewType);
                if (layout != null)
                    GetIntersectionView(layout, true);
            }
        }

        /// <summary>
        /// Where the given plane cuts the current slice: its reference line, or the whole slice
        /// for this controller's own plane; null when there is no such line.
        /// </summary>
        internal ImGearMprLayout GetCurrentLayoutByViewType(IGMprViewType viewType)
        {
            if ((int)viewType == (int)ControllerType)
            {
                return new ImGearMprLayout(new ImGearPoint(0, 0), new ImGearPoint(right - left, bottom - top)) { ViewType = viewType };
            }
            WFB mark = GetMark(viewType);
            if (mark == null)
                return null;
            return new ImGearMprLayout(mark.StartPoint, mark.EndPoint) { ViewType = viewType };
        }

        /// <summary>
        /// Renders the plane of the layout: the current slice for this controller's own plane,
        /// otherwise one image row per slice MinimumPageNumber .. MaximumPageNumber, sampled along
        /// the line. With show set, the page goes to the display of that plane.
        /// </summary>
        internal ImGearRasterPage GetIntersectionView(ImGearMprLayout layout, bool show)
        {
            if (layout == null || pages == null || pages.Count == 0)
                return null;
            ImGearRasterPage page;
            ImGearPresentationPageDisplay display;
            if ((int)layout.ViewType == (int)ControllerType)
            {
                page = RenderSlice(PageNumber);
                display = PageDisplay;
            }
            else
            {
                page = RenderLine(layout.StartPoint, layout.EndPoint);
                display = GetPageDisplay(layout.ViewType);
            }
            if (show && display != null)
            {
                ImGearPageDisplay inner = (ImGearPageDisplay)display.InternalUseOnly();
                ImGearAnnotationPage artPage = inner.InternalARTPage;
                display.Page = page;
                // The reference lines stay on the display when its page is replaced.
                if (artPage != null && inner.InternalARTPage == null)
                    inner.InternalARTPage = artPage;
            }
            return page;
        }

        /// <summary>
        /// Follows changes of the reference lines, so dragging a line updates the linked displays.
        /// </summary>
        internal void SubscribeItems()
        {
            ImGearARTPage artPage = GetARTPage(true);
            if (artPage == null || artPage == subscribedPage)
                return;
            if (subscribedPage != null)
                subscribedPage.MarkChanged -= ArtPage_MarkChanged;
            artPage.MarkChanged += ArtPage_MarkChanged;
            subscribedPage = artPage;
        }

        internal void SubscribeAxialItems()
        {
            ShowLine(IGMprViewType.Axial);
        }

        internal void SubscribeCoronalItems()
        {
            ShowLine(IGMprViewType.Coronal);
        }

        internal void SubscribeSagittalItems()
        {
            ShowLine(IGMprViewType.Sagittal);
        }

        internal void SubscribeObliqueItems()
        {
            ShowLine(IGMprViewType.Oblique);
        }

        internal void ClearAxialItems()
        {
            HideLine(IGMprViewType.Axial);
        }

        internal void ClearCoronalItems()
        {
            HideLine(IGMprViewType.Coronal);
        }

        internal void ClearSagittalItems()
        {
            HideLine(IGMprViewType.Sagittal);
        }

        internal void ClearObliqueItems()
        {
            HideLine(IGMprViewType.Oblique);
        }

        /// <summary>
        /// A horizontal line across the middle of the slice, dragged up and down.
        /// </summary>
        internal WFB CreateHorizontalLineMark(SolidColorBrush brush)
        {
            int middle = (bottom - top) / 2;
            return new WFB(new ImGearPoint(0, middle), new ImGearPoint(Math.Max(right - left - 1, 0), middle), ToQuad(brush), IGMprLineResizeMode.Vertical);
        }

        /// <summary>
        /// A vertical line down the middle of the slice, dragged left and right.
        /// </summary>
        internal WFB CreateVerticalLineMark(SolidColorBrush brush)
        {
            int middle = (right - left) / 2;
            return new WFB(new ImGearPoint(middle, 0), new ImGearPoint(middle, Math.Max(bottom - top - 1, 0)), ToQuad(brush), IGMprLineResizeMode.Horizontal);
        }

        /// <summary>
        /// A line along the slice diagonal whose ends move freely.
        /// </summary>
        internal WFB CreateObliqueLineMark(SolidColorBrush brush)
        {
            return new WFB(new ImGearPoint(0, 0), new ImGearPoint(Math.Max(right - left - 1, 0), Math.Max(bottom - top - 1, 0)), ToQuad(brush), IGMprLineResizeMode.Both);
        }

        /// <summary>
        /// Adds a line to the annotation page of the display in image coordinates and gives its
        /// index; the display gets an annotation page when it has none.
        /// </summary>
        internal int AddMark(WFB mark)
        {
            mark.Z1 = MinimumPageNumber;
            mark.Z2 = MaximumPageNumber + 1;
            return GetARTPage(true).AddMark(mark, ImGearARTCoordinatesType.IMAGE_COORD);
        }

        /// <summary>
        /// The line at the given index of the annotation page.
        /// </summary>
        internal WFB GetMarkByIndex(int index)
        {
            ImGearARTPage artPage = GetARTPage(false);
            return artPage == null ? null : artPage.MarkGet(index) as WFB;
        }

        /// <summary>
        /// A new display shows the current slice at once, so reference lines can be put on it.
        /// </summary>
        private static void OnPageDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImGearMprController controller = (ImGearMprController)d;
            ImGearPresentationPageDisplay display = e.NewValue as ImGearPresentationPageDisplay;
            if (display != null && controller.pages != null && controller.pages.Count > 0)
                display.Page = controller.RenderSlice(controller.PageNumber);
        }

        private static void OnPageNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImGearMprController)d).ProcessPageUpdate((int)e.NewValue);
        }

        private void ArtPage_MarkChanged(object sender, ImGearARTMarkEventArgs e)
        {
            foreach (IGMprViewType viewType in Enum.GetValues(typeof(IGMprViewType)))
            {
                WFB mark = GetMark(viewType);
                if (mark != null && mark.CoordChanged)
                {
                    mark.CoordChanged = false;
                    GetIntersectionView(GetCurrentLayoutByViewType(viewType), true);
                }
            }
        }

        private ImGearARTPage GetARTPage(bool create)
        {
            if (PageDisplay == null)
                return null;
            ImGearPageDisplay inner = (ImGearPageDisplay)PageDisplay.InternalUseOnly();
            if (inner.InternalARTPage == null && create)
                inner.InternalARTPage = new ImGearARTPage();
            return inner.InternalARTPage as ImGearARTPage;
        }

        /// <summary>
        /// Puts the reference line of the given plane on the slice, through the controller's own
        /// method for that line.
        /// </summary>
        private void ShowLine(IGMprViewType viewType)
        {
            ImGearMprAxialController axial = this as ImGearMprAxialController;
            ImGearMprCoronalController coronal = this as ImGearMprCoronalController;
            ImGearMprSagittalController sagittal = this as ImGearMprSagittalController;
            switch (viewType)
            {
                case IGMprViewType.Axial:
                    if (coronal != null) coronal.AddAxialLine();
                    if (sagittal != null) sagittal.AddAxialLine();
                    break;
                case IGMprViewType.Coronal:
                    if (axial != null) axial.ShowCoronalLine();
                    if (sagittal != null) sagittal.AddCoronalLine();
                    break;
                case IGMprViewType.Sagittal:
                    if (axial != null) axial.ShowSagittalLine();
                    if (coronal != null) coronal.AddSagittalLine();
                    break;
                case IGMprViewType.Oblique:
                    if (axial != null) axial.ShowObliqueLine();
                    if (coronal != null) coronal.AddObliqueLine();
                    if (sagittal != null) sagittal.AddObliqueLine();
                    break;
            }
        }

        /// <summary>
        /// Takes the reference line of the given plane off the slice once its display is unlinked.
        /// </summary>
        private void HideLine(IGMprViewType viewType)
        {
            ImGearMprAxialController axial = this as ImGearMprAxialController;
            ImGearMprCoronalController coronal = this as ImGearMprCoronalController;
            ImGearMprSagittalController sagittal = this as ImGearMprSagittalController;
            switch (viewType)
            {
                case IGMprViewType.Axial:
                    if (coronal != null) coronal.RemoveAxialLine();
                    if (sagittal != null) sagittal.RemoveAxialLine();
                    break;
                case IGMprViewType.Coronal:
                    if (axial != null) axial.HideCoronalLine();
                    if (sagittal != null) sagittal.RemoveCoronalLine();
                    break;
                case IGMprViewType.Sagittal:
                    if (axial != null) axial.HideSagittalLine();
                    if (coronal != null) coronal.RemoveSagittalLine();
                    break;
                case IGMprViewType.Oblique:
                    if (axial != null) axial.HideObliqueLine();
                    if (coronal != null) coronal.RemoveObliqueLine();
                    if (sagittal != null) sagittal.RemoveObliqueLine();
                    break;
            }
        }

        private static ImGearRGBQuad ToQuad(SolidColorBrush brush)
        {
            return new ImGearRGBQuad(brush.Color.R, brush.Color.G, brush.Color.B);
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
        /// The plane through a line of the slice: one row per slice MinimumPageNumber ..
        /// MaximumPageNumber, sampled at every pixel step along the line.
        /// </summary>
        private ImGearRasterPage RenderLine(ImGearPoint start, ImGearPoint end)
        {
            int dx = end.X - start.X;
            int dy = end.Y - start.Y;
            int steps = Math.Max(Math.Abs(dx), Math.Abs(dy));
            int width = steps + 1;
            int first = MinimumPageNumber;
            int height = Math.Max(MaximumPageNumber + 1 - first, 1);
            ImGearRasterPage page = CreatePage(width, height);
            for (int i = 0; i < width; i++)
            {
                int x = left + start.X + (steps == 0 ? 0 : (int)Math.Round((double)dx * i / steps));
                int y = top + start.Y + (steps == 0 ? 0 : (int)Math.Round((double)dy * i / steps));
                for (int z = first; z < first + height; z++)
                {
                    CopyVoxel(page, i, z - first, x, y, z);
                }
            }
            return page;
        }

        private ImGearRasterPage CreatePage(int width, int height)
        {
            ImGearPage firstPage = pages[0];
            ImGearRasterPage page = new ImGearRasterPage(width, height, firstPage.DIB.ColorSpace, firstPage.DIB.ChannelDepths, true);
            ImGearRasterPage raster = firstPage as ImGearRasterPage;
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
