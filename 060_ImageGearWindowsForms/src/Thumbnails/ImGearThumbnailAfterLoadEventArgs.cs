/*
 * Event data for after a thumbnail page loads: the page, fixed at construction, plus a Skip flag
 * that handlers may change.
 */
using System;
using ImageGear.Core;

namespace ImageGear.Windows.Forms.Thumbnails
{
	public class ImGearThumbnailAfterLoadEventArgs : System.EventArgs
	{
		private ImGearPage page;
		private bool skip;

		public ImGearThumbnailAfterLoadEventArgs( ImGearPage page, bool skip )
		{
			this.page = page;
			this.skip = skip;
		}

		public ImGearPage Page
		{
			get
			{
				return page;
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
