/*
 * Unpacks one packed WPG row. Each control byte with the high bit set starts a run of one byte
 * value; otherwise it starts a literal copy. A zero count in the low seven bits has a special
 * meaning in both cases.
 */
using ImageGear.Formats;
using ImageGear.Core;

namespace A
{
	/// <summary>
	/// Decodes WPG run-length packed rows.
	/// </summary>
	internal class WpgRleDecoder : TZ
	{
		public WpgRleDecoder()
		{
		}
		
		/// <summary>
		/// Examples: 0x83 0x07 writes three 7s, and 0x80 n writes n bytes of 255. For literals,
		/// 0x02 a b copies two bytes, while 0x00 n sets repeatCount to n and stops. Output past the
		/// buffer is dropped, but literal bytes are still consumed and counts advance by the full
		/// length.
		/// </summary>
		public void DB(YDB stream, byte[] buffer, int offset, int count,  ref int repeatCount)
		{	
			repeatCount = 0;
			int written = 0;
			int consumed = 0;
				
 			while (consumed < count)
			{
				byte b = stream.LB();
									
				if ((b & 128) > 0)
				{
					int runLength = (int)b & 127;
					if (runLength <= 0)
					{
						runLength = (int)(stream.LB() & 255);
						b = 255;
					}
					else
					{
						b = stream.LB();
					}
					int available = buffer.Length - (written + offset);
					int filled = runLength < available ? runLength : available;
					if (filled > 0)
					{
						UAB.O(buffer, written + offset, filled, b);
					}
					written += runLength;
					consumed += runLength;
				}
				else
				{					
					int literalLength = (int)(b & 127);
					if (literalLength <= 0)
					{
						repeatCount = (int)(stream.LB() & 255);
											
						break;
					}
					int available = buffer.Length - (written + offset);
					int stored = literalLength < available ? literalLength : available;
					if (stored > 0)
					{
						stream.MB(buffer, written + offset, stored);
					}
					else
					{
						stored = 0;
					}
					for (int i = stored; i < literalLength; i++)
					{
						stream.LB();
					}
					written += literalLength;
					consumed += literalLength;
				}
			}
		}

		public override void DB(YDB stream, byte[] buffer, int offset, int count)
		{
 		}
} 
}
