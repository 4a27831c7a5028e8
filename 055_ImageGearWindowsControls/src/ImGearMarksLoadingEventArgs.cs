using System;

using ImageGear.ART;

namespace ImageGear.Windows.Controls
{
  /// <summary>
  /// Specifies arguments used by the ThumbnailList.MarksLoading event.
  /// </summary>
  public class ImGearMarksLoadingEventArgs : EventArgs
  {

    /// <summary>
    /// gets the thumbnail page for this MarksLoading.
    /// </summary>
    public ImGearThumbnailPage Item
    {
      get
      {
        // Set internally through the _item field, so handlers only read which thumbnail page is
        // loading marks.
        return this._item;
      }
    }

    /// <summary>
    /// Stores _item property.
    /// </summary>
    internal ImGearThumbnailPage _item;

    /// <summary>
    /// Gets the marks created for the specified thumbnail page.
    /// </summary>
    public ImGearARTPage ARTPage
    {
      get
      {
        // Null until a MarksLoading handler assigns a page.
        return this._artPage;
      }

      /// <summary>
      /// Sets the marks for the specified thumbnail page.
      /// </summary>
      /// <remarks>
      /// The ImGearMarksLoadingEventArgs.ARTPage must contain clones 
      /// of marks found in the ThumbnailPage.MarksGroup(s).
      /// </remarks>
      set
      {
        // Expects clones of the marks in the thumbnail page's mark groups, not the original mark
        // objects.
        _artPage = value;
      }
    }

    /// <summary>
    /// Stores _arPage property.
    /// </summary>
    private ImGearARTPage _artPage;
  }
}
