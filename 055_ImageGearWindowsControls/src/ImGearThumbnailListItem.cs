using System.Windows;
using System.Windows.Controls;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;

namespace ImageGear.Windows.Controls
{
  /// <summary>
  /// Represents the object that serves as the user interface (UI) for an item within a ThumbnailList control.
  /// </summary>
  public class ImGearThumbnailListItem : ListBoxItem
  {
    /// <summary>
    /// An instance of the class.
    /// </summary>
    public ImGearThumbnailListItem()
    {
      // The item binds to itself, so the template can bind directly to Caption, PageDisplay,
      // PageNumber and PageCount without a separate view model.
      this.DataContext = this;
      // A new container starts with no thumbnail generation running. The virtualizing wrap panel
      // reads this flag to decide whether an off-screen container may be discarded.
      this.GenerationStarted = false;
    }

    /// <summary>
    /// Identifies the Caption dependency property.
    /// </summary>
    public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(ImGearThumbnailListItem), new PropertyMetadata(""));

    /// <summary>
    /// Identifies the PageDisplay dependency property.
    /// </summary>
    public static readonly DependencyProperty PageDisplayProperty = DependencyProperty.Register("PageDisplay", typeof(ImGearPresentationPageDisplay), typeof(ImGearThumbnailListItem), new PropertyMetadata(null));

    /// <summary>
    /// Identifies the PageNumber dependency property.
    /// </summary>
    public static readonly DependencyProperty PageNumberProperty = DependencyProperty.Register("PageNumber", typeof(int), typeof(ImGearThumbnailListItem), new PropertyMetadata(0));

    /// <summary>
    /// Identifies the PageCount dependency property.
    /// </summary>
    public static readonly DependencyProperty PageCountProperty = DependencyProperty.Register("PageCount", typeof(int), typeof(ImGearThumbnailListItem), new PropertyMetadata(1));

    /// <summary>
    /// StaticConstructor. It is called once on first instance creation.
    /// </summary>
    static ImGearThumbnailListItem()
    {
      // Points the default style lookup at this type, so a theme style keyed to
      // ImGearThumbnailListItem is applied instead of the ListBoxItem style.
      DefaultStyleKeyProperty
          .OverrideMetadata(typeof(ImGearThumbnailListItem),
          new FrameworkPropertyMetadata(typeof(ImGearThumbnailListItem)));
    }

    /// <summary>
    /// Gets the caption of the thumbnail list item.
    /// </summary>
    public string Caption
    {
      get
      {
        // These properties have no public setters. Values come from SetValue calls or bindings;
        // until then Caption is "", PageNumber 0 and PageCount 1.
        return (string)GetValue(CaptionProperty);
      }
    }

    /// <summary>
    /// Gets the display of the thumbnail list item.
    /// </summary>
    public ImGearPresentationPageDisplay PageDisplay
    {
      get
      {
        return (ImGearPresentationPageDisplay)GetValue(PageDisplayProperty);
      }
    }

    /// <summary>
    /// Gets the page number of the thumbnail list item.
    /// </summary>
    public int PageNumber
    {
      get
      {
        return (int)GetValue(PageNumberProperty);
      }
    }

    /// <summary>
    /// Gets the page count of the thumbnail list item.
    /// </summary>
    public int PageCount
    {
      get
      {
        return (int)GetValue(PageCountProperty);
      }
    }

    /// <summary>
    /// stores _backgroundWorker property.
    /// </summary>
    private System.ComponentModel.BackgroundWorker _backgroundWorker;
    /// <summary>
    /// stores _generationStarted property.
    /// </summary>
    private bool _generationStarted;

    /// <summary>
    /// Gets or sets the background worker.
    /// </summary>
    internal System.ComponentModel.BackgroundWorker BackgroundWorker
    {
      // Holds the worker that builds this item's thumbnail, if one has been assigned.
      get { return this._backgroundWorker; }
      set { this._backgroundWorker = value; }
    }
    /// <summary>
    /// Gets or sets GenerationStarted.
    /// </summary>
    internal bool GenerationStarted
    {
      // While true, the panel keeps this container even when it scrolls out of view and
      // CacheItemContainers is on.
      get { return this._generationStarted; }
      set { this._generationStarted = value; }
    }
  }
}
