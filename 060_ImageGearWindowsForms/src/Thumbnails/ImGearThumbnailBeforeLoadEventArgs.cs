/*
 * Event data for before a thumbnail page loads: the source selection, page and page number are
 * fixed at construction, while Skip stays writable so a handler can change it.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms.Thumbnails
{
	public class ImGearThumbnailBeforeLoadEventArgs : System.EventArgs
	{
		private ImGearLoadingSelection source;
		private ImGearPage page;
		private int pageNumber;
		private bool skip;

		public ImGearThumbnailBeforeLoadEventArgs( ImGearLoadingSelection source, ImGearPage page, int pageNumber, bool skip )
		{
			this.source = source;
			this.page = page;
			this.pageNumber = pageNumber;
			this.skip = skip;
		}

		public ImGearPage Page
		{
			get
			{
				return page;
			}
		}

		public ImGearLoadingSelection Source
		{
			get
			{
				return source;
			}
		}

		public int PageNumber
		{
			get
			{
				return pageNumber;
			}
		}

		public bool Skip
		{
			get
			{
				return skip;
			}

			set
			{
				skip = value;
			}
		}
	}
}
