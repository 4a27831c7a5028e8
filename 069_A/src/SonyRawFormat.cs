/*
 * Reads camera raw files laid out as TIFF: it takes the TIFF tag tree from the load context or
 * parses it from the stream, then picks a camera model entry from the make, model and layout tags.
 * It also fills an image info object from the root IFD, the SubIFD and a private IFD. For some
 * models that private IFD is encrypted: its key and location come from tags, and a keystream
 * generator XORs the block in place before it is parsed as a second TIFF tree. RP builds and
 * returns the info object that UP later consumes, so RP must run first. Thumbnail reading is
 * handed to the registered TIFF filter.
 */
using A;
using ImageGear.Core;
using ImageGear.Formats;
using System;

namespace A
{
	internal class SonyRawFormat : CameraRawFormatBase
	{
		/// <summary>
		/// The format id this filter reports; Initialize copies it into A.
		/// </summary>
		private const ImGearFormats RawFormat = (ImGearFormats)58;

		private const ImGearFormats TiffFormat = ImGearFormats.TIF;

		private const ImGearMetadataFormats TiffMetadataFormat = ImGearMetadataFormats.TIF;

		private const ImGearMetadataFormats IfdMetadataFormat = ImGearMetadataFormats.VPG;

		private const ImGearErrorCodes InvalidFormatError = ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT;

		private const ImGearCompressions UncompressedCompression = ImGearCompressions.NONE;

		private const ImGearOrientationModes DefaultOrientation = ImGearOrientationModes.TOP_LEFT;

		private const ImGearTIFTagIDs OrientationTag = ImGearTIFTagIDs.ORIENTATION;

		private const ImGearTIFTagIDs SubIfdsTag = ImGearTIFTagIDs.SUB_IFDS;

		/// <summary>
		/// Tag numbers found in the private IFD. The values match the literals that
		/// ReadPrivateMetadata passes to JY. PrivateIfdLength takes the next value, 29185, by C#
		/// enum numbering.
		/// </summary>
		internal enum SonyPrivateTag
		{
			PrivateIfdOffset = 29184,
			PrivateIfdLength,
			PrivateIfdKey = 29217,
			ColorLevels = 29443
		}

		/// <summary>
		/// Keystream generator that XORs a buffer in place. G with reset seeds the state from E.
		/// Later calls without reset continue from the saved position, so several buffers can be
		/// decoded as one stream.
		/// </summary>
		internal class SonyDecryptor
		{
			/// <summary>
			/// Size of the state ring; indexes are masked with 127, so every access stays inside
			/// the array.
			/// </summary>
			private const int StateSize = 128;

			private uint[] state;

			private int position;

			/// <summary>
			/// The seed is advanced in place while the state is seeded, so E reads back changed
			/// after a reset call.
			/// </summary>
			private int seed;

			public int E
			{
				get
				{
					return this.seed;
				}
				set
				{
					this.seed = value;
				}
			}

			public SonyDecryptor(int seed)
			{
				this.state = new uint[SonyRawFormat.SonyDecryptor.StateSize];
				this.seed = seed;
			}

			/// <summary>
			/// Reverses byte order, e.g. 0x11223344 becomes 0x44332211.
			/// </summary>
			private static uint SwapBytes(uint value)
			{
				return value << 24 | (65280u & value) << 8 | (16711680u & value) >> 8 | value >> 24;
			}

			/// <summary>
			/// count is a number of 32-bit words, not bytes, so data needs at least 4 * count
			/// bytes. Any trailing bytes beyond that are left untouched.
			/// </summary>
			public void G(ref byte[] data, int count, bool reset)
			{
				int offset = 0;
				if (reset)
				{
					this.position = 0;
					// Seeds the first four words from the seed. The multiply wraps on overflow in
					// C#'s default unchecked context instead of throwing.
					while (this.position < 4)
					{
						this.seed = this.seed * 48828125 + 1;
						this.state[this.position] = (uint)this.seed;
						this.position++;
					}
					this.state[3] = (this.state[3] << 1 | (this.state[0] ^ this.state[2]) >> 31);
					this.position = 4;
					// Each word from 4 to 126 is built from the four words before it. Word 127 is
					// not set here and keeps its earlier value.
					while (this.position < 127)
					{
						this.state[this.position] = ((this.state[this.position - 4] ^ this.state[this.position - 2]) << 1 | (this.state[this.position - 3] ^ this.state[this.position - 1]) >> 31);
						this.position++;
					}
					this.position = 0;
					while (this.position < 127)
					{
						this.state[this.position] = SonyRawFormat.SonyDecryptor.SwapBytes(this.state[this.position]);
						this.position++;
					}
				}
				// Each step overwrites one ring slot with the XOR of the slots 1 and 65 ahead of
				// it, then XORs that word over four data bytes, low byte first. A word of
				// 0x11223344 flips the bytes with 0x44, 0x33, 0x22, 0x11.
				while (count-- > 0)
				{
					this.state[this.position & 127] = (this.state[this.position + 1 & 127] ^ this.state[this.position + 65 & 127]);
					data[offset++] ^= (byte)(this.state[this.position & 127] & 255u);
					data[offset++] ^= (byte)(this.state[this.position & 127] >> 8);
					data[offset++] ^= (byte)(this.state[this.position & 127] >> 16);
					data[offset++] ^= (byte)(this.state[this.position & 127] >> 24);
					this.position++;
				}
			}
		}

		/// <summary>
		/// Per-page state built by RP and read by UP.
		/// </summary>
		internal class SonyImageInfo : CameraRawFormatBase.CameraRawImageInfo
		{
			/// <summary>
			/// Set only when the private key tag is present; without it the private block is not
			/// decrypted.
			/// </summary>
			public SonyRawFormat.SonyDecryptor MH;

			/// <summary>
			/// Filled only when the SubIFD carries tag 28688; see ReadSubIfd.
			/// </summary>
			public short[] NH;

			/// <summary>
			/// Stays top-left unless GO finds an orientation tag.
			/// </summary>
			public ImGearOrientationModes XE = SonyRawFormat.DefaultOrientation;

			/// <summary>
			/// Always reports no compression, whatever the file's compression tags say.
			/// </summary>
			public override ImGearCompressions ZK
			{
				get
				{
					return SonyRawFormat.UncompressedCompression;
				}
			}

			/// <summary>
			/// Parses a TIFF tag tree at the stream's current position, then decrypts and parses
			/// the private block that its tags point to. Returns null when the tree has no
			/// children.
			/// </summary>
			private ImGearMetadataTree ReadPrivateMetadata(VDB stream)
			{
				SCC.JCC reader = new SCC.JCC((int)stream.GB, SonyRawFormat.TiffMetadataFormat);
				reader.M(stream);
				ImGearMetadataTree tree = reader.S(stream);
				// The key leaf's bytes go through CBB.G to become the integer seed of a new
				// decryptor.
				ImGearMetadataLeaf leaf = CameraRawFormatBase.JY(tree, 29217);
				if (leaf != null)
				{
					this.MH = new SonyRawFormat.SonyDecryptor(CBB.G((byte[])leaf.Data, 0, (ABB)0));
				}
				int offset = 0;
				int length = 0;
				leaf = CameraRawFormatBase.JY(tree, 29184);
				if (leaf != null)
				{
					offset = SCC.WEB(leaf.Data);
				}
				leaf = CameraRawFormatBase.JY(tree, 29185);
				if (leaf != null)
				{
					length = SCC.WEB(leaf.Data);
				}
				// All four conditions must hold. The sum is done in long so that a large offset
				// plus a large length cannot wrap past the stream-size check.
				if (offset > 0 && length > 0 && this.MH != null && (long)offset + length <= stream.JB)
				{
					stream.OB((long)offset, (RDB)0);
					byte[] data = stream.LC(length);
					// Length is shifted right by two to get a word count, e.g. 1030 bytes gives
					// 257 words. reset is true, so every call restarts the keystream from the key.
					this.MH.G(ref data, length >> 2, true);
					VDB decrypted = VDB.YB(data, 0, length, (TDB)1);
					// The decrypted buffer takes BC from the source stream so it is parsed the
					// same way.
					decrypted.BC = stream.BC;
					// The reader gets the negated file offset of the block, since the block now
					// starts at position 0 of its own stream.
					SCC.JCC privateReader = new SCC.JCC(-offset, SonyRawFormat.TiffMetadataFormat);
					privateReader.M(decrypted);
					ImGearMetadataTree privateTree = privateReader.S(decrypted);
					leaf = CameraRawFormatBase.JY(privateTree, 29443);
					if (leaf != null)
					{
						int[] levels = SCC.FMB(leaf.Data, null);
						if (levels != null && levels.Length >= 4)
						{
							this.PE = new double[4];
							// The first two levels trade places and the last two stay put. Input
							// [a,b,c,d] gives PE = [b,a,c,d] before RAB.K is applied.
							for (int i = 0; i < 4; i++)
							{
								this.PE[i ^ ((i >= 2) ? 0 : 1)] = (double)levels[i];
							}
							this.PE = (double[])RAB.K(this.PE, 3);
						}
					}
					// The private tree is added even when no color levels were found.
					tree.Children.Add(privateTree.Clone());
				}
				if (tree.Children.Count > 0)
				{
					return tree;
				}
				return null;
			}

			/// <summary>
			/// Follows the private-data pointer in tag 50740 by seeking the shared stream to that
			/// offset. For model HF it takes the first three values from the LSB.ISB parser. For
			/// other models it parses the private IFD and puts it in place of the pointer leaf.
			/// </summary>
			private void ReadDngPrivateData(ImGearMetadataTree tree, VDB stream)
			{
				ImGearMetadataLeaf leaf = CameraRawFormatBase.JY(tree, 50740);
				if (leaf != null)
				{
					int offset = CBB.G((byte[])leaf.Data, 0, (ABB)0);
					stream.OB((long)offset, (RDB)0);
					if (this.TE.C == CameraRawFormatBase.CameraModelCode.HF)
					{
						LSB.ISB parser = new LSB.ISB();
						parser.RN(stream, stream.GB);
						if (parser.PE != null)
						{
							this.PE = new double[3];
							// Copies exactly three values, so parser.PE must hold at least three
							// or Array.Copy throws.
							Array.Copy(parser.PE, 0, this.PE, 0, 3);
						}
					}
					else
					{
						ImGearMetadataTree privateTree = this.ReadPrivateMetadata(stream);
						if (privateTree != null && privateTree.Children.Count > 0)
						{
							// Retagging keeps the parsed subtree under the pointer's tag number,
							// so it can be found where the raw leaf used to be.
							privateTree.Tag = 50740;
							tree.Children.Remove(leaf);
							tree.Children.Add(privateTree.Clone());
							leaf = CameraRawFormatBase.JY(privateTree, 29264);
							if (leaf != null && leaf.Data is Array)
							{
								Array values = (Array)leaf.Data;
								if (values.GetValue(0) is short)
								{
									byte[] bytes = RAB.A(values.Length << 1, (short[])values, 0, stream.BC);
									VDB buffer = VDB.YB(bytes, 0, bytes.Length, (TDB)1);
									buffer.BC = stream.BC;
									LSB.ISB parser2 = new LSB.ISB();
									parser2.RN(stream, stream.GB);
									if (parser2.PE != null)
									{
										this.PE = new double[3];
										Array.Copy(parser2.PE, 0, this.PE, 0, 3);
									}
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Only models GF and EF set RE; for others it is left as is. GF starts the rectangle
			/// at column 9, EF at 0, and both end at (IE, DE). RP fills DE before calling this.
			/// </summary>
			public void KM()
			{
				if (this.TE.C == CameraRawFormatBase.CameraModelCode.GF)
				{
					this.RE = new ImGearRectangle(new ImGearPoint(9, 0), new ImGearPoint(this.IE, this.DE));
					return;
				}
				if (this.TE.C == CameraRawFormatBase.CameraModelCode.EF)
				{
					this.RE = new ImGearRectangle(new ImGearPoint(0, 0), new ImGearPoint(this.IE, this.DE));
				}
			}

			/// <summary>
			/// Reads root-IFD values into the info object. For models other than EF and GF it also
			/// follows the SubIFD and the private data. Those reads can overwrite the root
			/// dimensions, since ReadSubIfd runs after them.
			/// </summary>
			public void GO(ImGearMetadataTree tree, VDB stream)
			{
				CameraRawFormatBase.NY(this, tree);
				ImGearMetadataLeaf leaf = tree.Children.L(SonyRawFormat.OrientationTag);
				if (leaf != null)
				{
					this.XE = (ImGearOrientationModes)SCC.WEB(leaf.Data);
				}
				leaf = CameraRawFormatBase.JY(tree, 256);
				if (leaf != null)
				{
					this.GE = SCC.WEB(leaf.Data);
				}
				leaf = CameraRawFormatBase.JY(tree, 257);
				if (leaf != null)
				{
					this.FE = SCC.WEB(leaf.Data);
				}
				if (this.TE.C != CameraRawFormatBase.CameraModelCode.EF && this.TE.C != CameraRawFormatBase.CameraModelCode.GF)
				{
					ImGearMetadataNode node = tree.Children.LookUp(330);
					// SUB_IFDS may come back as a parsed subtree or as a plain leaf. A leaf's
					// value is stored in LE directly.
					if (node != null && node is ImGearMetadataTree)
					{
						this.ReadSubIfd(node as ImGearMetadataTree);
					}
					else if (node != null && node is ImGearMetadataLeaf)
					{
						ImGearMetadataLeaf offsetLeaf = (ImGearMetadataLeaf)node;
						this.LE = SCC.WEB(offsetLeaf.Data);
					}
					this.ReadDngPrivateData(tree, stream);
				}
				// OE joins two BUB strings and the model's A value.
				this.OE = BUB.B(8197) + BUB.B(4156) + this.TE.A;
			}

			/// <summary>
			/// Sets dimension pairs FE/DE and GE/EE together, then KE, JE and LE from tags 277, 258
			/// and 273. The 28688 levels go into NH.
			/// </summary>
			private void ReadSubIfd(ImGearMetadataTree tree)
			{
				ImGearMetadataLeaf leaf = CameraRawFormatBase.JY(tree, 257);
				if (leaf != null)
				{
					this.FE = (this.DE = SCC.WEB(leaf.Data));
				}
				leaf = CameraRawFormatBase.JY(tree, 256);
				if (leaf != null)
				{
					this.GE = (this.EE = SCC.WEB(leaf.Data));
				}
				leaf = CameraRawFormatBase.JY(tree, 277);
				if (leaf != null)
				{
					this.KE = SCC.WEB(leaf.Data);
				}
				leaf = CameraRawFormatBase.JY(tree, 258);
				if (leaf != null)
				{
					this.JE = SCC.WEB(leaf.Data);
				}
				leaf = CameraRawFormatBase.JY(tree, 273);
				if (leaf != null)
				{
					this.LE = SCC.WEB(leaf.Data);
				}
				leaf = CameraRawFormatBase.JY(tree, 28688);
				if (leaf != null)
				{
					int[] values = SCC.FMB(leaf.Data, null);
					// NH[0] stays 0. At most five values are read into NH[1..5], each shifted
					// right by two and masked to 12 bits (8192 gives 2048). NH[5] is then forced
					// to 4095 in every case.
					this.NH = new short[6];
					int count = (values == null) ? 0 : Math.Min(values.Length, this.NH.Length - 1);
					for (int i = 0; i < count; i++)
					{
						this.NH[i + 1] = (short)(values[i] >> 2 & 4095);
					}
					this.NH[5] = 4095;
				}
			}

			/// <summary>
			/// Builds the metadata tree in B in a fixed order: FM(false), then the caller's tree,
			/// then ZL's tree if there is one. ZL may change QE through the ref.
			/// </summary>
			public void MM(ImGearMetadataTree tree)
			{
				this.B = new ImGearMetadataTree(SonyRawFormat.IfdMetadataFormat, 1300);
				this.B.Children.Add(this.FM(false));
				this.B.Children.Add(tree);
				ImGearMetadataTree extraTree = this.ZL(ref this.QE);
				if (extraTree != null)
				{
					this.B.Children.Add(extraTree);
				}
			}
		}

		/// <summary>
		/// Thumbnail page info; all work goes to the registered TIFF filter's own reader, run on
		/// page 0 without metadata.
		/// </summary>
		internal class SonyThumbnailInfo : JY
		{
			public SCC.TagWriter FF;

			public SCC GF;

			public override ImGearCompressions ZK
			{
				get
				{
					return this.FF.ZK;
				}
			}

			public SonyThumbnailInfo(VDB stream)
			{
				this.GF = (SCC)ImGearFileFormats.Filters.Get(SonyRawFormat.TiffFormat);
				// The cast throws InvalidCastException if the TIFF filter's RP returns anything
				// other than a TagWriter.
				this.FF = (SCC.TagWriter)this.GF.RP(stream, 0, false, this.GF.PP(), new CY(), new ImGearLoadOptions());
			}
		}

		private class RawFilterOptions : CameraRawFormatBase.RawLoadOptions
		{
		}

		public SonyRawFormat()
		{
			this.Initialize();
		}

		private void Initialize()
		{
			this.A = SonyRawFormat.RawFormat;
			this.B = BUB.B(7870);
			this.C = BUB.B(7885);
			this.D = BUB.B(7926);
		}

		/// <summary>
		/// A new array is built on each call, so every detection gets a fresh model table.
		/// </summary>
		private CameraRawFormatBase.CameraModel[] GetCameraModels()
		{
			return new CameraRawFormatBase.CameraModel[]
			{
				new CameraRawFormatBase.CameraModel(BUB.B(7961), "", CameraRawFormatBase.CameraModelCode.HF, 12, CameraRawFormatBase.SensorLayout.B, 0, 0, 2608, 3881, 0, 0, 0, 0, 0, -0.5),
				new CameraRawFormatBase.CameraModel(BUB.B(7980), "", CameraRawFormatBase.CameraModelCode.IF, 12, CameraRawFormatBase.SensorLayout.B, 0, 0, 2608, 3881, 0, 0, 0, 0, 0, 0.0),
				new CameraRawFormatBase.CameraModel(BUB.B(7999), "", CameraRawFormatBase.CameraModelCode.JF, 12, CameraRawFormatBase.SensorLayout.B, 0, 0, 2608, 3881, 0, 0, 0, 0, 0, 0.0),
				new CameraRawFormatBase.CameraModel(BUB.B(8018), "", CameraRawFormatBase.CameraModelCode.KF, 12, CameraRawFormatBase.SensorLayout.B, 0, 0, 2608, 3881, 0, 0, 0, 0, 0, 0.5),
				new CameraRawFormatBase.CameraModel(BUB.B(8037), "", CameraRawFormatBase.CameraModelCode.LF, 12, CameraRawFormatBase.SensorLayout.B, 0, 0, 2608, 3881, 0, 0, 0, 0, 0, 0.0),
				new CameraRawFormatBase.CameraModel(BUB.B(8056), "", CameraRawFormatBase.CameraModelCode.MF, 12, CameraRawFormatBase.SensorLayout.D, 0, 0, 3072, 4600, 0, 0, 0, 0, 0, 0.0),
				new CameraRawFormatBase.CameraModel(BUB.B(8075), "", CameraRawFormatBase.CameraModelCode.NF, 0, CameraRawFormatBase.SensorLayout.D, 0, 0, 0, 0, 0, 0, 256, 0, 16300, 0.35),
				new CameraRawFormatBase.CameraModel(BUB.B(8094), "", CameraRawFormatBase.CameraModelCode.XG, 0, CameraRawFormatBase.SensorLayout.D, 0, 0, 0, 0, 0, 0, 256, 0, 8192, 0.75),
				new CameraRawFormatBase.CameraModel(BUB.B(8113), "", CameraRawFormatBase.CameraModelCode.OF, 0, CameraRawFormatBase.SensorLayout.D, 0, 0, 0, 0, 0, 0, 256, 0, 8192, -0.35),
				new CameraRawFormatBase.CameraModel(BUB.B(8132), "", CameraRawFormatBase.CameraModelCode.PF, 0, CameraRawFormatBase.SensorLayout.D, 0, 0, 0, 0, 0, 0, 256, 0, 8150, 0.35),
				new CameraRawFormatBase.CameraModel(BUB.B(8143), "", CameraRawFormatBase.CameraModelCode.QF, 0, CameraRawFormatBase.SensorLayout.D, 0, 0, 0, 0, 0, 0, 256, 0, 8150, 0.35),
				new CameraRawFormatBase.CameraModel(BUB.B(8154), "", CameraRawFormatBase.CameraModelCode.FF, 16, CameraRawFormatBase.SensorLayout.B, 0, 3925, 2608, 3984, 0, 0, 512, 0, 16383, 0.0),
				new CameraRawFormatBase.CameraModel(BUB.B(8167), "", CameraRawFormatBase.CameraModelCode.EF, 14, CameraRawFormatBase.SensorLayout.G, 2460, 3288, 2460, 3360, 0, 5, 0, 862144, 0, -0.25),
				new CameraRawFormatBase.CameraModel(BUB.B(8184), "", CameraRawFormatBase.CameraModelCode.GF, 14, CameraRawFormatBase.SensorLayout.D, 0, 3109, 0, 0, 0, 59, 0, 787392, 0, -0.5)
			};
		}

		/// <summary>
		/// Returns a model entry only when the file's tags match what that model group expects.
		/// Otherwise it returns the table's default entry B, and IsSupported treats that result as
		/// unsupported only when its code is CF.
		/// </summary>
		private CameraRawFormatBase.CameraModel DetectCameraModel(ImGearMetadataTree tree)
		{
			CameraRawFormatBase.CameraModel result = CameraRawFormatBase.CameraModelTable.B;
			string make = "";
			string model = "";
			int height = 0;
			int width = 0;
			int byteCount = 0;
			int photometric = 0;
			int[] bitsPerSample = null;
			int samplesPerPixel = 0;
			ImGearMetadataTree childTree = null;
			CameraRawFormatBase.CameraModelTable models = new CameraRawFormatBase.CameraModelTable(this.GetCameraModels());
			ImGearMetadataLeaf leaf = CameraRawFormatBase.JY(tree, 257);
			if (leaf != null)
			{
				height = SCC.WEB(leaf.Data);
			}
			leaf = CameraRawFormatBase.JY(tree, 256);
			if (leaf != null)
			{
				width = SCC.WEB(leaf.Data);
			}
			leaf = CameraRawFormatBase.JY(tree, 279);
			if (leaf != null)
			{
				byteCount = SCC.WEB(leaf.Data);
			}
			leaf = CameraRawFormatBase.JY(tree, 271);
			if (leaf != null)
			{
				if (leaf.Data is string)
				{
					make = (string)leaf.Data;
				}
			}
			leaf = CameraRawFormatBase.JY(tree, 272);
			if (leaf != null && leaf.Data is string)
			{
				model = (string)leaf.Data;
			}
			leaf = CameraRawFormatBase.JY(tree, 262);
			if (leaf != null)
			{
				photometric = SCC.WEB(leaf.Data);
			}
			leaf = CameraRawFormatBase.JY(tree, 258);
			if (leaf != null && leaf.Data is Array)
			{
				bitsPerSample = SCC.FMB(leaf.Data, null);
			}
			leaf = CameraRawFormatBase.JY(tree, 277);
			if (leaf != null)
			{
				samplesPerPixel = SCC.WEB(leaf.Data);
			}
			CameraRawFormatBase.CameraModel cameraModel = models.C(model);
			childTree = CameraRawFormatBase.KY(tree);
			// For these five models the SubIFD's values take the place of the root values.
			// byteCount is still taken from the root.
			if (cameraModel.C == CameraRawFormatBase.CameraModelCode.XG || cameraModel.C == CameraRawFormatBase.CameraModelCode.NF || cameraModel.C == CameraRawFormatBase.CameraModelCode.OF || cameraModel.C == CameraRawFormatBase.CameraModelCode.PF || cameraModel.C == CameraRawFormatBase.CameraModelCode.QF)
			{
				ImGearMetadataNode node = tree.Children.LookUp(SonyRawFormat.SubIfdsTag);
				if (node is ImGearMetadataTree)
				{
					ImGearMetadataTree subIfd = node as ImGearMetadataTree;
					leaf = CameraRawFormatBase.JY(subIfd, 257);
					if (leaf != null)
					{
						height = SCC.WEB(leaf.Data);
					}
					leaf = CameraRawFormatBase.JY(subIfd, 256);
					if (leaf != null)
					{
						width = SCC.WEB(leaf.Data);
					}
					leaf = CameraRawFormatBase.JY(subIfd, 262);
					if (leaf != null)
					{
						photometric = SCC.WEB(leaf.Data);
					}
					leaf = CameraRawFormatBase.JY(subIfd, 277);
					if (leaf != null)
					{
						samplesPerPixel = SCC.WEB(leaf.Data);
					}
				}
			}
			if (cameraModel.C != CameraRawFormatBase.CameraModelCode.CF)
			{
				if (cameraModel.C == CameraRawFormatBase.CameraModelCode.EF || cameraModel.C == CameraRawFormatBase.CameraModelCode.GF)
				{
					// Shifting binds looser than multiplying, so this asks for byteCount equal to
					// twice the pixel count: 2000 x 3000 needs 12,000,000. The IndexOf == 0 tests
					// mean make must start with the BUB string.
					if (make.IndexOf(BUB.B(8197)) == 0 && photometric == 2 && bitsPerSample != null && bitsPerSample.Length == 3 && bitsPerSample[0] == 14 && samplesPerPixel == 3 && childTree != null && byteCount == height * width << 1)
					{
						return cameraModel;
					}
				}
				else
				{
					if (cameraModel.C == CameraRawFormatBase.CameraModelCode.FF && make.IndexOf(BUB.B(8197)) == 0 && photometric == 0 && samplesPerPixel == 0 && childTree != null)
					{
						return cameraModel;
					}
					if (cameraModel.C == CameraRawFormatBase.CameraModelCode.HF || cameraModel.C == CameraRawFormatBase.CameraModelCode.IF || cameraModel.C == CameraRawFormatBase.CameraModelCode.JF || cameraModel.C == CameraRawFormatBase.CameraModelCode.KF || cameraModel.C == CameraRawFormatBase.CameraModelCode.LF || cameraModel.C == CameraRawFormatBase.CameraModelCode.MF)
					{
						if (make.IndexOf(BUB.B(8197)) == 0 && photometric == 0 && samplesPerPixel == 0)
						{
							return cameraModel;
						}
					}
					else if ((cameraModel.C == CameraRawFormatBase.CameraModelCode.XG || cameraModel.C == CameraRawFormatBase.CameraModelCode.NF || cameraModel.C == CameraRawFormatBase.CameraModelCode.OF || cameraModel.C == CameraRawFormatBase.CameraModelCode.PF || cameraModel.C == CameraRawFormatBase.CameraModelCode.QF) && make.IndexOf(BUB.B(8197)) == 0 && photometric == -32733 && samplesPerPixel == 1 && height != 0 && width != 0)
					{
						return cameraModel;
					}
					// Any model that fails its group's test falls back to the default entry.
					result = CameraRawFormatBase.CameraModelTable.B;
				}
			}
			return result;
		}

		/// <summary>
		/// Needs options to be a RawLoadOptions. Another type throws InvalidCastException at the
		/// cast, and null throws when its fields are read.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options, CY context, ImGearLoadOptions loadOptions)
		{
			ImGearMetadataTree tree = null;
			if (context != null && context.A != null)
			{
				tree = (ImGearMetadataTree)context.A.Child;
			}
			if (tree == null)
			{
				tree = ((SCC)ImGearFileFormats.Filters.Get(SonyRawFormat.TiffFormat)).KMB(stream, 0L);
			}
			if (tree == null)
			{
				// Throws when there is no tag tree, so nothing below has to check for null.
				ImGearException.ThrowError(SonyRawFormat.InvalidFormatError, BUB.B(2317));
			}
			SonyRawFormat.SonyImageInfo info = new SonyRawFormat.SonyImageInfo();
			info.TE = this.DetectCameraModel(tree);
			info.GO(tree, stream);
			if (info.TE.C == CameraRawFormatBase.CameraModelCode.HF || info.TE.C == CameraRawFormatBase.CameraModelCode.IF || info.TE.C == CameraRawFormatBase.CameraModelCode.JF || info.TE.C == CameraRawFormatBase.CameraModelCode.KF || info.TE.C == CameraRawFormatBase.CameraModelCode.LF || info.TE.C == CameraRawFormatBase.CameraModelCode.MF)
			{
				// For these models the dimensions read in GO are cleared before CM runs.
				info.FE = (info.GE = 0);
			}
			info.CM();
			if (info.TE.C == CameraRawFormatBase.CameraModelCode.XG || info.TE.C == CameraRawFormatBase.CameraModelCode.NF || info.TE.C == CameraRawFormatBase.CameraModelCode.OF || info.TE.C == CameraRawFormatBase.CameraModelCode.PF || info.TE.C == CameraRawFormatBase.CameraModelCode.QF)
			{
				// Works out bits per pixel from the bytes after LE. For example, 9,000,000 bytes
				// over 3000 x 2000 pixels gives 72,000,000 / 3000 / 2000 = 12. GE or FE of zero
				// would throw DivideByZeroException.
				info.JE = (int)(stream.JB - info.LE) * 8 / info.GE / info.FE;
				if (info.JE != 8)
				{
					info.SE >>= 1;
					info.QE[0] >>= 1;
				}
			}
			// The DE and EE pairs fall back to FE and GE when no SubIFD set them; KM then reads
			// DE.
			if (info.DE == 0)
			{
				info.DE = info.FE;
			}
			if (info.EE == 0)
			{
				info.EE = info.GE;
			}
			info.KM();
			if (loadMetadata)
			{
				// A clone is passed, so MM does not change the tree that may belong to the load
				// context.
				info.MM((ImGearMetadataTree)tree.Clone());
			}
			CameraRawFormatBase.RawLoadOptions filterOptions = (CameraRawFormatBase.RawLoadOptions)options;
			info.UE = filterOptions.J;
			info.VE = filterOptions.K;
			info.WE = filterOptions.L;
			return info;
		}

		/// <summary>
		/// For the five SubIFD-driven models the base decoder runs with JE set to 12. The computed
		/// depth is put back afterwards, so the info object keeps it.
		/// </summary>
		public override ImGearRasterPage UP(IY pageInfo)
		{
			SonyRawFormat.SonyImageInfo info = (SonyRawFormat.SonyImageInfo)pageInfo;
			int bitDepth = info.JE;
			if (info.TE.C == CameraRawFormatBase.CameraModelCode.XG || info.TE.C == CameraRawFormatBase.CameraModelCode.NF || info.TE.C == CameraRawFormatBase.CameraModelCode.OF || info.TE.C == CameraRawFormatBase.CameraModelCode.PF || info.TE.C == CameraRawFormatBase.CameraModelCode.QF)
			{
				info.JE = 12;
			}
			ImGearRasterPage page = base.UP(info);
			info.JE = bitDepth;
			((ImGearPage)page).Orientation = new ImGearOrientation((pageInfo as SonyRawFormat.SonyImageInfo).XE);
			return page;
		}

		private bool IsSupported(ImGearMetadataTree tree)
		{
			return this.DetectCameraModel(tree).C != CameraRawFormatBase.CameraModelCode.CF;
		}

		/// <summary>
		/// Reuses a TIFF tree already in the context. Otherwise DngFormat.MY parses one and may
		/// update the context through the ref.
		/// </summary>
		public override bool JP(VDB stream, ref CY context)
		{
			if (context.A != null && ((ImGearMetadataNode)context.A).Format == SonyRawFormat.TiffMetadataFormat)
			{
				return this.IsSupported((ImGearMetadataTree)context.A.Child);
			}
			ImGearMetadataTree tree = DngFormat.MY(stream, ref context);
			return tree != null && this.IsSupported(tree);
		}

		public override JY ZP(VDB stream, int pageIndex, bool loadMetadata, BY options)
		{
			return new SonyRawFormat.SonyThumbnailInfo(stream);
		}

		public override ImGearRasterPage BQ(JY pageInfo)
		{
			SonyRawFormat.SonyThumbnailInfo info = (SonyRawFormat.SonyThumbnailInfo)pageInfo;
			return info.GF.UP(info.FF);
		}

		public override void AQ(ImGearRasterPage page, VDB stream, JY pageInfo)
		{
			SonyRawFormat.SonyThumbnailInfo info = (SonyRawFormat.SonyThumbnailInfo)pageInfo;
			info.GF.TP(page, stream, info.FF);
		}

		public override BY PP()
		{
			return (CameraRawFormatBase.RawLoadOptions)base.PP();
		}

		/// <summary>
		/// Returns 1 whatever the stream or options.
		/// </summary>
		public override int WO(VDB stream, BY options)
		{
			return 1;
		}

		public override void TP(ImGearRasterPage page, VDB stream, IY pageInfo)
		{
			base.TP(page, stream, pageInfo);
		}

		/// <summary>
		/// Always returns null, without reading any argument.
		/// </summary>
		public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool flag)
		{
			return null;
		}

		public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
		{
		}
	}
}
