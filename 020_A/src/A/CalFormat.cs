/*
 * Reads and writes single-page CAL images. Each image has a header of sixteen 128-byte text
 * records, followed by G4-compressed 1-bit pixel data. JP accepts a stream whose first 256 bytes
 * begin with one of three signatures. RP reads the header records, matches each to a tag by its
 * label prefix, can copy them into a CAL metadata tree, and parses orientation, size and DPI into
 * a UGB. UP builds a black-and-white page from that UGB, and TP decodes the pixels into it. On
 * save, EQ writes the header through WriteHeader, reusing raw records from a CAL metadata tree
 * when one is present, then compresses the rows.
 */
using System.Collections;
using System.Runtime;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	/// <summary>
	/// Simple CAL translator.
	/// </summary>
	/// <remarks>
	/// This class implements support for the simple CAL image file format. 
	/// It does not implement the complete Basic CAL specification.
	/// <p>
	/// The header is made of 128 byte text records, one per tag, padded to 16 records.
	/// Image data in Simple CAL files is CCITT G4 compressed.
	/// </p></remarks>
	internal class CalFormat : LY
	{
		/// <summary>
		/// Per-file state that RP returns and that UP and TP cast back. D holds the parsed header
		/// values, and ZK reports CCITT G4 as the compression.
		/// </summary>
		public class UGB : IY //CALData
		{
			public SGB D;

			public override ImGearCompressions ZK => ImGearCompressions.CCITT_G4;
		}

		/// <summary>
		/// Empty save options. PP returns one, and EQ casts its options argument to this type.
		/// </summary>
		public class VGB : BY
		{
		}

		/// <summary>
		/// Header values filled by RP. A is the width and B the height from the size record, E is
		/// the resolution and F the orientation; RP sets C to 1 and D to 0.
		/// </summary>
		public struct SGB
		{
			public int A;
			public int B;
			public ushort C;
			public int D;
			public ImGearResolution E;
			public ImGearOrientationModes F;
		}

		public struct TGB
		{
			public byte[] A;
			public byte[] B;
			public byte[] C;
			public byte[] D;
			public byte[] E;
			public byte[] F;
			public byte[] G;
			public byte[] H;
			public byte[] I;
			public byte[] J;
			public byte[] K;
			public byte[] L;
			public byte[] M;
			public byte[] N;
		}

		/// <summary>
		/// Links a CAL tag id to the label text that begins its header record; WriteHeader walks
		/// TagLabels to emit records in a fixed order.
		/// </summary>
		private struct TagPair
		{
			public ImGearCALTagIDs TagId;
			public string Label;
			public TagPair(ImGearCALTagIDs tagId, string label)
			{
				this.TagId = tagId;
				this.Label = label;
			}
		}


		private const string NoCompressionText = "NONE";
		private const string LabelSeparator = ": ";
		private const string DefaultCopyrightText = "The image is produced using ImageGear, Example Imaging Inc., www.imaging.example";

		public CalFormat()
		{
			Initialize();
		}

		/// <summary>
		/// Static field initializers run in textual order, so these labels must stay above
		/// TagLabels; if they were moved below it, the array would capture null labels.
		/// </summary>
		private static string DataSourceNameLabel = MOB.B(652);
		private static string DataDestinationNameLabel = MOB.B(669);
		private static string DataContentLabel = MOB.B(686);
		private static string CopyrightLabel = MOB.B(703);
		private static string SourceFormatLabel = MOB.B(714);
		private static string DestinationFormatLabel = MOB.B(727);
		private static string CompressionLabel = MOB.B(740);
		private static string OrientationLabel = MOB.B(751);
		private static string TotalSizeLabel = MOB.B(766);
		private static string DpiLabel = MOB.B(781);
		private static string TiffOffsetBytesLabel = MOB.B(792);
		private static string TiffOffsetBitsLabel = MOB.B(803);
		private static string TotalPagesLabel = MOB.B(826);
		/// <summary>
		/// With thirteen tags, thirteen records carry data and 16 - 13 = 3 blank records pad the
		/// header to 16 × 128 = 2048 bytes, in both RP and WriteHeader.
		/// </summary>
		private static TagPair[] TagLabels = new TagPair[13]
							{
								new TagPair(ImGearCALTagIDs.DataSourceName		,DataSourceNameLabel),
								new TagPair(ImGearCALTagIDs.DataDestinationName	,DataDestinationNameLabel),
								new TagPair(ImGearCALTagIDs.DataContent			,DataContentLabel),
								new TagPair(ImGearCALTagIDs.Copyright			,CopyrightLabel),
								new TagPair(ImGearCALTagIDs.SourceFormat		,SourceFormatLabel),
								new TagPair(ImGearCALTagIDs.DestinationFormat	,DestinationFormatLabel),
								new TagPair(ImGearCALTagIDs.Compression			,CompressionLabel),
								new TagPair(ImGearCALTagIDs.Orientation			,OrientationLabel),
								new TagPair(ImGearCALTagIDs.TotalSize			,TotalSizeLabel),
								new TagPair(ImGearCALTagIDs.DPI					,DpiLabel),
								new TagPair(ImGearCALTagIDs.TiffOffsetBytes		,TiffOffsetBytesLabel),
								new TagPair(ImGearCALTagIDs.TiffOffsetBits		,TiffOffsetBitsLabel),
								new TagPair(ImGearCALTagIDs.TotalPages			,TotalPagesLabel)
							};


		/// <summary>
		/// Sets the inherited format id A to CAL and the strings B, C and D from MOB.B; B and C
		/// receive the same entry.
		/// </summary>
		private void Initialize()
		{
			A = ImGearFormats.Cal;
			B = MOB.B(282);
			C = MOB.B(282);
			D = MOB.B(289);
		}


		/// <summary>
		/// Reports 1 for any stream without reading it.
		/// </summary>
		public override int WO(VDB A, BY B)
		{
			return 1;
		}


		/// <summary>
		/// Decodes the pixel data that follows the header into the page DIB through GWB.M, passing
		/// the height parsed from the size record, then applies the parsed orientation. It expects
		/// C to be the UGB from RP and the stream to sit where RP left it, after the header.
		/// </summary>
		public override void TP(ImGearRasterPage A, VDB B, IY C)
		{
			CalFormat.UGB calData = (CalFormat.UGB)C;
			ImGearDIB dib = A.DIB;
			GWB createImageROP = new GWB(false, false);
			createImageROP.M(B, 0, A.DIB, calData.D.B, 0);
			A.Orientation = new ImGearOrientation(calData.D.F);
		}


		/// <summary>
		/// True only for ASCII codes 48 to 57, the characters '0' through '9'; the header parsers
		/// use it to find runs of decimal digits.
		/// </summary>
		private bool IsDigit(byte value)
		{
			if (value >= 48 && value <= 57)
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Compares prefix against the start of data and stops at the first mismatch. An empty
		/// prefix matches anything, and data shorter than a fully matching prefix throws an index
		/// exception.
		/// </summary>
		private bool StartsWith(byte[] data, byte[] prefix)
		{
			bool matches = true;

			for (int i = 0; ((i < prefix.Length) && matches); i++)
			{
				if (data[i] != prefix[i])
				{
					matches = false;
				}
			}

			return matches;
		}


		/// <summary>
		/// Reads the 2048-byte header and returns a UGB; C asks for the metadata tree. The defaults
		/// are size 0 × 0, orientation TopLeft and resolution 0/1 per inch, and any record not
		/// found leaves its default in place.
		/// </summary>
		public override IY RP(VDB A, int B, bool C, BY D)
		{
			CalFormat.UGB calData = new CalFormat.UGB();
			ImGearRGBQuad[] colors = new ImGearRGBQuad[2];

			colors[0].Red = colors[0].Green = colors[0].Blue = 0;
			colors[1].Red = colors[1].Green = colors[1].Blue = 0;
			colors[0].Reserved = colors[1].Reserved = 0;

			calData.D.D = 0;
			calData.D.C = 1;
			calData.D.F = ImGearOrientationModes.TopLeft;
			calData.D.A = 0;
			calData.D.B = 0;
			calData.D.E.XDenominator = calData.D.E.YDenominator = 1;
			calData.D.E.XNumerator = calData.D.E.YNumerator = 0;
			calData.D.E.Units = ImGearResolutionUnits.Inch;
		
			// Read in the 16 headers of the CAL file
			CalFormat.TGB tempHeader;
			// Clearing every field lets the later null checks tell which tags were actually found.
			tempHeader.J = tempHeader.B = tempHeader.F = tempHeader.D = tempHeader.M = tempHeader.K = tempHeader.H = tempHeader.L = tempHeader.I = tempHeader.G = tempHeader.A = tempHeader.E = tempHeader.N = tempHeader.C = null;
			
			//Read in the headers.
			//This will compare the start of each 128 byte record
			//against the label of each tag,
			//if there is a match, it will set the corresponding field
			//in tempHeader to that record
			for (int i = 0; i < TagLabels.Length; i++)
			{

				// Each pass consumes exactly one 128-byte record whether or not it matches, so an
				// unknown record is dropped. Labels are tried in this order, so a record is taken
				// by the first label that prefixes it, and if two records match the same label the
				// later one wins.
				byte[] headerData = A.LC(128);

				if (StartsWith(headerData, IBB.A(DataSourceNameLabel)))
				{
					tempHeader.A = headerData;
				}
				else if (StartsWith(headerData, IBB.A(DataDestinationNameLabel)))
				{
					tempHeader.B = headerData;
				}
				else if (StartsWith(headerData, IBB.A(DataContentLabel)))
				{
					tempHeader.C = headerData;
				}
				else if (StartsWith(headerData, IBB.A(CopyrightLabel)))
				{
					tempHeader.D = headerData;
				}
				else if (StartsWith(headerData, IBB.A(SourceFormatLabel)))
				{
					tempHeader.E = headerData;
				}
				else if (StartsWith(headerData, IBB.A(DestinationFormatLabel)))
				{
					tempHeader.F = headerData;
				}
				else if (StartsWith(headerData, IBB.A(CompressionLabel)))
				{
					tempHeader.G = headerData;
				}
				else if (StartsWith(headerData, IBB.A(OrientationLabel)))
				{
					tempHeader.H = headerData;
				}
				else if (StartsWith(headerData, IBB.A(TotalSizeLabel)))
				{
					tempHeader.I = headerData;
				}
				else if (StartsWith(headerData, IBB.A(DpiLabel)))
				{
					tempHeader.J = headerData;
				}
				else if (StartsWith(headerData, IBB.A(TiffOffsetBytesLabel)))
				{
					tempHeader.K = headerData;
				}
				else if (StartsWith(headerData, IBB.A(TiffOffsetBitsLabel)))
				{
					tempHeader.N = headerData;
				}
				else if (StartsWith(headerData, IBB.A(TotalPagesLabel)))
				{
					tempHeader.M = headerData;
				}
			}

			// The remaining 3 records (384 bytes) are read as one block, leaving the stream after
			// byte 2048.
			tempHeader.L = A.LC(128 * (16 - TagLabels.Length));
		
			// If user wants metadata then we need to fill in the CAL metadata tree
			if (C) 
			{ 
				// Add each CAL tag to the metadata
				calData.AL = new ImGearMetadataTree(ImGearMetadataFormats.Cal, (int)ImGearMetadataFormats.Cal);
				// Each found record is stored whole, including label and padding, as a string leaf
				// keyed by its tag id; WriteHeader writes these bytes back unchanged.
				if (tempHeader.A != null) 
				{
					calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.DataSourceName, tempHeader.A, ImGearNativeDataTypes.DString, false));
				}

				if (tempHeader.B != null) 
				{
					calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.DataDestinationName, tempHeader.B, ImGearNativeDataTypes.DString, false));
				}

				if (tempHeader.C != null) 
				{
					int position;
					position = calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.DataContent, tempHeader.C, ImGearNativeDataTypes.DString, false));
				}
			
				if (tempHeader.D != null) 
				{
					calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.Copyright, tempHeader.D, ImGearNativeDataTypes.DString, false));
				}

				if (tempHeader.E != null) 
				{
					int position;
					position = calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.SourceFormat, tempHeader.E, ImGearNativeDataTypes.DString, false));
				}

				if (tempHeader.F != null) 
				{
					int position;
					position = calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.DestinationFormat, tempHeader.F, ImGearNativeDataTypes.DString, false));
				}
			
				if (tempHeader.G != null) 
				{
					calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.Compression, tempHeader.G, ImGearNativeDataTypes.DString, false));
				}

				if (tempHeader.H != null) 
				{
					int position;
					position = calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.Orientation, tempHeader.H, ImGearNativeDataTypes.DString, false));
				}

				if (tempHeader.I != null) 
				{
					int position;
					position = calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.TotalSize, tempHeader.I, ImGearNativeDataTypes.DString, false));
				}

				if (tempHeader.J != null) 
				{
					calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.DPI, tempHeader.J, ImGearNativeDataTypes.DString, false));
				}

				if (tempHeader.K != null) 
				{
					int position;
					position = calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.TiffOffsetBytes, tempHeader.K, ImGearNativeDataTypes.DString, false));
				}

				if (tempHeader.N != null) 
				{
					calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.TiffOffsetBits, tempHeader.N, ImGearNativeDataTypes.DString, false));
				}

				if (tempHeader.M != null) 
				{
					int position;
					position = calData.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Cal, (int) ImGearCALTagIDs.TotalPages, tempHeader.M, ImGearNativeDataTypes.DString, false));
				}
			
			}
		
			//Load the resolution, orientation
			//and physical size data in our class.
		
			//From the orientation header
			//find the digits that make it up.
			//The orientations are expressed as degrees
			//of rotation.  

			if (tempHeader.H != null) 
			{
				int position;
				// The first digit run is the rotation in degrees, and the next run after a
				// non-digit gap is the flipping value. For example, runs 090 and 270 give rotation
				// 90, flipping 270 and BottomLeftFlipped.
				for (position = 0; ((position < tempHeader.H.Length) && !IsDigit(tempHeader.H[position])); position++);

				int rotation = 0;
				for (; ((position < tempHeader.H.Length) && IsDigit(tempHeader.H[position])); position++) 
				{
					// Subtracting 48 turns an ASCII digit into its value; the digits 2, 7, 0
					// accumulate as 2, 27, 270.
					rotation = 10 * rotation + tempHeader.H[position] - 48;
				}

				for (; ((position < tempHeader.H.Length) && !IsDigit(tempHeader.H[position])); position++);

				int flipping = 0;
				for (; ((position < tempHeader.H.Length) && IsDigit(tempHeader.H[position])); position++) 
				{
					flipping = 10 * flipping + tempHeader.H[position] - 48;
				}

				// Only these eight pairs change the orientation. Any other pair, including a
				// record with no digits (0 and 0), keeps TopLeft.
				if (rotation == 270 && flipping == 270) 
				{
					calData.D.F = ImGearOrientationModes.LeftTopFlipped;
				}
				else if (rotation == 270 && flipping == 90) 
				{
					calData.D.F = ImGearOrientationModes.TopRightFlipped;
				}
				else if (rotation == 90 && flipping == 270) 
				{
					calData.D.F = ImGearOrientationModes.BottomLeftFlipped;
				}
				else if (rotation == 90 && flipping == 90) 
				{
					calData.D.F = ImGearOrientationModes.RigthBottomFlipped;
				}
				else if (rotation == 180 && flipping == 270) 
				{
					calData.D.F = ImGearOrientationModes.BottomRight;
				}
				else if (rotation == 180 && flipping == 90) 
				{
					calData.D.F = ImGearOrientationModes.LeftBottom;
				}
				else if (rotation == 0 && flipping == 270) 
				{
					calData.D.F = ImGearOrientationModes.TopLeft;
				}
				else if (rotation == 0 && flipping == 90) 
				{
					calData.D.F = ImGearOrientationModes.RightTop;
				}
			}
		
			//From the total size header
			//find the digits that make up the width
			//and height.
			if (tempHeader.I != null) 
			{
				int position;
				// The first digit run becomes the width (D.A) and the second the height (D.B);
				// runs 001728 and 002200 give 1728 × 2200. Without a second run the height stays
				// 0.
				for (position = 0; ((position < tempHeader.I.Length) && !IsDigit(tempHeader.I[position])); position++);

				calData.D.A = 0;
				for (; ((position < tempHeader.I.Length) && IsDigit(tempHeader.I[position])); position++) 
				{
					calData.D.A = 10 * calData.D.A + tempHeader.I[position] - 48;
				}

				for (; ((position < tempHeader.I.Length) && !IsDigit(tempHeader.I[position])); position++);

				calData.D.B = 0;
				for (; ((position < tempHeader.I.Length) && IsDigit(tempHeader.I[position])); position++) 
				{
					calData.D.B = 10 * calData.D.B + tempHeader.I[position] - 48;
				}
			}
		
			//From the DPI header find the digits
			//that make up the DPI.
			//For now, we assume that X and Y use the
			//same resolution.
			if (tempHeader.J != null) 
			{
				int position;
				// Only one number is read, and it is used for both axes. Units stay Inch and
				// denominators stay 1 from the defaults, so 300 becomes 300/1 per inch on X and Y.
				for (position = 0; ((position < tempHeader.J.Length) && !IsDigit(tempHeader.J[position])); position++);

				calData.D.E.XNumerator = 0;
				for (; ((position < tempHeader.J.Length) && IsDigit(tempHeader.J[position])); position++) 
				{
					calData.D.E.XNumerator = 10 * calData.D.E.XNumerator + tempHeader.J[position] - 48;
				}

				calData.D.E.YNumerator = calData.D.E.XNumerator;
			}
		
			//Load our color table
			calData.CL = new ImGearRGBQuad[2];
		
			// Two-entry palette with index 0 black and index 1 white, matching the 1-bit page that
			// UP creates.
			calData.CL[0].Red = calData.CL[0].Green = calData.CL[0].Blue = 0;
			calData.CL[1].Red = calData.CL[1].Green = calData.CL[1].Blue = 255;
			calData.CL[0].Reserved = calData.CL[1].Reserved = 0;
		
			return calData;
		}


		/// <summary>
		/// Offers one target layout, binary at 1 bit per sample, so GZ.U converts the page to the
		/// only form this writer encodes.
		/// </summary>
		public override XY GQ(ImGearRasterPage A, BY B, ImGearCompressions C, ImGearSaveOptions D, bool E)
		{
			ArrayList colorSpaces = new ArrayList();
			colorSpaces.Add(new EZ(ImGearColorSpaceIDs.Binary, 1, 0, null));
			return GZ.U(A, colorSpaces, D, E);
		}


		/// <summary>
		/// Tries each start offset and compares pattern bytes, breaking out at the first mismatch;
		/// a full match sets found, which also ends the outer loop.
		/// </summary>
		private bool ContainsSequence(byte[] data, byte[] pattern)
		{
			bool found = false;
			for (int i = 0; (i < data.Length - pattern.Length) && !found; i++)
			{
				for (int j = 0; (j < pattern.Length) && !found; j++)
				{
					if (data[i + j] != pattern[j])
					{
						break;
					}

					if (j == pattern.Length - 1)
					{
						found = true;
					}
				}
			}

			return found;
		}


		/// <summary>
		/// Returns false unless the KB check for 256 bytes passes. It then reads those bytes with
		/// byte order ABB.A and accepts the file if they begin with any of three signatures from
		/// MOB.B.
		/// </summary>
		public override bool JP(VDB A)
		{ //Checks to see if this is a CAL file, returns true or false
			if (!A.KB(256))
			{
				return false;
			}

			A.BC = ABB.A;
			byte[] fileHeader = A.LC(256);
		
			//See if this is a CAL file, by checking for the magic cookies in the header.
		
			if (StartsWith(fileHeader, IBB.A(MOB.B(326))))
			{
				return true;
			}

			if (StartsWith(fileHeader, IBB.A(MOB.B(341))))
			{
				return true;
			}

			if (StartsWith(fileHeader, IBB.A(MOB.B(360))))
			{
				return true;
			}

			//Otherwise return False
			
			return false;
		}


		/// <summary>
		/// Returns fresh VGB options, the type that EQ casts to.
		/// </summary>
		public override BY PP()
		{
			return new CalFormat.VGB();
		}


		/// <summary>
		/// Builds a palette page with 1 bit per sample from the parsed width and height, then
		/// attaches the resolution and the CAL metadata tree when RP built one; TP supplies the
		/// pixels.
		/// </summary>
		public override ImGearRasterPage UP(IY A)
		{
			CalFormat.UGB calData = (CalFormat.UGB)A;
			int[] pageBPS = new int[1]{1};
			ImGearRasterPage page = new ImGearRasterPage(calData.D.A, calData.D.B, new ImGearColorSpace(ImGearColorSpaceIDs.Palette), pageBPS, false);
			page.DIB.ImageResolution = calData.D.E;
			page.Metadata.Child = A.AL;
			return page;
		}


		/// <summary>
		/// Saves one page. It converts rows with base.GQ, throwing DecompressionNotSupported when
		/// no conversion exists, writes the 16 header records, then feeds every row to the JWB
		/// encoder between Q and R. The using block disposes the conversion even if writing throws.
		/// </summary>
		public override void EQ(ImGearRasterPage A, VDB B, int C, ImGearCompressions D, ImGearSavingModes E, ImGearSaveOptions F, BY G)
		{
			CalFormat.VGB calData = (CalFormat.VGB)G;
			using (XY metadata = base.GQ(A, G, D, F))
			{
				if (metadata == null) 
				{
					ImGearException.ThrowError(ImGearErrorCodes.DecompressionNotSupported, MOB.B(31), 2, (int) D);
				}

				WriteHeader(A, B, calData, metadata, D);
				JWB compressedOutput = new JWB(B, false, false, A.DIB.Width);
				compressedOutput.Q();
				for (int i = 0; i < A.DIB.Height; i++)
				{
					// Rows come from the conversion callback K. A null content array is replaced
					// by a GDB.M row sized to the width, so the encoder still gets one row per
					// line.
					ImGearArrayRef temp = metadata.K.Invoke(A.DIB, i, metadata);
					int[] temprow = (int[])temp.Content;
					if (temprow == null) 
					{
						temprow = GDB.M(A.DIB.Width);
					}


					// The last argument is true only for the final row.
					compressedOutput.S(B, temprow, A.DIB.Width, (i == A.DIB.Height - 1));
				}

				compressedOutput.R();
			}
		}


		/// <summary>
		/// Writes thirteen records in TagLabels order, then three blank ones. A record is copied
		/// byte for byte from a metadata leaf with the same tag id when the page's metadata child
		/// is a CAL tree. Otherwise a default record is built from the label, a separator from
		/// MOB.B and a per-tag value.
		/// </summary>
		private void WriteHeader(ImGearRasterPage page, VDB stream, CalFormat.VGB options, XY conversion, ImGearCompressions compression)
		{
			bool flag = false;
			ImGearMetadataNode tempNode = page.Metadata.Child;
			ImGearMetadataTree metadata = null;

			if (tempNode != null) 
			{
				if (tempNode is ImGearMetadataTree) 
				{
					metadata = (ImGearMetadataTree) tempNode;
					// Both the format and the tag must be Cal, as in the tree RP creates; any
					// other tree is ignored, and every record gets its default.
					if (metadata.Format == ImGearMetadataFormats.Cal && metadata.Tag == (int)ImGearMetadataFormats.Cal) 
					{
						flag = true;
					}
    
				}
			}

			string msg;
			for (int i = 0; i < TagLabels.Length; i++)
			{
				if (flag) 
				{
					ImGearMetadataNode tempObject = metadata.Children.LookUp((int)TagLabels[i].TagId);
					if (tempObject != null && tempObject is ImGearMetadataLeaf) 
					{
						stream.IB((byte[])((ImGearMetadataLeaf) tempObject).Data);
						continue;
					}
				}
			
				// It isn't in the metadata (or we didn't look), write a default value
				string tag;
				tag = tag = TagLabels[i].Label + MOB.B(385);
				ImGearCALTagIDs tagId = TagLabels[i].TagId;
				switch (tagId) 
				{
					case ImGearCALTagIDs.TiffOffsetBytes:
						tag += MOB.B(390);
						break;
					case ImGearCALTagIDs.Compression:
						tag += MOB.B(532);
						break;
					case ImGearCALTagIDs.TotalSize:
						// Width and height are zero-padded to at least six digits, so 1728 × 2200
						// becomes 001728 and 002200 around the separator; RP reads them back as
						// two digit runs.
						tag = tag + page.DIB.Width.ToString().PadLeft(6, '0') + MOB.B(535) + page.DIB.Height.ToString().PadLeft(6, '0');
						break;
					case ImGearCALTagIDs.DPI:
						ImGearResolution res = (ImGearResolution) page.DIB.ImageResolution;
						// The resolution is converted to inches first, and only the X numerator is
						// written, zero-padded to four digits; 300 becomes 0300.
						res.ConvertUnits(ImGearResolutionUnits.Inch);
						tag += res.XNumerator.ToString().PadLeft(4, '0');
						break;
					case ImGearCALTagIDs.Orientation:
						// BottomLeftFlipped and RigthBottomFlipped share one text, and any mode
						// not listed is written like TopLeft.
						switch (page.Orientation.Value) 
						{
							case ImGearOrientationModes.TopLeft:
								tag += MOB.B(538);
								break;
							case ImGearOrientationModes.RightTop:
								tag += MOB.B(553);
								break;
							case ImGearOrientationModes.BottomRight:
								tag += MOB.B(568);
								break;
							case ImGearOrientationModes.LeftBottom:
								tag += MOB.B(583);
								break;
							case ImGearOrientationModes.BottomLeftFlipped:
							case ImGearOrientationModes.RigthBottomFlipped:
								tag += MOB.B(598);
								break;
							case ImGearOrientationModes.LeftTopFlipped:
								tag += MOB.B(613);
								break;
							case ImGearOrientationModes.TopRightFlipped:
								tag += MOB.B(628);
								break;
							default:
								tag += MOB.B(538);
								break;
						}
						break;
					default:
						tag += MOB.B(643);
						break;
				}
			
				// PadRight fills shorter strings to 128 characters with spaces and leaves longer
				// ones unchanged.
				tag = tag.PadRight(128, ' ');

				// Save the tag into the file
				stream.IB(IBB.A(tag));
			}
		
			// Add any remaining blanks
			msg = new string(' ', 128);
			// Three blank 128-byte records complete the 16-record header that RP reads.
			for (int i = 0; i < (16 - TagLabels.Length); i++) 
			{
				stream.IB(IBB.A(msg));
			}

			return;
		}
	}
}
