/*
 * Reads, writes, detects and copies an OS/2 BMP container made of a 4-byte main header and 89-byte
 * tag records, where tag 8 holds the file offset of one embedded bitmap that an OUB handles.
 * Loading goes through RP, which finds tag 8, seeks to its offset and lets OUB parse the image; TP
 * and UP then take the WUB that RP returned and forward to that same OUB. EQ writes the header and
 * one tag with a zero length, lets OUB write the image, then seeks back to patch the length. IP
 * copies a file record by record, shifting the stored offsets.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal class CVB : LY
	{
		/// <summary>
		/// Identifier expected in the first two bytes; JP tests for it, and UQ refuses to save any
		/// other value (UQ uses the literal 0xc350).
		/// </summary>
		private const int BJ = 0xc350;
		private const int CJ = 0x4f;
		private const int DJ = 8;
		private const int EJ = 2;
		private const int FJ = 4;
		private const int GJ = 4;
		/// <summary>
		/// Size of one tag record: 2-byte tag + 4-byte length + 4-byte value + 79 (0x4F) trailing
		/// bytes = 89; BVB.E returns it so IP can step past each record.
		/// </summary>
		private const int HJ = 89;

		/// <summary>
		/// One tag record as UQ writes it and RP reads it: A is the tag, B the length, C the value
		/// (for tag 8, the offset of the embedded image) and D the 79 trailing bytes.
		/// </summary>
		private struct XUB
		{
			public int A;
			public long B;
			public long C;
			public byte[] D;
		};

		/// <summary>
		/// Main header: A is the identifier and B the second word, which UQ writes as the creator
		/// and RP reads back as the number of tag records.
		/// </summary>
		private struct YUB
		{
			public int A;
			public int B;
		};

		/// <summary>
		/// Context passed from RP to TP and UP: D holds the main header, BI the OUB that handles
		/// the embedded image, and CI that OUB's own context; ZK reads CI, so it works only after
		/// CI is set.
		/// </summary>
		private class WUB : IY
		{
			public YUB D;
			public OUB BI;
			public IY CI;

			public WUB() { }
			public override ImageGear.Formats.ImGearCompressions ZK { get { return CI.ZK; } }
		};

		/// <summary>
		/// Holds the boxed leaf values HCB collects: A for bits per pixel, B for colour planes.
		/// </summary>
		private class ZUB
		{
			public Object A;
			public Object B;

			public ZUB() { }
		};

		/// <summary>
		/// Offset of the first tag record's length field: 2-byte identifier + 2-byte creator +
		/// 2-byte tag = 6; EQ seeks here to patch the size.
		/// </summary>
		private const int IJ = 6;
		private const int JJ = 10;
		/// <summary>
		/// 93 = 4-byte main header + one 89-byte tag record; EQ subtracts it from the final stream
		/// length to get the image size.
		/// </summary>
		private const int KJ = 93;	// offset to compressed image data, in bytes

		public CVB() { IQ(); }
		/// <summary>
		/// Builds the save context on a fresh OUB and maps automatic compression to RLE4; B is not
		/// used, and a JUB with N false and O 1 (the same values EQ uses) is passed instead.
		/// </summary>
		public override XY GQ(ImGearRasterPage A, BY B, ImGearCompressions C, ImGearSaveOptions D, bool E)
		{
			OUB o = new OUB();
			OUB.JUB j = new OUB.JUB();
			j.N = false;
			j.O = 1;
			if (C == ImGearCompressions.fcioCOMPRESSION_AUTO)
			{
				C = ImGearCompressions.fcioCOMPRESSION_RLE4;
			}
			return o.GQ(A, j, C, D, E);
		}
		private void IQ()
		{
			A = ImGearFormats.fcioFORMAT_BMPOS2;
			B = GFC.B(1741);
			C = GFC.B(1748);
			D = GFC.B(1783);
			F = GFC.B(1794);
		}
		public override BY PP() { return null; }
		public override int WO(VDB A, BY B) { return 1; }
		/// <summary>
		/// UQ writes the 93 bytes of header and tag and hands over to XBB, then WQ writes the
		/// sub-page, and only after that is the image size known, so it has to be patched
		/// afterwards by seeking back.
		/// </summary>
		public override void EQ(ImGearRasterPage A, VDB B,
								int C, ImGearCompressions D, ImGearSavingModes E, 
								ImGearSaveOptions F, BY G)
		{
			B.BC = ABB.LittleEndian;
			ImGearDIB dib = A.DIB;

			// This calls the base class's four-argument GQ, not the override above; a null result
			// aborts the save with an error that reports the requested compression.
			using (XY x = base.GQ(A, G, D, F))
			{
				if (x == null)
					ImGearException.ThrowError(ImGearErrorCodes.errSaveFailed, GFC.B(1434), 
												(int)ImGearBMPTagIDs.tagCompressionAlgorithm, (int)D);
				WUB w = new WUB();
				w.BI = new OUB();

				OUB.JUB o = new OUB.JUB();
				o.N = false;
				o.O = 1;
				OUB.NUB u = (OUB.NUB)x.G;
				long ln;

				// write main header
				UQ(A, B, x, w, o, out ln);

				// write sub-page
				w.BI.WQ(A, B, o, x);

				// Fill compressed image data size
				uint lu = (uint)(B.GB - KJ);
				// lu covers everything written after the first 93 bytes; e.g. a stream ending at
				// 1093 gives 1000.
				B.OB(IJ, RDB.rdbBeginning);
				B.IB(lu);	// tag value
				long quw = B.OB(0, RDB.rdbBeginning);
			}
		}

		/// <summary>
		/// Reads only the metadata. If VO recognises the stream, it rewinds to the saved start,
		/// loads through RP with metadata saving on, and wraps the main-header tree in a BMPOS2
		/// metadata head. It returns null, with a warning, when RP yields nothing or the tree is
		/// missing. If VO does not recognise the stream, it just rewinds.
		/// </summary>
		public override ImageGear.Core.ImGearMetadataHead GP(VDB A, int B, ImGearLoadOptions C)
		{
			ImageGear.Core.ImGearMetadataHead mh = null;
			if (C == null)
				C = new ImGearLoadOptions();

			CY cy = new CY();
			long qw = A.GB;
			// VO may move the stream, so both branches seek back to the position saved in qw.
			if (VO(A, C, out cy))
			{
				A.OB(qw, RDB.rdbBeginning);
				IY y = RP(A, B, true, PP(), cy, C);
				if (y != null)
				{
					if (y is WUB)
					{
						WUB w = (WUB)y;
						if (w.CI.AL != null)
						{
							mh = new ImageGear.Core.ImGearMetadataHead(ImGearMetadataFormats.fmdfBMPOS2);
							mh.Child = (ImageGear.Core.ImGearMetadataNode)w.CI.AL;
						}
						else
							ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.errLoadFailed, GFC.B(1835));
					}
				}
				else
					ImageGear.Core.ImGearWarning.D(ImGearErrorCodes.errLoadFailed, GFC.B(1900));
			}
			else
			{
                long aw = A.OB(qw, RDB.rdbBeginning);
			}
			return mh;
		}

		/// <summary>
		/// Writes the main header and the single tag-8 record, then lets OUB begin the embedded
		/// image. The identifier and creator default to 0xc350 and 1 and are replaced by the page's
		/// BMPOS2 main-header metadata when present; an identifier other than 0xc350 aborts the
		/// save. RP reads the creator word as the tag count, so the default 1 matches the one
		/// record written here.
		/// </summary>
		private void UQ(ImGearRasterPage A, VDB B, XY C, WUB D, OUB.JUB E, out long F)
        {
			F = 0;
			D.D.A = 0xc350;
			D.D.B = 1;

			ImGearMetadataNode mdn = A.Metadata != null ? A.Metadata.Child : null;
			if (mdn != null && mdn is ImGearMetadataTree)
			{
				ImGearMetadataTree mdt = (ImGearMetadataTree)mdn;
				if (mdt.Format == ImGearMetadataFormats.fmdfBMPOS2 && mdt.Tag == (int)ImGearBMPTagIDs.tagMainHeader)
				{
					ImGearMetadataNode n = mdt.Children.LookUp((int)ImGearBMPTagIDs.tagManufacturerIdentifier);
					if (n != null && n is ImGearMetadataLeaf)
						D.D.A = (int)((ImGearMetadataLeaf)n).Data;
					n = mdt.Children.LookUp((int)ImGearBMPTagIDs.tagCreatorSpecificIdentifier);
					if (n != null && n is ImGearMetadataLeaf)
						D.D.B = (int)((ImGearMetadataLeaf)n).Data;
				}
			}
			if (D.D.A != 0xc350)
				ImGearException.ThrowError(ImGearErrorCodes.errSaveFailed, GFC.B(1959), D.D.A, 0);

			B.IB((ushort)D.D.A);	// identifier
			B.IB((ushort)D.D.B);	// creator

			// Tag: Compress algo (data size is filled later)
			XUB sh = new XUB();
			sh.A = 0x08;
			sh.B = 0;
			// Value 0x5d = 93 is the offset just past this record, where the embedded image
			// starts; the length B stays 0 until EQ patches it at offset 6.
			sh.C = 0x5d;
			sh.D = new byte[0x4F];

			B.IB((short)sh.A);
			B.IB((int)sh.B);
			B.IB((int)sh.C);
			B.IB(sh.D);

			// The palette from the save context, a fresh IUB (also kept in D.CI) and the metadata
			// node built by XU all go on to XBB.
			ImGearRGBQuad[] YJ = C.B.B;
			OUB.IUB io = new OUB.IUB();
			D.CI = io;
			OUB.KUB kUB = D.BI.XU(A, ImGearMetadataFormats.fmdfBMPOS2, 3);
			OUB.NUB u = (OUB.NUB)C.G;

			D.BI.XBB(B, E, kUB, io, u, A, C, YJ, out F);
		}

		/// <summary>
		/// True only for a BMPBM page-header tree whose leaves give 3 colour planes and 32 bits per
		/// pixel. A missing tree or leaf counts as 0, so the result is then false. The casts need
		/// the planes value boxed as int and the bit count boxed as short.
		/// </summary>
		private bool HCB(ImageGear.Core.ImGearMetadataNode A)
		{
			int yp=0, bc=0;
			ZUB z = new ZUB();

			if (A != null && A is ImageGear.Core.ImGearMetadataTree)
			{
				ImageGear.Core.ImGearMetadataTree mdt = (ImageGear.Core.ImGearMetadataTree)A;
				if (mdt.Format == ImageGear.Formats.ImGearMetadataFormats.fmdfBMPBM &&
					mdt.Tag == (int)ImageGear.Formats.ImGearMetadataContentIDs.contentPageHeader)
				{
					foreach (ImageGear.Core.ImGearMetadataNode mdnn in mdt.Children)
						if (mdnn is ImageGear.Core.ImGearMetadataLeaf)
						{
							ImageGear.Core.ImGearMetadataLeaf mdl = (ImageGear.Core.ImGearMetadataLeaf)mdnn;
							switch((ImGearBMPTagIDs)mdl.Tag)
							{
							case ImGearBMPTagIDs.tagBitsPerPixel:
								z.A = mdl.Data;
								break;
							case ImGearBMPTagIDs.tagRGBColorPlanes:
								z.B = mdl.Data;
								break;
							}
						}
				}
			}
			yp = z.B == null ? 0 : (int)z.B;
			bc = z.A == null ? 0 : (short)z.A;
			if (yp == 3 && bc == 32)
				return true;
			return false;
		}
																								
		/// <summary>
		/// The 4-byte header goes across unchanged. Each tag record is then re-read and written
		/// with its value shifted by the distance between the two streams, and the data it points
		/// to is copied: tag 8 through OUB.UBB with metadata C, other tags as raw bytes of the
		/// record's length. After each record both streams seek to just past it (start + 89) for
		/// the next one.
		/// </summary>
		public override void IP(VDB A, VDB B, ImageGear.Core.ImGearMetadataHead C, int D)
		{
			A.BC = ABB.LittleEndian;
			B.BC = ABB.LittleEndian;
			AVB ds = AVB.C(A);
			AVB.D(B, ds);
			for (ushort s=0; s < ds.B; s++)
			{
				long i = A.GB;	// save
				long o = B.GB;	// save
				// Offset shift between the output and the input; e.g. with A at 4 and B at 104, ln
				// = 100, so a stored value of 93 becomes 193 in B, while A is sent back to 93.
				long ln = o-i;
				BVB qu = BVB.F(A);
				qu.C += (uint)ln;
                BVB.G(B, qu);
                A.OB(qu.C-ln, RDB.rdbBeginning);
                B.OB(qu.C, RDB.rdbBeginning);
				if (qu.A == 0x08)
					OUB.UBB(A, B, C);
				else
					B.IB(A.LC((int)qu.B));
				long ii = A.OB(i+BVB.E, RDB.rdbBeginning);
				long oo = B.OB(o+BVB.E, RDB.rdbBeginning);
			}
		}

		/// <summary>
		/// Reads the header from offset 0, then scans tag records, up to the count in the second
		/// header word, and stops at the first tag 8. If there is none, the returned WUB has no BI
		/// or CI. Otherwise it seeks to that tag's value, casts D to OUB.JUB (so D must be one) and
		/// lets OUB load the embedded image.
		/// </summary>
		public override IY RP(VDB A, int B, bool C, BY D)
		{
			long l = A.OB(0, RDB.rdbBeginning);
			WUB w = new WUB();
			w.D.A = (ushort)A.DC();	// identifier
			w.D.B = A.DC();	// creator

			XUB xi = new XUB();
			xi.A = 0;
			xi.C = 0;
			xi.D = new byte[0x4F];
			for (int hb=0; hb < w.D.B; hb++)
			{
				xi.A = (ushort)A.DC();	// tag
				xi.B = A.FC();	// length
				xi.C = A.FC();	// value
				xi.D = A.LC(0x4F);
				
				if (xi.A == 0x08)	// compress algo
					break;
			}
			if (xi.A == 8)	// compress algo
			{
                OUB o = new OUB();
				A.OB(xi.C, RDB.rdbBeginning);
                OUB.JUB cUB = (OUB.JUB)D;
				w.BI = o;
				w.CI = (OUB.IUB)o.RP(A, B, true, cUB);
				ImageGear.Core.ImGearMetadataNode mdn = w.CI.AL;
				// For a 3-plane, 32-bit embedded header, the stream is moved back 12 bytes from
				// where OUB left it.
				if (HCB(mdn))
				{
					long ii = A.OB(-12, RDB.rdbCurrent);
				}
				mdn = null;

				// Save main header
				if (C)
				{
					ImageGear.Core.ImGearMetadataTree t = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.fmdfBMPOS2, (int)ImGearBMPTagIDs.tagMainHeader);
					t.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImGearMetadataFormats.fmdfBMPOS2, (int)ImGearBMPTagIDs.tagManufacturerIdentifier, (object)w.D.A, (object)ImGearNativeDataTypes.sftUINT16, true));
					t.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImGearMetadataFormats.fmdfBMPOS2, (int)ImGearBMPTagIDs.tagCreatorSpecificIdentifier, (object)w.D.B, (object)ImGearNativeDataTypes.sftUINT16, true));
					ImageGear.Core.ImGearMetadataTree mdtt = (ImageGear.Core.ImGearMetadataTree)w.CI.AL;
					for (int n=1; n < mdtt.Children.Count; n++)
					{
						if (mdtt.Children[n] is ImageGear.Core.ImGearMetadataLeaf)
						{
							ImageGear.Core.ImGearMetadataLeaf mdl = (ImageGear.Core.ImGearMetadataLeaf)mdtt.Children[n];
							if (mdl.Tag != (int)ImGearMetadataContentIDs.contentPageHeader &&
								mdl.Tag != (int)ImGearBMPTagIDs.tagCommonPage)
								t.Children.Add(mdl.Clone());
						}
					}
					w.CI.AL = t;
				}
			}
			return w;
		}

		/// <summary>
		/// Recognises the format only when at least 2 bytes are available at offset 0 and, read
		/// little-endian, they equal BJ.
		/// </summary>
		public override bool JP(VDB A)
        {
			A.BC = ABB.LittleEndian;
            A.OB(0, RDB.rdbBeginning);
            if (!A.KB(2))
                return false;
            if (BJ == (ushort)A.DC())
				return true;
			return false;
		}
		/// <summary>
		/// C must be the WUB that RP returned; the work goes to its OUB along with the inner
		/// context.
		/// </summary>
		public override void TP(ImageGear.Core.ImGearRasterPage A, VDB B, ImageGear.Formats.IY C)
		{
			WUB w = (WUB)C;
			w.BI.TP(A, B, w.CI);
		}
		/// <summary>
		/// Also copies CL from the inner context onto the wrapper, so a caller holding the WUB sees
		/// it.
		/// </summary>
		public override ImageGear.Core.ImGearRasterPage UP(ImageGear.Formats.IY A)
		{
			WUB w = (WUB)A;
			ImageGear.Core.ImGearRasterPage p = w.BI.UP(w.CI);
			w.CL = w.CI.CL;
			return p;
		}

		/// <summary>
		/// The 4-byte main header as IP reads and writes it: A is the identifier, B the tag-record
		/// count.
		/// </summary>
		private class AVB
		{
			public ushort A;
			public ushort B;

			public AVB() { }
			public static AVB C(VDB A)
			{
				AVB d = new AVB();
				d.A = (ushort)A.DC();
				d.B = (ushort)A.DC();
				return d;
			}
			public static void D(VDB A, AVB B)
			{
				A.IB(B.A);
				A.IB(B.B);
			}
		};

		/// <summary>
		/// One tag record as IP reads and writes it, in the same field order as XUB; the 79
		/// trailing bytes pass through untouched.
		/// </summary>
		private class BVB
		{
			public short A;
			public uint B;
			public uint C;
			public byte[] D;

			public BVB() { }

			public static uint E
			{
				get { return HJ; }
			}
			public static BVB F(VDB A)
			{
				BVB d = new BVB();
				d.A = A.DC();
				d.B = (uint)A.FC();
				d.C = (uint)A.FC();
				d.D = A.LC(0x4F);
				return d;
			}
			public static void G(VDB A, BVB B)
			{
				A.IB(B.A);
				A.IB(B.B);
				A.IB(B.C);
				A.IB(B.D);
			}
		};
	};
}
