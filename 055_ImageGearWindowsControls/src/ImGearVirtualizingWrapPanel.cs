using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Represents a panel that utilizes item virtualization while elements maintain set widths and heights.
    /// </summary>
    public class ImGearVirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
    {
        /// <summary>
        /// Identifies the ScrollDirection dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollDirectionProperty =
                DependencyProperty.RegisterAttached("ScrollDirection"
                , typeof(ImGearScrollDirection), typeof(ImGearVirtualizingWrapPanel),
                new FrameworkPropertyMetadata(ImGearScrollDirection.Vertical,
                            FrameworkPropertyMetadataOptions.AffectsMeasure |
                            FrameworkPropertyMetadataOptions.AffectsArrange,
                            ScrollDirection_Changed));

        /// <summary>
        /// Identifies the ChildWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildWidthProperty =
                DependencyProperty.RegisterAttached("ChildWidth"
                , typeof(double), typeof(ImGearVirtualizingWrapPanel),
                new FrameworkPropertyMetadata((double)128,
                            FrameworkPropertyMetadataOptions.AffectsMeasure |
                            FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Identifies the ChildHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildHeightProperty =
                DependencyProperty.RegisterAttached("ChildHeight"
                , typeof(double), typeof(ImGearVirtualizingWrapPanel),
                new FrameworkPropertyMetadata((double)144,
                            FrameworkPropertyMetadataOptions.AffectsMeasure |
                            FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Identifies the XSpacing dependency property.
        /// </summary>
        public static readonly DependencyProperty XSpacingProperty =
                DependencyProperty.RegisterAttached("XSpacing"
                , typeof(double), typeof(ImGearVirtualizingWrapPanel),
                new FrameworkPropertyMetadata((double)4,
                            FrameworkPropertyMetadataOptions.AffectsMeasure |
                            FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Identifies the YSpacing dependency property.
        /// </summary>
        public static readonly DependencyProperty YSpacingProperty =
                DependencyProperty.RegisterAttached("YSpacing"
                , typeof(double), typeof(ImGearVirtualizingWrapPanel),
                new FrameworkPropertyMetadata((double)4,
                            FrameworkPropertyMetadataOptions.AffectsMeasure |
                            FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Identifies the CacheItemContainers dependency property.
        /// </summary>
        public static readonly DependencyProperty CacheItemContainersProperty =
                DependencyProperty.Register("CacheItemContainers"
                , typeof(bool), typeof(ImGearVirtualizingWrapPanel), new PropertyMetadata(true));

        /// <summary>
        /// Property changed delegate, used to handle the change event for the ScrollDirection dependency property.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ScrollDirection_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImGearVirtualizingWrapPanel)d).SetHorizontalOffset(0);
            ((ImGearVirtualizingWrapPanel)d).SetVerticalOffset(0);
            // The offsets are reset even without a scroll owner. Only scroll bar visibility needs
            // one.
            if (((ImGearVirtualizingWrapPanel)d).ScrollOwner == null)
            {
                return;
            }
            // Only the scroll axis shows a scroll bar; the cross axis is disabled so items wrap
            // instead of scrolling.
            if (((ImGearVirtualizingWrapPanel)d).ScrollDirection == ImGearScrollDirection.Vertical)
            {
                ((ImGearVirtualizingWrapPanel)d).ScrollOwner.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                ((ImGearVirtualizingWrapPanel)d).ScrollOwner.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
            else
            {
                ((ImGearVirtualizingWrapPanel)d).ScrollOwner.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                ((ImGearVirtualizingWrapPanel)d).ScrollOwner.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets ScrollDirection.
        /// </summary>
        public ImGearScrollDirection ScrollDirection
        {
            get
            {
                return (ImGearScrollDirection)this.GetValue(ScrollDirectionProperty);
            }
            set
            {
                this.SetValue(ScrollDirectionProperty, value);
            }
        }

        /// <summary>
        /// Property changed delegate, used to handle the change event for a dependency property.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void Property_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)d).InvalidateMeasure();
            ((FrameworkElement)d).InvalidateArrange();
        }

        /// <summary>
        /// Gets or sets ChildWidth.
        /// </summary>
        public double ChildWidth
        {
            get
            {
                return (double)this.GetValue(ChildWidthProperty);
            }
            set
            {
                this.SetValue(ChildWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets ChildHeight.
        /// </summary>
        public double ChildHeight
        {
            get
            {
                return (double)this.GetValue(ChildHeightProperty);
            }
            set
            {
                this.SetValue(ChildHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets XSpacing.
        /// </summary>
        public double XSpacing
        {
            get
            {
                return (double)this.GetValue(XSpacingProperty);
            }
            set
            {
                this.SetValue(XSpacingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets YSpacing.
        /// </summary>
        public double YSpacing
        {
            get
            {
                return (double)this.GetValue(YSpacingProperty);
            }
            set
            {
                this.SetValue(YSpacingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets CacheItemContainers.
        /// </summary>
        public bool CacheItemContainers
        {
            get
            {
                return (bool)this.GetValue(CacheItemContainersProperty);
            }
            set
            {
                this.SetValue(CacheItemContainersProperty, value);
            }
        }

        /// <summary>
        /// Measures the size needed for the child collection.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Extent and viewport must be updated before the visible range is computed, because
            // GetVisibleRange reads _viewport and _offset.
            UpdateLayoutInfo(availableSize);

            // Determine the visible items range
            int firstVisibleItemIndex;
            int lastVisibleItemIndex;
            GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);

            // Get a generator for internal children
            UIElementCollection childElements = this.InternalChildren;
            IItemContainerGenerator childGenerator = this.ItemContainerGenerator;
            GeneratorPosition firstVisiblePos = childGenerator.GeneratorPositionFromIndex(firstVisibleItemIndex);
            // A non-zero Offset means the first visible item has no container yet. Its new
            // container goes after the realized child at Index, so insertion starts one slot
            // later.
            int childIndex = firstVisiblePos.Offset == 0 ? firstVisiblePos.Index : firstVisiblePos.Index + 1;

            // allowStartAtRealizedItem is true, so containers that already exist are returned as
            // they are, with newlyRealized false.
            using (childGenerator.StartAt(firstVisiblePos, GeneratorDirection.Forward, true))
            {
                bool newlyRealized;
                for (int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; itemIndex++)
                {
                    UIElement child = childGenerator.GenerateNext(out newlyRealized) as UIElement;
                    if (child != null)
                    {
                        if (newlyRealized)
                        {
                            // The child index tracks the item's place among realized children, so
                            // the visual order of children follows the item order.
                            if (childIndex >= childElements.Count)
                            {
                                AddInternalChild(child);
                            }
                            else
                            {
                                InsertInternalChild(childIndex, child);
                            }
                            // Preparing the container happens after it joins the panel, so styles
                            // and templates resolve against its parent.
                            childGenerator.PrepareItemContainer(child);
                        }

                        // Every child is measured at the same fixed cell size, including spacing,
                        // whatever its content.
                        child.Measure(ChildSize());
                    }
                    childIndex++;
                }
            }
            // Containers outside the visible range are dropped after realization, so the visible
            // ones are never removed and realized again in the same pass.
            CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);

            // The panel takes all available space; the scroll extent is reported separately
            // through IScrollInfo.
            return availableSize;
        }

        /// <summary>
        /// The position of a child element.
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = this.ItemContainerGenerator;
            UpdateLayoutInfo(finalSize);

            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement child = this.Children[i];
                // A child's visual position i maps back to its item index, and the item index
                // alone fixes where the child is placed.
                int itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                ArrangeChild(itemIndex, child, finalSize);
            }
            return finalSize;
        }

        /// <summary>
        /// Removes panel elements that are off screen.
        /// </summary>
        /// <param name="minDesiredGenerated"></param>
        /// <param name="maxDesiredGenerated"></param>
        private void CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            // The loop walks backwards so that removing a child does not shift the indexes still
            // to be visited.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
                {
                    // With caching off, every off-screen container is discarded.
                    if (!this.CacheItemContainers)
                    {
                        generator.Remove(childGeneratorPos, 1);
                        RemoveInternalChildRange(i, 1);
                    }
                    else
                    {
                        ImGearThumbnailListItem child = generator.GetItemContainerGeneratorForPanel(this).ContainerFromIndex(itemIndex) as ImGearThumbnailListItem;
                        if (child != null)
                        {
                            // With caching on, a container whose generation has started stays
                            // realized so that its work is not lost. A container that is not an
                            // ImGearThumbnailListItem is kept as well.
                            if (!child.GenerationStarted)
                            {
                                generator.Remove(childGeneratorPos, 1);
                                RemoveInternalChildRange(i, 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the Items property changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    {
                        // Realized children for removed, replaced or moved items are taken out;
                        // the next measure creates containers again where needed. Add and Reset
                        // are not handled here.
                        RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                        break;
                    }
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    {
                        RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the Size of the panel.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        private Size ComputeExtent(Size availableSize, int itemCount)
        {
            double extentWidth, extentHeight;

            if (this.ScrollDirection == ImGearScrollDirection.Vertical)
            {
                int childrenPerRow = CalculateChildrenPerRow(availableSize);
                // Example for vertical scrolling with a 400-wide viewport and the default 128 plus
                // 4 spacing: 3 per row and an extent width of 396 plus the left margin.
                extentWidth = (childrenPerRow) * (this.ChildWidth + this.XSpacing) + this.Margin.Left;
                // Rows are rounded up. With 10 items and 3 per row this gives 4 rows of 148, so
                // 592 plus the top margin.
                extentHeight = (this.ChildHeight + this.YSpacing) * Math.Ceiling(itemCount / (double)childrenPerRow) + this.Margin.Top;
            }
            else
            {
                int childrenPerCol = CalculateChildrenPerColumn(availableSize);
                extentWidth = (this.ChildWidth + this.XSpacing) * Math.Ceiling(itemCount / (double)childrenPerCol) + this.Margin.Left;
                extentHeight = childrenPerCol * (this.ChildHeight + this.YSpacing) + this.Margin.Top;
            }

            // Clamped at zero so that negative sizes or spacing never give a negative extent.
            return new Size(Math.Max(extentWidth, 0), Math.Max(extentHeight, 0));
        }

        /// <summary>
        /// Returns the children in view.
        /// </summary>
        /// <param name="firstVisibleItemIndex"></param>
        /// <param name="lastVisibleItemIndex"></param>
        internal void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            int childrenPerRow;
            double childHeightAndMargin;

            if (this.ScrollDirection == ImGearScrollDirection.Vertical)
            {

                childrenPerRow = CalculateChildrenPerRow(_viewport);
                childHeightAndMargin = this.ChildHeight + this.YSpacing;

                // Non-positive cell sizes give an empty range (0 to -1), so no items are realized
                // and there is no division by zero.
                if (childHeightAndMargin <= 0 || this.ChildHeight <= 0)
                {
                    firstVisibleItemIndex = 0;
                    lastVisibleItemIndex = -1;
                }
                else
                {
                    // Example with a Y offset of 300, a viewport of 500 and a row height of 148,
                    // at 3 per row: rows 2 to 6 are visible, so items 6 to 20 before clamping.
                    firstVisibleItemIndex = (int)(Math.Floor(_offset.Y / childHeightAndMargin)) * childrenPerRow;
                    lastVisibleItemIndex = (int)(Math.Ceiling((_offset.Y + _viewport.Height) / childHeightAndMargin) * childrenPerRow) - 1;
                }
            }
            else
            {
                // The per-column count comes from _extent here, not _viewport.
                childrenPerRow = CalculateChildrenPerColumn(_extent);
                double childWidthAndMargin = this.ChildWidth + this.XSpacing;

                if (childWidthAndMargin <= 0 || this.ChildWidth <= 0)
                {
                    firstVisibleItemIndex = 0;
                    lastVisibleItemIndex = -1;
                }
                else
                {
                    firstVisibleItemIndex = (int)(Math.Floor(_offset.X / childWidthAndMargin)) * childrenPerRow;
                    lastVisibleItemIndex = (int)(Math.Ceiling((_offset.X + _viewport.Width) / childWidthAndMargin) * childrenPerRow) - 1;
                }
            }

            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
            int itemCount;
            if (itemsControl.Items == null || itemsControl.Items.Count <= 0)
            {
                itemCount = 0;
            }
            else
            {
                itemCount = itemsControl.Items.Count;
            }
            // The last index is clamped to the item count. With no items it becomes -1, so the
            // generation loop does nothing.
            if (lastVisibleItemIndex >= itemCount)
            {
                lastVisibleItemIndex = itemCount - 1;
            }
        }

        /// <summary>
        /// Returns the calculated size for a child.
        /// </summary>
        /// <returns></returns>
        private Size ChildSize()
        {
            double childWidthAndMargin = this.ChildWidth + this.XSpacing;
            double childHeightAndMargin = this.ChildHeight + this.YSpacing;
            // Each cell includes its spacing, so neighbouring children touch with no extra gap.
            return new Size(Math.Max(childWidthAndMargin, 0), Math.Max(childHeightAndMargin, 0));
        }

        /// <summary>
        /// Returns a child's position.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="child"></param>
        /// <param name="finalSize"></param>
        private void ArrangeChild(int offset, UIElement child, Size finalSize)
        {
            int x = 1, y = 1;

            if (this.ScrollDirection == ImGearScrollDirection.Vertical)
            {
                int columns = CalculateChildrenPerRow(finalSize);
                // For vertical scrolling, x holds the row and y the column despite their names.
                // Example: item 7 with 3 columns is row 2, column 1, so it is placed at (132,
                // 296).
                x = (int)(offset / columns);
                y = offset % columns;
            }
            else
            {
                int rows = CalculateChildrenPerColumn(finalSize);
                x = offset % rows;
                y = (int)(offset / rows);
            }

            double tWidth = this.ChildWidth + this.XSpacing;
            double tHeight = this.ChildHeight + this.YSpacing;

            if (tWidth >= 0 && tHeight >= 0)
            {
                // The item's index sets its position; the scroll translation is applied through
                // RenderTransform, not here.
                child.Arrange(new Rect(y * (this.ChildWidth + this.XSpacing), x * (this.ChildHeight + this.YSpacing), tWidth, tHeight));
            }
        }

        /// <summary>
        /// Returns the calculated number of children that fit in a single row.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        private int CalculateChildrenPerRow(Size availableSize)
        {
            int computed;
            if (availableSize.Width == Double.PositiveInfinity)
            {
                // An unbounded width puts all realized children on one line.
                computed = this.Children.Count;
            }
            else
            {
                // At least one per line, even when the viewport is narrower than one cell.
                computed = Math.Max(1, (int)(Math.Floor(availableSize.Width / (this.ChildWidth + this.XSpacing))));
            }
            return computed;
        }

        /// <summary>
        /// Returns the calculated number of children that fit in a single column.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        private int CalculateChildrenPerColumn(Size availableSize)
        {
            int computed;
            if (availableSize.Height == Double.PositiveInfinity)
            {
                computed = this.Children.Count;
            }
            else
            {
                computed = Math.Max(1, (int)(Math.Floor(availableSize.Height / (this.ChildHeight + this.YSpacing))));
            }
            return computed;
        }

        /// <summary>
        /// Returns the number of items visible per line across the scroll direction.
        /// </summary>
        /// <returns></returns>
        internal int CalculateChildrenPerRow()
        {
            int computed;
            if (this.ScrollDirection == ImGearScrollDirection.Vertical)
            {
                if (_extent.Width == Double.PositiveInfinity)
                {
                    computed = this.Children.Count;
                }
                else
                {
                    computed = Math.Max(1, (int)(Math.Floor(_viewport.Width / (this.ChildWidth + this.XSpacing))));
                }
                return computed;
            }
            if (_extent.Height == Double.PositiveInfinity)
            {
                computed = this.Children.Count;
            }
            else
            {
                computed = Math.Max(1, (int)(Math.Floor(_viewport.Height / (this.ChildHeight + this.YSpacing))));
            }
            return computed;
        }

        /// <summary>
        /// Returns the number of items visbile per column, scrolling vertically.
        /// </summary>
        /// <returns></returns>
        internal int CalculatePerColumn()
        {
            int computed;
            if (_extent.Height == Double.PositiveInfinity)
            {
                computed = this.Children.Count;
            }
            else
            {
                computed = Math.Max(1, (int)(Math.Floor(_viewport.Height / (this.ChildHeight + this.YSpacing))));
            }
            return computed;
        }

        /// <summary>
        /// The method scrolls to the end of the panel.
        /// </summary>
        internal void ScrollToEnd()
        {
            if (this.ScrollDirection == ImGearScrollDirection.Vertical)
            {
                SetVerticalOffset(_extent.Height - _viewport.Height);
            }
            else
            {
                SetHorizontalOffset(_extent.Width - _viewport.Width);
            }
        }

        /// <summary>
        /// Updates extent values based on the available size.
        /// </summary>
        /// <param name="availableSize"></param>
        private void UpdateLayoutInfo(Size availableSize)
        {
            ItemsControl itemsControl = ItemsControl.GetItemsOwner(this);
            int itemCount;
            if (itemsControl.Items == null || itemsControl.Items.Count <= 0)
            {
                itemCount = 0;
            }
            else
            {
                itemCount = itemsControl.Items.Count;
            }
            // Compute the extent needed for all items
            Size extent = ComputeExtent(availableSize, itemCount);

            // If the extent size is different from what we measured last, we
            // need to scroll the contents
            if (extent != _extent)
            {
                _extent = extent;
                if (ScrollOwner != null)
                {
                    ScrollOwner.InvalidateScrollInfo();
                }
            }
            if (availableSize != _viewport)
            {
                _viewport = availableSize;
                if (ScrollOwner != null)
                {
                    ScrollOwner.InvalidateScrollInfo();
                }
            }
        }

        /// <summary>
        /// Gets or sets the ScrollViewer for the panel.
        /// </summary>
        public ScrollViewer ScrollOwner
        {
            get
            {
                return this._scrollOwner;
            }
            set
            {
                _scrollOwner = value;
            }
        }

        /// <summary>
        /// Gets or sets a flag if the panel scrolls horizontally.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get
            {
                return _canHorizontallyScroll;
            }
            set
            {
                _canHorizontallyScroll = value;
            }
        }

        /// <summary>
        /// Gets or sets a flag if panel scrolls vertically.
        /// </summary>
        public bool CanVerticallyScroll
        {
            get
            {
                return _canVerticallyScroll;
            }
            set
            {
                _canVerticallyScroll = value;
            }
        }

        /// <summary>
        /// Gets the horizontal offset.
        /// </summary>
        public double HorizontalOffset
        {
            get
            {
                return _offset.X;
            }
        }

        /// <summary>
        /// Gets the vertical offset.
        /// </summary>
        public double VerticalOffset
        {
            get
            {
                return _offset.Y;
            }
        }

        /// <summary>
        /// Gets the vertical extent size.
        /// </summary>
        public double ExtentHeight
        {
            get { return _extent.Height; }
        }

        /// <summary>
        /// Gets the horizontal extent size.
        /// </summary>
        public double ExtentWidth
        {
            get { return _extent.Width; }
        }

        /// <summary>
        /// Gets the vertical viewport size.
        /// </summary>
        public double ViewportHeight
        {
            get { return _viewport.Height; }
        }

        /// <summary>
        /// Gets the horizontal viewport size.
        /// </summary>
        public double ViewportWidth
        {
            get { return _viewport.Width; }
        }

        /// <summary>
        /// The method scrolls up by one line.
        /// </summary>
        public void LineUp()
        {
            if (this.ScrollDirection == ImGearScrollDirection.Vertical)
            {
                SetVerticalOffset(this.VerticalOffset - this.ChildHeight - this.YSpacing);
            }
            else
            {
                SetHorizontalOffset(this.HorizontalOffset - this.ChildWidth - this.XSpacing);
            }
        }

        /// <summary>
        /// The method scrolls down by one line.
        /// </summary>
        public void LineDown()
        {
            if (this.ScrollDirection == ImGearScrollDirection.Vertical)
            {
                SetVerticalOffset(this.VerticalOffset + this.ChildHeight + this.YSpacing);
            }
            else
            {
                SetHorizontalOffset(this.HorizontalOffset + this.ChildWidth + this.XSpacing);
            }
        }

        /// <summary>
        /// The method scrolls up by one window.
        /// </summary>
        public void PageUp()
        {
            if (this.ScrollDirection == ImGearScrollDirection.Vertical)
            {
                // Moves back by the number of rows the viewport spans from the current offset. For
                // example, an offset of 300 with a viewport of 500 and rows of 148 gives 5 minus
                // 2, which is 3 rows, or 444.
                int itemsPerColumn = (int)Math.Floor(_offset.Y / (this.ChildHeight + this.YSpacing));
                double targetOffset = ((int)(Math.Floor((_offset.Y + _viewport.Height) / (this.ChildHeight + this.YSpacing))) - itemsPerColumn) * (this.ChildHeight + this.YSpacing);
                SetVerticalOffset(this.VerticalOffset - targetOffset);
            }
            else
            {
                int itemsPerRow = (int)Math.Floor(_offset.X / (this.ChildWidth + this.XSpacing));
                double targetOffset = ((int)(Math.Floor((_offset.X + _viewport.Width) / (this.ChildWidth + this.XSpacing))) - itemsPerRow) * (this.ChildWidth + this.XSpacing);
                SetHorizontalOffset(this.HorizontalOffset - targetOffset);
            }
        }

        /// <summary>
        /// The method scrolls down by one window.
        /// </summary>
        public void PageDown()
        {
            if (this.ScrollDirection == ImGearScrollDirection.Vertical)
            {
                // The page step is counted in whole rows, so after paging the items still line up
                // with row boundaries.
                int itemsPerColumn = (int)Math.Floor(_offset.Y / (this.ChildHeight + this.YSpacing));
                double targetOffset = ((int)(Math.Floor((_offset.Y + _viewport.Height) / (this.ChildHeight + this.YSpacing))) - itemsPerColumn) * (this.ChildHeight + this.YSpacing);
                SetVerticalOffset(this.VerticalOffset + targetOffset);
            }
            else
            {
                int itemsPerRow = (int)Math.Floor(_offset.X / (this.ChildWidth + this.XSpacing));
                double targetOffset = ((int)(Math.Floor((_offset.X + _viewport.Width) / (this.ChildWidth + this.XSpacing))) - itemsPerRow) * (this.ChildWidth + this.XSpacing);
                SetHorizontalOffset(this.HorizontalOffset + targetOffset);
            }
        }

        /// <summary>
        /// The method scrolls up by one line via a MouseWheelUp event.
        /// </summary>
        public void MouseWheelUp()
        {
            this.LineUp();
        }

        /// <summary>
        /// The method scrolls down by one line via a MouseWheelDown event.
        /// </summary>
        public void MouseWheelDown()
        {
            this.LineDown();
        }

        /// <summary>
        /// The method scrolls to the left by one line.
        /// </summary>
        public void LineLeft()
        {
            // LineLeft and LineRight step along the current scroll axis, just like LineUp and
            // LineDown.
            this.LineUp();
        }

        /// <summary>
        /// The method scrolls to the right by one line.
        /// </summary>
        public void LineRight()
        {
            this.LineDown();
        }

        /// <summary>
        /// Returns an empty rectangle; the panel does not scroll to a Visual element.
        /// </summary>
        /// <param name="visual"></param>
        /// <param name="rectangle"></param>
        /// <returns></returns>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            // Returns an empty rectangle and leaves the offsets unchanged.
            return new Rect();
        }

        /// <summary>
        /// The method scrolls to the left by one line via a MouseWheelUp event.
        /// </summary>
        public void MouseWheelLeft()
        {
            this.LineLeft();
        }

        /// <summary>
        /// The method scrolls to the right by one line via a MouseWheelDown event.
        /// </summary>
        public void MouseWheelRight()
        {
            this.LineRight();
        }

        /// <summary>
        /// Without a horizontially scrolling panel, the PageLeft method does the equivilant of PageUp.
        /// </summary>
        public void PageLeft()
        {
            this.PageUp();
        }

        /// <summary>
        /// Without a horizontially scrolling panel, the PageRight method does the equivilant of PageDown.
        /// </summary>
        public void PageRight()
        {
            this.PageDown();
        }

        /// <summary>
        /// The SetHorizontalOffset sets the horizontal offset when the panel can scroll horizontally.
        /// </summary>
        /// <param name="offset"></param>
        public void SetHorizontalOffset(double offset)
        {
            // The offset is clamped between 0 and extent minus viewport. When the content fits
            // inside the viewport, the offset is always 0.
            if (offset < 0 || _viewport.Width >= _extent.Width)
            {
                offset = 0;
            }
            else if (offset + _viewport.Width >= _extent.Width)
            {
                offset = _extent.Width - _viewport.Width;
            }

            _offset.X = offset;

            if (ScrollOwner != null)
                ScrollOwner.InvalidateScrollInfo();

            // The content is shifted by the negative offset through the render transform, so
            // arranged positions stay in item coordinates.
            _translateTransform.X = -offset;

            // Force us to realize the correct children
            InvalidateMeasure();
        }

        /// <summary>
        /// The SetVerticalOffset sets the vertical offset when the panel can scroll vertically.
        /// </summary>
        /// <param name="offset"></param>
        public void SetVerticalOffset(double offset)
        {
            // The same clamping as the horizontal offset, applied to the vertical axis.
            if (offset < 0 || _viewport.Height >= _extent.Height)
            {
                offset = 0;
            }
            else if (offset + _viewport.Height >= _extent.Height)
            {
                offset = _extent.Height - _viewport.Height;
            }

            _offset.Y = offset;

            if (ScrollOwner != null)
                ScrollOwner.InvalidateScrollInfo();

            _translateTransform.Y = -offset;

            // Force us to realize the correct children
            InvalidateMeasure();
        }

        /// <summary>
        /// stores the panel owner.
        /// </summary>
        private ScrollViewer _scrollOwner;
        /// <summary>
        /// stores the extent property.
        /// </summary>
        private Size _extent = new Size(0, 0);
        /// <summary>
        /// stores a flag if the panel can be scolled horizontally.
        /// </summary>
        private bool _canHorizontallyScroll;
        /// <summary>
        /// stores a flag if panel can scroll vertically.
        /// </summary>
        private bool _canVerticallyScroll;
        /// <summary>
        /// stores transformation.
        /// </summary>
        private TranslateTransform _translateTransform;
        /// <summary>
        /// stores the scroll offset.
        /// </summary>
        private Point _offset;
        /// <summary>
        /// stores the viewport size.
        /// </summary>
        private Size _viewport = new Size(0, 0);

        /// <summary>
        /// An instance of the panel.
        /// </summary>
        public ImGearVirtualizingWrapPanel()
        {
            _extent = new Size(0, 0);
            _offset = new Point(0, 0);

            // The same transform instance is kept in the field, so the offset setters move the
            // rendered content.
            this.RenderTransform = _translateTransform = new TranslateTransform();
        }
    }
}
