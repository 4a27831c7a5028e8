/*
 * Base type for the items that the diff in ImGearComparison matches. Subclasses override Equals to
 * define what counts as a match, and the static CompareBoundingBox orders items by page, then by
 * position on the page.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.IO.Compression;

using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Formats;

namespace ImageGear.Comparison
{
	internal abstract class ComparisonItem
	{
		private RectangleF boundingBox;

		private int pageNumber;

		protected ComparisonItem()
		{
		}

		public RectangleF BBox
		{
			get
			{
				return boundingBox;
			}
			internal set
			{
				boundingBox = value;
			}
		}

		public int PageNumber
		{
			get
			{
				return pageNumber;
			}
			protected set
			{
				pageNumber = value;
			}
		}

		/// <summary>
		/// The base type never matches anything; only overriding types can report equality.
		/// </summary>
		public virtual bool Equals( ComparisonItem item )
		{
			return false;
		}

		protected static int CompareBoundingBox( RectangleF rect1, RectangleF rect2 )
		{
			if ( rect1.Bottom < rect2.Top )
			{
				return -1;
			}

			if ( rect1.Top > rect2.Bottom )
			{
				return 1;
			}

			// When the boxes overlap vertically, the axis with the larger offset decides the
			// order. Example: tops 100 and 102 with lefts 10 and 50 give 2 against 40, so left
			// order decides and the result is -1.
			float topDif = Math.Abs( rect1.Top - rect2.Top );
			float leftDif = Math.Abs( rect1.Left - rect2.Left );

			if ( leftDif > topDif )
			{
				return rect1.Left < rect2.Left ? -1 : 1;
			}

			if ( topDif > leftDif )
			{
				return rect1.Top < rect2.Top ? -1 : 1;
			}

			return 0;
		}

		public static int CompareBoundingBox( ComparisonItem item1, ComparisonItem item2 )
		{
			if ( item1.PageNumber < item2.PageNumber )
			{
				return -1;
			} 
			
			if ( item1.PageNumber > item2.PageNumber )
			{
				return 1;
			}

			return CompareBoundingBox( item1.BBox, item2.BBox );
		}
	}
}
