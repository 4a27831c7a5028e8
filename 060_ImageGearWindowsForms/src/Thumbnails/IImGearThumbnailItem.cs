/*
 * View of one thumbnail: its page's origin, number, format and bit depth, the rendered image and
 * annotation page, plus settable title, selection, highlight and caller data.
 */
using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms.Thumbnails
{
	public interface IImGearThumbnailItem
	{
		int BitDepth
		{
			get;
		}
		ImGearFormats Format
		{
			get;
		}
		System.Drawing.Color HighlightBackColor
		{
			get;
			set;
		}
		bool Highlighted
		{
			get;
			set;
		}
		System.Drawing.Color HighlightForeColor
		{
			get;
			set;
		}
		/// <summary>
		/// In ImGearThumbnailItem, bit depth times pixel count in bytes, rounded up.
		/// </summary>
		int ImageSize
		{
			get;
		}
		ImGearLoadingSelection Source
		{
			get;
		}
		ImGearPage Page
		{
			get;
		}
		int PageNumber
		{
			get;
		}
		object PrivateData
		{
			get;
			set;
		}
		bool Selected
		{
			get;
			set;
		}
		System.Drawing.Image Thumbnail
		{
			get;
		}
		string Title
		{
			get;
			set;
		}
		ImGearARTPage ArtPage
		{
			get;
			set;
		}
		void Update();
	}
}
