using System;
using System.Windows.Markup;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Represents the data markup extension for the ThumbnailPage class.
    /// </summary>
    [MarkupExtensionReturnType(typeof(ImGearThumbnailPage))]
    public class ImGearThumbnailPageExtension : MarkupExtension
    {
        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        public ImGearThumbnailPageExtension() { }

        /// <summary>
        /// The source of the main data for a ThumbnailPage.
        /// </summary>
        public object Source
        {
            get
            {
                return this._source;
            }
            set
            {
                this._source = value;
            }
        }
        /// <summary>
        /// The number of the page.
        /// </summary>
        public int PageNumber
        {
            get
            {
                return this._pageNumber;
            }
            set
            {
                this._pageNumber = value;
            }
        }
        /// <summary>
        /// The text caption.
        /// </summary>
        public string Caption
        {
            get
            {
                return this._caption;
            }
            set
            {
                this._caption = value;
            }
        }

        /// <summary>
        /// Stores _source property.
        /// </summary>
        object _source;
        /// <summary>
        /// Stores _pageNumber property.
        /// </summary>
        int _pageNumber;
        /// <summary>
        /// Stores _caption property.
        /// </summary>
        string _caption;

        /// <summary>
        /// Provides a ThumbnailPage object as an instance of the markup extension.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Each markup use creates a new page. Unset properties give page 0, a null caption and
            // a null source. Equality with other pages then depends on the Source reference.
            return new ImGearThumbnailPage(this.Source, this.PageNumber, this.Caption);
        }
    }
}
