/*
 * Four-integer value key with field-by-field equality; one constructor fills all four fields with
 * the same number.
 */
using BitmapCodec;

namespace Annotations.Attributes
{
	internal struct LayoutKey
	{
		private int first;

		private int second;

		private int third;

		private int fourth;

		/// <summary>
		/// For example, LayoutKey(5) stores 5 in First, Second, Third and Fourth.
		/// </summary>
		public LayoutKey(int value)
		{
			this = default(LayoutKey);
			Second = value;
			Fourth = value;
			Third = value;
			First = value;
		}

		/// <summary>
		/// Parameter order differs from property order: LayoutKey(1, 2, 3, 4) sets Second=1,
		/// Fourth=2, Third=3, First=4.
		/// </summary>
		internal LayoutKey(int second, int fourth, int third, int first)
		{
			// Clearing the struct first lets the constructor call property setters before every
			// field is assigned.
			this = default(LayoutKey);
			Second = second;
			Fourth = fourth;
			Third = third;
			First = first;
		}

		public static bool operator ==(LayoutKey left, LayoutKey right)
		{
			return left.Second == right.Second && left.Third == right.Third && left.Fourth == right.Fourth && left.First == right.First;
		}

		public static bool operator !=(LayoutKey left, LayoutKey right)
		{
			return !(left == right);
		}

		public int First
		{
			[Marker]
			get
			{
				return first;
			}
			set
			{
				first = value;
			}
		}

		public int Second
		{
			[Marker]
			get
			{
				return second;
			}
			set
			{
				second = value;
			}
		}

		public int Third
		{
			[Marker]
			get
			{
				return third;
			}
			set
			{
				third = value;
			}
		}

		public int Fourth
		{
			[Marker]
			get
			{
				return fourth;
			}
			set
			{
				fourth = value;
			}
		}

		public override bool Equals(object obj)
		{
			// Null or any non-LayoutKey object yields false.
			return obj is LayoutKey && (LayoutKey)obj == this;
		}

		public bool EqualsKey(LayoutKey other)
		{
			return other == this;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
