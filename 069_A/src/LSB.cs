namespace A
{
	/// <summary>
	/// Holds ISB, the reader of the Minolta-style raw blocks the Sony filter (SonyRawFormat) finds in one camera's DNG private
	/// data. (ImGearCameraRawFormats also registers LSB itself as a filter; nothing else of that filter is in the
	/// repository.)
	/// </summary>
	internal class LSB
	{
		/// <summary>
		/// Reads the blocks at an offset: a header "\0MR" and a byte-order letter ('M' big-endian, 'I'
		/// little-endian), the length of the block area, then blocks of a four-byte name, a length and the data. The
		/// white balance block (WBG: four bytes, then the red, green, green and blue gains as 16-bit values) gives PE,
		/// in the order red, green, blue, second green. PE stays null when there is no such block or no header.
		/// </summary>
		internal class ISB
		{
			public double[] PE;

			public void RN(VDB stream, long offset)
			{
				ABB byteOrder = stream.BC;
				try
				{
					stream.OB(offset, RDB.Begin);
					byte[] header = stream.LC(4);
					if (header[0] != 0 || header[1] != (byte)'M' || header[2] != (byte)'R')
					{
						return;
					}
					stream.BC = header[3] == (byte)'I' ? ABB.LittleEndian : ABB.BigEndian;
					long end = offset + stream.GC() + 8;
					long position = stream.GB;
					while (position + 8 <= end && position + 8 <= stream.JB)
					{
						byte[] name = stream.LC(4);
						uint length = stream.GC();
						if (name[0] == 0 && name[1] == (byte)'W' && name[2] == (byte)'B' && name[3] == (byte)'G')
						{
							stream.LC(4);
							PE = new double[4];
							for (int c = 0; c < 4; c++)
							{
								PE[c ^ (c >> 1)] = stream.EC();
							}
						}
						position = position + 8 + length;
						stream.OB(position, RDB.Begin);
					}
				}
				finally
				{
					stream.BC = byteOrder;
				}
			}
		}
	}
}
