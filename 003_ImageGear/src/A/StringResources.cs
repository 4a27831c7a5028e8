/*
 * Loads a byte table once, from an embedded manifest resource, and serves strings from it by byte
 * offset. Each entry is a length prefix of one, two or four bytes, high byte first, followed by
 * that many bytes of UTF-16 text. GetString decodes that text and interns it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace A
{
	internal class StringResources
	{
		static StringResources()
		{
			bool flag = StringResources.Data == null;
			if (flag)
			{
				// The resource name is stored as Base64 of UTF-8 text and is decoded before the
				// lookup. The resulting stream is handed to JLE.H, whose result becomes Data.
				string s = "SW1hZ2VHZWFyLldwZkltYWdlR2Vhci5XcGY=";
				byte[] array = Convert.FromBase64String(s);
				s = Encoding.UTF8.GetString(array, 0, array.Length);
				Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(s);
				StringResources.Data = JLE.H(manifestResourceStream);
			}
		}

		/// <summary>
		/// The top bits of the first byte choose the prefix size. If bit 7 is clear, the byte
		/// itself is the length: 0x05 gives 5. If only bit 7 is set, it is cleared and the next
		/// byte is added: 0x81 0x02 gives 0x0102 = 258. If bits 7 and 6 are both set, both are
		/// cleared and three more bytes follow. offset then points at the text.
		/// </summary>
		internal static string GetString(int offset)
		{
			int num = 0;
			bool flag = (StringResources.Data[offset] & 128) == 0;
			if (flag)
			{
				num = (int)StringResources.Data[offset];
				offset++;
			}
			else
			{
				bool flag2 = (StringResources.Data[offset] & 64) == 0;
				if (flag2)
				{
					num = ((int)StringResources.Data[offset] & -129) << 8;
					num |= (int)StringResources.Data[offset + 1];
					offset += 2;
				}
				else
				{
					num = ((int)StringResources.Data[offset] & -193) << 24;
					num |= (int)StringResources.Data[offset + 1] << 16;
					num |= (int)StringResources.Data[offset + 2] << 8;
					num |= (int)StringResources.Data[offset + 3];
					offset += 4;
				}
			}
			bool flag3 = num < 1;
			string result;
			if (flag3)
			{
				result = string.Empty;
			}
			else
			{
				// num counts bytes, not characters, so 10 bytes give 5 UTF-16 characters. A length
				// below 1 yields string.Empty.
				string text = Encoding.Unicode.GetString(StringResources.Data, offset, num);
				result = string.Intern(text);
			}
			return result;
		}

		internal static readonly byte[] Data;
	}
}
