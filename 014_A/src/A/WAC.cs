/*
 * Holds a marker segment as raw bytes: bytes 0 to 11 are read as the identifier, byte 12 is a
 * sequence number, byte 13 a segment count, and a profile slice follows from byte 14. It is built
 * from existing segment bytes or from a profile slice, written back unchanged by RC and exposed by
 * PC; OC throws.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal partial class PBC
	{
		public class WAC : PBC.EAC
		{
			private const string ProfileIdentifier = "ICC_PROFILE\0";
			private byte[] data;

			public WAC(byte[] segmentData)
				: base(AAC.V, segmentData.Length)
			{
				data = (byte[])segmentData.Clone();
			}

			/// <summary>
			/// Copies the slice to byte 14, then the JFC.B(33949) identifier over the start, then
			/// the counters into bytes 12 and 13.
			/// </summary>
			public WAC(byte[] profile, byte sequenceNumber, byte segmentCount, int offset, int length)
				: base(AAC.V, 14 + length)
			{
				data = new byte[14 + length];
				UAB.O(profile, 0, 0, (byte)14);
				Array.Copy(profile, offset, data, 14, length);
				Array.Copy(LBB.A(JFC.B(33949)), 0, data, 0, JFC.B(33949).Length);
				data[12] = sequenceNumber;
				data[13] = segmentCount;
			}

			public override ImGearMetadataNode PC()
			{
				return CreateMetadata();
			}

			public override void OC(YDB stream)
			{
				throw new Exception(JFC.B(33862));
			}

			private ImGearMetadataTree CreateMetadata()
			{
				ImGearMetadataTree result = null;
				// Data of 14 bytes or less yields null; the count in byte 13 is not exposed.
				if (data.Length > 14)
				{
					result = new ImGearMetadataTree(ImGearMetadataFormats.JPG, 65506);
					string identifier = LBB.E(12, data, 0);
					result.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, 392, identifier, ImGearNativeDataTypes.STRING, false));
					byte sequenceNumber = data[12];
					result.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, 394, sequenceNumber, ImGearNativeDataTypes.UINT8, false));
					byte[] profile = new byte[data.Length - 14];
					Array.Copy(data, 14, profile, 0, data.Length - 14);
					result.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, 393, profile, ImGearNativeDataTypes.UINT8, false));
				}
				return result;
			}

			public override void RC(YDB stream)
			{
				stream.IB(data);
			}
		}
	}
}
