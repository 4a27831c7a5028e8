/*
 * Turns an items source into a flat list with one thumbnail entry per page. An ImGearThumbnailPage
 * item is first unwrapped to its Source and Caption. An ImGearPage then adds one entry, and an
 * ImGearDocument adds one entry per page. A Stream or an existing file path adds one entry per
 * page, counted by ImGearFileFormats.GetPageCount. Each assignment of ItemsSource rebuilds the
 * private list in OnItemsSourceChanged, and a source that raises CollectionChanged triggers a full
 * rebuild through the handler. Enumeration reads that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows;

using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Controls
{
  /// <summary>
  /// Represents the class that allows the thumbnail list control to work with source pages items containing multiple pages.
  /// </summary>
  public class ImGearThumbnailMultiPageAdapter : System.Windows.DependencyObject, IEnumerable<ImGearThumbnailPage>
  {
    /// <summary>
    /// stores the pages for each source page in this adapter.
    /// </summary>
    private List<ImGearThumbnailPage> _internalList = new List<ImGearThumbnailPage>();

    /// <summary>
    /// An instance of the class.
    /// </summary>
    public ImGearThumbnailMultiPageAdapter()
    {
    }

    /// <summary>
    /// Identifies the ItemsSource dependency property.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty =
              DependencyProperty.Register("ItemsSource", typeof(System.Collections.IEnumerable),
              typeof(ImGearThumbnailMultiPageAdapter), new PropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceChanged)));

    /// <summary>
    /// Gets or sets ItemsSource.
    /// </summary>
    public System.Collections.IEnumerable ItemsSource
    {
      get
      {
        return GetValue(ItemsSourceProperty) as System.Collections.IEnumerable;
      }
      set
      {
        SetValue(ItemsSourceProperty, value);
      }
    }

    /// <summary>
    /// OnItemsSourceChanged.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ImGearThumbnailMultiPageAdapter mpa = ((ImGearThumbnailMultiPageAdapter)d);
      // Clearing first means a null source leaves the adapter empty, and every change rebuilds
      // from scratch instead of merging.
      mpa._internalList.Clear();
      if (mpa.ItemsSource == null)
      {
        return;
      }

      INotifyCollectionChanged observableCollection = mpa.ItemsSource as INotifyCollectionChanged;
      if (observableCollection != null)
      {
        // Removing before adding keeps a single subscription when the same collection is assigned
        // again, as the collection-changed handler does on every change.
        observableCollection.CollectionChanged -= new NotifyCollectionChangedEventHandler(mpa.ImGearThumbnailMultiPageAdapter_CollectionChanged);
        observableCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(mpa.ImGearThumbnailMultiPageAdapter_CollectionChanged);
      }
      foreach (object item in mpa.ItemsSource)
      {
        object source = item;
        string caption = "";
        if (source is ImGearThumbnailPage)
        {
          source = ((ImGearThumbnailPage)item).Source;
          caption = ((ImGearThumbnailPage)item).Caption;
        }
        // An exception for one item is swallowed. That item then adds no entries, or only those
        // added before the failure, and the loop continues with the next item.
        try
        {
          if (source is ImGearPage)
          {
            // The constructor without a page number leaves the page number at 0.
            mpa._internalList.Add(new ImGearThumbnailPage(source as ImGearPage, caption));
          }
          else if (source is ImGearDocument)
          {
            int count = ((ImGearDocument)source).Pages.Count;
            for (int i = 0; i < count; i++)
            {
              // Each entry keeps the document as Source plus its own index, so entries stay
              // distinct under ImGearThumbnailPage equality, which compares Source by reference
              // and PageNumber.
              ImGearThumbnailPage newItem = new ImGearThumbnailPage(((ImGearDocument)source).Pages[i], i, caption);
              mpa._internalList.Add(newItem);
            }
          }
          else if (source is Stream)
          {
            // All entries share the same stream as Source and differ only by index. For example, a
            // three-page stream yields pages 0, 1 and 2.
            int iCount = ImGearFileFormats.GetPageCount(source as Stream, ImGearFormats.UNKNOWN);
            for (int i = 0; i < iCount; i++)
            {
              ImGearThumbnailPage newItem = new ImGearThumbnailPage(source, i, caption);
              mpa._internalList.Add(newItem);
            }
          }
          else if (source is string)
          {
            // A path that does not exist adds nothing. The file is opened read-only only to count
            // pages. The resulting entries store the path string, not the stream.
            if (System.IO.File.Exists((string)source))
            {
              int iCount = 1;
              using (FileStream fs = new FileStream(new string(source.ToString().ToCharArray()), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
              {
                iCount = ImGearFileFormats.GetPageCount(fs, ImGearFormats.UNKNOWN);
                fs.Close();
              }
              for (int i = 0; i < iCount; i++)
              {
                ImGearThumbnailPage newItem = new ImGearThumbnailPage(source, i, caption);
                mpa._internalList.Add(newItem);
              }

            }
          }
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// ImGearThumbnailMultiPageAdapter_CollectionChanged.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void ImGearThumbnailMultiPageAdapter_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Assigning null and then the old value changes the property twice, so OnItemsSourceChanged
      // runs and rebuilds from the whole collection. Assigning the same value once would not raise
      // the callback.
      IEnumerable prev = ItemsSource;
      this.ItemsSource = null;
      this.ItemsSource = prev;
    }

    /// <summary>
    /// Returns the enumerator.
    /// </summary>
    /// <returns></returns>
    public IEnumerator<ImGearThumbnailPage> GetEnumerator()
    {
      return _internalList.GetEnumerator();
    }

    /// <summary>
    /// Returns the enumerator.
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return _internalList.GetEnumerator();
    }
  }
}
