/*
 * Event data carrying the single thumbnail item an event concerns, fixed at construction.
 */
using System;

namespace ImageGear.Windows.Forms.Thumbnails
{
	public class ImGearThumbnailItemEventArgs : System.EventArgs
	{
		private ImGearThumbnailItem item;

		public ImGearThumbnailItemEventArgs( ImGearThumbnailItem item )
		{
			this.item = item;
		}

		public ImGearThumbnailItem Item
		{
			get 
			{
				return item;
			}
		}
	}
}
