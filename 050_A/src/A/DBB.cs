namespace A
{
	/// <summary>
	/// Channel depth arithmetic of the PDF image writer.
	/// </summary>
	internal static class DBB
	{
		/// <summary>
		/// The bits one pixel takes: the sum of its channel depths (8, 8, 8 give 24).
		/// </summary>
		internal static int N(int[] channelDepths)
		{
			int bits = 0;
			foreach (int depth in channelDepths)
				bits += depth;
			return bits;
		}
	}
}
