/*
 * Reads and writes CGP images: a header of three 16-bit values (width, height, method) followed by
 * one run-length-encoded record per row. JP reads the header little-endian and accepts both
 * dimensions in 1 to 32767 with method 0. RP reads the header into a CgpHeader and can expose it
 * as metadata, UP builds an 8-bit palette page, and TP decodes each row with CgpRleDecoder. EQ
 * converts the page to 8-bit rows and writes the header, then each row as a 2-byte length,
 * PackBits data and a zero byte.
 */
using System;
using System.Collections;
using System.Runtime;
using ImageGear.Core;
using ImageGear.Formats;

namespace A 
{

	internal class CgpFormat : LY 
	{

		public const byte BB = 0;
	
		//Constructor
		public CgpFormat() 
		{
			this.Initialize();
			this.InitializeOptions();
		}

		public override XY GQ(ImGearRasterPage A, BY B, ImGearCompressions C, ImGearSaveOptions D, bool E) 
		{
			ArrayList metadataTranslators = new ArrayList();
			metadataTranslators.Add(new EZ(ImGearColorSpaceIDs.Binary, 8, 0, null));
			return GZ.U(A, metadataTranslators, D, E);
		}

		/// <summary>
		/// The header carries no resolution, so it is set to zero with units 0 and denominators 1.
		/// </summary>
		public override ImGearRasterPage UP(IY A) 
		{
			CgpFormat.CgpHeader cgpData = (CgpFormat.CgpHeader) A;
			int[] pageBPS = new int[1];
			pageBPS[0] = 8;
			ImGearRasterPage page = new ImGearRasterPage((int) cgpData.Width, (int) cgpData.Height, new ImGearColorSpace(ImGearColorSpaceIDs.Palette), pageBPS, false);
			ImGearResolution localResolution;
			localResolution = default(ImGearResolution);
			localResolution.Units = 0;
			localResolution.XNumerator = localResolution.YNumerator = 0;
			localResolution.XDenominator = localResolution.YDenominator = 1;
			page.DIB.ImageResolution = localResolution;
			page.Metadata.Child = cgpData.AL;
			return page;
		}

		public override bool JP(VDB A) 
		{
			bool isCGP = false;
			if (A.KB(6)) 
			{
				A.BC = ABB.LittleEndian;
				CgpFormat.CgpHeader cgpData = new CgpFormat.CgpHeader();
				cgpData.Read(A);
				// Width and Height are signed shorts, so this rejects zero and negative sizes; any
				// nonzero method is rejected too.
				if (cgpData.Height > 0 && cgpData.Height <= 32767 
					&& cgpData.Width > 0 && cgpData.Width <= 32767 
					&& cgpData.Method == 0) 
				{ 
					isCGP = true;
				}
			}

			return isCGP;
		}
    
		/// <summary>
		/// With C true, height, width and method are added as Int32 leaves of a CGP metadata tree.
		/// </summary>
		public override IY RP(VDB A, int B, bool C, BY D) 
		{	
			CgpFormat.CgpHeader cgpData = new CgpFormat.CgpHeader();
			cgpData.Read(A);
			if (C) 
			{ 
				cgpData.AL = new ImGearMetadataTree(ImGearMetadataFormats.Cgp, (int)ImGearMetadataFormats.Cgp);
				cgpData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cgp, (int) CgpTagIDs.Height, cgpData.Height, ImGearNativeDataTypes.Int32, true));
				cgpData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cgp, (int) CgpTagIDs.Width, cgpData.Width, ImGearNativeDataTypes.Int32, true));
				int position = cgpData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cgp, (int) CgpTagIDs.Method, cgpData.Method, ImGearNativeDataTypes.Int32, true)); 
			}
	
			return cgpData;
		}

		public override BY PP () 
		{
			return null;
		}

		public override int WO(VDB A, BY B) 
		{
			return 1;
		}

		private void WriteHeader(ImGearRasterPage page, VDB stream) 
		{
			CgpFormat.CgpHeader cgpData;
			cgpData = new CgpFormat.CgpHeader();
			cgpData.Height = (short) page.DIB.Height;
			cgpData.Width = (short) page.DIB.Width;
			// Method is left at 0, the only value JP accepts.
			cgpData.Write(stream);
		}

		/// <summary>
		/// For each row, writes a 2-byte length placeholder, the PackBits data and a zero byte,
		/// then seeks back to store the real length and forward again. For example, 40 encoded
		/// bytes span 43 bytes from the field start and store 41. The placeholder holds the
		/// previous row's length, which stays if the new length is 65535 or more.
		/// </summary>
		private void WriteRows(ImGearRasterPage page, VDB stream, XY conversion) 
		{
			ImGearArrayRef temp;
			Annotations.Model.PackBitsEncoder output = new Annotations.Model.PackBitsEncoder(Annotations.Model.PackBitsEncoder.RunLimitMode.Alternate);
			ushort offset = 0;
			long position, finalPosition;
			byte[] oldRow = null;

			for (int i = 0; i < page.DIB.Height; i++) 
			{
				temp = conversion.K(page.DIB, i, conversion);
				oldRow = (byte[])temp.Content;
				position = (long) stream.GB;
				stream.IB(offset);
				output.Encode(Palettes.BinaryStream.OpenStream(stream.FB), oldRow, temp.Offset, page.DIB.Width);
				stream.IB((byte) 0);
				finalPosition = (long) stream.GB;
				// the row length is only written back when it fits into the length field
				if (finalPosition - position - (long) 2 < (long) 65535) 
				{
					offset = (ushort) (finalPosition - position - 2);
					stream.OB(position, RDB.A);
					stream.IB(offset);
					long finalsoff = stream.OB(finalPosition, RDB.A);
				}
			}
		}

		/// <summary>
		/// The finally block disposes the conversion even when writing the header or rows throws.
		/// </summary>
		public override void EQ(ImGearRasterPage A, VDB B, int C, ImGearCompressions D, ImGearSavingModes E, ImGearSaveOptions F, BY G) 
		{
			XY compressiondata = base.GQ(A, G, D, F);
			try 
			{
				if (compressiondata == null) 
				{
					ImGearException.ThrowError(ImGearErrorCodes.DecompressionNotSupported, MOB.B(31), 35, (int) D);
				}

				WriteHeader(A, B);
				WriteRows(A, B, compressiondata);
			} 
			finally 
			{
				if (compressiondata != null) 
				{
					compressiondata.Dispose();
				}
			}
		}

		private void InitializeOptions() 
		{
		}

		//Sets the format, the names and the description

		private void Initialize() 
		{
			this.A = ImGearFormats.Cgp;
			B = MOB.B(845);
			C = MOB.B(852);
			D = MOB.B(893);
			detectionOn = false;
		}

		public override void TP(ImGearRasterPage A, VDB B, IY C) 
		{
			CgpFormat.CgpHeader cgpData = (CgpFormat.CgpHeader) C;
			ImGearArrayRef temp;
			byte[] template = new byte[A.DIB.Width];
			for (int i = 0; i < A.DIB.Height; i++) 
			{
				temp = A.DIB.GetRaster(i);
				byte[] oldRow = (byte[]) temp.Content;
				((TZ)new CgpRleDecoder((ushort)B.DC())).DB(B, oldRow, temp.Offset, A.DIB.Width);
				if (CgpRleDecoder.I == false) 
				{
					byte endbyte = B.LB();
				}
			}
		}

		/// <summary>
		/// Read and Write use the same order (Width, Height, Method), and ZK reports RLE.
		/// </summary>
		private class CgpHeader : IY 
		{
			public short Width;
			public short Height;
			public short Method;

			public CgpHeader() 
			{
			}

			public void Write(VDB stream) 
			{
				stream.IB(this.Width);
				stream.IB(this.Height);
				stream.IB(this.Method);
			}

			public void Read(VDB stream) 
			{
				this.Width = stream.DC();
				this.Height = stream.DC();
				this.Method = stream.DC();
			}
	
			public override ImGearCompressions ZK 
			{
				get 
				{
					return ImGearCompressions.RLE;
				}
			}
		}

		private class CgpOptions : BY 
		{
		}
	}
}
