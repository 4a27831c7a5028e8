/*
 * Reads, writes and rebuilds a marker segment holding an identifier string and data handled by FC.
 * VD and RC move the identifier themselves and pass the rest to FC, restoring the stream's BC
 * setting afterwards. PC exposes HB, FC.A and FC.B as a metadata tree, while QC skips the source
 * copy and writes a fresh segment from metadata.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal partial class PBC
	{
		public partial class VAC : PBC.EAC
		{
			public DBB VD(YDB stream)
			{
				long start = stream.GB;
				DBB savedMode = stream.BC;
				byte[] identifier = stream.LC(JFC.B(4485).Length);
				HB = LBB.E(identifier.Length, identifier, 0);
				DBB result = FC.H(stream);
				stream.BC = savedMode;
				// Leaves the stream at start + B - 2, however much FC.H read.
				stream.OB(start + B - 2L, UDB.Begin);
				return result;
			}

			public override void RC(YDB stream)
			{
				DBB savedMode = stream.BC;
				byte[] identifier = LBB.A(HB);
				stream.IB(identifier);
				FC.I(stream);
				stream.BC = savedMode;
			}

			public void RC(YDB stream, DBB mode)
			{
				DBB savedMode = stream.BC;
				byte[] identifier = LBB.A(HB);
				stream.IB(identifier);
				FC.I(stream, mode);
				stream.BC = savedMode;
			}

			public override ImGearMetadataNode PC()
			{
				ImGearMetadataTree segment = new ImGearMetadataTree(ImGearMetadataFormats.JPG, (int)(ushort)this.A);
				segment.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, 380, HB, ImGearNativeDataTypes.STRING, true));
				if (FC.A != null)
				{
					segment.Children.Add(FC.A);
				}
				if (FC.B != null)
				{
					segment.Children.Add(FC.B);
				}
				return segment;
			}

			/// <summary>
			/// Returns the second child of the first tree tagged (ushort)A whose EXIF_ID leaf
			/// equals JFC.B(4485), and only if that child is a tree tagged 20; the search stops at
			/// that first match either way, and null means nothing qualified.
			/// </summary>
			private ImGearMetadataTree FindSegmentTree(ImGearMetadataHead head)
			{
				ImGearMetadataTree result = null;
				foreach (ImGearMetadataNode node in ((ImGearMetadataTree)head.Child).Children)
				{
					if (node.Tag == (ushort)this.A && node is ImGearMetadataTree)
					{
						ImGearMetadataTree segment = (ImGearMetadataTree)node;
						ImGearMetadataLeaf identifier = segment.Children.L(ImGearJPEGTagIDs.EXIF_ID);
						if (identifier != null)
						{
							if (identifier.Data != null)
							{
								if (identifier.Data is string)
								{
									if ((string)identifier.Data == JFC.B(4485))
									{
										if (segment.Children.Count <= 1)
										{
											break;
										}
										ImGearMetadataTree child = segment.Children[1] as ImGearMetadataTree;
										if (child == null || child.Tag != 20)
										{
											break;
										}
										result = child;
										break;
									}
								}
							}
						}
					}
				}
				return result;
			}

			public override void QC(YDB source, YDB target, ImGearMetadataHead head)
			{
				// Advances the source by B - 2 bytes when B exceeds 2; the segment written below
				// comes from head instead.
				if (this.B > 2)
				{
					source.OB((long)(this.B - 2), UDB.Current);
				}
				HB = JFC.B(4485);
				ImGearMetadataTree tree = FindSegmentTree(head);
				if (tree != null)
				{
					FC.A = tree;
					target.IB((ushort)this.A);
					// Writes a zero placeholder, then patches it with the byte count from the
					// length field to the end, so a 100-byte body gets 102; the ushort cast wraps
					// totals above 65535.
					long lengthPosition = target.GB;
					target.IB((ushort)0);
					RC(target, default(DBB));
					long endPosition = target.GB;
					ushort length = (ushort)(endPosition - lengthPosition);
					target.GB = lengthPosition;
					target.IB(length);
					target.GB = endPosition;
				}
			}

			public static ImGearMetadataTree XD()
			{
				ImGearMetadataTree segment = new ImGearMetadataTree(ImGearMetadataFormats.JPG, 65505);
				segment.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, 380, JFC.B(4485), ImGearNativeDataTypes.STRING, true));
				ImGearMetadataTree data = QZB.W();
				segment.Children.Add(data);
				return segment;
			}

			public void YD(ImGearPage page, XY options)
			{
				QZB.Y(FC.A, page, ImGearCompressions.JPEG, options);
			}
		}
	}
}
