/*
 * Models a marker segment carrying an identifier string followed by a resource tree handled by
 * UBC. The tree is filled from a stream by OC, copied from a metadata node by the second
 * constructor, or taken from metadata by QC. RC serializes the identifier, then the resources, and
 * QC splits that output across as many segments as the 16-bit length requires.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal partial class PBC
	{
		public class YAC : PBC.EAC
		{
			private const string Identifier = "Photoshop 3.0\0";
			private const int IdentifierLength = 14;
			public string HB;
			private ImGearMetadataTree resources;

			public YAC(int length)
				: base(AAC.GB, length)
			{
			}

			/// <summary>
			/// Takes the identifier from leaf 390 and a clone of tree 391, which UBC.D then
			/// receives with the resolution; a node lacking either leaves HB or resources null.
			/// </summary>
			public YAC(ImGearMetadataNode node, IImGearResolution resolution)
				: base(AAC.GB, 0)
			{
				if (node is ImGearMetadataTree)
				{
					ImGearMetadataTree segment = (ImGearMetadataTree)node;
					ImGearMetadataNode child = segment.Children.LookUp(390);
					if (child != null && child is ImGearMetadataLeaf)
					{
						ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)child;
						if (leaf.Data is string)
						{
							HB = (string)leaf.Data;
						}
					}
					child = segment.Children.LookUp(391);
					if (child != null && child is ImGearMetadataTree)
					{
						resources = (ImGearMetadataTree)child.Clone();
						UBC.D(resources, resolution);
					}
				}
			}

			public override void OC(YDB stream)
			{
				long start = stream.GB;
				byte[] identifier = stream.LC(JFC.B(27173).Length);
				HB = LBB.E(identifier.Length, identifier, 0);
				resources = UBC.F(stream, ImGearMetadataFormats.JPG, 391, B);
				stream.OB(start + B - 2L, UDB.Begin);
			}

			public override void RC(YDB stream)
			{
				byte[] data = LBB.A(HB);
				stream.IB(data);
				data = UBC.Q(resources);
				stream.IB(data);
			}

			/// <summary>
			/// True only when leaf 390 holds a string equal to JFC.B(27173) and tag 391 is a tree;
			/// a non-string leaf leaves identifier null, which string.Compare orders before any
			/// string, so it fails.
			/// </summary>
			public static bool OD(ImGearMetadataNode node)
			{
				bool result = false;
				if (node is ImGearMetadataTree)
				{
					ImGearMetadataTree segment = (ImGearMetadataTree)node;
					ImGearMetadataNode child = segment.Children.LookUp(390);
					if (child != null && child is ImGearMetadataLeaf)
					{
						ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)child;
						string identifier = null;
						if (leaf.Data is string)
						{
							identifier = (string)leaf.Data;
						}
						if (string.Compare(identifier, JFC.B(27173)) == 0)
						{
							result = true;
						}
					}
					if (result)
					{
						result = false;
						child = segment.Children.LookUp(391);
						if (child != null && child is ImGearMetadataTree)
						{
							result = true;
						}
					}
				}
				return result;
			}

			public static bool OD(YDB stream)
			{
				bool result = false;
				byte[] identifier = stream.LC(JFC.B(27173).Length);
				if (string.Compare(LBB.E(identifier.Length, identifier, 0), JFC.B(27173)) == 0)
				{
					result = true;
				}
				stream.OB((long)(-JFC.B(27173).Length), UDB.Current);
				return result;
			}

			/// <summary>
			/// resources must be set before this, by OC, by the node constructor or by QC.
			/// </summary>
			public override ImGearMetadataNode PC()
			{
				ImGearMetadataTree segment = new ImGearMetadataTree(ImGearMetadataFormats.JPG, (int)(ushort)this.A);
				segment.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, 390, HB, ImGearNativeDataTypes.STRING, true));
				segment.Children.Add(resources.Clone());
				return segment;
			}

			/// <summary>
			/// source holds RC's output; the identifier is skipped there and re-sent in every
			/// segment, whose payload is capped at 65535 minus headerLength. With a 14-byte
			/// identifier the cap is 65519, so 100000 resource bytes go out as 65519 plus 34481.
			/// </summary>
			private void WriteSegments(YDB source, YDB target)
			{
				int headerLength = 2 + JFC.B(27173).Length;
				int maxChunkLength = 65535 - headerLength;
				long dataLength = source.JB - JFC.B(27173).Length;
				byte[] identifier = LBB.A(JFC.B(27173));
				source.OB((long)JFC.B(27173).Length, UDB.Begin);
				ushort chunkLength;
				// The do-while writes at least one segment, even when there are no resource bytes.
				do
				{
					target.IB((ushort)this.A);
					chunkLength = (ushort)Math.Min(dataLength + JFC.B(27173).Length - source.GB, (long)maxChunkLength);
					target.IB((ushort)(chunkLength + headerLength));
					target.IB(identifier);
					target.IB(source.LC((int)chunkLength));
				}
				while (dataLength + JFC.B(27173).Length - source.GB > 0);
			}

			public override void QC(YDB source, YDB target, ImGearMetadataHead head)
			{
				if (this.B > 2)
				{
					source.OB((long)(this.B - 2), UDB.Current);
				}
				ImGearMetadataTree segment = ((ImGearMetadataTree)head.Child).Children.M(65517);
				if (segment != null)
				{
					ImGearMetadataLeaf leaf = segment.Children.L(ImGearJPEGTagIDs.PHOTOSHOP_ID);
					if (leaf != null)
					{
						if (leaf.Data != null && leaf.Data is string && (string)leaf.Data == JFC.B(27173))
						{
							ImGearMetadataTree tree = segment.Children.M(ImGearJPEGTagIDs.PHOTOSHOP_RESOURCES);
							if (tree != null)
							{
								HB = JFC.B(27173);
								resources = tree;
								// RC writes into a temporary buffer first, which WriteSegments
								// then reads back in chunks; the using block disposes it.
								using (YDB buffer = YDB.ZB())
								{
									RC(buffer);
									WriteSegments(buffer, target);
								}
							}
						}
					}
				}
			}

		}
	}
}
