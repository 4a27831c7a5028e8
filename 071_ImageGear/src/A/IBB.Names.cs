namespace A
{
	// The text conversions the advanced formats (020) call, one byte per character as in the rest of IBB.
	internal static partial class IBB
	{
		internal static byte[] GetBytesFromAsciiString(string text)
		{
			return A(text);
		}

		internal static string GetStringFromByteArray(int count, byte[] buffer, int offset)
		{
			return E(count, buffer, offset);
		}

		/// <summary>The number written in decimal digits.</summary>
		internal static byte[] GetBytesFromNumber(int value)
		{
			return A(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>GetBytesFromNumber, under the name the PBM filter calls it by.</summary>
		internal static byte[] D(int value)
		{
			return GetBytesFromNumber(value);
		}
	}
}
