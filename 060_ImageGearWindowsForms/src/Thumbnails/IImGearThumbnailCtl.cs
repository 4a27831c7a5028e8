/*
 * Contract for a control that lays out thumbnail items: the size, spacing, border, shadow,
 * interior, title and margin properties shape each item's picture area, and the methods add items
 * from a loading selection, directory, page or document, then look up, reload or delete them.
 */
using System;
using System.Collections;
using System.Drawing;
using ImageGear.Core;

namespace ImageGear.Windows.Forms.Thumbnails
{
	public interface IImGearThumbnailCtl
	{
		System.Windows.Forms.BorderStyle BorderStyle { get; set; }
		int ItemWidth { get; set; }
		int ItemHeight { get; set; }
		int XSpacing { get; set; }
		int YSpacing { get; set; }
		int BorderWidth { get; set; }
		int TitleHeight { get; set; }
		int ShadowWidth { get; set; }
		bool Flat { get; set; }
		bool ShowTitles { get; set; }
		bool AllPages { get; set; }
		int Count { get; }
		/// <summary>
		/// When true, a right click on an item opens a magnifier window sized as the thumbnail
		/// times ZoomFactor.
		/// </summary>
		bool ShowMagnify { get; set; }
		Font Font { get; set; }
		float ZoomFactor { get; set; }
		bool MultiSelect { get; set; }
		Color SelectionBackColor { get; set; }
		Color SelectionForeColor { get; set; }
		/// <summary>
		/// Item layout subtracts it on every side, so the picture area loses twice this value in
		/// each dimension.
		/// </summary>
		int Interior { get; set; }		
		ImGearDragDropOptions DragDropOptions { get; set; }
		Color HighlightBackColor { get; set; }
		Color HighlightForeColor { get; set; }
		bool AutoScroll { get; set; }
		int LeftMargin { get; set; }
		int TopMargin { get; set; }
		bool AutoFocus { get; set; }
		IComparer SortComparer { get; set; }
		ImGearSortOptions Sort { set; get; }

		#region Methods
		void FileAppend( ImGearLoadingSelection loadSelection );

		void DirectoryAppend( System.String directory, System.String filters );

		void DeleteAllItems();
		void DeleteItem( ImGearThumbnailItem item );

		void ReloadAll();

		ImGearThumbnailItem Item( int index );
		void ReloadItem( ImGearThumbnailItem item );

		void PageAppend( ImGearPage pageToAppend, System.String name );

		void DocumentAppend( ImGearDocument documentToAppend, System.String name );
		#endregion
	}
}
