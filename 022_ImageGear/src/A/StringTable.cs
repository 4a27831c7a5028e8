/*
 * Reads an embedded resource once into Data and returns UTF-16 strings stored at byte offsets,
 * each after a variable-length size prefix.
 */
namespace A {
	using System;
	using System.IO;
	using System.Reflection;
	using System.Text;

	internal class StringTable {
		static StringTable() {
			if (StringTable.Data == null) {
				string name = "SW1hZ2VHZWFyLkZvcm1hdHMuU2ltcGxpZmllZE1ldGFkYXRhSW1hZ2VHZWFyLkZvcm1hdHMuU2ltcGxpZmllZE1ldGFkYXRh";
                Byte[] textBytes = System.Convert.FromBase64String(name);
                name = System.Text.Encoding.UTF8.GetString(textBytes, 0, textBytes.Length);

                // The resource name is the Base64 literal above, decoded as UTF-8.
                Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
				StringTable.Data = MVC.H(resourceStream);
			}
		}
		internal static readonly byte[] Data;

        internal static string GetString(int offset) {
			int length = 0;
			// High bit clear: one-byte length, e.g. 0x05 gives 5.
			if ((StringTable.Data[offset] & 128) == 0) {
				length = StringTable.Data[offset];
				offset++;
			}
			else if ((StringTable.Data[offset] & 64) == 0) {
				// Bits 10: 14-bit length over two bytes, e.g. 0x81 0x00 gives 256.
				length = (StringTable.Data[offset] & -129) << 8;
				length |= StringTable.Data[offset + 1];
				offset += 2;
			}
			else {
				// Bits 11: 30-bit length over four bytes.
				length = (StringTable.Data[offset] & -193) << 24;
				length |= StringTable.Data[offset + 1] << 16;
				length |= StringTable.Data[offset + 2] << 8;
				length |= StringTable.Data[offset + 3];
				offset += 4;
			}
			if (length < 1) {
				return string.Empty;
			}
			// Length counts bytes, so 10 bytes decode to 5 characters.
			string text = System.Text.Encoding.Unicode.GetString(StringTable.Data, offset, length);
			return string.Intern(text);
		}
	}
}
