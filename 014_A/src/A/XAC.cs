/*
 * Reads and writes a fixed-layout marker segment that starts with a five-byte identifier. OD peeks
 * at the identifier and seeks back; OC parses the fields and also keeps the whole payload in C for
 * PC to expose as raw bytes. RC writes fixed field values regardless of what was read, and QC
 * copies a binary leaf from metadata into a new segment.
 */
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal partial class PBC
	{
		public class XAC : PBC.EAC
		{
			private const string Identifier = "Adobe";
			private const int IdentifierLength = 5;
			public string HB;
			public ushort IB;
			public ushort KC;
			public ushort LC;
			public byte MC;
			public byte[] C;
			private byte[] identifierBytes = new byte[] { 65, 100, 111, 98, 101 };

			public XAC(int length)
				: base(AAC.HB, length)
			{
			}

			/// <summary>
			/// Reads the identifier, then seeks back by the same length, so the position is
			/// unchanged if the full length was read.
			/// </summary>
			public static bool OD(YDB stream)
			{
				bool result = false;
				byte[] identifier = stream.LC(JFC.B(33974).Length);
				if (string.Compare(LBB.E(identifier.Length, identifier, 0), JFC.B(33974)) == 0)
				{
					result = true;
				}
				stream.OB((long)(-JFC.B(33974).Length), UDB.Current);
				return result;
			}

			public override void OC(YDB stream)
			{
				long start = stream.GB;
				byte[] identifier = stream.LC(JFC.B(33974).Length);
				HB = LBB.E(identifier.Length, identifier, 0);
				IB = (ushort)stream.DC();
				KC = (ushort)stream.DC();
				LC = (ushort)stream.DC();
				MC = stream.LB();
				// Rewinds to the start so C holds all B - 2 bytes, including the fields just
				// parsed.
				stream.OB(start, UDB.Begin);
				C = stream.LC(B - 2);
				stream.OB(start + B - 2L, UDB.Begin);
			}

			public override void RC(YDB stream)
			{
				// version
				IB = 100;
				// flags0
				KC = 32768;
				// flags1
				LC = 0;
				// color transform
				MC = 2;
				stream.IB(identifierBytes);
				stream.IB(IB);
				stream.IB(KC);
				stream.IB(LC);
				stream.IB(MC);
			}

			public override ImGearMetadataNode PC()
			{
				ImGearMetadataTree segment = new ImGearMetadataTree(ImGearMetadataFormats.JPG, (int)(ushort)this.A);
				segment.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, 370, C, ImGearNativeDataTypes.UINT8, false));
				return segment;
			}

			public override void QC(YDB source, YDB target, ImGearMetadataHead head)
			{
				if (this.B > 2)
				{
					source.OB((long)(this.B - 2), UDB.Current);
				}
				ImGearMetadataTree segment = ((ImGearMetadataTree)head.Child).Children.M(65518);
				if (segment != null)
				{
					ImGearMetadataLeaf leaf = segment.Children.L(ImGearJPEGTagIDs.BINARY_DATA);
					if (leaf != null && leaf.Data != null)
					{
						if (leaf.Data is byte[])
						{
							byte[] data = (byte[])leaf.Data;
							target.IB((ushort)65518);
							// The length field counts itself, so a 10-byte payload is written with
							// length 12.
							target.IB((ushort)(data.Length + 2));
							target.IB(data);
						}
					}
				}
			}
		}
	}
}
