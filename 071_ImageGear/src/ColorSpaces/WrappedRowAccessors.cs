namespace ColorSpaces
{
	/// <summary>
	/// Byte row accessor.
	/// </summary>
	internal class PlainByteAccessor : Conversion.ByteAccessor
	{
		/// <summary>
		/// Adds nothing to the base byte accessor.
		/// </summary>
		public PlainByteAccessor(RowCache helper) : base(helper)
		{
		}
	}

	/// <summary>
	/// Unsigned 16-bit row accessor.
	/// </summary>
	internal class WrappedUnsignedShortAccessor : Accessors.UnsignedShortRowAccessor
	{
		/// <summary>
		/// Adds nothing; unsigned 16-bit reads come from the base class.
		/// </summary>
		public WrappedUnsignedShortAccessor(RowCache helper) : base(helper)
		{
		}
	}

	/// <summary>
	/// 32-bit integer row accessor.
	/// </summary>
	internal class WrappedIntAccessor : Accessors.IntRowAccessor
	{
		/// <summary>
		/// Adds nothing to the base 32-bit integer accessor.
		/// </summary>
		public WrappedIntAccessor(RowCache helper) : base(helper)
		{
		}
	}
}
