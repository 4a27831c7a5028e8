using System;

using ImageGear.Core;

namespace ImageGear.Windows.Controls
{
  /// <summary>
  /// Represents the class that defines a ThumbnailList item.
  /// </summary>
  public class ImGearThumbnailPage
  {
    /// <summary>
    /// Creates an instance of the class using the specified source.
    /// </summary>
    /// <param name="source"></param>
    public ImGearThumbnailPage(object source)
    {
      // PageNumber defaults to 0 and Caption to null.
      this._source = source;
    }

    /// <summary>
    /// Creates an instance of the class using the specified source of the main data.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="pageNumber"></param>
    public ImGearThumbnailPage(object source, int pageNumber)
    {
      this._source = source;
      this._pageNumber = pageNumber;
    }

    /// <summary>
    /// Creates an instance of the class using the specified source of the main data and text caption.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="caption"></param>
    public ImGearThumbnailPage(object source, string caption)
    {
      this._source = source;
      this._caption = caption;
    }

    /// <summary>
    /// Creates an instance of the class using the specified source of the main data, page number and text caption.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="pageNumber"></param>
    /// <param name="caption"></param>
    public ImGearThumbnailPage(object source, int pageNumber, string caption)
    {
      this._source = source;
      this._pageNumber = pageNumber;
      this._caption = caption;
    }

    /// <summary>
    /// Gets the source to which the thumbnail list item is bound.
    /// </summary>
    public object Source
    {
      get
      {
        return this._source;
      }
    }
    /// <summary>
    /// Gets the number of the page which the thumbnail list item represents.
    /// </summary>
    public int PageNumber
    {
      get
      {
        return this._pageNumber;
      }
    }
    /// <summary>
    /// Gets the caption of the thumbnail list item.
    /// </summary>
    public string Caption
    {
      get
      {
        return this._caption;
      }
    }

    /// <summary>
    /// stores _source property.
    /// </summary>
    private object _source;
    /// <summary>
    /// stores _page property.
    /// </summary>
    private Int32 _pageNumber;
    /// <summary>
    /// stores _caption property.
    /// </summary>
    private String _caption;

    /// <summary>
    /// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures such as a hash table.
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      // Equal pages with a null source all hash to 0, which is consistent with Equals treating two
      // null sources as equal.
      if (this.Source == null)
        return 0;

      // The same source with different page numbers gives different hashes. For example, hash 100
      // for page 2 gives 102 and for page 3 gives 103.
      return this.Source.GetHashCode() ^ this.PageNumber;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;
      if (obj is ImGearThumbnailPage)
      {
        ImGearThumbnailPage thumbPage = obj as ImGearThumbnailPage;
        // Source is compared with the object == operator, so sources match only by reference. Two
        // equal strings that are different instances do not match. Caption is ignored in equality.
        if (thumbPage.Source == this.Source)
        {
          if (thumbPage.PageNumber == this.PageNumber)
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool Equals(ImGearThumbnailPage other)
    {
      if ((object)other == null)
        return false;
      if (other.Source == this.Source)
      {
        if (other.PageNumber == this.PageNumber)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Determines whether two ImGearThumbnailPage objects are equal.
    /// </summary>
    /// <param name="thumbnailPage1"></param>
    /// <param name="thumbnailPage2"></param>
    /// <returns></returns>
    public static bool operator ==(ImGearThumbnailPage thumbnailPage1, ImGearThumbnailPage thumbnailPage2)
    {
      if ((object)thumbnailPage1 == null)
      {
        // Two null references are equal; null and a non-null page are not.
        return (object)thumbnailPage2 == null;
      }
      return thumbnailPage1.Equals(thumbnailPage2);
    }

    /// <summary>
    /// Determines whether the class instances are not equal.
    /// </summary>
    /// <param name="thumbnailPage1"></param>
    /// <param name="thumbnailPage2"></param>
    /// <returns></returns>
    public static bool operator !=(ImGearThumbnailPage thumbnailPage1, ImGearThumbnailPage thumbnailPage2)
    {
      if ((object)thumbnailPage1 == null)
      {
        // Mirrors ==: false only when both sides are null.
        return (object)thumbnailPage2 != null;
      }
      return !thumbnailPage1.Equals(thumbnailPage2);
    }
  }
}
