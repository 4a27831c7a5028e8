using System;

namespace ImageGear.Comparison
{
	/// <summary>
	/// Defines a single entry in a source change list.
	/// </summary>
	class ChangeList
	{
		/// <summary>
		/// PositionOld and PositionNew are zero-based indices into the compared item lists. Length
		/// counts items, not characters.
		/// </summary>
		private CListOp type;
		private int positionOld;
		private int positionNew;
		private int length;

		/// <summary>
		/// Constructs a new source change list.
		/// </summary>
		/// <param name="type">
		/// The type of change for this entry.
		/// </param>
		/// <param name="positionOld">
		/// The position of the segment in the original list.
		/// </param>
		/// <param name="positionNew">
		/// The position of the segment in the new list.
		/// </param>
		/// <param name="length">
		/// The length of the segment that was deleted or added.
		/// </param>
		public ChangeList( CListOp type, int positionOld, int positionNew, int length )
		{
			Type = type;
			PositionOld = positionOld;
			PositionNew = positionNew;
			Length = length;
		}

		public CListOp Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		public int PositionOld
		{
			get
			{
				return positionOld;
			}
			set
			{
				positionOld = value;
			}
		}

		public int PositionNew
		{
			get
			{
				return positionNew;
			}
			set
			{
				positionNew = value;
			}
		}

		public int Length
		{
			get
			{
				return length;
			}
			set
			{
				length = value;
			}
		}
	}
}
