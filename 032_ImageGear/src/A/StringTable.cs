/*
 * Loads one embedded resource into a shared byte array when the type is first used, and serves
 * interned strings from it by byte offset. The resource name is kept in Base64 and decoded as
 * UTF-8 before lookup; Data holds what BEE.H returns for that stream.
 */
namespace A {
	using System;
	using System.IO;
	using System.Reflection;

	internal  class StringTable {
		internal static readonly byte[] Data;

		static StringTable() {
			if (Data == null) {
				string resourceName = "SW1hZ2VHZWFyLldlYkltYWdlR2Vhci5XZWI=";
				byte[] nameBytes = Convert.FromBase64String(resourceName);
				resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
				Data = BEE.H(stream);
			}
		}

		/// <summary>
		/// The top bits of the first byte pick the prefix width: bit 7 clear means one byte (0 to
		/// 127), 10 means two bytes (14 bits), and 11 means four bytes (30 bits). For example, 0x81
		/// 0x04 gives (0x01 &lt;&lt; 8) | 0x04 = 260, and reading starts two bytes later. The
		/// length counts UTF-16LE bytes, so 260 bytes give 130 chars, and a length of 0 gives
		/// Empty.
		/// </summary>
		internal static string GetString(int offset) {
			int length = 0;
			if ((StringTable.Data[offset] & 0x80) == 0) {
				length = StringTable.Data[offset];
				offset++;
			}
			else if ((StringTable.Data[offset] & 0x40) == 0) {
				length = (StringTable.Data[offset] & ~0x80) << 8;
				length |= StringTable.Data[offset + 1];
				offset += 2;
			}
			else {
				length = (StringTable.Data[offset] & ~0xC0) << 24;
				length |= (StringTable.Data[offset + 1] << 16);
				length |= (StringTable.Data[offset + 2] << 8);
				length |= StringTable.Data[offset + 3];
				offset += 4;
			}
			if (length < 1)
				return string.Empty;
			string text = System.Text.Encoding.Unicode.GetString(StringTable.Data, offset, length);
			return string.Intern(text);
		}
	}
}
