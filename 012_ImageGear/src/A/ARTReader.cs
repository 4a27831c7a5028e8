/*
 * Loads one page's annotations from a stream into an ImGearARTPage, and writes a page's marks
 * back. On import the stream is wrapped in a VDB and an InfoBlockHeader is read; the reader can
 * hop forward to a later page's block; then it walks tagged records until the block length is used
 * up. Mark records become MC objects held in m_oTextByteList, and named data blocks go either onto
 * the latest mark or into m_oInfoBlocks. After the walk, each held MC is turned into a concrete
 * mark on the page. Export writes a header with a zero length, then the body, then seeks back and
 * writes the real length, and the static helpers read or patch headers and then restore the stream
 * position.
 */
using System;
using System.IO;
using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Display;
using ImageGear.Formats;
using System.Collections;

namespace A
{
	/// <summary>
	/// Reads and writes the annotation info blocks of an ART page.
	/// </summary>
	internal class ARTReader
	{
		#region CONSTANTS

		public const int          OFFSET0 = 2;
		public const int          OFFSET1 = 2;
		public const int          OFFSET2 = 186;
		public const int          OFFSET3 = 0;
		public const int         OFFSET4 = 0;
		public const int         OFFSET5 = 0x7530; 
		public const int        OFFSET6 = 0x7530;
		public const int        OFFSET7 = 8;

		// OBJECT INFO BLOCK IDENTIFIER STRINGS (used for identifying the Annotation Object Info Block)
		public const string         INFOBLOCKTYPE_ANNOTATIONINFO = "OiAnoDat";
		public const string        INFOBLOCKTYPE_FILENAME ="OiFilNam";
		public const string        INFOBLOCKTYPE_DIB ="OiDIB\0\0\0";
		public const string        INFOBLOCKTYPE_DIBCOLOR ="OiDib\0\0\0";
		public const string        INFOBLOCKTYPE_GROUP = "OiGroup\0";
		public const string        INFOBLOCKTYPE_INDEX = "OiIndex\0";
		public const string        INFOBLOCKTYPE_ANTEXT = "OiAnText";
		public const string        INFOBLOCKTYPE_ORIENT = "IGOrient";
		public const string        INFOBLOCKTYPE_ANGLE = "IGAngle";
		public const string        INFOBLOCKTYPE_IGINDEX = "IGIndex";

		/// <summary>
		/// Both import and GetImageListInfo treat this as the number of bytes a header read
		/// consumes: GB minus it is the block start, and seeking G minus it from just after a
		/// header lands on the next block.
		/// </summary>
		private const int ANOTATION_INFO_BLOCK_INFO_OFFSET = 132;

		#endregion

		public ARTReader()
		{
		}

		/// <summary>
		/// The wrapper made here is not disposed, unlike in ExportARTFile; the import goes through
		/// the block-index overload with no raster page.
		/// </summary>
		public void ImportARTFile(ImGearARTPage oArtPage, Stream oStream, int iBlockIndex)
		{
			VDB pfdb = VDB.VB(oStream);
			ImportINFOBlock(oArtPage, pfdb, iBlockIndex);
		}

		/// <summary>
		/// The stream position at entry must be a header start. Index 0 uses that first block as
		/// is; a positive index hops forward one block per step, but only when the first header
		/// passes L.
		/// </summary>
		internal void ImportINFOBlock(ImGearARTPage oArtPage, VDB Input, int iBlockIndex)
		{
			int i = 0;
			bool bNoExceptions = true;
			InfoBlockHeader stINF0 = null;

            try
            {
                // Get the base INFO block from the stream
                stINF0 = InfoBlockHeader.K(Input);

                // Validate that the INF0 block in the source stream is valid.  
                // If it is not, the empty ART page will be returned with no ART annotations
                if (InfoBlockHeader.L(stINF0) && iBlockIndex > 0)
                {
                    // H holds the page count, so valid indexes are 0 to H-1; with H=3, index 3
                    // aborts and index 2 makes two hops.
                    if (iBlockIndex >= stINF0.H)
                    {
                        bNoExceptions = false;
                        throw new Exception();
                    }

                    // Move to Annotation annoDataObjInfoBlock
                    for (i = 0; i < iBlockIndex; i++)
                    {
                        // Reading the header has already moved past it, so a relative seek of G
                        // minus the header size reaches the next block's header.
                        Input.OB(stINF0.G - ANOTATION_INFO_BLOCK_INFO_OFFSET, RDB.Current);
                        stINF0 = InfoBlockHeader.K(Input);
                        if (!InfoBlockHeader.L(stINF0))
                        {
                            throw new Exception();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Any failure, including an invalid header met while hopping, leaves the page
                // without imported marks.
                bNoExceptions = false;
            }

			if (bNoExceptions && (null != stINF0))
			{
                // G counts the whole block including its header, so for G=500 the walk reads the
                // 368 bytes after it.
                int bufLength = stINF0.G - ANOTATION_INFO_BLOCK_INFO_OFFSET;
				ImportINFOBlock(oArtPage,Input,bufLength,stINF0,null);
			}
		}

		// Reads the info blocks of one page and creates its marks
		internal void ImportINFOBlock(ImGearARTPage oArtPage, VDB Input, int bufLength, InfoBlockHeader stINF0, ImGearRasterPage oRasterPage)
		{
			NamedBlockHead stBlock = default(NamedBlockHead);
			DataSizeRecord stSize;
			StreamTag stTag = new StreamTag();
			DataBlock oData = null;
			MC oMark = null;
			UnicodeTextBlock oTextBlock = null;
			AnsiTextBlock oAnsiTextBlock = null;
			PointsBlock oPointsBlock = null;
			ImGearPoint[] rgPoints = null;
			ImageDataBlock oImageBlock = null;
			bool bContinue = true;
			bool bLegacyMode = false;
			bool bMarksFound = false;
			// Stays -1 until a mark is stored, so blocks seen before any stored mark go to the
			// shared info block list.
			int iMarkIndex = -1;
			int i = 0;
			int iMaxY = 0;
			int iMaxX = 0;
			// Starts high so the first point's coordinates replace it; a points block with no
			// points leaves the mark at C=D=30000 and E=F=0.
			int iMinX = 30000;
			int iMinY = 30000;
			// The walk stops once the position reaches lBegin plus bufLength, measured from just
			// after the header.
			long lBegin = Input.GB;
			long lDataBegin;
			byte[] rgbytName;

			bLegacyMode = ImGearART.IsLegacyAppearanceModeEnabled;
			// The size record's B field steers the rest of the parse: when zero, each block header
			// carries an extra int and text is ANSI; when non-zero, text is Unicode and marks are
			// stored for later creation.
			stSize = DataSizeRecord.C(Input);

			// The single & evaluates both sides, and a bContinue set to false only ends the loop
			// at the next test.
			while (Input.GB < lBegin + bufLength & bContinue)
			{
				// Legacy mode stops after the first mark of a newer type
				if (oMark != null && oMark.B > 13 & bLegacyMode)
				{
					// The record that follows is still read in this pass, since the flag is only
					// checked at the loop head.
					bContinue = false;
				}

				// Each record begins with two ints: the record kind, then a value that is read but
				// not used here.
				stTag.A = (StreamTagKind)Input.FC();
				stTag.B = Input.FC();

				switch (stTag.A)
				{
					case StreamTagKind.A:
					case StreamTagKind.C:
						rgbytName = Input.LC(8);
						// The 8-byte name read here becomes a string, and that string picks the
						// parser below.
						stBlock.A = IBB.E(rgbytName);
						if (stBlock.A == DE.B(3997))
						{
							// This name is remapped so it goes to the same branch as DE.B(4014)
							// names.
							stBlock.A = DE.B(4014);
						}
						stBlock.B = (uint)Input.FC();
						if (stSize.B == 0)
						{
							// Skips the extra int that block headers carry when the size record's
							// B is zero.
							Input.FC();
						}
						// Saved so the seek at the end can skip the block's full length, however
						// many bytes its parser consumed.
						lDataBegin = Input.GB;

						// A data block belongs to the most recent mark and is parsed by that
						// mark's type; for types not listed, oData stays null and null is stored.
						if (stBlock.A == DE.B(4031) && oMark != null)
						{
							switch ((ImGearARTMarkType)oMark.B)
							{
								case ImGearARTMarkType.IMAGE_EMBEDDED:
								case ImGearARTMarkType.IMAGE_REFERENCE:
									oImageBlock = ImageDataBlock.PB(Input, stBlock.B);
									oData = oImageBlock;
									if (bLegacyMode)
									{
										// Legacy appearance mode clears the first eight entries of
										// N after the image block is parsed.
										for (i = 0; i < 8; i++)
										{
											oImageBlock.N[i] = 0;
										}
									}
									break;
								case ImGearARTMarkType.LINE:
								case ImGearARTMarkType.FREEHAND_LINE:
								case ImGearARTMarkType.FILLED_POLYGON:
								case ImGearARTMarkType.HOLLOW_POLYGON:
								case ImGearARTMarkType.POLYLINE:
								case ImGearARTMarkType.CURVE:
									oPointsBlock = PointsBlock.PB(Input, stBlock.B);
									oData = oPointsBlock;
									iMaxY = 0;
									iMaxX = 0;
									iMinX = 30000;
									iMinY = 30000;
									rgPoints = oPointsBlock.F;

									// Make the points absolute and find their bounds
									for (i = 0; i < oPointsBlock.E; i++)
									{
										// Points are read relative to the mark's C,D corner. With
										// C=100, D=50 and points (-10,0) and (20,30), they become
										// (90,50) and (120,80), so C=90, D=50, E=120, F=80, and
										// they are stored again as (0,0) and (30,30).
										rgPoints[i].Y += oMark.D;
										rgPoints[i].X += oMark.C;
										if (rgPoints[i].Y > iMaxY)
										{
											iMaxY = rgPoints[i].Y;
										}
										if (rgPoints[i].Y < iMinY)
										{
											iMinY = rgPoints[i].Y;
										}
										if (rgPoints[i].X > iMaxX)
										{
											iMaxX = rgPoints[i].X;
										}
										if (rgPoints[i].X < iMinX)
										{
											iMinX = rgPoints[i].X;
										}
									}
									oMark.C = iMinX;
									oMark.D = iMinY;
									oMark.E = iMaxX;
									oMark.F = iMaxY;

									// Make the points relative to the new bounds
									for (i = 0; i < oPointsBlock.E; i++)
									{
										rgPoints[i].Y -= oMark.D;
										rgPoints[i].X -= oMark.C;
									}
									if (iMarkIndex >= 0)
									{
										// Puts oMark back at its stored index once its bounds are
										// reset.
										SetInfoBlocktoArray(iMarkIndex, oMark);
									}
									break;
								case ImGearARTMarkType.ARROW:
									oData = ArrowBlock.PB(Input, stBlock.B);
									break;
								case ImGearARTMarkType.ENCRYPTION:
									oData = EncryptionBlock.PB(Input, stBlock.B);
									// The raster page is null when called through the block-index
									// overload.
									oMark.EB = oRasterPage;
									break;
								case ImGearARTMarkType.RULER:
									oData = RulerBlock.PB(Input, stBlock.B);
									break;
								case ImGearARTMarkType.PROTRACTOR:
									oData = ProtractorBytesBlock.PB(Input, stBlock.B);
									break;
								case ImGearARTMarkType.CALLOUT:
									// Callout points are kept as read, with no bounds change.
									oPointsBlock = PointsBlock.PB(Input, stBlock.B);
									oData = oPointsBlock;
									break;
							}
						}
						else if (stBlock.A == DE.B(2378))
						{
							if (stSize.B == 0)
							{
								oAnsiTextBlock = AnsiTextBlock.PB(Input, stBlock.B);
								oData = oAnsiTextBlock;
								// F packs three byte fields at bits 16, 8 and 0; IB is zeroed if
								// any field is below 2, 1 or 12 on its own terms. So 0x02010B (11
								// < 12) and 0x030000 (0 < 1) both clear it. A null header,
								// possible through this overload, also clears it.
								if (stINF0 == null || (stINF0.F >> 16 & 255) < 2 || (stINF0.F >> 8 & 255) < 1 || (stINF0.F & 255) < 12)
								{
									oAnsiTextBlock.IB = 0;
								}
							}
							else
							{
								oTextBlock = UnicodeTextBlock.PB(Input, stBlock.B);
								oData = oTextBlock;
								if (stINF0 == null || (stINF0.F >> 16 & 255) < 2 || (stINF0.F >> 8 & 255) < 1 || (stINF0.F & 255) < 12)
								{
									oTextBlock.IB = 0;
								}
							}
						}
						else if (stBlock.A == DE.B(4014))
						{
							oData = ImagePageBlock.PB(Input, stBlock.B);
						}
						else if (stBlock.A == DE.B(4048))
						{
							// Orientation block: rotate the page orientation accordingly
							int iRotation = PageRotationBlock.PB(Input, stBlock.B).A;
							// Rotation values 0 to 3 are applied as that many 90-degree turns from
							// TOP_LEFT, so 2 gives two turns; values outside that range leave
							// TOP_LEFT.
							ImGearOrientation oOrientation = new ImGearOrientation(ImGearOrientationModes.TOP_LEFT);
							if (iRotation >= 0 && iRotation < 4)
							{
								while (iRotation-- > 0)
								{
									oOrientation.Rotate(ImGearRotationValues.VALUE_90);
								}
							}
							oArtPage.Orientation = new ImGearOrientation(oOrientation.Value);
							if (stBlock.B > 4u)
							{
								// The code treats the rotation value as 4 bytes and skips whatever
								// remains of the block.
								Input.OB((long)(stBlock.B - 4u), RDB.Current);
							}
							// This break leaves the outer switch, so the orientation block is
							// stored nowhere and skips the seek at the end; that is why the skip
							// above is needed.
							break;
						}
						else if (stBlock.A == DE.B(3980))
						{
							oData = GroupMemberNumberBlock.PB(Input, stBlock.B);
						}
						else if (stBlock.A == DE.B(3963))
						{
							oData = GroupNameBlock.PB(Input, stBlock.B);
						}
						else
						{
							oData = RawBytesBlock.PB(Input, stBlock.B);
						}

						// Kind C blocks attach to the latest stored mark; kind A blocks, and any
						// block before a stored mark exists, go to the shared list.
						if (stTag.A == StreamTagKind.C && iMarkIndex >= 0)
						{
							AddByteInByteArray(iMarkIndex, stBlock.A, oData, stBlock.B);
						}
						else
						{
							AddInfoBlocktoArray(stBlock.A, oData, stBlock.B);
							if (stBlock.A == DE.B(3980))
							{
								// Group member number blocks are also stored a second time under a
								// different name.
								AddInfoBlocktoArray(DE.B(4065), oData, stBlock.B);
							}
						}
						oData = null;
						// The seek is absolute from the saved data start, so a parser that
						// under-reads or over-reads cannot misalign the next record.
						Input.OB(lDataBegin + stBlock.B, RDB.Begin);
						break;
					case StreamTagKind.B:
						// A mark is stored only when the size record's B is non-zero; otherwise
						// iMarkIndex keeps its previous value and no mark is later created.
						oMark = MC.QB(Input);
						if (stSize.B != 0)
						{
							iMarkIndex = AddMarkToArray(oArtPage, oMark);
						}
						bMarksFound = true;
						break;
				}
			}

			// Nothing is created unless at least one mark record was seen.
			if (!bMarksFound)
			{
				ResetInfoBlocks();
				ResetMarks();
				return;
			}

			// Every mark held by this instance is turned into a page mark, including marks from
			// earlier calls on the same instance.
			foreach (MC oInfo in m_oTextByteList)
			{
				GetInfoBlockInfo(oArtPage, oInfo);
			}
		}

		/// <summary>
		/// Overwrites the page count in the header at the stream's current position, ignores any
		/// failure, and restores the position.
		/// </summary>
		internal static void SetMaxNoAnnoPages(Stream oStream, int iPages)
		{
			// Keep track of record beginning
			long endLoc = oStream.Position;
			
			// Move to beginning of INF0 block
			VDB pfdb = VDB.VB(oStream);
			
			InfoBlockHeader stINF0 = null;
			try
			{
			// Get the base INFO block from the stream
				stINF0 = InfoBlockHeader.K(pfdb);

				// Validate that the INF0 block in the source stream is valid.  
				if (InfoBlockHeader.L(stINF0))
				{
					// Set the number of pages
					stINF0.H = iPages;

					// Write the updated value to the file
					pfdb.GB = endLoc;
					// GB was set back to the start first, so the patched header overwrites the one
					// just read.
					InfoBlockHeader.J(stINF0, pfdb);  
				}
			}
			catch (System.Exception)
			{
			}

			oStream.Position = endLoc;//restore original stream position
		}

		/// <summary>
		/// Gives each page's block start offset and total size, or null if any header fails or the
		/// count is out of range.
		/// </summary>
		internal static ImageListInfo GetImageListInfo(Stream oStream)
		{
			ImageListInfo rcInfo = null;
			
			// Keep track of record beginning
			long endLoc = oStream.Position;
			
			// Move to beginning of INF0 block
			VDB pfdb = VDB.VB(oStream);
			
			InfoBlockHeader stINF0 = null;
			try
			{
				// Get the base INFO block from the stream
				stINF0 = InfoBlockHeader.K(pfdb);
				
				// Validate that the INF0 block in the source stream is valid.  
				if (InfoBlockHeader.L(stINF0))
				{
					// Store the number of pages
					int iLen = stINF0.H;

					// Every page has its own block in the remainder of the stream
					if (iLen < 0 || iLen > oStream.Length - endLoc)
					{
						// A negative count, or one larger than the bytes left after the start, is
						// rejected; for example, 10 pages with 5 bytes left gives null.
						throw(new Exception());
					}
										
					// Create the return structure
					rcInfo = new ImageListInfo(iLen);
					
					// Set the first piece of data manually since the "next" offset data is located in "this" block
					rcInfo.offsetInLocationArray[0] = (int)(pfdb.GB - ANOTATION_INFO_BLOCK_INFO_OFFSET);
					rcInfo.sizeArray[0] = stINF0.G;
					
					// Move to Annotation annoDataObjInfoBlock
					for (int i=1; i<iLen; i++)
					{
						pfdb.OB(stINF0.G - ANOTATION_INFO_BLOCK_INFO_OFFSET, RDB.Current);
						stINF0 = InfoBlockHeader.K(pfdb);
						if (!InfoBlockHeader.L(stINF0))
						{
							throw(new Exception());
						}
						
						// Set the rest of the data using the read block
						rcInfo.offsetInLocationArray[i] = (int)(pfdb.GB - ANOTATION_INFO_BLOCK_INFO_OFFSET);
						rcInfo.sizeArray[i] = stINF0.G;
					}
				}
			}
			catch (System.Exception)
			{
                // Any failure discards the partly filled result, so callers get either every page
                // or null.
                rcInfo = null;
			}
			
			oStream.Position = endLoc;//restore original stream position
			
			return rcInfo;
		}

		/// <summary>
		/// The VDB wrapper is disposed in finally even when export throws.
		/// </summary>
		public void ExportARTFile(ImGearARTPage oArtPage, Stream oStream, int iBlockIndex, ImGearSavingModes oSaveOption, bool bLegacyCompat)
		{
			VDB pfdbOutput = VDB.VB(oStream);

			try 
			{
				ExportINFOBlock(oArtPage, pfdbOutput, iBlockIndex, oSaveOption, bLegacyCompat);
			}
			finally 
			{
				if (null != pfdbOutput)
				{
					((IDisposable) pfdbOutput).Dispose();
				}
			}
		}

		/// <summary>
		/// Writes one complete block with a page count of 1 at the current position and leaves the
		/// position at its end.
		/// </summary>
		internal void ExportINFOBlock(ImGearARTPage oArtPage, VDB Output, int iBlockIndex, ImGearSavingModes oSaveOption, bool bLegacyCompat)
		{
			long lStartLoc = Output.GB;
			long lEndLoc = lStartLoc;
			// First write 0 to the block length. It is updated after writing out all objects
			InfoBlockHeader stINF0 = new InfoBlockHeader();
			stINF0.G = 0;
			InfoBlockHeader.J(stINF0, Output);

			ExportINFOBlockInfo(oArtPage, Output, stINF0, bLegacyCompat);

			// Update the INF0 block header
			lEndLoc = Output.GB;
			// The length includes the header, matching import; a block written from 1000 to 1400
			// gets G=400.
			stINF0.G = (int)(lEndLoc-lStartLoc);
			stINF0.H = 1;
			long l0 = Output.OB(lStartLoc, RDB.Begin);
			InfoBlockHeader.J(stINF0, Output);
			// Seeking back to the end keeps any later writes from overwriting the body.
			long l1 = Output.OB(lEndLoc, RDB.Begin);
		}

		internal void ExportINFOBlockInfo(ImGearARTPage oArtPage, VDB pFile, InfoBlockHeader stINF0, bool bLegacyCompat)
		{
			StreamTag stSIC;
			int             i = 0;
			int             iIndex = 0;
			MC              or;

			// Write size data to the file
			DataSizeRecord stANB = GetDataSize();
			// Writes A=0 and B=1, so on import text is read as Unicode, no extra int follows block
			// lengths, and marks are stored.
			pFile.IB(stANB.A);
			pFile.IB(stANB.B);

			/* get the orientation */
			int iRotation = (int)ImGearOrientation.ToRotationValue(oArtPage.Orientation.Value);
			// The rotation is written only when non-zero; import then leaves the orientation
			// untouched when none is present.
			if (0 != iRotation)
			{
				PageRotationBlock stOT = new PageRotationBlock(iRotation);
				MC.JB(DE.B(4048), stOT, pFile);
			}

				// Go thru each group
                foreach (ImGearARTGroup group in oArtPage.Groups)
                {
                    foreach (ImageGear.ART.Internal.ImGearARTGroupMember arto in group.list)
                    {
                        // Marks for which SerializedByFieldValues is false are skipped entirely.
                        if (ImGearARTMark.SerializedByFieldValues(arto.Mark))
                        {
                            or = ConvertToOiMarkObj(arto.Mark);

                            // This excludes types above 13 only in legacy-compatible mode.
                            if (or.B <= 13 || (or.B > 13 && !bLegacyCompat))
                            {
                                // Write the tag
                                stSIC = GetObjectTag(iIndex, or);
                                // Kind B is the tag import reads as a mark record.
                                pFile.IB((int)stSIC.A);
                                pFile.IB(stSIC.B);
                                if (bLegacyCompat)
                                {
                                    or.R = 0;
                                }

                                or.S = 0;
                                or.V = 0;

                                // Y gets a fixed first value, entries 1 to 8 and 10 are cleared,
                                // and entry 9 keeps what WriteToXml set.
                                or.Y[0] = 1046591;

                                for (i = 1; i < 9; i++)
                                {
                                    or.Y[i] = 0;
                                }

                                or.Y[10] = 0;

                                // The mark is written before its blocks, matching import, which
                                // attaches blocks to the latest mark.
                                MC.PB(pFile, or);

                                GroupMemberNumberBlock oZ = new GroupMemberNumberBlock(arto.ID);
                                // The member ID and group name are attached so import can rebuild
                                // group membership.
                                or.GB(DE.B(3980), oZ);
                                GroupNameBlock oP = new GroupNameBlock(group.Name);
                                or.GB(DE.B(3963), oP);
                                or.KB(pFile);
                            }
                        }
                    }
                }
        }

        public void ResetInfoBlocks()
        {
        }

        public void ResetMarks()
        {
        }

        private DataSizeRecord GetDataSize()
        {
            DataSizeRecord annoDataObjInfoBlock = new DataSizeRecord();

            annoDataObjInfoBlock.B = 1;
            annoDataObjInfoBlock.A = 0;
            return annoDataObjInfoBlock;
        }

        /// <summary>
        /// Ignores both arguments; every mark gets the same tag.
        /// </summary>
        private StreamTag GetObjectTag(int iIndex, MC annoDataObjInfoBlock)
        {
            StreamTag stTag = new StreamTag();

            stTag.A = StreamTagKind.B;
            stTag.B = 164;
            return stTag;
        }

        private MC ConvertToOiMarkObj(ImGearARTMark annoMarkObj)
        {
            // B, C, D, E and F take the type and the Left, Top, Right and Bottom bounds;
            // WriteToXml fills the type-specific fields.
            MC or = new MC();

            // Set the type
            or.B = (int)annoMarkObj.Type;

            // Set rectangle values
            or.C = annoMarkObj.Bounds.Left;
            or.D = annoMarkObj.Bounds.Top;
            or.E = annoMarkObj.Bounds.Right;
            or.F = annoMarkObj.Bounds.Bottom;

            //Interface to virtual function
            annoMarkObj.WriteToXml(or);
            return or;
        }

        #region Archive File loading selection methods

        public void AddInfoBlocktoArray(string strType, DataBlock pByteArray,uint nLength)
        {
            // The length argument is not used; the block is kept with its name.
            NamedBlock stInfoBlkType = new NamedBlock(strType, pByteArray);
			
            m_oInfoBlocks.B(stInfoBlkType);
        }

        // Adds an info block to the stored mark
        public void AddByteInByteArray(int sn, string strType, DataBlock pByteArray, uint nNum)
        {

            ((MC)this.m_oTextByteList[sn]).GB(strType, pByteArray);
            
        }

        // Replaces the stored mark
        public void SetInfoBlocktoArray(int sn, MC annoDataObjInfoBlock)
        {
            this.m_oTextByteList[sn] = annoDataObjInfoBlock;
        }

        // Stores the mark and returns its index
        public int AddMarkToArray(ImGearARTPage oArtPage, MC annoDataObjInfoBlock)
        {
            // ArrayList.Add returns the new element's index, which import keeps to attach later
            // blocks.
            return this.m_oTextByteList.Add(annoDataObjInfoBlock);
        }

        // Creates the mark described by the info block and adds it to the page
        public int GetInfoBlockInfo(ImGearARTPage oArtPage, MC annoDataObjInfoBlock)
        {
            int index = 0;
            ImGearARTMark artmark = null;

            // Types not listed here leave artmark null, and nothing is added to the page.
            switch ((ImGearARTMarkType)annoDataObjInfoBlock.B)
            {
                case ImGearARTMarkType.IMAGE_EMBEDDED:
                    artmark = new ImGearARTImageEmb(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.IMAGE_REFERENCE:
                    artmark = new ImGearARTImageRef(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.LINE:
                    artmark = new ImGearARTLine(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.FREEHAND_LINE:
                    artmark = new ImGearARTFreeLine(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.HOLLOW_RECTANGLE:
                    artmark = new ImGearARTHollowRectangle(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.FILLED_RECTANGLE:
                    artmark = new ImGearARTFilledRectangle(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.TYPED_TEXT:
                    artmark = new ImGearARTTypedText(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.TEXT_FROM_FILE:
                    artmark = new ImGearARTTextFromFile(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.TEXT_STAMP:
                    artmark = new ImGearARTTextStamp(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.ATTACH_A_NOTE:
                    artmark = new ImGearARTNote(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.FILLED_POLYGON:
                    artmark = new ImGearARTFilledPolygon(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.HOLLOW_POLYGON:
                    artmark = new ImGearARTHollowPolygon(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.POLYLINE:
                    artmark = new ImGearARTPolyline(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.AUDIO:
                    artmark = new ImGearARTAudio(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.FILLED_ELLIPSE:
                    artmark = new ImGearARTFilledEllipse(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.HOLLOW_ELLIPSE:
                    artmark = new ImGearARTHollowEllipse(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.ARROW:
                    artmark = new ImGearARTArrow(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.HOTSPOT:
                    artmark = new ImGearARTHotSpot(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.REDACTION:
                    artmark = new ImGearARTRedaction(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.ENCRYPTION:
                    artmark = new ImGearARTEncryption(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.RULER:
                    artmark = new ImGearARTRuler(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.PROTRACTOR:
                    artmark = new ImGearARTProtractor(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.BUTTON:
                    artmark = new ImGearARTButton(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.PIN_UP_TEXT:
                    artmark = new ImGearARTPinUpText(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.HIGHLIGHTER:
                    artmark = new ImGearARTHighlighter(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.RICH_TEXT:
                    artmark = new ImGearARTRichText(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.POINT:
                    artmark = new ImGearARTPoint(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.CURVE:
                    artmark = new ImGearARTCurve(annoDataObjInfoBlock);
                    break;
                case ImGearARTMarkType.CALLOUT:
                    artmark = new ImGearARTTextCallout(annoDataObjInfoBlock);
                    break;
            }
            if (artmark != null)
            {
                // Marks are added in image coordinates, using group details taken from the info
                // block.
                ImageGear.ART.Internal.ImGearARTGroupMember arto = new ImageGear.ART.Internal.ImGearARTGroupMember(artmark, ImGearARTCoordinatesType.IMAGE_COORD, annoDataObjInfoBlock.IB());
                oArtPage.AddMark(arto, annoDataObjInfoBlock.HB());
            }

            // Always returns 0.
            return index;
        }

        /// <summary>
        /// Reports whether the header at the current position passes L; any exception counts as
        /// invalid, and the position is restored.
        /// </summary>
        public static bool IsValidDataStream(Stream oStream)
        {
			bool bValid = false;

			// Keep track of record beginning
			long endLoc = oStream.Position;

			try
			{
				// Get the base INFO block from the stream and validate it
				if (InfoBlockHeader.L(InfoBlockHeader.K(VDB.VB(oStream))))
				{
					bValid = true;
				}
			}
			catch
			{
				bValid = false;
			}

			oStream.Position = endLoc;//restore original stream position

			return bValid;
        }

        #endregion

        #region Member variables

		// Marks read from the stream
		private System.Collections.ArrayList m_oTextByteList = new System.Collections.ArrayList();

		// Info blocks read from the stream
		private NamedBlockList m_oInfoBlocks = new NamedBlockList();

        #endregion

        #region Struct for ART

        // File offsets and sizes of the annotation data of each page
        internal class ImageListInfo
        {
            /// <summary>
            /// Each entry is a block start offset, found as the position after a header minus the
            /// header size.
            /// </summary>
            public int[] offsetInLocationArray;//array of file offsets to each page's annoData
            /// <summary>
            /// Each page's G value, the total block length including the header.
            /// </summary>
            public int[] sizeArray;
            public int Length;

            private ImageListInfo()
            {
            }
			
            /// <summary>
            /// Both arrays get iLen entries; GetImageListInfo has already checked that iLen is not
            /// negative.
            /// </summary>
            public ImageListInfo(int iLen)
            {
                this.Length = iLen;
                this.offsetInLocationArray = new int[this.Length];
                this.sizeArray = new int[this.Length];
            }
        }

        #endregion
    }
}
