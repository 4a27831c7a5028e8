/*
 * Decodes fax-style bit streams into rows of an ImGearDIB by turning run-length and mode codes
 * into arrays of color-change positions, one array per row. Render decodes one-dimensional lines.
 * RenderRegion decodes two-dimensional lines, each against the previous one. Draw decodes one 1-D
 * line followed by 2-D lines, and Redraw lets a tag bit after each end-of-line marker pick the
 * coding. Paint reads plain inverted bytes. Every entry point calls Attach first, which binds the
 * stream and resets the currentByte and bitPosition cursor that ReadNextByte, the run decoders and
 * the marker scanners all advance. Each line array keeps its used slot count at index 0 and change
 * positions from index 1, closed by repeated width entries.
 */
using System;

using ImageGear.Core;
using Annotations.Model;
using App.ByteConversion;
using App.Core;
using Palettes;
using Resources;

namespace Accessors
{
	internal class FaxDecoder
        : IPageRenderer
	{
		/// <summary>
		/// The values match the numeric mode codes that DecodeTwoDimensionalLine switches on: 11 is
		/// horizontal, 12 is pass, 10 is skip, and 3 to 9 are the vertical offsets from left 3 to
		/// right 3.
		/// </summary>
		private enum FaxModeCode
		{
			Skip = 10,
			Pass = 12,
			Horizontal = 11,
			Vertical0 = 6,
			VerticalRight1 = 7,
			VerticalRight2 = 8,
			VerticalRight3 = 9,
			VerticalLeft1 = 5,
			VerticalLeft2 = 4,
			VerticalLeft3 = 3,
			Extension2 = 16,
			Extension1 = 14,
			Unsupported = 15,
			Extension3 = 17
		}

		//-----------------------------------

		public FaxDecoder(bool bFill, bool bDecodeUntilEODFound)
		{
			// bFill decides whether ReadNextByte maps each byte through BitReversal.Table.
			// bDecodeUntilEODFound decides whether Render, RenderRegion and Redraw store each line
			// only after CopyReferenceLine has swapped its starting color.
			this.reverseBitOrder = bFill;
			this.invertLines = bDecodeUntilEODFound;
		}

		// -------------------------

#region attributes
		private bool	reverseBitOrder;

		private bool	invertLines;

		private BinaryStream	stream;

		private int	dataByteCount;

		private byte	currentByte;

		/// <summary>
		/// Index, counted from the most significant bit of currentByte, of the next bit to read,
		/// from 1 to 7. A value of 0 means the next bit is the top bit of a byte not yet read, so
		/// decoders call ReadNextByte first.
		/// </summary>
		private byte	bitPosition;

		private long	startPosition;

		/// <summary>
		/// The negative values are what the run decoders return instead of a length, so callers
		/// test for color &lt; 0. EOL and INVALID are the table entries that lead to them.
		/// </summary>
		private const short	RUNOUT = -120;
		private const short	ERROR = -121;
		private const short	EOL = 120;
		private const short	INVALID = 121;

#endregion

#region methods

		/// <summary>
		/// Consumes an end-of-line marker only if one comes next. It counts bits up to and
		/// including the first 1 bit, adds them to cEOLNO, and keeps the new position when the
		/// total reaches 12; with cEOLNO at 0 that takes eleven zeros and a one. For example, the
		/// bits 0001 give a count of 4, so the cursor is put back.
		/// </summary>
		private void SkipEndOfLine(int cEOLNO)
		{
			byte bSkipBitred = this.bitPosition;
			byte bDataByte = this.currentByte;

			int	cSkipByteCount = 0;

			// Treating 0 as 8 makes the loop fetch a fresh byte before its first test, which
			// matches what 0 means in bitPosition.
			if (this.bitPosition == 0)
				this.bitPosition = 8;

			while (true)
			{
				if (this.bitPosition >= 8)
				{
					this.ReadNextByte();
					cSkipByteCount++;
					this.bitPosition = 0;
					continue;
				}

				cEOLNO++;
				this.bitPosition++;
				// Bits are tested most significant first; after the increment, bitPosition - 1 is
				// the index of the bit just read.
				if ((this.currentByte & (1 << (7 - (this.bitPosition-1)))) != 0)
					break;
			}

			if ( this.bitPosition > 7 )
				this.bitPosition = 0;

			// A count below 12 is not a marker, so the cursor and the bytes fetched during the
			// scan are rewound and the next run decoder sees the same bits.
			if (cEOLNO < 12)
			{
				this.bitPosition = bSkipBitred;
				this.currentByte = bDataByte;

				if (cSkipByteCount != 0 )
					this.stream.Seek(-cSkipByteCount, Compression.a);
			}
		}


		/// <summary>
		/// Scans forward until a 1 bit closes a run of zeros whose count, including that 1 and the
		/// cEOLNO start value, is at least 12; a shorter run resets the count to 0. The start value
		/// credits zeros already consumed: FindEndOfLine(12) stops at the first 1 bit, and
		/// FindEndOfLine(8) stops after three zeros and a one. No limit is set on how far it reads.
		/// </summary>
		private void FindEndOfLine(int cEOLNO)
		{
			if (this.bitPosition == 0)
				this.bitPosition = 8;

			while (true)
			{
				if (this.bitPosition >= 8)
				{
					this.ReadNextByte();
					this.bitPosition = 0;
					continue;
				}

				cEOLNO++;
				this.bitPosition++;
				if ((this.currentByte & (1 << (7 - (this.bitPosition-1)))) != 0)
				{
					if (cEOLNO >= 12)
						break;
					cEOLNO = 0;
				}
			}

			// A marker that ends on the last bit of a byte leaves bitPosition at 8, which is reset
			// so the next read fetches a new byte.
			if ( this.bitPosition > 7 )
				this.bitPosition = 0;
		}


		/// <summary>
		/// Scans past a leading marker only when bRB is false and bLE is true. Render passes its
		/// bAllowNoEOLseqFix and bIsReverseBlack here; Draw passes false and true.
		/// </summary>
		private void SkipLeadingEndOfLine(bool bRB, bool bLE)
		{
			if (!bRB && bLE )
				this.FindEndOfLine(0);
		}


		/// <summary>
		/// Decodes alternating runs, white first, into pCurLine as running positions clamped to
		/// cLineWidthBits, and stops once the width is reached. With bIsReverseBlack set, any bad
		/// code throws. Otherwise a bad code on the first run of a line flagged by
		/// bLineStartWasNotZero leads to a resync, and a bad code anywhere else closes the line
		/// early with three terminators. For width 100 and runs of 30 and 70, slots 1 and 2 get 30
		/// and 100, and EndLine sets slot 0 to 5.
		/// </summary>
		private void DecodeOneDimensionalLine(int[] pCurLine, int cLineWidthBits, bool bAllowNoEOLseqFix, bool bLineStartWasNotZero, bool bIsReverseBlack)
		{
			int	b0banInBits = 0;
			int	color;
			bool	bIsWhiteRun = true;
			bool	bLineBroken = false;
			int	i = 1;

			do
			{
				if (bIsWhiteRun)
				{
					color = this.DecodeWhiteRun();
				}
				else
				{
					color = this.DecodeBlackRun();
				}

				if (color < 0)
				{
					if (color == ERROR)
					{
						if (bIsReverseBlack)
						{
							ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSED_DATA, ResourceStrings.Rm());
							return;
						}

						// When the first code of a flagged line is unreadable, the decoder rewinds
						// one byte, skips zero bits through the next 1 bit and decodes a white run
						// again. HasReadData ensures the rewind stays at or after the position
						// Attach recorded.
						if ((b0banInBits==0) && bLineStartWasNotZero && this.HasReadData())
						{
							this.stream.Seek(-1, Compression.a);
							this.bitPosition = 0;
							this.FindEndOfLine(12);
							color = this.DecodeWhiteRun();
						}
						else
						{
							this.EndLine(pCurLine, i, cLineWidthBits, true);
							bLineBroken = true;
							break;
						}
					}
					else
					{
						// RUNOUT
						if (bIsReverseBlack)
						{
							ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSED_DATA, ResourceStrings.Rm());
							return;
						}

						// An end-of-line code before the first run of a flagged line counts as a
						// leading marker; FindEndOfLine(8) scans on to the end of a marker and the
						// white run is decoded again.
						if ((b0banInBits==0) && bLineStartWasNotZero)
						{
							// White runout
							this.FindEndOfLine(8);
							color = this.DecodeWhiteRun();
						}
						else
						{
							// Black runout
							if (!bAllowNoEOLseqFix)
							{
								this.FindEndOfLine(8);
								this.EndLine(pCurLine, i, cLineWidthBits, true);
								return;
							}
							else
							{
								// With bAllowNoEOLseqFix set, the rest of the current byte is
								// dropped instead of being searched for a marker, so the next line
								// starts at a byte boundary.
								this.bitPosition = 0;
								this.EndLine(pCurLine, i, cLineWidthBits, true);
								return;
							}
						}
					}
				}

				b0banInBits += color;
				if (b0banInBits > cLineWidthBits)
				{
					b0banInBits = cLineWidthBits;
				}

				CheckLineIndex(pCurLine, i);
				pCurLine[i++] = b0banInBits;
				bIsWhiteRun = !bIsWhiteRun;

			} while (b0banInBits < cLineWidthBits);

			if (!bLineBroken)
				this.EndLine(pCurLine, i, cLineWidthBits, false);

			// The trailer depends on the flags. Strict mode reads nothing more, bAllowNoEOLseqFix
			// drops the rest of the byte, and otherwise SkipEndOfLine consumes a following marker
			// if there is one.
			if (bIsReverseBlack)
				return;

			if (bAllowNoEOLseqFix)
			{
				this.bitPosition = 0;
				return;
			}

			this.SkipEndOfLine(0);
		}

		/// <summary>
		/// Decodes cLines one-dimensional lines from oDst, the stream being read, into rows
		/// starting at nSrcY; nDstY reaches Attach as its byte count. This method's bIsReverseBlack
		/// only controls the leading marker scan, while cMinEOLcount becomes the strict flag of
		/// DecodeOneDimensionalLine. pCurLine is reused for every line, and each row stores the
		/// result of Palettes.D.b on it.
		/// </summary>
		public void Render(BinaryStream oDst, int nDstY, ImGearDIB oSrc, int cLines, int nSrcY, bool bAllowNoEOLseqFix, bool bIsReverseBlack, bool cMinEOLcount)
		{
			DibBitmap pImage = (DibBitmap)oSrc;
			int[] pCurLine = Palettes.D.b(oSrc.Width);
			int[] pPrevLine = null;

			if (this.invertLines)
				pPrevLine = Palettes.D.b(oSrc.Width);

			this.Attach(oDst, nDstY);
			this.SkipLeadingEndOfLine(bAllowNoEOLseqFix, bIsReverseBlack);

			int iOut = 0;
			try
			{
				for(iOut = 0;iOut < cLines;iOut++)
				{
					this.DecodeOneDimensionalLine(pCurLine, oSrc.Width, bAllowNoEOLseqFix, iOut==0, cMinEOLcount);
					if (this.invertLines)
					{
						CopyReferenceLine(pCurLine, pPrevLine);
						pImage.cuv[iOut+nSrcY] = Palettes.D.b(pPrevLine);
					}
					else
					{
						pImage.cuv[iOut+nSrcY] = Palettes.D.b(pCurLine);
					}
				}
			}
			catch(System.IO.EndOfStreamException)
			{
				// A failure raises a warning instead of propagating. iOut steps back one, so the
				// loop below also replaces the row finished just before the failure. A failure
				// while decoding row 5 keeps rows 0 to 3 and fills rows 4 onward; Math.Max keeps a
				// failure on row 0 at 0.
				iOut = Math.Max(0, iOut-1);
				ImGearWarning.Raise(ImGearErrorCodes.DATA_STREAM_INCOMPLETE, ResourceStrings.RN());
			}
			catch(ImGearException err)
			{
				iOut = Math.Max(0, iOut-1);
				ImGearWarning.Raise(err.ErrorCode, err.Message);
			}

			// hasn't read line beyond the error. fill the rest with white
			for( ;iOut < cLines;iOut++)
			{
				pImage.cuv[iOut+nSrcY] = Palettes.D.a(oSrc.Width);
			}
		}


		private bool HasReadData()
		{
			return this.stream.Position() > this.startPosition;
		}

		private void Attach(BinaryStream pData, int cDataBytes)
		{
			this.stream = pData;
			this.dataByteCount = cDataBytes;
			this.startPosition = pData.Position();
			this.currentByte = 0;
			this.bitPosition = 0;
		}

		private void ReadNextByte()
		{
			if (this.reverseBitOrder)
			{
				this.currentByte = App.ByteConversion.BitReversal.Table[this.stream.ReadByte()];
				return;
			}
			this.currentByte = this.stream.ReadByte();
		}


		/// <summary>
		/// Decodes two-dimensional lines, each against the previous decoded line held in
		/// pBlackLine, with the same storing, optional color swap and failure handling as Render.
		/// No leading marker is scanned, and lineWasZeroAtStart is false on every call, so
		/// extension codes close a line without a marker search.
		/// </summary>
		public void RenderRegion(BinaryStream oDst, int nDstY, ImGearDIB oSrc, int cLines, int nSrcY)
		{
			DibBitmap pImage = (DibBitmap)oSrc;
			int[] pCurLine = Palettes.D.b(oSrc.Width);
			int[] pBlackLine = Palettes.D.b(oSrc.Width);
			int[] pPrevLine = null;
			if (this.invertLines)
				pPrevLine = Palettes.D.b(oSrc.Width);

            // The first line is decoded against a reference whose first change positions all equal
            // the full width, so that reference has no color changes.
            pBlackLine[0] = 8;
            pBlackLine[1] = pBlackLine[2] = pBlackLine[3] = oSrc.Width;

			this.Attach(oDst, nDstY);

			int iOut = 0;
			try
			{
				for(iOut = 0;iOut < cLines;iOut++)
				{
                    bool lineWasZeroAtStart = false;
					this.DecodeTwoDimensionalLine(pCurLine, pBlackLine, oSrc.Width, ref lineWasZeroAtStart);
                    // Only the pCurLine[0] slots in use are copied, which makes the new line the
                    // reference for the next one.
                    Array.Copy(pCurLine, 0, pBlackLine, 0, pCurLine[0]);

					if (this.invertLines)
					{
						CopyReferenceLine(pCurLine, pPrevLine);
						pImage.cuv[iOut+nSrcY] = Palettes.D.b(pPrevLine);
					}
					else
					{
						pImage.cuv[iOut+nSrcY] = Palettes.D.b(pCurLine);
					}
				}
			}
			catch(System.IO.EndOfStreamException)
			{
				iOut = Math.Max(0, iOut-1);
				ImGearWarning.Raise(ImGearErrorCodes.DATA_STREAM_INCOMPLETE, ResourceStrings.RN());
			}
			catch(ImGearException err)
			{
				iOut = Math.Max(0, iOut-1);
				ImGearWarning.Raise(err.ErrorCode, err.Message);
			}

			// hasn't read line beyond the error. fill the rest with white
			for( ;iOut < cLines;iOut++)
			{
				pImage.cuv[iOut+nSrcY] = Palettes.D.a(oSrc.Width);
			}
		}

		/// <summary>
		/// Reads ceil(width / 8) bytes per row, XORs each byte with 0xff and hands the buffer and
		/// pCurLine to Palettes.D.A before storing the row. There is no marker handling and no
		/// catch block, so stream exceptions reach the caller; a width of 0 stores no rows.
		/// </summary>
		public void Paint(BinaryStream oDst, int nDstY, ImGearDIB oSrc, int cLines, int nSrcY)
		{
			DibBitmap pImage = (DibBitmap)oSrc;
			int[] pCurLine = Palettes.D.b(oSrc.Width);

			this.Attach(oDst, nDstY);

			int nLongCount;
			// The buffer is rounded up to 32 bits while only nLongCount bytes are filled. For
			// width 100 the buffer is 16 bytes, 13 are read per row, and bytes 13 to 15 stay zero.
			byte[] pLine = new byte[((oSrc.Width + 31L) & (~31L))/8];

			if (oSrc.Width % 8 == 0)
			{
				nLongCount = oSrc.Width / 8;
			}
			else
			{
				nLongCount = oSrc.Width / 8 + 1;
			}

		    if (nLongCount > 0)
		    {
		        for (int i = 0; i < cLines; i++)
		        {
		            for (int j = 0; j < nLongCount; j++)
		            {
		                this.ReadNextByte();
		                pLine[j] = (byte)(0xff ^ this.currentByte);
		            }

		            Palettes.D.A(pLine, 0, pCurLine, oSrc.Width);
		            pImage.cuv[i + nSrcY] = Palettes.D.b(pCurLine);
		        }
		    }
		}


		/// <summary>
		/// Scans to the first marker, skips one bit, decodes a one-dimensional first line, skips
		/// another bit, then decodes the remaining lines two-dimensionally, each against the line
		/// before. Here pBlackLine receives each new line and pCurLine holds the reference. The
		/// first line is decoded outside the try block, so its failures reach the caller.
		/// </summary>
		public void Draw(BinaryStream oDst, int nDstY, ImGearDIB oSrc, int cLines, int nSrcY)
		{
			DibBitmap pImage = (DibBitmap)oSrc;
			int[] pCurLine = Palettes.D.b(oSrc.Width);
			int[] pBlackLine = Palettes.D.b(oSrc.Width);

			this.Attach(oDst, nDstY);
			this.SkipLeadingEndOfLine(false, true);

			// Consumes one bit without testing it, fetching a byte first when needed; bitPosition
			// 7 becomes 8 and wraps to 0, so the next read fetches a new byte.
			if (this.bitPosition == 0)
			{
				this.ReadNextByte();
			}

			this.bitPosition++;

			if (this.bitPosition == 8)
			{
				this.bitPosition = 0;
			}

            pBlackLine[0] = 8;
            pBlackLine[1] = pBlackLine[2] = pBlackLine[3] = oSrc.Width;

			this.DecodeOneDimensionalLine(pBlackLine, oSrc.Width, false, false, false);
            Array.Copy(pBlackLine, 0, pCurLine, 0, pBlackLine[0]);

            pImage.cuv[nSrcY] = Palettes.D.b(pBlackLine);

			if (this.bitPosition == 0)
			{
				this.ReadNextByte();
			}

			this.bitPosition++;

			if (this.bitPosition == 8)
			{
				this.bitPosition = 0;
			}

			int iOut = 0;

			try
			{
				for(iOut = 1;iOut < cLines;iOut++)
				{
                    bool skipEOL = false;
					this.DecodeTwoDimensionalLine(pBlackLine, pCurLine, oSrc.Width, ref skipEOL);
					Array.Copy(pBlackLine, 0, pCurLine, 0, pBlackLine[0]);

					pImage.cuv[iOut+nSrcY] = Palettes.D.b(pBlackLine);
				}
			}
			catch(System.IO.EndOfStreamException)
			{
				iOut = Math.Max(0, iOut-1);
				ImGearWarning.Raise(ImGearErrorCodes.DATA_STREAM_INCOMPLETE, ResourceStrings.RN());
			}
			catch(ImGearException err)
			{
				iOut = Math.Max(0, iOut-1);
				ImGearWarning.Raise(err.ErrorCode, err.Message);
			}

			// hasn't read line beyond the error. fill the rest with white
			for( ;iOut < cLines;iOut++)
			{
				pImage.cuv[iOut+nSrcY] = Palettes.D.a(oSrc.Width);
			}
		}

		/// <summary>
		/// Swaps the color a line starts with by adding or removing a zero-length first run. If the
		/// first change is at 0, it is dropped and the remaining entries shift left; otherwise a 0
		/// is inserted at slot 1 and the entries shift right. Slot 0 moves by one either way. For
		/// example, {5,30,100,100,100} becomes {6,0,30,100,100,100}, and applying it again gives
		/// back the first.
		/// </summary>
		public static void CopyReferenceLine(int[] pBlackLine, int[] pNewBlackLine)
		{
			if (pBlackLine[1] == 0)
			{
				pNewBlackLine[0] = pBlackLine[0]-1;
				for(int i = 1;i < pNewBlackLine[0];i++)
					pNewBlackLine[i] = pBlackLine[i+1];
			}
			else
			{
				pNewBlackLine[0] = pBlackLine[0]+1;
				pNewBlackLine[1] = 0;
				for(int i = 2;i < pNewBlackLine[0];i++)
					pNewBlackLine[i] = pBlackLine[i-1];
			}
		}


		private static void CheckLineIndex(int[] pLine, int index)
		{
			if (index < 0 || index >= pLine.Length)
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSED_DATA, ResourceStrings.Rm());
		}

		/// <summary>
		/// Closes a line at slot i by writing the width c twice, or three times when b is set, then
		/// stores the next free slot in slot 0 as the count that later Array.Copy calls use. The
		/// bounds check covers the highest slot written.
		/// </summary>
		private void EndLine(int[] pCurLine, int i, int c, bool b)
		{
			CheckLineIndex(pCurLine, b ? i + 2 : i + 1);
			pCurLine[i++] = c;
			pCurLine[i++] = c;
			if (b)
				pCurLine[i++] = c;
			pCurLine[0] = i;
		}


		/// <summary>
		/// Decodes one white run through tables indexed by bitPosition and currentByte. A negative
		/// entry means the code continues into the next byte and gives the row to look up with it.
		/// Entries below 64 finish the run and are returned plus any accumulated amount. Entries
		/// from 64 up to EOL add Placeholder.b[entry, 2], and decoding continues. EOL moves the
		/// cursor past the code and returns RUNOUT; INVALID returns ERROR.
		/// </summary>
		private int DecodeWhiteRun()
		{
			short myField;
			int color = 0;

			while (true)
			{
				if (this.bitPosition==0)
					this.ReadNextByte();

				myField = Placeholder.a[this.bitPosition, this.currentByte];

				while (myField < 0)
				{
					this.ReadNextByte();
					myField = Placeholder.a[-myField, this.currentByte];
				}

				if (myField < EOL)
				{
					this.bitPosition = Placeholder.boo[myField, this.bitPosition];

					if (myField<64)
						return color+myField;

					color += Placeholder.b[myField, 2];
				}
				else if (myField == EOL)
				{
					this.bitPosition = Placeholder.boo[104, this.bitPosition];
					return RUNOUT;
				}
				else if (myField == INVALID)
				{
					return ERROR;
				}
			}
		}

		/// <summary>
		/// Same procedure as DecodeWhiteRun, using Placeholder.bom, Placeholder.bon and
		/// Placeholder.C.
		/// </summary>
		private int DecodeBlackRun()
		{
			short myField;
			int color = 0;

			while (true)
			{
				if (this.bitPosition==0)
					this.ReadNextByte();

				myField = Placeholder.bom[this.bitPosition, this.currentByte];

				while (myField < 0)
				{
					this.ReadNextByte();
					myField = Placeholder.bom[-myField, this.currentByte];
				}

				if (myField < EOL)
				{
					this.bitPosition = Placeholder.bon[myField, this.bitPosition];

					if (myField<64)
						return color+myField;

					color += Placeholder.C[myField, 2];
				}
				else if (myField == EOL)
				{
					this.bitPosition = Placeholder.bon[104, this.bitPosition];
					return RUNOUT;
				}
				else if (myField == INVALID)
				{
					return ERROR;
				}
			}
		}


		/// <summary>
		/// Decodes one line against the reference pBlackLine. b0banInBits is the current position
		/// and starts at -1, before the line; i walks the reference slots and j fills pCurLine from
		/// slot 1. Odd slots hold changes into black and even slots hold changes into white, so the
		/// parity tests pick the next reference change into the color being left. An unreadable
		/// run, an extension code, or a left-vertical change that goes backwards closes the line
		/// early.
		/// </summary>
		private void DecodeTwoDimensionalLine(int[] pCurLine, int[] pBlackLine, int cLineWidthBits, ref bool bLineStartWasNotZero)
		{
			int b0banInBits = -1;
			int	color, color2;
			int	y;
			bool	bIsWhiteRun = true;
			int	i = 1, j = 1;

			do
			{
				if (this.bitPosition == 0 || this.bitPosition > 7)
					this.ReadNextByte();

				y = Placeholder.A[ this.bitPosition, this.currentByte ];
				// Each entry packs the new bitPosition in its high byte and the mode code in its
				// low byte.
				this.bitPosition = (byte)((y) >> 8);
				y &= 0xff;

				// Horizontal mode carries two explicit runs in the current color order, and they
				// are appended as positions without switching color; a position of -1 counts as 0.
				// Skip codes after them are read past. Unless another horizontal code follows, i
				// is advanced past reference changes at or before the new position.
				while (y == 11)
				{
					if (bIsWhiteRun)
					{
						color = this.DecodeWhiteRun();
						color2 = this.DecodeBlackRun();
					}
					else
					{
						color = this.DecodeBlackRun();
						color2 = this.DecodeWhiteRun();
					}

					if (color < 0 || color2 < 0)
					{
						this.EndLine(pCurLine, j, cLineWidthBits, true);
						return;
					}

					CheckLineIndex(pCurLine, j + 1);
					if (b0banInBits < 0)
						b0banInBits = 0;
					b0banInBits += color;
					if (b0banInBits > cLineWidthBits)
					{
						b0banInBits = cLineWidthBits;
					}
					else
					{
						pCurLine[j++] = b0banInBits;
						b0banInBits += color2;
						if (b0banInBits > cLineWidthBits)
							b0banInBits = cLineWidthBits;
					}
					pCurLine[j++] = b0banInBits;

					if (b0banInBits == cLineWidthBits)
					{
						this.EndLine(pCurLine, j, cLineWidthBits, false);
						return;
					}

					do
					{
						if (this.bitPosition==0 || this.bitPosition>7)
							this.ReadNextByte();

						y = (Placeholder.A[this.bitPosition, this.currentByte]);
						this.bitPosition = (byte)((y) >> 8);
						y &= 0xff;
					}
					while (y == 10 );

					if (y != 11)
					{
						while (pBlackLine[i] <= b0banInBits)
						{
							i++;
						}
					}
				}

				switch(y)
				{
					// Vertical left places the change at the chosen reference change minus 6 - y,
					// so y values 5, 4 and 3 subtract 1, 2 and 3; a reference change at 40 with y
					// 4 gives 38. i is restored to f and then advanced from there.
					case 3:
					case 4:
					case 5:
					{
						int f = i;
						if (b0banInBits == -1)
						{
							b0banInBits = pBlackLine[i];
						}
						else if (bIsWhiteRun)
						{ // need white,black,white,black,...,black,white,...
							if ((i & 1)!=0)
							{
								b0banInBits = pBlackLine[i];
							}
							else
							{
								b0banInBits = pBlackLine[ i = i+1 ];
							}
						}
						else
						{ // need black,white,black,white,...,white,black,...
							if ((i & 1)!=0)
							{
								b0banInBits = pBlackLine[ i = i+1 ];
							}
							else
							{
								b0banInBits = pBlackLine[i];
							}
						}

						b0banInBits -= 6 - y;
						i = f;

						if (b0banInBits < 0 )
							b0banInBits = 0;

						// A change before the previous one would break ascending order, so the
						// line is closed early; slot 1 has no previous change to compare with.
						if ((b0banInBits < pCurLine[j-1])&&(j != 1))
						{
							this.EndLine(pCurLine, j, cLineWidthBits, true);
							return;
						}

						bIsWhiteRun = !bIsWhiteRun;

						CheckLineIndex(pCurLine, j);
						pCurLine[j++] = b0banInBits;

						if (b0banInBits == cLineWidthBits)
						{
							this.EndLine(pCurLine, j, cLineWidthBits, false);
							return;
						}

						while (pBlackLine[i] <= b0banInBits)
						{
							i++;
						}
						break;
					}

					// Vertical right adds y - 6, so y values 7, 8 and 9 add 1, 2 and 3; the result
					// is clamped to the width, and i moves past the reference change used.
					case 7:
					case 8:
					case 9:
						if (b0banInBits == -1)
						{
							b0banInBits = pBlackLine[i++];
						}
						else if (bIsWhiteRun)
						{ // need white,black,white,black,...,black,white,...
							if ((i & 1)!=0)
							{
								b0banInBits = pBlackLine[i++];
							}
							else
							{
								i++;
								b0banInBits = pBlackLine[i++];
							}
						}
						else
						{ // need black,white,black,white,...,white,black,...
							if ((i & 1)!=0)
							{
								i++;
								b0banInBits = pBlackLine[i++];
							}
							else
							{
								b0banInBits = pBlackLine[i++];
							}
						}

						b0banInBits += y-6;

						if (b0banInBits > cLineWidthBits)
						{
							b0banInBits = cLineWidthBits;
						}

						bIsWhiteRun = !bIsWhiteRun;

						CheckLineIndex(pCurLine, j);
						pCurLine[j++] = b0banInBits;

						if (b0banInBits == cLineWidthBits)
						{
							this.EndLine(pCurLine, j, cLineWidthBits, false);
							return;
						}

						while (pBlackLine[i] <= b0banInBits)
						{
							i++;
						}
						break;

					case 10:
						break;

					// Vertical 0 takes the reference change as it is. Reaching the width breaks
					// out of the switch, and the loop condition then closes the line.
					case 6:
						if (b0banInBits == -1)
						{
							b0banInBits = pBlackLine[i++];
						}
						else if (bIsWhiteRun)
						{ // need white,black,white,black,...,black,white,...
							if ((i & 1) != 0)
							{
								b0banInBits = pBlackLine[i++];
							}
							else
							{
								i++;
								b0banInBits = pBlackLine[i++];
							}
						}
						else
						{ // need black,white,black,white,...,white,black,...
							if ((i & 1) != 0)
							{
								i++;
								b0banInBits = pBlackLine[i++];
							}
							else
							{
								b0banInBits = pBlackLine[i++];
							}
						}

						bIsWhiteRun = !bIsWhiteRun;

						CheckLineIndex(pCurLine, j);
						pCurLine[j++] = b0banInBits;

						if (b0banInBits == cLineWidthBits)
						{
							break;
						}

						while (pBlackLine[i] <= b0banInBits)
						{
							i++;
						}
						break;

					// Pass mode moves the position to the reference change after the next one
					// without writing a change or switching color. With reference changes at 20
					// and 50 in slots 1 and 2 and a position of -1, the new position is 50. A line
					// that ends right after a pass gets three terminators.
					case 12:
						if (b0banInBits == -1)
						{
							i++;
							b0banInBits = pBlackLine[i++];
						}
						else if (bIsWhiteRun)
						{
							// need white,black,white,black,...,black,white,...
							if ((i & 1)!=0)
							{
								i++;
								b0banInBits = pBlackLine[i++];
							}
							else
							{
								i += 2;
								b0banInBits = pBlackLine[i++];
							}
						}
						else
						{
							// need black,white,black,white,...,white,black,...
							if ((i & 1)!=0)
							{
								i += 2;
								b0banInBits = pBlackLine[i++];
							}
							else
							{
								i++;
								b0banInBits = pBlackLine[i++];
							}
						}
						if (b0banInBits == cLineWidthBits)
							break;

						while (pBlackLine[i] <= b0banInBits)
						{
							i++;
						}
						break;

					case 15:
						ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSED_DATA, ResourceStrings.Rm());
						return;

					// Extension codes close the line early. If the caller's flag is set, the
					// decoder first scans for a marker and clears the flag through ref, so Redraw
					// does not scan again.
					case 14:
					case 16:
					case 17:
						if (bLineStartWasNotZero)
						{
							this.FindEndOfLine(6);
							bLineStartWasNotZero = false;
						}
						this.EndLine(pCurLine, j, cLineWidthBits, true);
						return;

					default:
						ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSED_DATA, ResourceStrings.Rm());
						return;
				}
			} while (b0banInBits < cLineWidthBits);

			this.EndLine(pCurLine, j, cLineWidthBits, (y == 12));
		}

		/// <summary>
		/// Each line follows a marker and a tag bit: a tag test of zero selects two-dimensional
		/// decoding against the previous line, and anything else selects one-dimensional decoding.
		/// bIsFirstLine carries that choice between iterations. After a two-dimensional line the
		/// next iteration scans for a marker first, while DecodeOneDimensionalLine has already
		/// consumed a trailing marker if one was present. Storing, color swap and failure handling
		/// follow Render.
		/// </summary>
		public void Redraw(BinaryStream oDst, int nDstY, ImGearDIB oSrc, int cLines, int nSrcY)
		{
			DibBitmap pImage = (DibBitmap)oSrc;
			int[] pCurLine = Palettes.D.b(oSrc.Width);
			int[] pBlackLine = Palettes.D.b(oSrc.Width);
			int[] pPrevLine = null;

			if (this.invertLines)
				pPrevLine = Palettes.D.b(oSrc.Width);

			this.Attach(oDst, nDstY);

			bool	bIsFirstLine = true;
			int iOut = 0;

			try
			{
				for(iOut = 0;iOut < cLines;iOut++)
				{
					if (bIsFirstLine)
						this.FindEndOfLine(0);
					if (this.bitPosition==0)
						this.ReadNextByte();

					// The tag is tested by ANDing currentByte with the Placeholder.bop entry for
					// bitPosition, and then that bit is consumed as in Draw.
					bIsFirstLine = (this.currentByte & Placeholder.bop[this.bitPosition]) == 0;

					this.bitPosition++;

					if (this.bitPosition==8)
						this.bitPosition=0;
					if (bIsFirstLine)
                    {
						this.DecodeTwoDimensionalLine(pCurLine, pBlackLine, oSrc.Width, ref bIsFirstLine);
                    }
					else
                    {
						this.DecodeOneDimensionalLine(pCurLine, oSrc.Width, false, false, false);
                    }
					Array.Copy(pCurLine, 0, pBlackLine, 0, pCurLine[0]);

					if (this.invertLines)
					{
						CopyReferenceLine(pCurLine, pPrevLine);
						pImage.cuv[iOut+nSrcY] = Palettes.D.b(pPrevLine);
					}
					else
					{
						pImage.cuv[iOut+nSrcY] = Palettes.D.b(pCurLine);
					}
				}
			}
			catch(System.IO.EndOfStreamException)
			{
				iOut = Math.Max(0, iOut-1);
				ImGearWarning.Raise(ImGearErrorCodes.DATA_STREAM_INCOMPLETE, ResourceStrings.RN());
			}
			catch(ImGearException err)
			{
				iOut = Math.Max(0, iOut-1);
				ImGearWarning.Raise(err.ErrorCode, err.Message);
			}

			// hasn't read line beyond the error. fill the rest with white
			for( ;iOut < cLines;iOut++)
			{
				pImage.cuv[iOut+nSrcY] = Palettes.D.a(oSrc.Width);
			}
		}
#endregion
	}
}
