/*
 * Represents an image as a diff item identified by a SHA-1 hash of its pixel content. Two images
 * match when those bytes match, whatever their page or bounding box.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;

using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace ImageGear.Comparison
{
	internal class ImageItem : ComparisonItem
	{
		private string hash;

		private ImGearPage image;

		public ImageItem( ImGearPage image, int pageNumber, RectangleF rectangle )
		{
			this.Image = image;
			this.PageNumber = pageNumber;
			BBox = rectangle;
			// Calculate a hash.
			ImGearArrayRef rarray = image.DIB.GetImage();
			// The hash is computed over the raw image bytes and stored as Base64 text.
			byte[] rarrayBytes = rarray.Content as byte[];

			SHA1Managed sha1 = new SHA1Managed();
			try
			{
				this.Hash = Convert.ToBase64String( sha1.ComputeHash( rarrayBytes ) );
			}
			finally
			{
				if ( sha1 != null )
				{
					( (IDisposable)sha1 ).Dispose();
				}
			}
		}

		private string Hash
		{
			get
			{
				return hash;
			}
			set
			{
				hash = value;
			}
		}

		public ImGearPage Image
		{
			get
			{
				return image;
			}
			private set
			{
				image = value;
			}
		}

		public override bool Equals( ComparisonItem item )
		{
			if ( item is ImageItem )
			{
				return this.Hash == ( (ImageItem)item ).Hash;
			}

			return false;
		}

		public override string ToString()
		{
			// The hash also serves as the text shown when change lists print image items.
			return this.Hash;
		}
	}
}
