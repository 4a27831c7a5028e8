/*
 * Shows page thumbnails for in-memory pages, documents, streams or file paths in a WPF list box,
 * and exposes the selected page as a full-size display with annotation marks. Container
 * preparation does one of three things for each item: it reuses a cached thumbnail, takes an
 * in-memory page directly, or starts a BackgroundWorker. A semaphore lets at most three of those
 * workers load at once. Finished entries wait in backgroundWorkerArgsList until a 20 ms dispatcher
 * timer turns up to eight per tick into page displays. Selection loads the full image, preloads
 * the neighbours and watches the display so mark edits go back into the ART cache, and all three
 * caches are locked through each page's Source object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

using ImageGear.Display;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Processing;

namespace ImageGear.Windows.Controls
{
  /// <summary>
  /// Generates ImGearThumbnailListItem containers for its items. It raises RequerySuggested
  /// whenever the selection or the item collection changes, and every command it exposes is built
  /// with this control as the command's third argument.
  /// </summary>
  public class ImGearThumbnailList : ListBox, IImGearCommandManager
  {
    public ImGearThumbnailList():base()
    {
      // Pointing the DataContext at the control itself lets the control template, and any child
      // that inherits the DataContext, bind to this list's own properties such as ItemWidth or
      // SelectedPageDisplay.
      this.DataContext = this;
      // Thumbnail cache: maps a page to its scaled-down page, the scale used and the page count.
      // It gets a capacity of 100000000 here and a size figure with each Add call in the loaders
      // below.
      pageDimFullImageCache = new LruCache<ImGearThumbnailPage, ThumbnailCacheEntry>(100000000);
      // Marks cache with no size limit in this code. Entries are added on container preparation,
      // LoadAllARTPages and mark edits, and they are removed only by the ItemsSource setter.
      aRTPageCache = new ImGearReadOnlyDictionary<ImGearThumbnailPage, ImGearARTPage>(new Dictionary<ImGearThumbnailPage, ImGearARTPage>());
      // Full-resolution page cache, filled by the selected-item load and by the neighbour
      // preloads. It uses the same capacity figure and size computation as the thumbnail cache.
      fullImageCache = new LruCache<ImGearThumbnailPage, ImGearPage>(100000000);

      // The data-binding trace switch is static and shared by the whole application, so this
      // lowers binding trace output to critical messages everywhere, not only for this control.
      PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Critical;

      // The semaphore is created with no free slots and a maximum of three, then released three
      // times so it starts full. backgroundWorker_DoWork takes a slot and
      // backgroundWorker_RunWorkerCompleted returns it, which caps concurrent thumbnail loads at
      // three.
      m_Semaphore = new Semaphore(0, 3);
      int _previousCount = m_Semaphore.Release(3);
      // Queue of thumbnail entries ready to be shown. Container preparation and worker completion
      // append to it, and timer_Tick drains it from the end on the UI thread.
      backgroundWorkerArgsList = new List<ThumbnailLoadArgs>();
      // The timer exists only between Loaded and Unloaded, so queued entries are turned into
      // displays only while the control is in the visual tree.
      Loaded += new RoutedEventHandler(ImGearThumbnailList_Loaded);
      Unloaded += new RoutedEventHandler(ImGearThumbnailList_Unloaded);
    }

    static ImGearThumbnailList()
    {
      // Makes the framework look up the default style keyed by this type, so the control's
      // template comes from its theme style and not from ListBox's.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ImGearThumbnailList), new FrameworkPropertyMetadata(typeof(ImGearThumbnailList)));
    }

    private void ImGearThumbnailList_Loaded(object sender, RoutedEventArgs e)
    {
      // Background priority runs below the input and render priorities, so draining the queue
      // waits behind scrolling and painting work on the same dispatcher.
      timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background, this.Dispatcher);
      timer.Interval = System.TimeSpan.FromMilliseconds(20);
      timer.Tick += this.timer_Tick;
      timer.Start();
    }

    void ImGearThumbnailList_Unloaded(object sender, RoutedEventArgs e)
    {
      // Stopping the timer leaves any queued entries in backgroundWorkerArgsList. They are
      // processed once a later Loaded event creates and starts a new timer.
      timer.Tick -= this.timer_Tick;
      timer.Stop();
      timer = null;
    }

    void timer_Tick(object sender, EventArgs e)
    {
      // Each tick takes at most eight entries, always from the end of the list, so the most
      // recently queued thumbnails are shown first. Example: 20 queued entries are handled over
      // three ticks as 8, 8 and 4; the first tick handles positions 19 down to 12.
      if (backgroundWorkerArgsList.Count > 0)
      {
        for (int i = 0; i < 8; ++i)
        {
          // Stops the loop early when fewer than eight entries were waiting.
          if (backgroundWorkerArgsList.Count <= 0)
          {
            break;
          }

          // The display is built before the entry is removed. Removing by position (not by value)
          // matters, because ThumbnailLoadArgs equality compares only Item.
          PrepareContainerForItemOverride_post(backgroundWorkerArgsList[backgroundWorkerArgsList.Count - 1]);
          backgroundWorkerArgsList.RemoveAt(backgroundWorkerArgsList.Count - 1);
        }
      }
    }

    /// <summary>
    /// Thumbnail entries per page. An entry whose Page is null records a load that failed or
    /// produced no page, so later preparations of that item show no image instead of loading again.
    /// </summary>
    private LruCache<ImGearThumbnailPage, ThumbnailCacheEntry> pageDimFullImageCache;
    private ImGearReadOnlyDictionary<ImGearThumbnailPage, ImGearARTPage> aRTPageCache;
    private LruCache<ImGearThumbnailPage, ImGearPage> fullImageCache;
    /// <summary>
    /// Index in Items of the selected item, as last recorded by OnSelectionChanged; -1 means no
    /// selection. Async completions compare their own Index with it to drop results for items that
    /// are no longer selected.
    /// </summary>
    int selectedItemIndex = -1;
    /// <summary>
    /// Watches SelectedPageDisplay and calls m_NotifierARTPage_ValueChanged when the watched
    /// property changes. It is unsubscribed, disposed and replaced each time SelectedPageDisplay is
    /// rebuilt.
    /// </summary>
    private PropertyWatcher artCh;
    private System.Threading.Semaphore m_Semaphore;
    private List<ThumbnailLoadArgs> backgroundWorkerArgsList;
    private DispatcherTimer timer;

    /// <summary>
    /// This property hides the base ItemsSource rather than overriding it. Only code that sets it
    /// through a reference typed as ImGearThumbnailList runs the cleanup below; setting it through
    /// an ItemsControl reference or through the dependency property skips that cleanup.
    /// </summary>
    public System.Collections.IEnumerable ItemsSource
    {
      get
      {
        return base.ItemsSource;
      }
      set
      {
        // Before the new source is attached, each current item is cleaned up in turn: its worker
        // is cancelled, focus is pulled off its container, and its thumbnail, full-image and marks
        // entries are removed, so nothing cached for the old collection survives into the new one.
        for (int ai = 0; ai < this.Items.Count; ++ai)
        {
          ImGearThumbnailPage thumbnailPage = null;
          object obj = this.Items[ai];
          if (obj is ImGearThumbnailPage)
          {
            thumbnailPage = obj as ImGearThumbnailPage;
          }
          else
          {
            // Plain items are wrapped anew on each pass. The cache entries are found only if
            // ImGearThumbnailPage compares this wrapper equal to the one used when the entry was
            // stored.
            thumbnailPage = new ImGearThumbnailPage(obj);
          }

          // The source object itself serves as the lock, so two wrappers around the same source
          // share one lock with the background loaders.
          lock (thumbnailPage.Source)
          {
            ImGearThumbnailListItem item = this.ItemContainerGenerator.ContainerFromItem(thumbnailPage) as ImGearThumbnailListItem;
            if (item != null)
            {
              if (item.BackgroundWorker != null)
              {
                item.BackgroundWorker.CancelAsync();
              }
            }

            if (item != null)
            {
              if (item.IsFocused)
              {
                // Focus moves to the list because the focused container is about to be discarded
                // along with the old items.
                System.Windows.IInputElement o = System.Windows.Input.Keyboard.Focus(this);
              }
            }

            if (pageDimFullImageCache.Contains(thumbnailPage))
            {
              pageDimFullImageCache.Remove(thumbnailPage);
            }
            if (fullImageCache.Contains(thumbnailPage))
            {
              fullImageCache.Remove(thumbnailPage);
            }
            if (aRTPageCache.ContainsKey(thumbnailPage))
            {
              aRTPageCache.RemoveItem(thumbnailPage);
            }
          }
        }

        // The selection is cleared and the panel scrolled to the top while the old items are still
        // attached; only then does the new source replace them.
        this.SelectedItem = null;

        ScrollToFirstItem();

        base.ItemsSource = value;
      }
    }

    #region Dependency Properties

    /// <summary>
    /// Brush for each item's background. The registration names of this and the following
    /// properties come from A.PHE.B calls during type initialization. Each default brush instance
    /// sits in the property metadata and is shared by every instance of the control.
    /// </summary>
    public System.Windows.Media.Brush ItemBackground
    {
      get
      {
        return (System.Windows.Media.Brush)GetValue(ItemBackgroundProperty);
      }
      set
      {
        SetValue(ItemBackgroundProperty, value);
      }
    }

    public static readonly System.Windows.DependencyProperty ItemBackgroundProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5634),
        typeof(System.Windows.Media.Brush),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray)));

    public System.Windows.Media.Brush ItemCaptionBackground
    {
      get
      {
        return (System.Windows.Media.Brush)GetValue(ItemCaptionBackgroundProperty);
      }
      set
      {
        SetValue(ItemCaptionBackgroundProperty, value);
      }
    }

    public static readonly System.Windows.DependencyProperty ItemCaptionBackgroundProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5663),
        typeof(System.Windows.Media.Brush),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent)));

    public System.Windows.Media.Brush ItemCaptionForeground
    {
      get
      {
        return (System.Windows.Media.Brush)GetValue(ItemCaptionForegroundProperty);
      }
      set
      {
        SetValue(ItemCaptionForegroundProperty, value);
      }
    }

    /// <summary>
    /// The default caption text colour is fully opaque, with red 0, green 0 and blue 153.
    /// </summary>
    public static readonly System.Windows.DependencyProperty ItemCaptionForegroundProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5706),
        typeof(System.Windows.Media.Brush),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 153))));

    public System.Windows.Media.Brush ItemBorderBrush
    {
      get
      {
        return (System.Windows.Media.Brush)GetValue(ItemBorderBrushProperty);
      }
      set
      {
        SetValue(ItemBorderBrushProperty, value);
      }
    }

    public static readonly System.Windows.DependencyProperty ItemBorderBrushProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5749),
        typeof(System.Windows.Media.Brush),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black)));

    public System.Windows.Thickness ItemBorderThickness
    {
      get
      {
        return (System.Windows.Thickness)GetValue(ItemBorderThicknessProperty);
      }
      set
      {
        SetValue(ItemBorderThicknessProperty, value);
      }
    }

    public static readonly System.Windows.DependencyProperty ItemBorderThicknessProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5780),
        typeof(System.Windows.Thickness),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(new System.Windows.Thickness(2)));

    /// <summary>
    /// Target thumbnail width. backgroundWorker_DoWork scales pages to fit within ItemWidth by
    /// ItemHeight, and ScrollIntoView uses ItemWidth plus XSpacing as the column pitch in
    /// horizontal mode. The value is copied into the load arguments when a container is prepared,
    /// so a change affects only containers prepared afterwards.
    /// </summary>
    public double ItemWidth
    {
      get
      {
        return (double)GetValue(ItemWidthProperty);
      }
      set
      {
        SetValue(ItemWidthProperty, value);
      }
    }

    public static readonly System.Windows.DependencyProperty ItemWidthProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5819),
        typeof(double),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(128.0d));

    /// <summary>
    /// Target thumbnail height, 144 by default. In vertical mode ScrollIntoView adds YSpacing to it
    /// to get the row pitch.
    /// </summary>
    public double ItemHeight
    {
      get
      {
        return (double)GetValue(ItemHeightProperty);
      }
      set
      {
        SetValue(ItemHeightProperty, value);
      }
    }

    public static readonly System.Windows.DependencyProperty ItemHeightProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5838),
        typeof(double),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(144.0d));

    /// <summary>
    /// Gap between items, 4 by default. It is read here only by ScrollIntoView, which adds it to
    /// ItemWidth.
    /// </summary>
    public double XSpacing
    {
      get
      {
        return (double)GetValue(XSpacingProperty);
      }
      set
      {
        SetValue(XSpacingProperty, value);
      }
    }

    public static readonly System.Windows.DependencyProperty XSpacingProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5859),
        typeof(double),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(4.0d));

    public double YSpacing
    {
      get
      {
        return (double)GetValue(YSpacingProperty);
      }
      set
      {
        SetValue(YSpacingProperty, value);
      }
    }

    public static readonly System.Windows.DependencyProperty YSpacingProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5876),
        typeof(double),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(4.0d));

    public System.Windows.Thickness ItemsMargin
    {
      get
      {
        return (System.Windows.Thickness)GetValue(ItemsMarginProperty);
      }
      set
      {
        SetValue(ItemsMarginProperty, value);
      }
    }

    /// <summary>
    /// Margin around the item area: by default 5 on the left and top and none on the right and
    /// bottom.
    /// </summary>
    public static readonly System.Windows.DependencyProperty ItemsMarginProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5893),
        typeof(System.Windows.Thickness),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(new System.Windows.Thickness(5, 5, 0, 0)));
    #endregion

    #region ReloadItems

    /// <summary>
    /// Drops the cached thumbnail and full image of every item and cancels its pending load, then
    /// refreshes the view so each container is prepared again and reloads from its source. Unlike
    /// the ItemsSource setter, it keeps the marks cache, so annotations already loaded or edited
    /// survive the reload.
    /// </summary>
    public void ReloadItems()
    {
      for (int i = 0; i < this.Items.Count; ++i)
      {
        ImGearThumbnailPage thumbnailPage = null;
        object obj = this.Items[i];
        if (obj is ImGearThumbnailPage)
        {
          thumbnailPage = obj as ImGearThumbnailPage;
        }
        else
        {
          thumbnailPage = new ImGearThumbnailPage(obj);
        }

        lock (thumbnailPage.Source)
        {
          ImGearThumbnailListItem item = this.ItemContainerGenerator.ContainerFromItem(thumbnailPage) as ImGearThumbnailListItem;
          if (item != null)
          {
            if (item.BackgroundWorker != null)
            {
              item.BackgroundWorker.CancelAsync();
            }
          }
          if (pageDimFullImageCache.Contains(thumbnailPage))
          {
            pageDimFullImageCache.Remove(thumbnailPage);
          }
          if (fullImageCache.Contains(thumbnailPage))
          {
            fullImageCache.Remove(thumbnailPage);
          }
        }
      }
      this.Items.Refresh();
    }

    /// <summary>
    /// Evicts one item's thumbnail and full image and cancels its load. Items.Refresh still
    /// regenerates every container, but the other items are then served from their cached
    /// thumbnails. The index goes straight to the Items indexer without a range check here.
    /// </summary>
    public void ReloadItem(int index)
    {
      ImGearThumbnailPage thumbnailPage = null;
      object obj = this.Items[index];
      if (obj is ImGearThumbnailPage)
      {
        thumbnailPage = obj as ImGearThumbnailPage;
      }
      else
      {
        thumbnailPage = new ImGearThumbnailPage(obj);
      }

      lock (thumbnailPage.Source)
      {
        ImGearThumbnailListItem item = this.ItemContainerGenerator.ContainerFromItem(thumbnailPage) as ImGearThumbnailListItem;
        if (item != null)
        {
          if (item.BackgroundWorker != null)
          {
            item.BackgroundWorker.CancelAsync();
          }
        }
        if (pageDimFullImageCache.Contains(thumbnailPage))
        {
          pageDimFullImageCache.Remove(thumbnailPage);
        }
        if (fullImageCache.Contains(thumbnailPage))
        {
          fullImageCache.Remove(thumbnailPage);
        }
      }
      this.Items.Refresh();
    }

    #endregion 

    #region Caching

    public bool CacheItemContainers
    {
      get
      {
        return (bool)GetValue(CacheItemContainersProperty);
      }
      set
      {
        SetValue(CacheItemContainersProperty, value);
      }
    }

    public static readonly System.Windows.DependencyProperty CacheItemContainersProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(5916),
        typeof(bool),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(true, OnCacheItemContainersChanged));

    private static void OnCacheItemContainersChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      // Turning container caching on needs no action. Turning it off refreshes the view so all
      // containers are generated again.
      if ((bool)e.NewValue == true)
      {
        return;
      }
      (d as ImGearThumbnailList).Items.Refresh();
    }

    #endregion

    #region Selection
    protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
    {
      base.OnSelectionChanged(e);

      // Raising RequerySuggested on every selection change lets the select and scroll commands
      // re-evaluate their CanExecute rules, most of which depend on the selected index.
      this.OnRequerySuggested(EventArgs.Empty);

      // Covers a change event with no added items: the selected object's current index no longer
      // matches selectedItemIndex and some item was removed from the selection. In that case the
      // selected object itself is used as the new page.
      bool selectedItemChanged = this.SelectedItem != null && this.Items.IndexOf(this.SelectedItem) != selectedItemIndex && e.RemovedItems.Count > 0;

      if (e.AddedItems.Count > 0 || selectedItemChanged)
      {
        object obj = null;

        if (selectedItemChanged)
        {
          obj = this.SelectedItem;
        }
        else
        {
          obj = e.AddedItems[0];
        }

        ImGearThumbnailPage newPage = null;
        if (obj is ImGearThumbnailPage)
        {
          newPage = obj as ImGearThumbnailPage;
        }
        else if (obj != null)
        {
          newPage = new ImGearThumbnailPage(obj);
        }

        if (newPage != null)
        {
          ThumbnailLoadArgs arg = new ThumbnailLoadArgs();
          arg.ThumbnailPage = newPage;
          // The index is recorded before any loading starts, so a completion can later tell
          // whether this item is still the selected one.
          arg.Index = this.Items.IndexOf(obj);
          selectedItemIndex = arg.Index;

          // An in-memory page is shown at once, without loading. Its ART page comes from the cache
          // or is a new empty one; m_NotifierARTPage_ValueChanged stores it in the cache once the
          // watcher reports a change.
          if (arg.ThumbnailPage.Source is ImGearPage)
          {
            lock (arg.ThumbnailPage.Source)
            {
              if (aRTPageCache.ContainsKey(arg.ThumbnailPage))
              {
                arg.ARTPage = aRTPageCache[arg.ThumbnailPage];
              }
              else
              {
                arg.ARTPage = new ImGearARTPage();
              }
            }

            SelectedPageDisplay = new ImGearPresentationPageDisplay((ImGearPage)arg.ThumbnailPage.Source, arg.ARTPage);

            if (artCh != null)
            {
              artCh.ValueChanged -= m_NotifierARTPage_ValueChanged;
              artCh.Dispose();
            }
            // The previous watcher is unsubscribed and disposed first, so only the current display
            // writes marks back. The watched property name comes from A.PHE.B.
            artCh = new PropertyWatcher(SelectedPageDisplay, A.PHE.B(2961));
            artCh.ValueChanged += m_NotifierARTPage_ValueChanged;
            // Returning here skips the neighbour preloading below, which applies only to sources
            // that have to be loaded.
            return;
          }
          else if (arg.ThumbnailPage.Source is ImGearDocument)
          {
            lock (arg.ThumbnailPage.Source)
            {
              if (aRTPageCache.ContainsKey(arg.ThumbnailPage))
              {
                arg.ARTPage = aRTPageCache[arg.ThumbnailPage];
              }
              else
              {
                arg.ARTPage = new ImGearARTPage();
              }
            }

            // A document is shown by its first page. The same mark-cache lookup and watcher
            // replacement are done as for a single page.
            SelectedPageDisplay = new ImGearPresentationPageDisplay(((ImGearDocument)arg.ThumbnailPage.Source).Pages[0], arg.ARTPage);

            if (artCh != null)
            {
              artCh.ValueChanged -= m_NotifierARTPage_ValueChanged;
              artCh.Dispose();
            }
            artCh = new PropertyWatcher(SelectedPageDisplay, A.PHE.B(2961));
            artCh.ValueChanged += m_NotifierARTPage_ValueChanged;
            return;
          }
          else
          {
            // Any other source is loaded at full size on a worker. Cancellation is off, so the
            // load always runs to the end, and the completion handler decides whether the result
            // is still wanted.
            BackgroundWorker loadCurrentFullImageBackgroundWorker = new BackgroundWorker();
            loadCurrentFullImageBackgroundWorker.WorkerReportsProgress = false;
            loadCurrentFullImageBackgroundWorker.WorkerSupportsCancellation = false;
            loadCurrentFullImageBackgroundWorker.DoWork += new DoWorkEventHandler(loadCurrentFullImageBackgroundWorker_DoWork);
            loadCurrentFullImageBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(loadCurrentFullImageBackgroundWorker_RunWorkerCompleted);
            loadCurrentFullImageBackgroundWorker.RunWorkerAsync(arg);
          }

          // We know the current page is valid.  Lets load pages in front and behind it before being asked.
          // This is an optimization technique that allows us to pre-load the full image.
          if (selectedItemIndex < this.Items.Count - 1)
          {
            // Example: with 5 items and index 0 selected, only index 1 is preloaded; with index 4
            // selected, only index 3 is preloaded; with index 2 selected, both 3 and 1 are.
            LoadFullImageInBackground(selectedItemIndex + 1);
          }
          if (selectedItemIndex > 0)
          {
            LoadFullImageInBackground(selectedItemIndex - 1);
          }
        }
      }
      else
      {
        // With nothing added and no index change, the selection counts as cleared. Any full-image
        // completion still in flight then fails the index comparison and is ignored.
        selectedItemIndex = -1;
      }
    }

    /// <summary>
    /// Runs when the watched display property changes. It stores the display's current ART page as
    /// the selected item's marks, then gives that same ART page to the item's thumbnail display, so
    /// the thumbnail and the large view show one set of annotations. The guards make it do nothing
    /// when nothing is selected or when selectedItemIndex lies outside Items.
    /// </summary>
    void m_NotifierARTPage_ValueChanged(object sender, EventArgs e)
    {
      if (SelectedItems.Count > 0 && selectedItemIndex >= 0 && selectedItemIndex < this.Items.Count && SelectedPageDisplay != null && SelectedPageDisplay.ARTPage != null)
      {
        object _obj = this.Items[selectedItemIndex];

        ImGearThumbnailPage _page = null;
        if (_obj is ImGearThumbnailPage)
        {
          _page = _obj as ImGearThumbnailPage;
        }
        else
        {
          _page = new ImGearThumbnailPage(_obj);
        }

        // Like other cache access, this locks on the page source, not on the wrapper object.
        lock (_page.Source)
        {
          aRTPageCache.SetItem(_page, SelectedPageDisplay.ARTPage as ImGearARTPage);

          // ContainerFromIndex returns null for an item whose container is not realized. Then only
          // the cache is updated, and the container picks the marks up from the cache when it is
          // prepared later.
          ImGearThumbnailListItem _item = this.ItemContainerGenerator.ContainerFromIndex(selectedItemIndex) as ImGearThumbnailListItem;
          if (_item != null)
          {
            ImGearPresentationPageDisplay _display = _item.GetValue(ImGearThumbnailListItem.PageDisplayProperty) as ImGearPresentationPageDisplay;
            if (_display != null)
            {
              _display.ARTPage = SelectedPageDisplay.ARTPage;
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs on a worker thread for a selected item whose source must be loaded. Result stays null,
    /// and the completion does nothing, when the thumbnail cache holds a failed-load entry or when
    /// loading throws. Otherwise Result carries the arguments, with Page taken from the full-image
    /// cache or from a fresh load, and the full-image cache updated.
    /// </summary>
    void loadCurrentFullImageBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      ThumbnailLoadArgs arg = (ThumbnailLoadArgs)e.Argument;
      lock (arg.ThumbnailPage.Source)
      {
        if (aRTPageCache.ContainsKey(arg.ThumbnailPage))
        {
          arg.ARTPage = aRTPageCache[arg.ThumbnailPage];
        }
        else
        {
          arg.ARTPage = new ImGearARTPage();
        }

        if (pageDimFullImageCache.Contains(arg.ThumbnailPage))
        {
          ThumbnailCacheEntry ce = pageDimFullImageCache.Get(arg.ThumbnailPage);
          // A failed thumbnail load is taken as a sign the source cannot be read, so the full load
          // is not attempted.
          if (ce.Page == null)
          {
            return;
          }
          arg.Scale = ce.Scale;

        }
        else
        {
          // Without a thumbnail entry the scale defaults to 1.
          arg.Scale = 1;
        }

        if (fullImageCache.Contains(arg.ThumbnailPage))
        {
          arg.Page = fullImageCache.Get(arg.ThumbnailPage);
          e.Result = arg;
        }
        else
        {
          // We want to cache the full image so that loading is faster next time the user selects it.
          try
          {
            int total = 1;
            // Loads the page number held by the wrapper. The returned total is not used
            // afterwards.
            ImGearPage page = LoadPageFromObject(arg.ThumbnailPage.Source, arg.ThumbnailPage.PageNumber, out total);
            int size = 0;
            if (page.DIB != null && page.DIB.BitsPerChannel != 0)
            {
              // The size figure is the row width in bits, rounded up to a multiple of 32, times
              // the height, divided by bits per channel. Example: 100 pixels wide, 50 high, 3
              // channels of 8 bits gives 2400 bits, rounded up to 2432; times 50 is 121600;
              // divided by 8 is 15200. Pages with no DIB or zero bits per channel are stored with
              // size 0.
              size = page.DIB.Height * ((page.DIB.Width * page.DIB.BitsPerChannel * page.DIB.ChannelCount + 31) & ~0x1f) / page.DIB.BitsPerChannel;
            }
            fullImageCache.Add(arg.ThumbnailPage, page, size);
            arg.Page = page;
            e.Result = arg;

          }
          catch (System.Exception)
          {
            // Any failure leaves Result unset and caches nothing, so a later selection tries
            // again. This includes a null page from a path that does not exist, which throws on
            // page.DIB.
            return;
          }
        }
      }
    }

    /// <summary>
    /// Runs after the full-image load. A result for an item that is no longer selected is dropped:
    /// if index 3 is selected and then 4 before 3's load ends, arg.Index 3 does not match
    /// selectedItemIndex 4. The new display is built from the full-image cache, not from arg.Page,
    /// so nothing changes if the entry was evicted in between.
    /// </summary>
    void loadCurrentFullImageBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      if (e.Result == null)
      {
        return;
      }

      ThumbnailLoadArgs arg = (ThumbnailLoadArgs)e.Result;
      if (arg.Index == selectedItemIndex)
      {
        if (SelectedItems.Count > 0)
        {
          lock (arg.ThumbnailPage.Source)
          {
            if (fullImageCache.Contains(arg.ThumbnailPage))
            {
              SelectedPageDisplay = new ImGearPresentationPageDisplay(fullImageCache.Get(arg.ThumbnailPage), arg.ARTPage);
              if (artCh != null)
              {
                artCh.ValueChanged -= m_NotifierARTPage_ValueChanged;
                artCh.Dispose();
              }
              // A new watcher follows the new display, so mark edits made in the full-size view
              // keep flowing back into the cache.
              artCh = new PropertyWatcher(SelectedPageDisplay, A.PHE.B(2961));
              artCh.ValueChanged += m_NotifierARTPage_ValueChanged;
            }
          }
        }
      }
    }

    /// <summary>
    /// Fire-and-forget preload: no completion handler is attached, so the only effect is a filled
    /// full-image cache entry for a later selection to find.
    /// </summary>
    private void LoadFullImageInBackground(int index)
    {
      // Since this is just a pre-loading optimization, no need for marks loading events.
      object _obj = this.Items[index];
      ImGearThumbnailPage thumbnailPage = null;
      if (_obj is ImGearThumbnailPage)
      {
        thumbnailPage = _obj as ImGearThumbnailPage;
      }
      else
      {
        thumbnailPage = new ImGearThumbnailPage(_obj);
      }

      BackgroundWorker loadFullImageBackgroundWorker = new BackgroundWorker();
      loadFullImageBackgroundWorker.WorkerReportsProgress = false;
      loadFullImageBackgroundWorker.WorkerSupportsCancellation = false;
      loadFullImageBackgroundWorker.DoWork += new DoWorkEventHandler(loadFullImageBackgroundWorker_DoWork);
      loadFullImageBackgroundWorker.RunWorkerAsync(thumbnailPage);
    }

    void loadFullImageBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      ImGearThumbnailPage page = e.Argument as ImGearThumbnailPage;
      // Holding the source lock while loading makes a selection load of the same source wait,
      // after which it finds the cached page instead of loading it a second time.
      lock (page.Source)
      {
        if (fullImageCache.Contains(page))
        {
          return;
        }

        // We want to cache the image so that loading is faster next time the user selects it.
        try
        {
          int total = 1;
          ImGearPage gearPage = LoadPageFromObject(page.Source, page.PageNumber, out total);
          int size = 0;
          if (gearPage.DIB != null && gearPage.DIB.BitsPerChannel != 0)
          {
            size = gearPage.DIB.Height * ((gearPage.DIB.Width * gearPage.DIB.BitsPerChannel * gearPage.DIB.ChannelCount + 31) & ~0x1f) / gearPage.DIB.BitsPerChannel;
          }
          fullImageCache.Add(page, gearPage, size);
        }
        catch (System.Exception)
        {
          // A failed preload leaves the cache untouched, so the page is simply loaded again when
          // it is actually selected.
          return;
        }
      }
    }

    #endregion 

    #region SelectedPageDisplay
    /// <summary>
    /// Large-view display of the current selection. It is replaced, not changed in place, on each
    /// selection and each full-image completion, while LoadAllARTPages and
    /// PrepareContainerForItemOverride_post may reassign its ARTPage.
    /// </summary>
    public ImGearPresentationPageDisplay SelectedPageDisplay
    {
      get
      {
        return (ImGearPresentationPageDisplay)GetValue(SelectedPageDisplayProperty);
      }
      set
      {
        SetValue(SelectedPageDisplayProperty, value);
      }
    }

    public static readonly System.Windows.DependencyProperty SelectedPageDisplayProperty = System.Windows.DependencyProperty.Register(
     A.PHE.B(5955),
        typeof(ImGearPresentationPageDisplay),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata());
    #endregion

    #region Selectors

    /// <summary>
    /// Setting SelectedItem raises OnSelectionChanged, which builds the large display and starts
    /// any loading. An empty list leaves the selection as it is.
    /// </summary>
    public void SelectFirstItem()
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          SelectedItem = this.Items[0];
        }
      }
    }

    public void SelectLastItem()
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          SelectedItem = this.Items[this.Items.Count - 1];
        }
      }
    }

    /// <summary>
    /// Moves one item back. It scrolls a line only when the old item was visible and the new one
    /// lies before the first visible index. Example: visible range 8 to 15 with 8 selected selects
    /// 7, which is below 8 while 8 is in range, so LineUp runs; if the old item had already
    /// scrolled out of view, no scrolling happens.
    /// </summary>
    public void SelectPreviousItem()
    {
      if (SelectedItems != null)
      {
        if (SelectedItems.Count > 0)
        {
          int currentIndex = this.Items.IndexOf(this.SelectedItem);
          if (currentIndex > 0)
          {
            SelectedItem = this.Items[currentIndex - 1];

            ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
            if (panel != null)
            {
              int firstVisible = -1;
              int lastVisible = -1;
              panel.GetVisibleRange(out firstVisible, out lastVisible);
              if (currentIndex - 1 < firstVisible && currentIndex >= firstVisible && currentIndex <= lastVisible)
              {
                panel.LineUp();
              }
            }
          }
        }
      }
    }

    public void SelectNextItem()
    {
      if (SelectedItems != null)
      {
        if (SelectedItems.Count > 0)
        {
          int currentIndex = this.Items.IndexOf(this.SelectedItem);
          if (currentIndex < this.Items.Count - 1)
          {
            SelectedItem = this.Items[currentIndex + 1];

            ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
            if (panel != null)
            {
              int firstVisible = -1;
              int lastVisible = -1;
              panel.GetVisibleRange(out firstVisible, out lastVisible);
              // Mirror of the previous-item rule. Example: visible range 8 to 15 with 15 selected
              // selects 16, which is past 15, so LineDown runs.
              if (currentIndex + 1 > lastVisible && currentIndex >= firstVisible && currentIndex <= lastVisible)
              {
                panel.LineDown();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Moves back by the panel's current children per row, which is one row in vertical mode.
    /// Example: with 4 per row, index 9 selects 5; index 2 would give -2, so nothing changes.
    /// Without a realized panel, the method does nothing.
    /// </summary>
    public void SelectPreviousBandItem()
    {
      ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);

      if (panel != null)
      {
        int numCols = panel.CalculateChildrenPerRow();
        if (SelectedItems != null && SelectedItems.Count > 0)
        {
          int currentIndex = this.Items.IndexOf(this.SelectedItem);
          if (currentIndex - numCols >= 0)
          {
            SelectedItem = this.Items[currentIndex - numCols];
            int firstVisible = -1;
            int lastVisible = -1;
            panel.GetVisibleRange(out firstVisible, out lastVisible);
            if (currentIndex - numCols < firstVisible && currentIndex >= firstVisible && currentIndex <= lastVisible)
            {
              panel.LineUp();
            }
          }
        }
      }
    }

    /// <summary>
    /// Example: with 4 per row and 10 items, index 5 selects 9, since 9 is below 10; index 6 would
    /// give 10, which fails the bound, so the selection stays.
    /// </summary>
    public void SelectNextBandItem()
    {
      ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);

      if (panel != null)
      {
        int numCols = panel.CalculateChildrenPerRow();
        if (SelectedItems != null)
        {
          if (SelectedItems.Count > 0)
          {
            int currentIndex = this.Items.IndexOf(this.SelectedItem);
            if (currentIndex + numCols < this.Items.Count)
            {
              SelectedItem = this.Items[currentIndex + numCols];
              int firstVisible = -1;
              int lastVisible = -1;
              panel.GetVisibleRange(out firstVisible, out lastVisible);
              if (currentIndex + numCols > lastVisible && currentIndex >= firstVisible && currentIndex <= lastVisible)
              {
                panel.LineDown();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Keys already handled go straight to the base. Page Down and Page Up (Key.Next and Key.Prior)
    /// scroll a page without changing the selection. Arrow keys depend on ScrollDirection: in
    /// vertical mode Up and Down move a row and Left and Right move one item, and in horizontal
    /// mode the two roles swap. Keys handled here are marked Handled, and all other keys go to the
    /// base ListBox handler.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (e.Handled)
      {
        base.OnKeyDown(e);
        return;
      }

      if (e.Key == Key.Next)
      {
        ScrollToNextPage();
      }
      else if (e.Key == Key.Prior)
      {
        ScrollToPreviousPage();
      }
      else if (ScrollDirection == ImGearScrollDirection.Vertical)
      {
        if (e.Key == Key.Down)
        {
          SelectNextBandItem();
        }
        else if (e.Key == Key.Up)
        {
          SelectPreviousBandItem();
        }
        else if (e.Key == Key.Left)
        {
          SelectPreviousItem();
        }
        else if (e.Key == Key.Right)
        {
          SelectNextItem();
        }
        else
        {
          base.OnKeyDown(e);
          return;
        }
      }
      else
      {
        if (e.Key == Key.Down)
        {
          SelectNextItem();
        }
        else if (e.Key == Key.Up)
        {
          SelectPreviousItem();
        }
        else if (e.Key == Key.Left)
        {
          SelectPreviousBandItem();
        }
        else if (e.Key == Key.Right)
        {
          SelectNextBandItem();
        }
        else
        {
          base.OnKeyDown(e);
          return;
        }
      }
      e.Handled = true;
    }
    #endregion

    #region DisplayMarks
    /// <summary>
    /// Whether thumbnails show their annotation marks; true by default.
    /// </summary>
    public static readonly System.Windows.DependencyProperty DisplayMarksProperty = System.Windows.DependencyProperty.Register(
     A.PHE.B(5994),
        typeof(bool),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(true, OnDisplayMarksChanged));

    /// <summary>
    /// Updates only containers that are realized. Hiding sets each display's ARTPage to null, and
    /// showing restores the cached marks wherever an entry exists. Containers prepared later read
    /// DisplayMarks themselves in PrepareContainerForItemOverride and its _post step.
    /// </summary>
    static void OnDisplayMarksChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      if (e.NewValue == e.OldValue)
      {
        return;
      }

      ImGearThumbnailList list = d as ImGearThumbnailList;
      foreach (object o in list.Items)
      {
        ImGearThumbnailPage page = null;
        if (o is ImGearThumbnailPage)
        {
          page = o as ImGearThumbnailPage;
        }
        else if (o != null)
        {
          page = new ImGearThumbnailPage(o);
        }

        // The container is looked up by the original item and not by the wrapper, because the
        // generator maps containers to the objects as they appear in Items.
        ImGearThumbnailListItem item = list.ItemContainerGenerator.ContainerFromItem(o) as ImGearThumbnailListItem;

        if (item != null)
        {
          ImGearPresentationPageDisplay display = item.GetValue(ImGearThumbnailListItem.PageDisplayProperty) as ImGearPresentationPageDisplay;
          if (display != null)
          {
            if (!list.DisplayMarks)
            {
              display.ARTPage = null;
            }
            else
            {
              lock (page.Source)
              {
                if (list.ARTPageCache.ContainsKey(page))
                {
                  display.ARTPage = list.ARTPageCache[page];
                }
              }
            }
          }
        }
      }
    }

    public bool DisplayMarks
    {
      get
      {
        return (bool)GetValue(DisplayMarksProperty);
      }
      set
      {
        SetValue(DisplayMarksProperty, value);
      }
    }

    #endregion

    #region Cache API
    /// <summary>
    /// Raises MarksLoading synchronously for each item that has no cached marks, and caches
    /// whatever ART page the handler leaves in the arguments; that is a new empty page when no
    /// handler replaces it. Items already cached are skipped, so a second call reaches only items
    /// added since.
    /// </summary>
    public void LoadAllARTPages()
    {
      foreach (object _obj in Items)
      {
        ImGearThumbnailPage page = null;
        if (_obj is ImGearThumbnailPage)
        {
          page = _obj as ImGearThumbnailPage;
        }
        else if (_obj != null)
        {
          page = new ImGearThumbnailPage(_obj);
        }

        lock (page.Source)
        {
          if (!aRTPageCache.ContainsKey(page))
          {
            ImGearMarksLoadingEventArgs args = new ImGearMarksLoadingEventArgs();
            args.ARTPage = new ImGearARTPage();
            args._item = page;
            OnMarksLoading(args);
            aRTPageCache.AddItem(page, args.ARTPage);

            //just in case the user requested a reload of all art page and the
            //marks are already being displayed
            if (SelectedPageDisplay != null && Items.IndexOf(_obj) == selectedItemIndex && SelectedItems.Count > 0)
            {
              SelectedPageDisplay.ARTPage = args.ARTPage;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the same instance used internally, so readers see marks as soon as they are cached
    /// or changed.
    /// </summary>
    public ImGearReadOnlyDictionary<ImGearThumbnailPage, ImGearARTPage> ARTPageCache
    {
      get
      {
        return aRTPageCache;
      }
    }
    #endregion

    #region IScrollable
    /// <summary>
    /// Scrolls so that the row holding the item comes to the leading edge. The row is the index
    /// divided by children per row. Example: index 10 with 4 per row is row 2; with the default
    /// sizes the vertical offset is 2 × (144 + 4) = 296, and the horizontal offset is 2 × (128 + 4)
    /// = 264.
    /// </summary>
    public void ScrollIntoView(int index)
    {
      if (this.Items != null)
      {
        if (this.Items.Count <= 0 || index >= this.Items.Count)
        {
          // Rejects an empty list and an index at or past the end; the error text comes from
          // A.PHE.B.
          ImGearException.ThrowError(ImGearErrorCodes.InvalidArgumentValue, A.PHE.B(5561));
        }

        ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
        if (panel != null)
        {
          // need to set offset to row in which the item is in
          int numCols = panel.CalculateChildrenPerRow();
          int row = index / numCols;
          if (panel.ScrollDirection == ImGearScrollDirection.Vertical)
          {
            panel.SetVerticalOffset(row * (ItemHeight + YSpacing));
          }
          else
          {
            panel.SetHorizontalOffset(row * (ItemWidth + XSpacing));
          }
        }
      }
    }

    public static readonly System.Windows.DependencyProperty ScrollDirectionProperty = System.Windows.DependencyProperty.Register(
      A.PHE.B(6019),
        typeof(ImGearScrollDirection),
        typeof(ImGearThumbnailList),
        new System.Windows.PropertyMetadata(ImGearScrollDirection.Vertical));

    public ImGearScrollDirection ScrollDirection
    {
      get
      {
        return (ImGearScrollDirection)GetValue(ScrollDirectionProperty);
      }
      set
      {
        SetValue(ScrollDirectionProperty, value);
      }
    }

    /// <summary>
    /// Depth-first search that returns the first T whose visual parent is an ItemsPresenter,
    /// meaning the panel that hosts this list's items rather than a T nested inside an item
    /// template. It returns null before the template has been applied. Every navigation, scroll and
    /// band command check walks the tree again through this method.
    /// </summary>
    private T GetVisualChildOfType<T>(Visual visual) where T : Visual
    {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); ++i)
      {
        Visual child = VisualTreeHelper.GetChild(visual, i) as Visual;
        if (child != null)
        {
          if (child is T && VisualTreeHelper.GetParent(child) is ItemsPresenter)
          {
            return child as T;
          }
          T childItem = GetVisualChildOfType<T>(child);
          if (childItem != null)
          {
            return childItem;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Each scroll helper does nothing when no items panel has been found.
    /// </summary>
    public void ScrollToPreviousPage()
    {
      ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
      if (panel != null)
      {
        panel.PageUp();
      }
    }

    public void ScrollToNextPage()
    {
      ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
      if (panel != null)
      {
        panel.PageDown();
      }
    }

    public void ScrollToPreviousBand()
    {
      ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
      if (panel != null)
      {
        panel.LineUp();
      }
    }

    public void ScrollToNextBand()
    {
      ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
      if (panel != null)
      {
        panel.LineDown();
      }
    }

    public void ScrollToFirstItem()
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
          if (panel != null)
          {
            if (ScrollDirection == ImGearScrollDirection.Vertical)
            {
              panel.SetVerticalOffset(0);
            }
            else
            {
              panel.SetHorizontalOffset(0);
            }
          }
        }
      }
    }

    /// <summary>
    /// The synchronous layout pass runs before ScrollToEnd, so the panel has measured the current
    /// items and uses an up-to-date extent.
    /// </summary>
    public void ScrollToLastItem()
    {
      if (this.Items != null && this.Items.Count > 0)
      {
        ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
        if (panel != null)
        {
          this.UpdateLayout();
          panel.ScrollToEnd();
        }
      }
    }
    #endregion

    #region IRequiresData
    protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Raising RequerySuggested lets commands such as ScrollToFirstItemCommand switch between
      // enabled and disabled as the list gains or loses items.
      this.OnRequerySuggested(EventArgs.Empty);

      base.OnItemsChanged(e);
    }
    #endregion

    #region ICommands

    private void ScrollToFirstItemExecutedHandler(object parameter)
    {
      ScrollToFirstItem();
    }

    /// <summary>
    /// The four scroll commands and these two can execute whenever the list has any items; none of
    /// them looks at the current scroll position.
    /// </summary>
    private bool ScrollToFirstItemCanExecuteHandler(object parameter)
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          return true;
        }
      }
      return false;
    }

    private ImGearDelegateCommand scrollToFirstItemCommand;

    /// <summary>
    /// Each command is created on first access and then reused, with this control passed as the
    /// third constructor argument.
    /// </summary>
    public System.Windows.Input.ICommand ScrollToFirstItemCommand
    {
      get
      {
        if (scrollToFirstItemCommand == null)
        {
          scrollToFirstItemCommand = new ImGearDelegateCommand(ScrollToFirstItemExecutedHandler, ScrollToFirstItemCanExecuteHandler, this);
        }

        return scrollToFirstItemCommand;
      }
    }

    private void ScrollToLastItemExecutedHandler(object parameter)
    {
      ScrollToLastItem();
    }

    private bool ScrollToLastItemCanExecuteHandler(object parameter)
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          return true;
        }
      }
      return false;
    }

    private ImGearDelegateCommand scrollToLastItemCommand;

    public System.Windows.Input.ICommand ScrollToLastItemCommand
    {
      get
      {
        if (scrollToLastItemCommand == null)
        {
          scrollToLastItemCommand = new ImGearDelegateCommand(ScrollToLastItemExecutedHandler, ScrollToLastItemCanExecuteHandler, this);
        }

        return scrollToLastItemCommand;
      }
    }

    private void ScrollToPreviousPageExecutedHandler(object parameter)
    {
      ScrollToPreviousPage();
    }

    private bool ScrollToPreviousPageCanExecuteHandler(object parameter)
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          return true;
        }
      }
      return false;
    }

    private ImGearDelegateCommand scrollToPreviousPageCommand;

    public System.Windows.Input.ICommand ScrollToPreviousPageCommand
    {
      get
      {
        if (scrollToPreviousPageCommand == null)
        {
          scrollToPreviousPageCommand = new ImGearDelegateCommand(ScrollToPreviousPageExecutedHandler, ScrollToPreviousPageCanExecuteHandler, this);
        }

        return scrollToPreviousPageCommand;
      }
    }

    private void ScrollToNextPageExecutedHandler(object parameter)
    {
      ScrollToNextPage();
    }

    private bool ScrollToNextPageCanExecuteHandler(object parameter)
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          return true;
        }
      }
      return false;
    }

    private ImGearDelegateCommand scrollToNextPageCommand;

    public System.Windows.Input.ICommand ScrollToNextPageCommand
    {
      get
      {
        if (scrollToNextPageCommand == null)
        {
          scrollToNextPageCommand = new ImGearDelegateCommand(ScrollToNextPageExecutedHandler, ScrollToNextPageCanExecuteHandler, this);
        }

        return scrollToNextPageCommand;
      }
    }

    private void ScrollToPreviousBandExecutedHandler(object parameter)
    {
      ScrollToPreviousBand();
    }

    private bool ScrollToPreviousBandCanExecuteHandler(object parameter)
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          return true;
        }
      }
      return false;
    }

    private ImGearDelegateCommand scrollToPreviousBandCommand;

    public System.Windows.Input.ICommand ScrollToPreviousBandCommand
    {
      get
      {
        if (scrollToPreviousBandCommand == null)
        {
          scrollToPreviousBandCommand = new ImGearDelegateCommand(ScrollToPreviousBandExecutedHandler, ScrollToPreviousBandCanExecuteHandler, this);
        }

        return scrollToPreviousBandCommand;
      }
    }

    private void ScrollToNextBandExecutedHandler(object parameter)
    {
      ScrollToNextBand();
    }

    private bool ScrollToNextBandCanExecuteHandler(object parameter)
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          return true;
        }
      }
      return false;
    }

    private ImGearDelegateCommand scrollToNextBandCommand;

    public System.Windows.Input.ICommand ScrollToNextBandCommand
    {
      get
      {
        if (scrollToNextBandCommand == null)
        {
          scrollToNextBandCommand = new ImGearDelegateCommand(ScrollToNextBandExecutedHandler, ScrollToNextBandCanExecuteHandler, this);
        }

        return scrollToNextBandCommand;
      }
    }

    private void SelectFirstItemExecutedHandler(object parameter)
    {
      SelectFirstItem();
    }

    /// <summary>
    /// Disabled when the first item is already selected. With items present but nothing selected,
    /// SelectedIndex is -1, so the command stays enabled.
    /// </summary>
    private bool SelectFirstItemCanExecuteHandler(object parameter)
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          if (this.SelectedIndex == 0)
          {
            return false;
          }

          return true;
        }
      }
      return false;
    }

    private ImGearDelegateCommand selectFirstItemCommand;

    public System.Windows.Input.ICommand SelectFirstItemCommand
    {
      get
      {
        if (selectFirstItemCommand == null)
        {
          selectFirstItemCommand = new ImGearDelegateCommand(SelectFirstItemExecutedHandler, SelectFirstItemCanExecuteHandler, this);
        }

        return selectFirstItemCommand;
      }
    }

    private void SelectLastItemExecutedHandler(object parameter)
    {
      SelectLastItem();
    }

    private bool SelectLastItemCanExecuteHandler(object parameter)
    {
      if (this.Items != null)
      {
        if (this.Items.Count > 0)
        {
          // Disabled only when the last item is already selected.
          if (this.SelectedIndex == this.Items.Count - 1)
          {
            return false;
          }

          return true;
        }
      }
      return false;
    }

    private ImGearDelegateCommand selectLastItemCommand;

    public System.Windows.Input.ICommand SelectLastItemCommand
    {
      get
      {
        if (selectLastItemCommand == null)
        {
          selectLastItemCommand = new ImGearDelegateCommand(SelectLastItemExecutedHandler, SelectLastItemCanExecuteHandler, this);
        }

        return selectLastItemCommand;
      }
    }

    private void SelectPreviousItemExecutedHandler(object parameter)
    {
      SelectPreviousItem();
    }

    /// <summary>
    /// Needs a selection that is not at index 0, matching the bound SelectPreviousItem checks.
    /// </summary>
    private bool SelectPreviousItemCanExecuteHandler(object parameter)
    {
      if (SelectedItems != null)
      {
        if (SelectedItems.Count > 0)
        {
          if (this.Items.IndexOf(this.SelectedItem) > 0)
          {
            return true;
          }
        }
      }

      return false;
    }

    private ImGearDelegateCommand selectPreviousItemCommand;

    public System.Windows.Input.ICommand SelectPreviousItemCommand
    {
      get
      {
        if (selectPreviousItemCommand == null)
        {
          selectPreviousItemCommand = new ImGearDelegateCommand(SelectPreviousItemExecutedHandler, SelectPreviousItemCanExecuteHandler, this);
        }

        return selectPreviousItemCommand;
      }
    }

    private void SelectNextItemExecutedHandler(object parameter)
    {
      SelectNextItem();
    }

    private bool SelectNextItemCanExecuteHandler(object parameter)
    {
      if (SelectedItems != null)
      {
        if (SelectedItems.Count > 0)
        {
          if (this.Items.IndexOf(this.SelectedItem) < this.Items.Count - 1)
          {
            return true;
          }
        }
      }

      return false;
    }

    private ImGearDelegateCommand selectNextItemCommand;

    public System.Windows.Input.ICommand SelectNextItemCommand
    {
      get
      {
        if (selectNextItemCommand == null)
        {
          selectNextItemCommand = new ImGearDelegateCommand(SelectNextItemExecutedHandler, SelectNextItemCanExecuteHandler, this);
        }

        return selectNextItemCommand;
      }
    }

    private void SelectPreviousBandItemExecutedHandler(object parameter)
    {
      SelectPreviousBandItem();
    }

    private bool SelectPreviousBandItemCanExecuteHandler(object parameter)
    {
      ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
      if (panel != null)
      {
        // Uses the same children-per-row bound as SelectPreviousBandItem, so the command is
        // enabled exactly when that action would move the selection; without a realized panel it
        // is disabled.
        int numCols = panel.CalculateChildrenPerRow();
        if (SelectedItems != null)
        {
          if (SelectedItems.Count > 0)
          {
            if (this.Items.IndexOf(this.SelectedItem) - numCols >= 0)
            {
              return true;
            }
          }
        }
      }

      return false;
    }

    private ImGearDelegateCommand selectPreviousBandItemCommand;

    public System.Windows.Input.ICommand SelectPreviousBandItemCommand
    {
      get
      {
        if (selectPreviousBandItemCommand == null)
        {
          selectPreviousBandItemCommand = new ImGearDelegateCommand(SelectPreviousBandItemExecutedHandler, SelectPreviousBandItemCanExecuteHandler, this);
        }

        return selectPreviousBandItemCommand;
      }
    }

    private void SelectNextBandItemExecutedHandler(object parameter)
    {
      SelectNextBandItem();
    }

    private bool SelectNextBandItemCanExecuteHandler(object parameter)
    {
      ImGearVirtualizingWrapPanel panel = GetVisualChildOfType<ImGearVirtualizingWrapPanel>(this);
      if (panel != null)
      {
        int numCols = panel.CalculateChildrenPerRow();
        if (SelectedItems != null)
        {
          if (SelectedItems.Count > 0)
          {
            if (this.Items.IndexOf(this.SelectedItem) + numCols < this.Items.Count)
            {
              return true;
            }
          }
        }
      }

      return false;
    }

    private ImGearDelegateCommand selectNextBandItemCommand;

    public System.Windows.Input.ICommand SelectNextBandItemCommand
    {
      get
      {
        if (selectNextBandItemCommand == null)
        {
          selectNextBandItemCommand = new ImGearDelegateCommand(SelectNextBandItemExecutedHandler, SelectNextBandItemCanExecuteHandler, this);
        }

        return selectNextBandItemCommand;
      }
    }
    #endregion

    #region CLR Events
    /// <summary>
    /// Backing field for MarksLoading; handlers are combined into it without a lock.
    /// </summary>
    private ImGearMarksLoadingEventHandler imGearMarksLoadingEvent;
    public event ImGearMarksLoadingEventHandler MarksLoading
    {
      add
      {
        // Lock-free add: the new handler is combined with a snapshot, and CompareExchange swaps
        // the result in only if the field still holds that snapshot. If another thread changed the
        // field in between, CompareExchange returns the newer value and the loop retries with it.
        ImGearMarksLoadingEventHandler handler1 = imGearMarksLoadingEvent;
        ImGearMarksLoadingEventHandler handler2;
        do
        {
          handler2 = handler1;
          ImGearMarksLoadingEventHandler value2 = (ImGearMarksLoadingEventHandler)System.Delegate.Combine(handler2, value);
          handler1 = System.Threading.Interlocked.CompareExchange(ref imGearMarksLoadingEvent, value2, handler2);
        }
        while (handler1 != handler2);
      }
      remove
      {
        ImGearMarksLoadingEventHandler handler1 = imGearMarksLoadingEvent;
        ImGearMarksLoadingEventHandler handler2;
        do
        {
          handler2 = handler1;
          ImGearMarksLoadingEventHandler value2 = (ImGearMarksLoadingEventHandler)System.Delegate.Remove(handler2, value);
          handler1 = System.Threading.Interlocked.CompareExchange(ref imGearMarksLoadingEvent, value2, handler2);
        }
        while (handler1 != handler2);
      }
    }

    /// <summary>
    /// Called synchronously from container preparation and LoadAllARTPages while the page's source
    /// lock is held. A handler supplies marks by filling or replacing args.ARTPage.
    /// </summary>
    protected void OnMarksLoading(ImGearMarksLoadingEventArgs e)
    {
      if (imGearMarksLoadingEvent != null)
      {
        imGearMarksLoadingEvent(this, e);
      }
    }

    private EventHandler eventHandlerRequerySuggested;

    public event EventHandler RequerySuggested
    {
      add
      {
        EventHandler handler1 = eventHandlerRequerySuggested;
        EventHandler handler2;
        do
        {
          handler2 = handler1;
          EventHandler value2 = (EventHandler)System.Delegate.Combine(handler2, value);
          handler1 = System.Threading.Interlocked.CompareExchange(ref eventHandlerRequerySuggested, value2, handler2);
        }
        while (handler1 != handler2);
      }
      remove
      {
        EventHandler handler1 = eventHandlerRequerySuggested;
        EventHandler handler2;
        do
        {
          handler2 = handler1;
          EventHandler value2 = (EventHandler)System.Delegate.Remove(handler2, value);
          handler1 = System.Threading.Interlocked.CompareExchange(ref eventHandlerRequerySuggested, value2, handler2);
        }
        while (handler1 != handler2);
      }
    }

    /// <summary>
    /// Raised from selection and item-collection changes.
    /// </summary>
    protected void OnRequerySuggested(EventArgs e)
    {
      if (eventHandlerRequerySuggested != null)
      {
        eventHandlerRequerySuggested(this, e);
      }
    }

    #endregion

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      // Items that are already ImGearThumbnailListItem instances serve as their own containers,
      // and no new container is generated for them.
      return item is ImGearThumbnailListItem;
    }

    /// <summary>
    /// Runs from timer_Tick on the UI thread for each queued entry. With a page, it builds a
    /// display that shows gs.ARTPage, or an empty ART page when marks are hidden, with the
    /// thumbnail scale as ResizeFactor, and sets caption, page number, page count and display on
    /// the container. If this is the selected item, the large view takes the same ART page. The
    /// base preparation that PrepareContainerForItemOverride deferred runs here in every case.
    /// </summary>
    private void PrepareContainerForItemOverride_post(ThumbnailLoadArgs gs)
    {
      if (gs.Page != null)
      {
        ImGearARTPage _art = null;
        if (DisplayMarks)
        {
          _art = gs.ARTPage;
        }
        else
        {
          _art = new ImGearARTPage();
        }

        ImGearPresentationPageDisplay myPageDisplay = new ImGearPresentationPageDisplay(gs.Page, _art);

        myPageDisplay.ResizeFactor = gs.Scale;
        gs.Container.SetValue(ImGearThumbnailListItem.CaptionProperty, gs.Caption);
        gs.Container.SetValue(ImGearThumbnailListItem.PageNumberProperty, gs.PageNumber);
        gs.Container.SetValue(ImGearThumbnailListItem.PageCountProperty, gs.PageCount);
        gs.Container.SetValue(ImGearThumbnailListItem.PageDisplayProperty, myPageDisplay);

        if (SelectedPageDisplay != null)
        {
          if (Items.IndexOf(gs.Item) == selectedItemIndex)
          {
            if (SelectedItems.Count > 0)
            {
              SelectedPageDisplay.ARTPage = gs.ARTPage;
            }
          }
        }
      }

      base.PrepareContainerForItemOverride(gs.Container, gs.Item);
    }

    /// <summary>
    /// Works out an item's source and caption. It then takes marks from the cache or from
    /// MarksLoading, and chooses a path: a cached thumbnail or an in-memory page is queued for the
    /// timer at once, and any other source starts a worker whose completion queues it. Except on
    /// the early-exit paths, the base preparation is deferred to
    /// PrepareContainerForItemOverride_post.
    /// </summary>
    protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
    {
      ImGearThumbnailListItem imageItem = element as ImGearThumbnailListItem;

      // ItemContainerStyle is applied only to containers that have no style of their own.
      if (this.ItemContainerStyle != null)
      {
        if (imageItem != null)
        {
          if (imageItem.Style == null)
          {
            imageItem.SetValue(System.Windows.FrameworkElement.StyleProperty, this.ItemContainerStyle);
          }
        }
      }

      ThumbnailLoadArgs o = new ThumbnailLoadArgs();

      if (item is ImGearThumbnailPage)
      {
        o.ThumbnailPage = item as ImGearThumbnailPage;
        o.PageNumber = ((ImGearThumbnailPage)item).PageNumber;
        o.PageCount = 1;
        o.Caption = ((ImGearThumbnailPage)item).Caption;
      }
      else if (item is ImGearThumbnailPageExtension)
      {
        o.Caption = ((ImGearThumbnailPageExtension)item).Caption;
        o.PageNumber = ((ImGearThumbnailPageExtension)item).PageNumber;
      }
      else
      {
        o.ThumbnailPage = new ImGearThumbnailPage(item);
        o.PageNumber = 0;
        o.PageCount = 1;
        if (item is string)
        {
          // A string item is shown by its last path segment. Example: a path ending in a folder
          // name, a backslash and then scan.tif gets the caption scan.tif. With no backslash,
          // LastIndexOf gives -1, so x is 0 and the whole string is kept.
          int x = ((string)item).LastIndexOf('\\') + 1;
          if (x > 0)
          {
            item = ((string)item).Substring(x, ((string)item).Length - x);
          }
          o.Caption = item.ToString();
        }
        else
        {
          o.Caption = "";
        }
      }
      o.Item = item;
      o.Container = imageItem;
      // Width and height are captured now; they are the box that backgroundWorker_DoWork fits the
      // page into.
      o.Width = ItemWidth;
      o.Height = ItemHeight;
      o.Page = null;
      o.ARTPage = null;

      // Items with no page source, such as ImGearThumbnailPageExtension, get only their caption
      // and page number and go through base preparation at once.
      if (o.ThumbnailPage == null)
      {
        o.Container.SetValue(ImGearThumbnailListItem.CaptionProperty, o.Caption);
        o.Container.SetValue(ImGearThumbnailListItem.PageNumberProperty, o.PageNumber);

        base.PrepareContainerForItemOverride(o.Container, o.Item);
        return;
      }

      lock (o.ThumbnailPage.Source)
      {
        /////// allows page marks loading events
        if (aRTPageCache.ContainsKey(o.ThumbnailPage))
        {
          o.ARTPage = aRTPageCache[o.ThumbnailPage];
        }
        else
        {
          // A fresh ART page goes to MarksLoading. The handler may fill it or replace it, and the
          // result is cached, so the event fires once per page until the ItemsSource setter clears
          // the cache.
          ImGearMarksLoadingEventArgs args = new ImGearMarksLoadingEventArgs();
          args.ARTPage = new ImGearARTPage();
          args._item = o.ThumbnailPage;
          OnMarksLoading(args);
          o.ARTPage = args.ARTPage;
          aRTPageCache.AddItem(o.ThumbnailPage, o.ARTPage);
        }

        ///////// so it loads if it's cached
        if (pageDimFullImageCache.Contains(o.ThumbnailPage))
        {
          ImGearARTPage art = null;
          ThumbnailCacheEntry sc = pageDimFullImageCache.Get(o.ThumbnailPage);
          // An earlier load failed for this page, so the container gets base preparation only,
          // with no display and no new load attempt.
          if (sc.Page == null)
          {
            base.PrepareContainerForItemOverride(o.Container, o.Item);
            return;
          }
          if (DisplayMarks)
          {
            art = o.ARTPage;
          }
          else
          {
            art = new ImGearARTPage();
          }

          o.ARTPage = art;
          o.Scale = sc.Scale;
          o.Page = sc.Page;
          o.PageCount = sc.PageCount;
          imageItem.GenerationStarted = true;
          // ThumbnailLoadArgs equality compares only Item, so Contains and Remove find an older
          // queued entry for the same item. Removing and re-adding moves it to the end, where
          // timer_Tick takes it first, and swaps in the current container.
          if (backgroundWorkerArgsList.Contains(o))
          {
            bool x = backgroundWorkerArgsList.Remove(o);
            backgroundWorkerArgsList.Add(o);
          }
          else
          {
            backgroundWorkerArgsList.Add(o);
          }

        }
        else
        {
          // In the designer no loading is attempted; the container gets only its caption and page
          // number.
          if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
          {

            // An in-memory page is queued as is, with no scaling pass.
            if (o.ThumbnailPage.Source is ImGearPage)
            {
              imageItem.GenerationStarted = true;
              o.Page = (ImGearPage)o.ThumbnailPage.Source;
              if (backgroundWorkerArgsList.Contains(o))
              {
                backgroundWorkerArgsList.Remove(o);
                backgroundWorkerArgsList.Add(o);
              }
              else
              {
                backgroundWorkerArgsList.Add(o);
              }
            }
            else if (o.ThumbnailPage.Source is ImGearDocument)
            {
              imageItem.GenerationStarted = true;
              // An empty document is queued with Page null, so the _post step only runs the base
              // preparation.
              if (((ImGearDocument)o.ThumbnailPage.Source).Pages.Count > 0)
              {
                o.Page = ((ImGearDocument)o.ThumbnailPage.Source).Pages[0];
              }
              if (backgroundWorkerArgsList.Contains(o))
              {
                backgroundWorkerArgsList.Remove(o);
                backgroundWorkerArgsList.Add(o);
              }
              else
              {
                backgroundWorkerArgsList.Add(o);
              }
            }
            else
            {
              // A worker is started only when the container has none yet. It is stored on the
              // container so that the ItemsSource setter, ReloadItems and
              // ClearContainerForItemOverride can cancel it.
              if (imageItem.BackgroundWorker == null)
              {
                System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                imageItem.BackgroundWorker = backgroundWorker;
                backgroundWorker.WorkerReportsProgress = false;
                backgroundWorker.WorkerSupportsCancellation = true;
                backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorker_DoWork);
                backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                backgroundWorker.RunWorkerAsync(o);
              }
            }
          }
          else
          {
            o.Container.SetValue(ImGearThumbnailListItem.CaptionProperty, o.Caption);
            o.Container.SetValue(ImGearThumbnailListItem.PageNumberProperty, o.PageNumber);
            base.PrepareContainerForItemOverride(o.Container, o.Item);
          }
        }
      }
    }

    protected override void ClearContainerForItemOverride(System.Windows.DependencyObject element, object item)
    {
      // Cancels any pending load when a container is cleared, so the worker stops at its
      // cancellation check if it has not passed it yet.
      ImGearThumbnailListItem imageItem = element as ImGearThumbnailListItem;
      if (imageItem.BackgroundWorker != null)
      {
        imageItem.BackgroundWorker.CancelAsync();
      }
      base.ClearContainerForItemOverride(element, item);
    }

    private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      // Blocks until one of the three semaphore slots is free. The completion handler returns the
      // slot both for cancelled runs and for runs that finish normally.
      m_Semaphore.WaitOne();
      ThumbnailLoadArgs arg = (ThumbnailLoadArgs)e.Argument;
      ImGearThumbnailListItem item = arg.Container as ImGearThumbnailListItem;
      item.GenerationStarted = true;
      if (item.BackgroundWorker != null)
      {
        // Cancellation is checked only after the wait, so a load cancelled while queued never
        // touches the caches.
        if (item.BackgroundWorker.CancellationPending)
        {
          e.Cancel = true;
          return;
        }
      }

      lock (arg.ThumbnailPage.Source)
      {
        if (pageDimFullImageCache.Contains(arg.ThumbnailPage))
        {
          arg.Page = pageDimFullImageCache.Get(arg.ThumbnailPage).Page;
          e.Result = arg;
        }
        else
        {
          try
          {
            ImGearPage page = null;
            int total = 0;
            // LoadPageFromObject sets total to 1, so PageCount becomes 1 for loaded thumbnails.
            page = LoadPageFromObject(arg.ThumbnailPage.Source, arg.PageNumber, out total);
            arg.PageCount = total;
            if (page != null)
            {
              double scale = 1.0d;
              // Picks the scale of the dimension that overflows its box more. Example: a 1000×2000
              // page in a 128×144 box gives 7.81 against 13.89, so scale = 144 / 2000 = 0.072 and
              // the page is resized to 72×144.
              if (page.DIB.Width / arg.Width > page.DIB.Height / arg.Height)
              {
                scale = arg.Width / page.DIB.Width;
              }
              else
              {
                scale = arg.Height / page.DIB.Height;
              }
              if (scale < 1)
              {
                // The resize's return value is not used; the same page object is what gets cached
                // below. One-bit images use grayscale interpolation with a setting of 50.
                if (page.DIB.BitDepth == 1)
                {
                  ImGearProcessing.Resize(page, Convert.ToInt32(page.DIB.Width * scale), Convert.ToInt32(page.DIB.Height * scale), new ImGearGrayScaleInterpolationOptions(50));
                }
                else if (page.DIB.Palette == null || ((page as ImGearRasterPage) != null && ImGearRasterProcessing.ImageIsGray(page as ImGearRasterPage)))
                {
                  // Bilinear interpolation for grayscale and color images.
                  ImGearProcessing.Resize(page, Convert.ToInt32(page.DIB.Width * scale), Convert.ToInt32(page.DIB.Height * scale), new ImGearBilinearInterpolationOptions());
                }
                else
                {
                  // Nearest Neighbor Interpolation for palette-based images, to retain the palette.
                  ImGearProcessing.Resize(page, Convert.ToInt32(page.DIB.Width * scale), Convert.ToInt32(page.DIB.Height * scale), new ImGearNearestNeighborInterpolationOptions());
                }
                arg.Scale = scale;
              }
              else
              {
                // The image is thumbnail-size or smaller than ItemWidth/ItemHeight. Do not resize it.
                arg.Scale = 1.0d;
              }
              arg.Page = page;
              ThumbnailCacheEntry je = new ThumbnailCacheEntry();
              je.Page = arg.Page;
              je.Scale = arg.Scale;
              je.PageCount = arg.PageCount;

              int bytes = 0;
              if (page.DIB != null && page.DIB.BitsPerChannel != 0)
              {
                bytes = page.DIB.Height * ((page.DIB.Width * page.DIB.BitsPerChannel * page.DIB.ChannelCount + 31) & ~0x1f) / page.DIB.BitsPerChannel;
              }
              // Cached with the same size figure as the full images, computed from the resized
              // DIB.
              pageDimFullImageCache.Add(arg.ThumbnailPage, je, bytes);
            }
            else
            {
              // A null page, for example from a path that does not exist, is recorded with size 0,
              // so later preparations of this item show no image instead of loading again.
              ThumbnailCacheEntry ef = new ThumbnailCacheEntry();
              ef.Page = null;

              pageDimFullImageCache.Add(arg.ThumbnailPage, ef, 0);
            }
          }
          catch (System.Exception)
          {
            // Any load or resize failure is recorded the same way as a null page.
            ThumbnailCacheEntry errorEntry = new ThumbnailCacheEntry();
            errorEntry.Page = null;

            pageDimFullImageCache.Add(arg.ThumbnailPage, errorEntry, 0);
          }
          e.Result = arg;
        }
      }
    }

    private bool IsFormatTIFF(Stream strm)
    {
      // Format detection reads the stream that is then handed on for loading.
      var format = ImGearFileFormats.Detect(strm);

      return format.FormatId == ImGearFormats.TIFF;
    }

    /// <summary>
    /// Loads the requested TIFF page, saves it as PDF into a memory stream, and returns page 0
    /// loaded back from that stream. The PDF library is initialized before the save and terminated
    /// after it, and a source page that is itself a PDF page is disposed.
    /// </summary>
    private ImGearPage ProcessTiff(Stream strm, int pageNumber)
    {
      ImGearPDF.Initialize();

      ImGearPage tiffPage = ImGearFileFormats.LoadPage(strm, pageNumber);
      MemoryStream memoryStream = new MemoryStream();
      ImGearFileFormats.SavePage(tiffPage, memoryStream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.PDF);
      memoryStream.Position = 0;

      if (tiffPage is ImGearPDFPage)
      {
        ((ImGearPDFPage)tiffPage).Dispose();
      }

      ImGearPDF.Terminate();
      return ImGearFileFormats.LoadPage(memoryStream, 0);
    }

    private bool requirementsMetValue = false;

    private bool requirementsMetChecked = false;

    private bool CheckRequirements()
    {
      return false;
    }

    /// <summary>
    /// Decides whether LoadPageFromObject checks streams for TIFF and sends them through
    /// ProcessTiff.
    /// </summary>
    private bool RequirementsMet()
    {
      if (!requirementsMetChecked)
      {
        try
        {
          bool valueNow = CheckRequirements();

          requirementsMetValue = true;

          return true;
        }
        catch
        {
          requirementsMetValue = false;
        }
      }

      requirementsMetChecked = true;

      return requirementsMetValue;
    }

    /// <summary>
    /// Loads one page from a Stream or from a string file path. A path is opened read-only with
    /// FileShare.ReadWrite, so a file another process holds open for writing can still be read. A
    /// path that does not exist, or a source of any other type, gives null. total is 1 on every
    /// return.
    /// </summary>
    private ImGearPage LoadPageFromObject(object thumbnailImage, int pageNumber, out int total)
    {
      total = 1;
      if (thumbnailImage is Stream)
      {
        bool isTiff = false;
        if (RequirementsMet())
        {
          isTiff = IsFormatTIFF((Stream)thumbnailImage);
        }
        if (isTiff)
        {
          if (RequirementsMet())
          {
            return ProcessTiff((Stream)thumbnailImage, pageNumber);
          }
        }
        return ImGearFileFormats.LoadPage((Stream)thumbnailImage, pageNumber);

      }
      else if (thumbnailImage is string)
      {
        if (!File.Exists(thumbnailImage.ToString()))
        {
          return null;
        }

        using (FileStream strm = new FileStream(thumbnailImage.ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
          bool isTiff = false;
          if (RequirementsMet())
          {
            isTiff = IsFormatTIFF(strm);
          }
          if (isTiff)
          {
            if (RequirementsMet())
            {
              return ProcessTiff(strm, pageNumber);
            }
          }

          return ImGearFileFormats.LoadPage(strm, pageNumber);
        }
      }
      else
      {
        return null;
      }
    }

    private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // A cancelled run still held a semaphore slot, so the slot is returned; nothing is queued.
      if (e.Cancelled)
      {
        int _semaphorPreviousCount = m_Semaphore.Release();
        return;
      }

      ThumbnailLoadArgs arg = (ThumbnailLoadArgs)e.Result;
      // The completion runs on the thread whose synchronization context started the worker,
      // normally the UI thread, so the queue is shared only with the timer there. Entries for the
      // same item are not queued twice.
      if (!backgroundWorkerArgsList.Contains(arg))
      {
        backgroundWorkerArgsList.Add(arg);
      }

      int _previousCount = m_Semaphore.Release();
    }

    protected override System.Windows.DependencyObject GetContainerForItemOverride()
    {
      return new ImGearThumbnailListItem();
    }

    /// <summary>
    /// Value type carried through container preparation, the workers and the timer queue.
    /// RunWorkerAsync boxes a copy, and DoWork fills its own unboxed copy before handing it back
    /// through e.Result, so the caller's instance never sees the loaded page. Equality and hash use
    /// only the Item reference, which is what lets the queue find entries for an item.
    /// </summary>
    private struct ThumbnailLoadArgs
    {
      public DependencyObject Container;
      public int PageNumber;
      public int PageCount;
      public string Caption;
      public int Index;
      public double Width;
      public double Height;
      public ImageGear.Core.ImGearPage Page;
      public ImageGear.ART.ImGearARTPage ARTPage;
      public double Scale;
      public ImGearThumbnailPage ThumbnailPage;
      public object Item;

      public override bool Equals(object obj)
      {
        return ((ThumbnailLoadArgs)obj).Item == Item;
      }

      public override int GetHashCode()
      {
        return Item.GetHashCode();
      }

      public static bool operator ==(ThumbnailLoadArgs lhs, ThumbnailLoadArgs rhs)
      {
        if ((((object)lhs == null)) && ((object)rhs == null))
        {
          return true;
        }
        return lhs.Equals(rhs);
      }

      public static bool operator !=(ThumbnailLoadArgs lhs, ThumbnailLoadArgs rhs)
      {
        if ((((object)lhs == null)) && ((object)rhs == null))
        {
          return false;
        }
        return !lhs.Equals(rhs);
      }
    }

    /// <summary>
    /// Thumbnail cache value. A null Page marks a failed or empty load, and Scale and PageCount are
    /// set only for successful loads.
    /// </summary>
    private struct ThumbnailCacheEntry
    {
      public ImGearPage Page;
      public double Scale;
      public int PageCount;
    }
  }
}
