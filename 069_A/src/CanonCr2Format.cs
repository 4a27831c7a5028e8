/*
 * Reads CR2 raw camera files that are laid out as TIFF. Detection (JP) and loading (RP) both read
 * IFD0 through the registered TIFF filter, and FindCameraModel matches its Make and Model tags
 * against a fixed table of camera models. RP then fills a Cr2ImageInfo: LM pulls orientation,
 * white-balance data and the raw data offset from the maker note and sub-IFDs, and NM reads the
 * JPEG header found at that offset. Models with codes B, C and YI are decoded by the TIFF filter;
 * all other models go through the JPEG path. Thumbnails use the same split, and they take the
 * other models' preview from an embedded JPEG.
 */
using A;
using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal class CanonCr2Format : CameraRawFormatBase
	{
		public CanonCr2Format()
		{
			InitializeFormatInfo();
		}

		private void InitializeFormatInfo()
		{
			A = (ImGearFormats)51;
			B = BUB.B(396);
			C = BUB.B(403);
			D = BUB.B(454);
		}

		/// <summary>
		/// Builds the table again on every call, and FindCameraModel calls it each time it runs.
		/// The only entries with SensorLayout.B are the ones with codes C, B and YI, which are the
		/// codes that the loading and thumbnail code sends to the TIFF filter.
		/// </summary>
		private CameraModel[] GetCameraModels()
		{
			CameraModel[] result = new CameraModel[]
			{
				new CameraModel(BUB.B(465), "", CameraModelCode.TB, (ushort)12, SensorLayout.D, (ushort)2602, (ushort)3906, (ushort)2622, (ushort)3948, (ushort)18, (ushort)42, 0, 0, 0, 0.25),
				new CameraModel(BUB.B(508), "", CameraModelCode.TB, (ushort)12, SensorLayout.D, (ushort)2602, (ushort)3906, (ushort)2622, (ushort)3948, (ushort)18, (ushort)42, 0, 0, 0, 0.25),
				new CameraModel(BUB.B(541), "", CameraModelCode.TB, (ushort)12, SensorLayout.D, (ushort)2602, (ushort)3906, (ushort)2622, (ushort)3948, (ushort)18, (ushort)42, 0, 0, 0, 0.25),
				new CameraModel(BUB.B(578), "", CameraModelCode.SB, (ushort)12, SensorLayout.D, (ushort)2314, (ushort)3474, (ushort)2328, (ushort)3516, (ushort)14, (ushort)42, 0, 0, 0, 0.25),
				new CameraModel(BUB.B(615), "", CameraModelCode.SB, (ushort)12, SensorLayout.D, (ushort)2314, (ushort)3474, (ushort)2328, (ushort)3516, (ushort)14, (ushort)42, 0, 0, 0, 0.25),
				new CameraModel(BUB.B(656), "", CameraModelCode.P, (ushort)12, SensorLayout.D, (ushort)2314, (ushort)3474, (ushort)2328, (ushort)3516, (ushort)14, (ushort)42, 0, 0, 0, 0.25),
				new CameraModel(BUB.B(689), "", CameraModelCode.L, (ushort)12, SensorLayout.D, (ushort)3753, (ushort)5634, (ushort)3804, (ushort)5792, (ushort)51, (ushort)14, 0, 0, 15600, 0.65),
				new CameraModel(BUB.B(718), "", CameraModelCode.M, (ushort)14, SensorLayout.D, (ushort)3177, (ushort)4770, (ushort)3228, (ushort)4832, (ushort)51, (ushort)62, 0, 0, 15500, 1.4),
				new CameraModel(BUB.B(733), "", CameraModelCode.N, (ushort)14, SensorLayout.D, (ushort)3465, (ushort)5202, (ushort)3516, (ushort)5344, (ushort)51, (ushort)142, 0, 0, 15500, 1.4),
				new CameraModel(BUB.B(750), "", CameraModelCode.J, (ushort)12, SensorLayout.D, (ushort)2920, (ushort)4386, (ushort)2954, (ushort)4476, (ushort)34, (ushort)90, 0, 0, 3700, 0.25),
				new CameraModel(BUB.B(763), "", CameraModelCode.K, (ushort)14, SensorLayout.D, (ushort)3465, (ushort)5202, (ushort)3516, (ushort)5360, (ushort)51, (ushort)158, 0, 0, 15760, 0.0),
				new CameraModel(BUB.B(763), "", CameraModelCode.K, (ushort)14, SensorLayout.D, (ushort)3465, (ushort)5202, (ushort)3516, (ushort)5360, (ushort)51, (ushort)158, 0, 0, 15760, 0.0),
				new CameraModel(BUB.B(776), "", CameraModelCode.SF, (ushort)16, SensorLayout.D, (ushort)2600, (ushort)3908, (ushort)2622, (ushort)3984, (ushort)20, (ushort)76, 0, 0, 15100, 1.35),
				new CameraModel(BUB.B(807), "", CameraModelCode.G, (ushort)14, SensorLayout.D, (ushort)3273, (ushort)4916, (ushort)3318, (ushort)5120, (ushort)45, (ushort)142, 0, 0, 15100, 0.0),
				new CameraModel(BUB.B(836), "", CameraModelCode.TF, (ushort)16, SensorLayout.D, (ushort)3752, (ushort)5640, (ushort)3774, (ushort)5712, (ushort)20, (ushort)62, 0, 0, 15100, 0.35),
				new CameraModel(BUB.B(869), "", CameraModelCode.H, (ushort)12, SensorLayout.D, (ushort)3336, (ushort)5010, (ushort)3349, (ushort)5108, (ushort)13, (ushort)98, 0, 0, 3700, 0.35),
				new CameraModel(BUB.B(900), "", CameraModelCode.C, (ushort)12, SensorLayout.B, (ushort)2718, (ushort)4082, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, 0, 3500, 0.0),
				new CameraModel(BUB.B(915), "", CameraModelCode.RF, (ushort)12, SensorLayout.D, (ushort)2348, (ushort)3522, (ushort)2360, (ushort)3596, (ushort)12, (ushort)74, 0, 0, 3700, 0.25),
				new CameraModel(BUB.B(948), "", CameraModelCode.F, (ushort)12, SensorLayout.D, (ushort)2348, (ushort)3522, (ushort)2360, (ushort)3596, (ushort)12, (ushort)74, 0, 0, 3700, 0.35),
				new CameraModel(BUB.B(977), "", CameraModelCode.UF, (ushort)12, SensorLayout.D, (ushort)2602, (ushort)3908, (ushort)2622, (ushort)3944, (ushort)18, (ushort)30, 0, 0, 13600, 0.0),
				new CameraModel(BUB.B(992), "", CameraModelCode.O, (ushort)12, SensorLayout.D, (ushort)2348, (ushort)3522, (ushort)2360, (ushort)3596, (ushort)12, (ushort)74, 0, 0, 0, 0.0),
				new CameraModel(BUB.B(1007), "", CameraModelCode.I, (ushort)12, SensorLayout.D, (ushort)2348, (ushort)3522, (ushort)2360, (ushort)3596, (ushort)12, (ushort)74, 0, 0, 0, 0.25),
				new CameraModel(BUB.B(1022), "", CameraModelCode.I, (ushort)12, SensorLayout.D, (ushort)2348, (ushort)3522, (ushort)2360, (ushort)3596, (ushort)12, (ushort)74, 0, 0, 0, 0.25),
				new CameraModel(BUB.B(1039), "", CameraModelCode.VF, (ushort)12, SensorLayout.D, (ushort)3024, (ushort)4032, (ushort)3048, (ushort)4104, (ushort)12, (ushort)48, 0, 0, 0, -0.6),
				new CameraModel(BUB.B(1064), "", CameraModelCode.D, (ushort)14, SensorLayout.D, (ushort)3482, (ushort)5218, (ushort)3584, (ushort)5344, (ushort)100, (ushort)126, 0, 0, 15438, 0.01),
				new CameraModel(BUB.B(1081), "", CameraModelCode.B, (ushort)12, SensorLayout.B, (ushort)1662, (ushort)2496, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, 0, 3500, 0.25),
				new CameraModel(BUB.B(1094), "", CameraModelCode.VI, (ushort)14, SensorLayout.D, (ushort)2856, (ushort)4290, (ushort)2876, (ushort)4312, (ushort)18, (ushort)22, 0, 0, 16000, 1.0),
				new CameraModel(BUB.B(1111), "", CameraModelCode.VI, (ushort)14, SensorLayout.D, (ushort)2856, (ushort)4290, (ushort)2876, (ushort)4312, (ushort)18, (ushort)22, 0, 0, 16000, 0.0),
				new CameraModel(BUB.B(1154), "", CameraModelCode.VI, (ushort)14, SensorLayout.D, (ushort)2856, (ushort)4290, (ushort)2876, (ushort)4312, (ushort)18, (ushort)22, 0, 0, 16000, 0.0),
				new CameraModel(BUB.B(1193), "", CameraModelCode.WI, (ushort)14, SensorLayout.D, (ushort)3178, (ushort)4770, (ushort)3204, (ushort)4832, (ushort)26, (ushort)62, 0, 0, 13200, 0.15),
				new CameraModel(BUB.B(1210), "", CameraModelCode.WI, (ushort)14, SensorLayout.D, (ushort)3178, (ushort)4770, (ushort)3204, (ushort)4832, (ushort)26, (ushort)62, 0, 0, 13200, 0.15),
				new CameraModel(BUB.B(1237), "", CameraModelCode.WI, (ushort)14, SensorLayout.D, (ushort)3178, (ushort)4770, (ushort)3204, (ushort)4832, (ushort)26, (ushort)62, 0, 0, 13200, 0.15),
				new CameraModel(BUB.B(1276), "", CameraModelCode.XI, (ushort)12, SensorLayout.D, (ushort)2602, (ushort)3906, (ushort)2622, (ushort)3948, (ushort)18, (ushort)42, 0, 0, 3600, 0.25),
				new CameraModel(BUB.B(1295), "", CameraModelCode.XI, (ushort)12, SensorLayout.D, (ushort)2602, (ushort)3906, (ushort)2622, (ushort)3948, (ushort)18, (ushort)42, 0, 0, 3600, 0.25),
				new CameraModel(BUB.B(1336), "", CameraModelCode.XI, (ushort)12, SensorLayout.D, (ushort)2602, (ushort)3906, (ushort)2622, (ushort)3948, (ushort)18, (ushort)42, 0, 0, 3600, 0.25),
				new CameraModel(BUB.B(1373), "", CameraModelCode.YI, (ushort)12, SensorLayout.B, (ushort)1160, (ushort)1736, (ushort)1160, (ushort)1736, (ushort)0, (ushort)0, 0, 0, 0, 0.5),
				new CameraModel(BUB.B(1394), "", CameraModelCode.ZI, (ushort)14, SensorLayout.D, (ushort)3752, (ushort)5640, (ushort)3774, (ushort)5712, (ushort)20, (ushort)62, 0, 0, 15100, 0.35),
				new CameraModel(BUB.B(1411), "", CameraModelCode.AJ, (ushort)12, SensorLayout.D, (ushort)2602, (ushort)3906, (ushort)2622, (ushort)3948, (ushort)18, (ushort)42, 0, 0, 3650, 0.25),
				new CameraModel(BUB.B(1428), "", CameraModelCode.BJ, (ushort)12, SensorLayout.E, (ushort)3326, (ushort)4432, (ushort)3348, (ushort)4480, (ushort)10, (ushort)12, 0, 0, 0, -0.6),
				new CameraModel(BUB.B(1455), "", CameraModelCode.CJ, (ushort)12, SensorLayout.D, (ushort)2760, (ushort)3684, (ushort)2784, (ushort)3744, (ushort)16, (ushort)8, 0, 0, 0, 0.0),
				new CameraModel(BUB.B(1482), "", CameraModelCode.DJ, (ushort)12, SensorLayout.D, (ushort)2760, (ushort)3684, (ushort)2784, (ushort)3744, (ushort)16, (ushort)8, 0, 0, 0, 0.0),
				new CameraModel(BUB.B(1509), "", CameraModelCode.EJ, (ushort)12, SensorLayout.D, (ushort)2760, (ushort)3960, (ushort)2772, (ushort)4152, (ushort)12, (ushort)192, 0, 0, 0, -0.6)
			};
			return result;
		}

		/// <summary>
		/// Returns CameraModelTable.B whenever the file is rejected, so IsSupportedModel and RP
		/// depend on that value to mean "no match".
		/// </summary>
		private CameraModel FindCameraModel(ImGearMetadataTree tree)
		{
			ImGearMetadataLeaf leaf = null;
			string make = "";
			string model = "";
			int photometric = 0;
			int samplesPerPixel = 0;
			ImGearMetadataTree makerNote = null;
			int imageOffset = 0;
			CameraModelTable models = new CameraModelTable(GetCameraModels());
			// Tags 271 and 272 are TIFF Make and Model. Each is kept only when its data is a
			// string, and stays "" otherwise.
			leaf = JY(tree, 271);
			if (leaf != null)
			{
				if (leaf.Data is string)
				{
					make = (string)leaf.Data;
				}
			}
			leaf = JY(tree, 272);
			if (leaf != null)
			{
				if (leaf.Data is string)
				{
					model = (string)leaf.Data;
				}
			}
			// Tags 262 and 277 are PhotometricInterpretation and SamplesPerPixel. Each stays 0
			// when its tag is absent.
			leaf = JY(tree, 262);
			if (leaf != null)
			{
				photometric = SCC.WEB(leaf.Data);
			}
			leaf = JY(tree, 277);
			if (leaf != null)
			{
				samplesPerPixel = SCC.WEB(leaf.Data);
			}

			// When Model begins with the prefix, the prefix and one more character are cut off.
			// For example, with a 5-character prefix, "PPPPP X" becomes "X". Otherwise Make must
			// begin with the prefix, or the file is rejected.
			if (model.IndexOf(BUB.B(1542)) == 0)
			{
				model = model.Substring(BUB.B(1542).Length + 1, model.Length - BUB.B(1542).Length - 1);
			}
			else if (make.IndexOf(BUB.B(1542)) != 0)
			{
				return CameraModelTable.B;
			}
			
			CameraModel result = models.C(model);
			makerNote = KY(tree);

			if (makerNote != null)
			{
				// Maker-note tag 129 gives an image offset. It stays 0 when there is no maker
				// note.
				leaf = JY(makerNote, 129);
				if (leaf != null)
				{
					imageOffset = SCC.WEB(leaf.Data);
				}
			}
			// A match counts only when Make itself begins with the prefix, even if Model matched.
			if (result.C != 0)
			{
				if (make.IndexOf(BUB.B(1542)) == 0)
				{
					CameraModelCode cameraType = result.C;
					switch (cameraType)
					{
						// B and C need an RGB (photometric 2), 3-sample IFD0 and a positive
						// maker-note offset. YI needs the same IFD0 but an offset of 0. Every
						// other code needs all three values to be 0.
						case CameraModelCode.B:
						case CameraModelCode.C:
							if (photometric == 2 && samplesPerPixel == 3 && imageOffset > 0)
							{
							return result;
							}
							break;
						case CameraModelCode.YI:
							if (photometric == 2 && samplesPerPixel == 3 && imageOffset == 0)
							{
							return result;
							}
							break;
						default:
							if (photometric == 0 && samplesPerPixel == 0 && imageOffset == 0)
							{
							return result;
							}
							break;
					}
					return CameraModelTable.B;
				}
			}

			return CameraModelTable.B;
		}

		/// <summary>
		/// Seeks to offset 0, reads the TIFF header and the first IFD offset, and reads that IFD.
		/// The loop then follows ifd.I while it is positive and adds a clone of each IFD it
		/// reaches. As a result, the IFD at the first offset is read but never added to the tree.
		/// </summary>
		internal static void AZ(VDB stream, ref ImGearMetadataTree tree)
		{
			stream.OB(0L, (RDB)0);
			SCC tiffFilter = (SCC)(object)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
			new SCC.FCC(0).O(stream);
			long firstIfdOffset = stream.FC();
			stream.OB(firstIfdOffset, (RDB)0);
			SCC.JCC ifd = new SCC.JCC(0, ImGearMetadataFormats.TIF);
			ifd.M(stream);
			while (ifd.I > 0U)
			{
				stream.OB(ifd.I, (RDB)0);
				ifd.M(stream);
				ImGearMetadataTree node = ifd.S(stream);
				tree.Children.Add(((ImGearMetadataNode)node).Clone());
			}
		}

        /// <summary>
        /// Reuses the metadata that JP cached in detection.A when it is there. Otherwise it reads
        /// IFD0 again through the TIFF filter. It throws INVALID_HEADER_FOR_FORMAT when neither
        /// source yields a non-empty tree.
        /// </summary>
        public override IY RP(VDB stream, int pageIndex, bool readMetadata, BY settings, CY detection, ImGearLoadOptions loadOptions)
		{
			ImGearMetadataTree metadata = null;
			if (detection.A != null)
			{
				metadata = (ImGearMetadataTree)((ImGearMetadataHead)detection.A).Child;
			}
			if (metadata == null)
			{
				stream.OB(0L, (RDB)0);
				SCC tiffFilter = (SCC)(object)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
				SCC.TagWriter tiffInfo = (SCC.TagWriter)(object)tiffFilter.RP(stream, 0, true, tiffFilter.PP(), new CY(), loadOptions);
				if (tiffInfo.AL != null)
				{
					if (tiffInfo.AL.Children.Count > 0)
					{
						metadata = (ImGearMetadataTree)(object)((ImGearMetadataNode)tiffInfo.AL).Clone();
					}
				}

			}
			if (metadata == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, BUB.B(1553));
			}
			Cr2ImageInfo info = new Cr2ImageInfo();
			// The model must be set before LM, because every branch in LM and KM tests TE.C.
			info.TE = FindCameraModel(metadata);

            // When LE is zero at this point, AZ adds the file's further IFDs to the tree before LM
            // reads sub-IFD entries from it.
            if (info.LE == 0)
            {

                AZ(stream, ref metadata);

            }			
			// The order is LM (metadata), then CM, then KM (crop rectangle).
			info.LM(metadata);
			info.CM();
			info.KM();
			if (readMetadata)
			{
				// The metadata is given to MM as a clone, so the tree built here is not shared
				// with the image info's metadata.
				info.MM((ImGearMetadataTree)(object)((ImGearMetadataNode)metadata).Clone());
			}
			// Throws InvalidCastException if settings is not a RawLoadOptions.
			RawLoadOptions options = (RawLoadOptions)(object)settings;
			info.UE = options.J;
			info.VE = options.K;
			info.WE = options.L;
			// Runs last. It reads the JPEG header at LE, which LM has set by this point.
			info.NM(stream);
			return info;
		}

		/// <summary>
		/// Applies the orientation that ReadCommonInfo read from the TIFF tag, or TOP_LEFT when
		/// that tag was missing or held an unknown value.
		/// </summary>
		public override ImGearRasterPage UP(IY info)
		{
			ImGearRasterPage imGearRasterPage = base.UP(info);
			((ImGearPage)imGearRasterPage).Orientation = (IImGearOrientation)new ImGearOrientation((info as Cr2ImageInfo).XE);
			return imGearRasterPage;
		}


		private bool IsSupportedModel(ImGearMetadataTree tree)
		{
			return FindCameraModel(tree).C != 0;
		}


		/// <summary>
		/// A first call stores a TIFF metadata head in detection.A. On a later call, that cached
		/// tree is checked directly without reading the stream again.
		/// </summary>
		public override bool JP(VDB stream, ref CY detection)
		{
			if (detection.A != null)
			{
				if (((ImGearMetadataNode)detection.A).Format == ImGearMetadataFormats.TIF)
				{
					return IsSupportedModel((ImGearMetadataTree)(object)detection.A.Child);
				}
			}
			SCC tiffFilter = (SCC)(object)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
			if (tiffFilter.JP(stream, ref detection))
			{
				SCC.TagWriter tiffInfo = (SCC.TagWriter)(object)tiffFilter.RP(stream, 0, true, tiffFilter.PP(), new CY(), new ImGearLoadOptions());
				if (tiffInfo.AL != null)
				{
					if (tiffInfo.AL.Children.Count > 0)
					{
						// Caches a clone of IFD0 so that RP can skip a second TIFF read.
						ImGearMetadataHead imGearMetadataHead = new ImGearMetadataHead(ImGearMetadataFormats.TIF);
						imGearMetadataHead.Child = ((ImGearMetadataNode)tiffInfo.AL).Clone();
						detection.A = imGearMetadataHead;
                        CameraRawFormatBase.LY(stream, detection, 0L);
						return IsSupportedModel(tiffInfo.AL);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Building the thumbnail info runs a full RP on the stream. That includes detection of the
		/// camera model.
		/// </summary>
		public override JY ZP(VDB stream, int pageIndex, bool readMetadata, BY settings)
		{
			return (JY)new Cr2ThumbnailInfo(stream);
		}

		/// <summary>
		/// B, C and YI get their page from the TIFF filter's parsed info. All other codes get it
		/// from the embedded JPEG frame found by ReadEmbeddedImage.
		/// </summary>
		public override ImGearRasterPage BQ(JY loadInfo)
		{
			Cr2ThumbnailInfo hPB = (Cr2ThumbnailInfo)loadInfo;
			if (((hPB.HF == CameraModelCode.B) || ((hPB.HF == CameraModelCode.C) || (hPB.HF == CameraModelCode.YI))))
			{
				return hPB.GF.UP(hPB.FF);
			}
			return hPB.IF.UP(hPB.JF);
		}

		public override void AQ(ImGearRasterPage page, VDB stream, JY loadInfo)
		{
			Cr2ThumbnailInfo hPB = (Cr2ThumbnailInfo)loadInfo;
			if (((hPB.HF == CameraModelCode.B) || ((hPB.HF == CameraModelCode.C) || ((hPB.HF == CameraModelCode.YI)))))
			{
				hPB.GF.TP(page, stream, hPB.FF);
				return;
			}
			// KF is the embedded JPEG's start offset, so decoding begins there, using the header
			// that was already read into JF.
			stream.OB(hPB.KF, (RDB)0);
			MBC.AB((LBB)(object)((ImGearPage)page).DIB, stream, ((WZB.JpegFrameReader)(object)hPB.JF).Header);
		}

		/// <summary>
		/// Holds the three values of sub-IFD tag 50752, in tag order.
		/// </summary>
		internal class Cr2SliceLayout
		{
			public int A, B, C;
			public Cr2SliceLayout(int A, int B, int C)
			{
				this.A = A;
				this.B = B;
				this.C = C;
			}
		}

		internal class Cr2ImageInfo : CameraRawImageInfo
		{
			/// <summary>
			/// Stays TOP_LEFT unless the Orientation tag holds a value that is defined in
			/// ImGearOrientationModes.
			/// </summary>
			public ImGearOrientationModes XE = ImGearOrientationModes.TOP_LEFT;

			public Cr2SliceLayout YE = null;

			/// <summary>
			/// Four values taken from the maker-note color data, 15 entries after the start of the
			/// white-balance values.
			/// </summary>
			public int[] ZE = null;

			/// <summary>
			/// True when the JPEG header at LE has three components and component 0 has F equal to
			/// 2. The size fields in NM are set only in that case.
			/// </summary>
			public bool AF;

			public int BF;

			public int CF;

			/// <summary>
			/// Value of maker-note tag 16, kept only when the tag's data is an int.
			/// </summary>
			public uint DF;

			/// <summary>
			/// Short array from sub-IFD tag 291. If it has more than 200 entries, its entry 200
			/// overwrites TE.L.
			/// </summary>
			public short[] EF = null;

			public Cr2ImageInfo()
			{
			}

			private void ReadMakerNote(ImGearMetadataTree tree)
			{
				ImGearMetadataTree makerNote = KY(tree);
				if (makerNote != null)
				{
					ImGearMetadataLeaf leaf = null;
					if (TE.C == CameraModelCode.VF)
					{
						int modelIndex = 0;
						// Tag 4 gives an index only when it is a short array of 27 to 34 entries.
						// It is built from entries 6 and 7.
						leaf = JY(makerNote, 4);
						if (leaf != null && leaf.Data != null)
						{
							if (leaf.Data is short[])
							{
								short[] values = leaf.Data as short[];
								if (values.Length > 26 && values.Length < 35)
								{
									modelIndex = (values[6] << 16) + values[7];
								}
							}
						}
						leaf = JY(makerNote, 41);
						if (leaf != null)
						{
							if (leaf.Data != null && leaf.Data is byte[])
							{
								byte[] buf = leaf.Data as byte[];
								int[] tableIndices = new int[]
								{
									0, 1, 2, 3, 4, 7, 8, 0, 0, 0,
									0, 0, 0, 0, 5, 8, 9, 6
								};
								// Indices outside 0..17 use table 0. For example, index 15 maps to
								// table 8, which gives offset 8 + 32 × 8 = 264 into tag 41's
								// bytes.
								int tableIndex = ((modelIndex >= 0 && modelIndex < 18) ? tableIndices[modelIndex] : 0);
								int offset = 8 + 32 * tableIndex;
								int[] balance = RAB.E(4, buf, offset, 0);
								base.PE = new double[4];
								for (int i = 0; i < 4; i++)
								{
									// The index i ^ (i >> 1) ^ 1 maps 0→1, 1→0, 2→2 and 3→3, so
									// only the first two values swap places.
									base.PE[i ^ (i >> 1) ^ 1] = (double)balance[i];
								}
							}
						}
					}
					// Tags 16 and 129 are read for every model with a maker note, before the color
					// data. An early return later on still leaves them set.
					leaf = JY(makerNote, 16);
					if (leaf != null)
					{
						if (leaf.Data is int)
						{
							DF = SCC.EMB(leaf.Data);
						}
					}
					leaf = JY(makerNote, 129);
					if (leaf != null)
					{
						LE = SCC.WEB(leaf.Data);
					}
					leaf = JY(makerNote, 16385);
					if (leaf != null && leaf.Data is Array)
					{
						// If FMB yields null, the data is read as little-endian 16-bit pairs of a
						// byte array, and an odd trailing byte is dropped. If the data is not a
						// byte array, reading stops.
						int[] colorData = SCC.FMB(leaf.Data, null);
						if (colorData == null)
						{
							byte[] bytes = leaf.Data as byte[];
							if (bytes == null)
							{
								return;
							}
							colorData = new int[bytes.Length / 2];
							for (int j = 0; j < bytes.Length / 2; j++)
							{
								colorData[j] = bytes[j * 2] | (bytes[j * 2 + 1] << 8);
							}
						}
						// The start index depends on the array length: 582→25, 653→34, 2560→71,
						// and any other length→63.
						int index = ((colorData.Length == 582) ? 25 : ((colorData.Length == 653) ? 34 : ((colorData.Length == 2560) ? 71 : 63)));
						// The length must cover four values from index and four more starting 15
						// later. For length 582, those are entries 25–28 and 40–43, so at least 44
						// entries are needed.
						if (colorData.Length < index + 19)
						{
							return;
						}
						base.PE = new double[4];
						for (int k = 0; k < 4; k++)
						{
							// The index k ^ (k >> 1) maps 0→0, 1→1, 2→3 and 3→2, so the last two
							// values swap places.
							base.PE[k ^ (k >> 1)] = (double)colorData[index++];
						}
						base.PE = (double[])(object)RAB.K((Array)base.PE, 3);
						// For SF models, a result whose first three values never decrease is
						// discarded. PE is set to null, and ZE is still filled below.
						if (TE.C == CameraModelCode.SF && base.PE[2] >= base.PE[1] && base.PE[1] >= base.PE[0])
						{
							base.PE = null;
						}
						ZE = new int[4];
						// Skips 11 entries past the four just read, so ZE starts 15 entries after
						// the original index.
						index += 11;
						for (int l = 0; l < 4; l++)
						{
							ZE[l ^ (l >> 1)] = colorData[index++];
						}
					}
				}
			}

			/// <summary>
			/// Sets OE from the prefix, the BUB.B(4156) string and the model's A field.
			/// </summary>
			private void ReadCommonInfo(ImGearMetadataTree tree)
			{
				NY(this, tree);
				base.OE = BUB.B(1542) + BUB.B(4156) + TE.A;
				ImGearMetadataLeaf leaf = tree.Children.L((Enum)ImGearTIFTagIDs.Orientation);
				if (leaf != null)
				{
					int orientation = SCC.WEB(leaf.Data);
					if (Enum.IsDefined(typeof(ImGearOrientationModes), orientation))
					{
						XE = (ImGearOrientationModes)orientation;
					}
				}
			}

			/// <summary>
			/// Returns the child with this tag at zero-based position occurrence among all children
			/// with that tag. For example, occurrence 2 gives the third match. The result is null
			/// when there are fewer matches or occurrence is negative.
			/// </summary>
			internal static ImGearMetadataNode IM(ImGearMetadataTree tree, int tag, int occurrence)
			{
				ImGearMetadataNode result = null;
				for (int i = 0; i < tree.Children.Count && occurrence >= 0; i++)
				{
					if (tree.Children[i].Tag == tag)
					{
						if (occurrence == 0)
						{
							result = tree.Children[i];
							break;
						}
						occurrence--;
					}
				}

				return result;
			}

			private void ReadSubIfdInfo(ImGearMetadataTree tree)
			{
				// Prefers the third tag-20 child when it is a tree, and otherwise falls back to
				// the second tag-330 child.
				ImGearMetadataNode subIfd = IM(tree, 20, 2);
				if (subIfd == null || !(subIfd is ImGearMetadataTree))
				{
					subIfd = IM(tree, 330, 1);
				}
				if (subIfd != null)
				{
					if (subIfd is ImGearMetadataTree)
					{
						ImGearMetadataTree subIfdTree = (ImGearMetadataTree)subIfd;
						// Tag 273 (StripOffsets) replaces any LE value that the maker note had
						// set.
						ImGearMetadataLeaf leaf = JY(subIfdTree, 273);
						if (leaf != null)
						{
							LE = SCC.WEB(leaf.Data);
						}
						leaf = JY(subIfdTree, 50752);
						if (leaf != null)
						{
							int[] values = SCC.FMB(leaf.Data, null);
							if (values != null && values.Length == 3)
							{
								YE = new Cr2SliceLayout(values[0], values[1], values[2]);
							}
						}
						leaf = JY(subIfdTree, 291);
						if (leaf != null && leaf.Data is short[])
						{
							EF = (leaf.Data as short[]);
							if (EF.Length > 200)
							{
								TE.L = (int)EF[200];
							}
						}
					}
				}
			}

			/// <summary>
			/// Sets the crop rectangle from (0, HE) to (IE, DE) for all codes except B, C and YI.
			/// </summary>
			public void KM()
			{
				if (TE.C != CameraModelCode.B && TE.C != CameraModelCode.C && TE.C != CameraModelCode.YI)
				{
					RE = new ImGearRectangle(new ImGearPoint(0, HE), new ImGearPoint(IE, DE));
				}
			}

			/// <summary>
			/// Common info and the maker note come first. B and C then take their balance from the
			/// model table, scaled through RAB.K. Every other code, including YI, reads the
			/// sub-IFD.
			/// </summary>
			public void LM(ImGearMetadataTree tree)
			{
				ReadCommonInfo(tree);
				ReadMakerNote(tree);
				if (TE.C == CameraModelCode.B || TE.C == CameraModelCode.C)
				{
					base.PE = CameraRawImageInfo.BM(TE);
					base.PE = (double[])(object)RAB.K((Array)base.PE, 3);
				}
				else
				{
					ReadSubIfdInfo(tree);
				}
			}

			/// <summary>
			/// Builds the VPG metadata root in a fixed order: the FM(false) node, the TIFF tree,
			/// and then ZL's tree when it is not null.
			/// </summary>
			public void MM(ImGearMetadataTree tiffTree)
			{
				B = new ImGearMetadataTree(ImGearMetadataFormats.VPG, 1300);
				B.Children.Add((ImGearMetadataNode)FM(false));
				B.Children.Add(tiffTree);
				ImGearMetadataTree extraTree = ZL(ref QE);
				if (extraTree != null)
				{
					B.Children.Add((ImGearMetadataNode)extraTree);
				}
			}

			/// <summary>
			/// Saves the stream position and restores it at the end, so callers keep their place in
			/// the stream.
			/// </summary>
			public void NM(VDB stream)
			{
				long position = stream.GB;
				stream.OB(LE, (RDB)0);
				MBC.EBC header = new MBC().V(stream, new MBC.YZB());

				AF = header.A.H.Length == 3 && header.A.H[0].F == 2;
				if (AF)
				{
					int width = header.A.F;
					GE = header.A.F;
					EE = width;
					int height = header.A.E;
					FE = header.A.E;
					DE = height;
					// The stored width is trimmed for two header widths: 3344 becomes 3272 and
					// 3872 becomes 3866. GE keeps the untrimmed width.
					switch (EE)
					{
						case 3344:
							EE -= 72;
							break;
						case 3872:
							EE -= 6;
							break;
					}
					IE = 0;
					HE = 0;
					KE = header.A.H.Length;
					JE = header.A.D;
					BF = header.A.H[0].F;
					CF = header.A.H[0].G;
				}
				stream.GB = position;
			}

			public override ImGearCompressions ZK
			{
				get
				{
					return ImGearCompressions.JPEG;
				}
			}
		}

		internal class Cr2ThumbnailInfo : JY
		{
			public SCC.TagWriter FF;

			public SCC GF;

			public CameraModelCode HF;

			public WZB IF;

			public WZB.JpegFrameReader JF;

			public long KF;

			/// <summary>
			/// Uses a fresh CY, so the model is found by reading the metadata again rather than
			/// from a cached detection.
			/// </summary>
			public Cr2ThumbnailInfo(VDB stream)
			{
				CanonCr2Format rawFormat = new CanonCr2Format();
				stream.OB(0L, (RDB)0);
				Cr2ImageInfo info = (Cr2ImageInfo)(object)((LY)rawFormat).RP(stream, 0, true, rawFormat.PP(), new CY(), new ImGearLoadOptions());
				HF = info.TE.C;
				// B, C and YI are parsed again as a whole TIFF, and BQ and AQ later read their
				// page from that result.
				if (HF == CameraModelCode.B || HF == CameraModelCode.C || HF == CameraModelCode.YI)
				{
					stream.OB(0L, (RDB)0);
					GF = (SCC)(object)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
					FF = (SCC.TagWriter)GF.RP(stream, 0, true, GF.PP(), new CY(), new ImGearLoadOptions());
					return;
				}
				ReadEmbeddedImage(stream);
			}

			/// <summary>
			/// Takes the first tag-20 child of the IFDs added by AZ. Its tag 513 gives the JPEG
			/// start offset KF. IF and JF stay null if either entry is missing.
			/// </summary>
			private void ReadEmbeddedImage(VDB stream)
			{
				ImGearMetadataTree tree = new ImGearMetadataTree(ImGearMetadataFormats.TIF, 1100);
				AZ(stream, ref tree);
				ImGearMetadataNode subIfd = Cr2ImageInfo.IM(tree, 20, 0);
				if (subIfd != null)
				{
					ImGearMetadataLeaf leaf = CameraRawFormatBase.JY((ImGearMetadataTree)(object)subIfd, 513);
					if (leaf != null)
					{
						KF = SCC.WEB(leaf.Data);
						IF = ImGearCommonFormats.B();
						stream.OB(KF, (RDB)0);
						// Only the frame header is read here. Pixel data is decoded later in AQ,
						// after seeking back to KF.
						JF = (WZB.JpegFrameReader)IF.RP(stream, 0, false, ImGearCommonFormats.C());
					}
				}
			}

			public override ImGearCompressions ZK
			{
				get
				{
					return ImGearCompressions.JPEG;
				}
			}
		}
	}
}
