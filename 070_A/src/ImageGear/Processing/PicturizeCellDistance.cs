using System;

namespace ImageGear.Processing
{
	// Distance from a target cell to one of the cell images; sorts by distance
	internal struct PicturizeCellDistance : IComparable
	{
		public double distance;
		public int Number;

		/// <summary>
		/// Sorting by distance in ascending order puts the closest tile first in each row of the
		/// distance matrix.
		/// </summary>
		public int CompareTo( object obj )
		{
			return this.distance.CompareTo( ((PicturizeCellDistance)obj).distance );
		}
	}
}
