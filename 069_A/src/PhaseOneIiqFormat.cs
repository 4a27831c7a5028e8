/*
 * Reads raw camera images in the IIQ format, either directly from a raw header or from a TIFF
 * container whose metadata holds that header as a byte blob. When JP has to go through the TIFF
 * filter, it stores the parsed TIFF tree in the context, and RP later reuses that tree instead of
 * parsing again. RP parses the header into an IiqImageInfo, matches its model name against the
 * cameraModels table and copies load options onto it. UP and TP then build the page and decode
 * pixels, using RawData when the header supplied it. ZP, BQ and AQ load an embedded TIFF page
 * through the TIFF filter.
 */
using System;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;


namespace A
{
	internal class PhaseOneIiqFormat : CameraRawFormatBase
	{
		private const string ManufacturerName = "Phase One";


		/// <summary>
		/// Table searched by name through CameraModelTable in both ReadHeader overloads. All ten
		/// entries share the same numeric settings and differ only in model code and final double:
		/// eight use -1, one uses 1 and one uses 0.49. The first four names are also the fallback
		/// names ParseHeader picks from FE.
		/// </summary>
		CameraRawFormatBase.CameraModel[] cameraModels = new CameraRawFormatBase.CameraModel[]
		{
			new CameraRawFormatBase.CameraModel( BUB.B(7055),"", CameraRawFormatBase.CameraModelCode.IJ, (int)12, CameraRawFormatBase.SensorLayout.D, (int)0, (int)0, (int)0, (int)0, (int)0, (int)0, (double)0, (double)0, (int)32767, (double)-1 ),
			new CameraRawFormatBase.CameraModel( BUB.B(7064),"", CameraRawFormatBase.CameraModelCode.JJ, (int)12, CameraRawFormatBase.SensorLayout.D, (int)0, (int)0, (int)0, (int)0, (int)0, (int)0, (double)0, (double)0, (int)32767, (double)-1 ),
			new CameraRawFormatBase.CameraModel( BUB.B(7073),"", CameraRawFormatBase.CameraModelCode.KJ, (int)12, CameraRawFormatBase.SensorLayout.D, (int)0, (int)0, (int)0, (int)0, (int)0, (int)0, (double)0, (double)0, (int)32767, (double)-1 ),
			new CameraRawFormatBase.CameraModel( BUB.B(7082),"", CameraRawFormatBase.CameraModelCode.LJ, (int)12, CameraRawFormatBase.SensorLayout.D, (int)0, (int)0, (int)0, (int)0, (int)0, (int)0, (double)0, (double)0, (int)32767, (double)-1 ),
			new CameraRawFormatBase.CameraModel( BUB.B(7103),"", CameraRawFormatBase.CameraModelCode.MJ, (int)12, CameraRawFormatBase.SensorLayout.D, (int)0, (int)0, (int)0, (int)0, (int)0, (int)0, (double)0, (double)0, (int)32767, (double)-1 ),
			new CameraRawFormatBase.CameraModel( BUB.B(7112),"", CameraRawFormatBase.CameraModelCode.NJ, (int)12, CameraRawFormatBase.SensorLayout.D, (int)0, (int)0, (int)0, (int)0, (int)0, (int)0, (double)0, (double)0, (int)32767, (double)-1 ),
			new CameraRawFormatBase.CameraModel( BUB.B(7121),"", CameraRawFormatBase.CameraModelCode.OJ, (int)12, CameraRawFormatBase.SensorLayout.D, (int)0, (int)0, (int)0, (int)0, (int)0, (int)0, (double)0, (double)0, (int)32767, (double)-1 ),
			new CameraRawFormatBase.CameraModel( BUB.B(7130),"", CameraRawFormatBase.CameraModelCode.QJ, (int)12, CameraRawFormatBase.SensorLayout.D, (int)0, (int)0, (int)0, (int)0, (int)0, (int)0, (double)0, (double)0, (int)32767, (double)-1 ),
			new CameraRawFormatBase.CameraModel( BUB.B(7141),"", CameraRawFormatBase.CameraModelCode.PJ, (int)12, CameraRawFormatBase.SensorLayout.D, (int)0, (int)0, (int)0, (int)0, (int)0, (int)0, (double)0, (double)0, (int)32767, (double)1 ),
			new CameraRawFormatBase.CameraModel( BUB.B(7150),"", CameraRawFormatBase.CameraModelCode.RJ, (int)12, CameraRawFormatBase.SensorLayout.D, (int)0, (int)0, (int)0, (int)0, (int)0, (int)0, (double)0, (double)0, (int)32767, (double)0.49 ),
		};


		public PhaseOneIiqFormat()
		{
			// Fills the base-class identity fields before any detection or loading call uses them.
			Initialize();
		}

		private void Initialize()
		{
			A = ImGearFormats.RAW_IIQ_FILE_FORMAT;

			B = BUB.B(6962);
			C = BUB.B(6985);
			D = BUB.B(3047);
		}


		/// <summary>
		/// Runs in three stages: find metadata, parse the header, then decorate the resulting info.
		/// Metadata comes from context.A.Child when JP stored it there. Otherwise it comes from the
		/// TIFF filter, unless the stream starts with a raw header.
		/// </summary>
		public override IY RP( VDB stream, int pageIndex,  Boolean loadMetadata, BY options, CY context, ImGearLoadOptions loadOptions )
		{
			PhaseOneIiqFormat.IiqImageInfo info;
			ImGearMetadataTree metadata;
			CameraRawFormatBase.CameraModel model;

			metadata = null;

			if( context != null )
			{
				if( context.A != null )
				{
					metadata = ( ImGearMetadataTree ) context.A.Child;
				}
			}

			info = null;

			// With no metadata in the context, the first four bytes decide the path: all 0x49 or
			// all 0x4D means a bare raw header, and anything else is read as TIFF.
			if( metadata == null )
			{
				long position;
				int signature;

				position = stream.GB;

				signature = stream.FC();

				// The saved GB is handed back to OB right after the signature is read, before
				// either branch reads the stream.
				stream.OB( position, RDB.B );

				if( signature == 0x49494949 ||
					signature == 0x4d4d4d4d )
				{
					ReadHeader( stream, out info, false );
				}
				else
				{
					SCC tiffFilter;

					tiffFilter = ( SCC ) ImGearFileFormats.Filters.Get( ImGearFormats.TIFF_FILE_FORMAT );

					metadata = tiffFilter.KMB( stream, (long) 0 );
					
					if( metadata == null )
					{
						ImGearException.ThrowError( ImGearErrorCodes.INVALID_IFD_ERROR, BUB.B(2317) );
					}
				}
			}

			if( metadata != null )
			{
				// Reached both for context metadata and for the tree just read by KMB. This
				// overload returns a null info when the tree has no header blob, and the check
				// below then throws.
				model = ReadHeader( metadata, out info, false );

				if( info != null )
				{
					info.ApplyMetadata( metadata );
				}
			}

			// Covers a TIFF tree without the header blob. The raw-header path always creates an
			// info, even when the model name is empty.
			if( info == null )
			{
				ImGearException.ThrowError( ImGearErrorCodes.INVALID_IFD_ERROR, BUB.B(2317) );
			}

			info.CM();

			info.ME = BUB.B(7036);

			if( loadMetadata )
			{
				if( metadata == null )
				{
					info.BuildMetadata( null );
				}
				else
				{
					// The tree is cloned so the metadata attached to this info is not the same
					// object as the tree held in the context.
					info.BuildMetadata( ( ImGearMetadataTree ) metadata.Clone() );
				}
			}

			// A plain cast, so options of any other type throw InvalidCastException here, after
			// the header has already been parsed.
			CameraRawFormatBase.RawLoadOptions loadParameters = ( CameraRawFormatBase.RawLoadOptions ) options;

			info.UE = loadParameters.J;
			info.VE = loadParameters.K;
			info.WE = loadParameters.L;

			return info;
		}


		/// <summary>
		/// Detection follows the same order as RP: reuse TIFF metadata already in the context, then
		/// check for a bare raw header, then fall back to the TIFF filter.
		/// </summary>
		public override Boolean JP( VDB stream, ref CY context )
		{
			if( context.A != null )
			{
				if( context.A.Format == ImGearMetadataFormats.TIFF )
				{
					return IsSupportedModel( ( ImGearMetadataTree ) context.A.Child );
				}
			}

			long position;
			int signature;

			position = stream.GB;

			signature = stream.FC();

			stream.OB( position, RDB.B );

			if( signature == 0x49494949 ||
				signature == 0x4d4d4d4d )
			{
				return IsSupportedModel( stream );
			}

			SCC tiffFilter;

			tiffFilter = ( SCC ) ImGearFileFormats.Filters.Get( ImGearFormats.TIFF_FILE_FORMAT );

			// On the TIFF path a full page info is read with metadata, so the tag tree is
			// available for the model check.
			if( tiffFilter.JP( stream, ref context ) == true )
			{
				SCC.TagWriter tiffInfo;

				ImGearMetadataHead head;

				tiffInfo = ( SCC.TagWriter ) tiffFilter.RP( stream, 0, true, tiffFilter.PP(), new CY(), new ImGearLoadOptions() );

				if( tiffInfo.AL != null )
				{
					// An empty tree is treated as unsupported and leaves the context untouched.
					if( tiffInfo.AL.Children.Count > 0 )
					{
						head = new ImGearMetadataHead( ImGearMetadataFormats.TIFF );

						head.Child = tiffInfo.AL.Clone();

						// The cloned tree is stored in the context so the later RP call finds it
						// through context.A.Child and does not read the TIFF again.
						context.A = head;

						CameraRawFormatBase.LY( stream, context, (long) 0 );

						return IsSupportedModel( tiffInfo.AL );
					}
				}
			}

			return false;
		}



		/// <summary>
		/// Parses only the header (headerOnly true), so no pixel data, strip tables or column
		/// levels are read just to answer detection.
		/// </summary>
		private Boolean IsSupportedModel( ImGearMetadataTree metadata )
		{
			PhaseOneIiqFormat.IiqImageInfo info;
			return ReadHeader( metadata, out info, true ).C != 0;
		}


		private Boolean IsSupportedModel( VDB stream )
		{
			PhaseOneIiqFormat.IiqImageInfo info;
			CameraRawFormatBase.CameraModel model = ReadHeader( stream, out info, true );

			return model.C != 0;
		}


		/// <summary>
		/// Each call builds a fresh lookup over cameraModels and a fresh info, then looks the
		/// parsed name up through C. If the header set SE, that value replaces N on the model
		/// stored in TE.
		/// </summary>
		private CameraRawFormatBase.CameraModel ReadHeader( VDB stream, out PhaseOneIiqFormat.IiqImageInfo info, Boolean headerOnly )
		{
			CameraRawFormatBase.CameraModelTable modelLookup;
			string modelName;
			CameraRawFormatBase.CameraModel model;

			modelLookup = new CameraRawFormatBase.CameraModelTable( cameraModels );

			info = new PhaseOneIiqFormat.IiqImageInfo();

			modelName = info.ParseHeader( stream, headerOnly );

			model = modelLookup.C( modelName );

			info.TE = model;

			if( info.SE != 0 )
			{
				info.TE.N = info.SE;
			}

			info.KE = 1;

			return model;
		}


		/// <summary>
		/// Same as the stream overload, but the header bytes come from the metadata tree. It
		/// returns CameraModelTable.B with a null info when no blob is present. OE is built from
		/// fixed strings plus the model's A.
		/// </summary>
		private CameraRawFormatBase.CameraModel ReadHeader( ImGearMetadataTree metadata, out PhaseOneIiqFormat.IiqImageInfo info, Boolean headerOnly )
		{
			CameraRawFormatBase.CameraModelTable modelLookup;
			byte[] data;
			string modelName;
			CameraRawFormatBase.CameraModel model;

			modelLookup = new CameraRawFormatBase.CameraModelTable( cameraModels );

			data = GetMakerNoteData( metadata );

			if( data == null )
			{
				info = null;
				return CameraRawFormatBase.CameraModelTable.B;
			}

			info = new PhaseOneIiqFormat.IiqImageInfo();

			modelName = info.ParseHeader( data, headerOnly );

			model = modelLookup.C( modelName );

			info.TE = model;

			if( info.SE != 0 )
			{
				info.TE.N = info.SE;
			}

			info.OE = BUB.B(7036) + BUB.B(4156) + model.A;

			return model;
		}


		/// <summary>
		/// The blob is found only along the path tag 0x44C, then 0x450, then leaf 1000. If 0x44C is
		/// missing or not a tree, tree stays null and null is returned. A leaf whose Data is not a
		/// byte array also yields null through the as cast.
		/// </summary>
		private static byte[] GetMakerNoteData( ImGearMetadataTree metadata )
		{
			ImGearMetadataTree tree;
			ImGearMetadataNode node;

			tree = null;

			node = metadata.Children.LookUp( 0x44C );

			if( node is ImGearMetadataTree )
			{
				tree = ( ImGearMetadataTree ) node;

				node = tree.Children.LookUp( 0x450 );
				if( ( node is ImGearMetadataTree ) == false )
				{
					return null;
				}

				tree = ( ImGearMetadataTree ) node;
			}

			byte[] data;

			data = null;

			if( tree != null )
			{
				node = tree.Children.LookUp( 1000 );

				if( node is ImGearMetadataLeaf )
				{
					data = (( ImGearMetadataLeaf ) node).Data as byte[];
				}
			}

			return data;
		}

		/// <summary>
		/// Holds everything ParseHeader extracts from the header entries. RawData, StripOffsets and
		/// ColumnBlackLevels stay null when headerOnly is set or when their tags are absent.
		/// </summary>
		internal class IiqImageInfo : CameraRawFormatBase.CameraRawImageInfo
		{
			public byte[] RawData;
			public short SplitValue1;
			public short SplitValue2;
			public int RawFormat;
			public int[] StripOffsets;
			public int BlackLevel;
			public short[] ColumnBlackLevels;
			public int SplitColumn;

			public ImGearOrientationModes Orientation = ImGearOrientationModes.TOP_LEFT;

			public IiqImageInfo()
			{
			}

			public override ImGearCompressions ZK
			{
				get
				{
					return ImGearCompressions.LEICA_RAW;
				}
			}

			public string ParseHeader( byte[] data, Boolean headerOnly )
			{
				// The temporary stream wraps the blob and is disposed once parsing returns.
				using( VDB stream = VDB.YB( data ) )
				{
					return ParseHeader( stream, headerOnly );
				}
			}


			public string ParseHeader( VDB stream, Boolean headerOnly )
			{
				ABB byteOrder;

				// The first short sets the byte order, and assigning BC before any further read
				// makes every later value use it.
				byteOrder = stream.DC() == 0x4949 ? ABB.E : ABB.D;

				stream.BC = byteOrder;

				short marker;

				marker = stream.DC();

				// If the top three bytes of the next int do not match the fixed value, the header
				// is rejected with an empty name, which the model lookup then has to handle.
				if( stream.FC() >> 8 != 0x526177 )
				{
					return string.Empty;
				}

				string modelName;

				modelName = string.Empty;

				// OB receives an offset taken from the header, and the entry table is read from
				// there: an entry count, one ignored value, then entries of four ints each.
				stream.OB( stream.FC(), RDB.B );

				int entryCount;

				entryCount = stream.FC();

				stream.FC();

				int tag, count, value;
				int stripOffsetsPosition = -1;
				int columnLevelsPosition = -1;
				long nextEntry;
				byte[] bytes;
				int terminator;
				
				for( ; ; entryCount-- )
				{
					// A zero or negative count reads no entries, so only the FE-based fallback
					// below can supply a name.
					if( entryCount <= 0 )
					{
						break;
					}

					tag = stream.FC();
					stream.FC();
					count = stream.FC();
					value = stream.FC();

					// The position after each entry is saved and restored at the end of the loop,
					// because several cases move the stream to read data elsewhere.
					nextEntry = stream.GB;

					switch( tag )
					{
						case 0x100:
							// Only the low two bits matter: value 5 gives 5 & 3 = 1 and so
							// RIGHT_TOP.
							switch( value & 3 )
							{
								case 0x0:
									Orientation = ImGearOrientationModes.TOP_LEFT;
									break;

								case 0x1:
									Orientation = ImGearOrientationModes.RIGHT_TOP;
									break;

								case 0x2:
									Orientation = ImGearOrientationModes.LEFT_BOTTOM;
									break;

								case 0x3:
									Orientation = ImGearOrientationModes.BOTTOM_RIGHT;
									break;

								default:
									break;
							}
							break;

						case 0x107:
							// Skipped during detection. Otherwise three 4-byte values at offset
							// value are converted to doubles in PE using the stream's byte order.
							if( headerOnly == true )
							{
								break;
							}

							byte[] buffer = new byte[ 4 ];

							stream.OB( value, RDB.B );

							PE = new double[ 3 ];

							for( int i = 0; i < 3; i++ )
							{
								stream.MB( buffer, 0, 4 );

								PE[ i ] = CBB.M( buffer, 0, stream.BC );
							}

							break;

						case 0x108:
							GE = value;
							break;

						case 0x109:
							FE = value;
							break;

						case 0x10a:
							IE = value;
							break;

						case 0x10b:
							HE = value;
							break;

						case 0x10c:
							EE = value;
							break;

						case 0x10d:
							DE = value;
							break;

						case 0x10e:
							RawFormat = value;
							break;

						case 0x10f:
							if( headerOnly == true )
							{
								break;
							}

							// Rejects a negative count or offset and a count larger than JB minus
							// the offset. Count is widened to long so the comparison cannot
							// overflow.
							if( count < 0 || value < 0 || (long) count > stream.JB - value )
							{
								ImGearException.ThrowError( ImGearErrorCodes.INVALID_IFD_ERROR, BUB.B(2317) );
							}

							RawData = new byte[ count ];

							stream.OB( value, RDB.B );

							stream.MB( RawData, 0, count );

							break;
						case 0x112:
							if( headerOnly == true )
							{
								break;
							}

							// Unlike the other cases, this reads relative to the current position
							// through RDB.C instead of jumping to value.
							stream.OB( -4, RDB.C );

							SplitValue1 = stream.DC();
							SplitValue2 = stream.DC();

							break;

						case 0x21c:
							stripOffsetsPosition = value;
							break;

						case 0x21d:
							BlackLevel = value;
							
							// For example, BlackLevel 256 gives SE = 65532 - 256 = 65276, which
							// ReadHeader then writes into the model's N.
							SE = 0xfffc - BlackLevel;
							break;

						case 0x222:
							// Stored relative to IE: value 100 with IE 8 gives 92. It depends on
							// tag 0x10a having been read before this entry.
							SplitColumn = value - IE;
							break;

						case 0x223:
							columnLevelsPosition = value;
							break;

						case 0x301:
							// Everything from the offset to JB is decoded as UTF-8, and the name
							// is cut at the first occurrence of the BUB.B(10446) terminator when
							// present.
							stream.OB( value, RDB.B );

							bytes = stream.LC( (int)( stream.JB - value ) );

							modelName = System.Text.Encoding.UTF8.GetString( bytes, 0, bytes.Length );

							terminator = modelName.IndexOf( BUB.B(10446) );

							if( terminator != -1 )
							{
								modelName = modelName.Substring( 0, terminator );
							}

							break;
					}

					stream.OB( nextEntry, RDB.B );
				}

				// Strip offsets and column levels are read after the loop, because their sizes
				// depend on FE, which may appear in any entry order.
				if( headerOnly == false )
				{
					if( stripOffsetsPosition != -1 )
					{
						// Each strip offset takes 4 bytes, so FE 2682 needs 10728 bytes past the
						// offset.
						if( FE < 0 || stripOffsetsPosition < 0 || (long) FE * 4 > stream.JB - stripOffsetsPosition )
						{
							ImGearException.ThrowError( ImGearErrorCodes.INVALID_IFD_ERROR, BUB.B(2317) );
						}

						stream.OB( stripOffsetsPosition, RDB.B );

						StripOffsets = new int[ FE ];

						stream.MB( StripOffsets, 0, StripOffsets.Length );
					}

					if( columnLevelsPosition != -1 )
					{
						if( FE < 0 || columnLevelsPosition < 0 || (long) FE * 4 > stream.JB - columnLevelsPosition )
						{
							ImGearException.ThrowError( ImGearErrorCodes.INVALID_IFD_ERROR, BUB.B(2317) );
						}

						stream.OB( columnLevelsPosition, RDB.B );

						// Two shorts per FE unit fill the same FE * 4 bytes that the bounds check
						// above allows: FE 2682 gives 5364 shorts.
						ColumnBlackLevels = new short[ FE * 2 ];

						stream.MB( ColumnBlackLevels, 0, ColumnBlackLevels.Length );
					}
				}


				// When the header carries no name, FE picks one of the first four table names. Any
				// other FE leaves the name empty.
				if( string.IsNullOrEmpty( modelName ) )
				{
					switch( FE )
					{
						case 2060:
							modelName = BUB.B(7082);
							break;

						case 2682:
							modelName = BUB.B(7055);
							break;

						case 4128:
							modelName = BUB.B(7064);
							break;

						case 5488:
							modelName = BUB.B(7073);
							break;
					}
				}

				return modelName;
			}

			public void ApplyMetadata( ImGearMetadataTree metadata )
			{
				CameraRawFormatBase.NY( this, metadata );
			}


			public void BuildMetadata( ImGearMetadataTree source )
			{
				// The new tree starts with the FM(false) output, then the source tree when given,
				// then the ZL result only if it is not null.
				B = new ImGearMetadataTree( ImGearMetadataFormats.VPG, 1300 );

				int index;

				index = B.Children.Add( FM( false ) );

				if( source != null )
				{
					index = B.Children.Add( source );
				}

				ImGearMetadataTree extra;

				extra = ZL(ref QE );

				if( extra != null )
				{
					B.Children.Add( extra );
				}
			}
		}

		/// <summary>
		/// Wraps the first page of the stream as read by the TIFF filter with metadata. BQ and AQ
		/// hand this stored page info back to the same filter instance.
		/// </summary>
		internal class EmbeddedTiffInfo : JY
		{
			public SCC.TagWriter PageInfo;
			public SCC TiffFilter;

			public EmbeddedTiffInfo( VDB stream )
			{
				stream.OB( (long) 0, RDB.B );

				TiffFilter = ( SCC ) ImGearFileFormats.Filters.Get( ImGearFormats.TIFF_FILE_FORMAT );
				
				PageInfo = ( SCC.TagWriter ) TiffFilter.RP( stream, 0, true, TiffFilter.PP(), new CY(), new ImGearLoadOptions() );
			}

			public override ImGearCompressions ZK
			{
				get
				{
					return PageInfo.ZK;
				}
			}
		}

		public override ImGearRasterPage UP( IY info )
		{
			ImGearRasterPage page;

			page = base.UP( info );

			// Applies the orientation taken from the low bits of tag 0x100, or TOP_LEFT when that
			// tag was absent.
			page.Orientation = new ImGearOrientation( ( info as PhaseOneIiqFormat.IiqImageInfo ).Orientation );

			return page;
		}


		public override void TP( ImGearRasterPage page, VDB stream, IY info )
		{
			PhaseOneIiqFormat.IiqImageInfo imageInfo = info as PhaseOneIiqFormat.IiqImageInfo;

			// Without an embedded pixel blob, the base reader decodes straight from the file
			// stream.
			if( imageInfo.RawData == null )
			{
				base.TP( page, stream, info );
				return;
			}

			using (VDB rawStream = VDB.YB( imageInfo.RawData ))
			{
				// The field is cleared so the info stops referring to the buffer. The local stream
				// still wraps it for this read.
				imageInfo.RawData = null;

				// The byte order taken from the file stream is copied, so the blob is decoded the
				// same way as the header.
				rawStream.BC = stream.BC;

				base.TP( page, rawStream, info );
			}
		}

		public override JY ZP( VDB stream, int pageIndex, bool loadMetadata, BY options )
		{
			// Any failure while reading the embedded TIFF page is reported as null rather than
			// thrown.
			try
			{
				JY result = new PhaseOneIiqFormat.EmbeddedTiffInfo( stream );

				return result;
			}
			catch
			{
				return null;
			}
		}


		public override ImGearRasterPage BQ( JY info )
		{
			// Expects the EmbeddedTiffInfo created by ZP. Any other JY type throws
			// InvalidCastException on this cast.
			PhaseOneIiqFormat.EmbeddedTiffInfo embedded = ( PhaseOneIiqFormat.EmbeddedTiffInfo ) info;

			return embedded.TiffFilter.UP( embedded.PageInfo );
		}

		public override void AQ( ImGearRasterPage page, VDB stream, JY info )
		{
			PhaseOneIiqFormat.EmbeddedTiffInfo embedded = ( PhaseOneIiqFormat.EmbeddedTiffInfo ) info;

			embedded.TiffFilter.TP( page, stream, embedded.PageInfo );
		}
	}
}
