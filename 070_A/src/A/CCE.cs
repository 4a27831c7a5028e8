/*
 * Cleans up one-bit-per-pixel raster pages: it erases solid lines, dotted lines, punch holes,
 * border marks and solid blocks, crops a page to its inked area, inverts mostly black pages or
 * dense boxed regions, and turns a page 180 degrees when its text geometry calls for it. The
 * public single-letter methods forward to private routines, and the page-level routines act only
 * when the page's DIB is a KBB. Most routines follow one path: collect blocks or runs through NBE
 * and XBE, reject candidates by writing -1 into a block's A field or tag keepers through A or E,
 * then rewrite each affected row of dib.D by unpacking it to one byte per pixel, setting pixels
 * and packing it back. In these unpacked rows a set bit is treated as white and a clear bit as
 * black. Routines that rotate, crop or invert hand their result back through page.VC, while the
 * line, dot and hole erasers replace rows of the given KBB directly.
 */
using System;
using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.Processing.ImageClean;

namespace A
{
	internal sealed class CCE
	{
		/// <summary>
		/// The private constructor keeps the class from being instantiated; every member is static.
		/// </summary>
		private CCE() {}

		/// <summary>
		/// A candidate straight line from the angle/distance vote in VoteDottedLines: Angle is in
		/// degrees, Sin and Cos are scaled by 65536, Distance is the vote bucket index times 2 in
		/// pixels, Votes is that bucket's count, and Members collects indices of blocks whose
		/// midpoints lie within 2 pixels of the line.
		/// </summary>
		internal class DotLine
		{
			internal double Angle;
			internal int    Sin;
			internal int    Cos;
			internal double Distance;
			internal int    Votes;
			internal LBE	Members;
			internal DotLine() {Members = new LBE();}
		}

		/// <summary>
		/// Node of a singly linked list inside a TextLine; InsertIntoLine keeps each list ordered
		/// by ascending CenterX.
		/// </summary>
		private class LineItem
		{
			internal int      Index;	// block's number (first one has number 0)
			internal int      CenterX;	// x-coordinate of middle point
			internal LineItem Next;		// pointer to the next item

			internal LineItem()
			{
				Index = 0;
				CenterX = 0;
				Next = null;
			}
		}

		/// <summary>
		/// One text band found by BuildTextLines; the dummy Head made here is replaced by null
		/// before BuildTextLines fills the band, and Count grows through InsertIntoLine.
		/// </summary>
		private class TextLine
		{
			internal LineItem Head;		// head of list
			internal int      Count;	// number of items in list
			internal int      CenterY;	// y-coordinate of the items in the list

			internal TextLine()
			{
				Head = new LineItem();
				Count = 0;
				CenterY = 0;
			}
		}

		/// <summary>
		/// Array of bands ordered from top to bottom, with Count equal to Lines.Length once
		/// BuildTextLines has run.
		/// </summary>
		private class TextLines
		{
			internal TextLine[] Lines;	// all lists of lines
			internal int        Count;	// number of lists

			internal TextLines()
			{
				Lines = null;
				Count = 0;
			}
		}

		/// <summary>
		/// Returns whatever MeasureDib computes, which is 0 when the page's DIB is not a KBB.
		/// </summary>
		public static int A(ImGearRasterPage page, int value)
		{
			return MeasureDib(page.DIB, value);
		}

		public static void B(ImGearRasterPage page, ImGearICBorderOptions options)
		{
			RemoveBorders(page, options);
		}

		public static void C(ImGearRasterPage page, int minWidth, int minHeight, int gap, int minSize, int maxSize, int margin)
		{
			InvertBoxedText(page, minWidth, minHeight, gap, minSize, maxSize, margin);
		}

		/// <summary>
		/// Same as the full overload with minSize 10, maxSize 100 and margin 10.
		/// </summary>
		public static void C(ImGearRasterPage page, int minWidth, int minHeight, int gap)
		{
			InvertBoxedText(page, minWidth, minHeight, gap, 10, 100, 10);
		}

		public static void D(ImGearPage page, ImGearICDocumentType documentType)
		{
			CorrectOrientation(page, documentType);
		}

		public static void E(ImGearPage page, int percentage)
		{	
			InvertMostlyBlack(page, percentage);
		}

		public static void F(ImGearPage page)
		{
			DB(page);
		}

		//punch holes
		public static void G(ImGearPage page, ImGearICPunchHoleOptions options)
		{
			M(page, options);
		}

		//remove dotted lines
		public static void H(ImGearPage page, ImGearICDotLineOptions options)
		{
			N(page, options);
		}

		//remove straight solid lines
		public static void I(ImGearPage page, ImGearICLineOptions options)
		{
			O(page, options);
		}
		
		/// <summary>
		/// J, K and L return fresh default option objects; M, N and O build the same defaults
		/// themselves when passed null.
		/// </summary>
		public static ImGearICLineOptions J()
		{
			return new ImGearICLineOptions();
		}

		public static ImGearICPunchHoleOptions K()
		{
			return new ImGearICPunchHoleOptions();
		}

		public static ImGearICDotLineOptions L()
		{
			return new ImGearICDotLineOptions();
		}

		/// <summary>
		/// A null options object is replaced by defaults; a page whose DIB is not a KBB is left
		/// unchanged, with no error.
		/// </summary>
		public static void M(ImGearPage page, ImGearICPunchHoleOptions options)
		{
			ImGearDIB	  dib = page.DIB;
			ImGearICPunchHoleOptions usedOptions = (options != null) ? options : new ImGearICPunchHoleOptions();

			if (dib is KBB)
			{
				T((KBB)dib, usedOptions);
			}
		}

		/// <summary>
		/// Dotted-line counterpart of M: null options become defaults and only a KBB DIB is
		/// processed.
		/// </summary>
		public static void N(ImGearPage page, ImGearICDotLineOptions options)
		{
			ImGearDIB	   dib = page.DIB;
			ImGearICDotLineOptions usedOptions = (options != null) ? options : new ImGearICDotLineOptions();

			if (dib is KBB)
			{
				S((KBB)dib, usedOptions);
			}
		}

		/// <summary>
		/// Solid-line counterpart of M: null options become defaults and only a KBB DIB is
		/// processed.
		/// </summary>
		public static void O(ImGearPage page, ImGearICLineOptions options)
		{
			ImGearDIB		dib = page.DIB;
			ImGearICLineOptions usedOptions = (options != null) ? options : new ImGearICLineOptions();

			if (dib is KBB)
			{
				P((KBB)dib, usedOptions);
			}
		}

		///<summary>Remove straight solid lines from an image.</summary>
		///<param name="dib">Image to remove lines from.</param>
		///<param name="options">Remove solid lines options.</param>
		///<remarks>
		///<para>
		///This function removes solid straight lines from an image. This includes the long
		///unhyphenated horizontal lines found on many forms and the vertical lines that are printed
		///to the left and right of the field of horizontal lines.
		///</para>
		///<para>
		///You can remove horizontal lines, vertical lines, or both types of lines.
		///</para>
		///</remarks>
		public static void P(KBB dib, ImGearICLineOptions options)
		{
			// Classification must run before erasure because EraseSolidLines whitens only blocks
			// whose A field ClassifySolidLines has set to 1; nothing happens when XBE.A returns
			// false.
			MBE       lines;
			lines = new MBE();
			bool initialized = NBE.B(lines);
			if (XBE.A(dib, lines))
			{
				ClassifySolidLines(ref lines, dib, options);
				EraseSolidLines(ref lines, dib, options);
			}
		}

		/// <summary>
		/// Whitens every block in lines.A whose A field is 1, replacing each of its rows across the
		/// block's column span.
		/// </summary>
		private static void EraseSolidLines(ref MBE lines, KBB dib, ImGearICLineOptions options)
		{
			int			  i, j, n;
			LBE			  runs;
			runs = new LBE();

			int width, height;
			byte[] scanLine = null;

			if (!NBE.K(ref runs))
				return;
			width  = dib.Width;
			height = dib.Height;

			// Builds one width-length scratch byte row per image row; NBE.G(runs, j) later returns
			// the scratch row for offset j inside the current block, not for absolute row j.
			bool sized = NBE.E(ref runs, height);
			for (i = 0; i < height; i++)
			{
				scanLine = new byte[width];
				NBE.M(ref runs, scanLine);
			}
	
			for (n = 0; n < lines.A.A; n++)
			{
				// One bit per pixel, rounded up to whole bytes: a width of 1000 gives 125 bytes, a
				// width of 1001 gives 126.
				byte[] bits = new byte[(dib.Width + 7) / 8];
				int[] pArr = GDB.M(dib.Width);
				
				VBE block = (VBE)NBE.G(lines.A, n);
			
				if (block.A == 1)
				{
					for (j = 0; j < block.B.Height; j++) 
					{
						// Rows for which GDB.I is true are read through the pArr placeholder built
						// from the image width instead of the stored row.
						int[] ptr = dib.D[j + block.B.Top];
						if (GDB.I(ptr))
							ptr = pArr;
						GDB.S(ptr, bits, 0, -1);
					
						scanLine = (byte[])NBE.G(runs, j);

						int size;
						//need one bit per pixel
						size = scanLine.Length;
						// Unpacks most-significant bit first: pixel z lives in byte z/8 under mask
						// 1 << (7 - z%8), so pixel 10 is byte 1, mask 0x20.
						for(int z = 0; z < size; z++)
						{
							if ((bits[z/8] & (1 << (7 - z%8))) != 0)
								//bit is 1
								scanLine[z] = 1;
							else
								scanLine[z] = 0; 
						}
					
						// Sets the block's columns to 1, the white value these routines write when
						// erasing.
						for (i = 0; i < block.B.Width; i++) 
							scanLine[i + block.B.Left] = 1;
		
						{
							// Packs the edited byte row back into bits in the same
							// most-significant-bit-first order.
							for(int z = 0; z < size; z++)
							{
								int wh = z/8, rem = z%8;
								if (scanLine[z] != 0) //bit is 1
									bits[wh] = (byte)(bits[wh] | (1 << (7 - rem)));
								else //bit is 0
									bits[wh] = (byte)(bits[wh] & (~(1 << (7 - rem))));
							}
						}
						// The image row is replaced by a newly built row rather than edited in
						// place.
						int[] tmp;
						tmp = GDB.O(dib.Width);
						GDB.R(bits, 0, tmp, dib.Width);
						dib.D[j + block.B.Top] = GDB.P(tmp);
					}
				}
			}
		}

		/// <summary>
		/// Turns the line options into pixel thresholds, then, for each group in lines.B, looks for
		/// a member block that is a long thin horizontal or vertical stroke; in a qualifying group
		/// it tags member blocks with A = 1 for erasure, together with short thin children of those
		/// blocks.
		/// </summary>
		private static void ClassifySolidLines(ref MBE lines, KBB dib, ImGearICLineOptions options)
		{
			int			  n;
			int			  lines_num = 0;
			// Resolution is converted to units per meter and reduced to integers by truncating
			// division, so the later mm-to-pixel formula divides by 1000.
			ImGearResolution  res = (ImGearResolution)dib.ImageResolution;
			res.ConvertUnits(ImGearResolutionUnits.METERS);
			int XResolution = res.XNumerator/res.XDenominator;
			int YResolution = res.YNumerator/res.YDenominator;

			// When the truncated ratio is 0, a fixed default of 11811 is used so the thresholds
			// below do not collapse to 0.
			if (XResolution == 0)
				XResolution = 11811;
			if (YResolution == 0)
				YResolution = 11811;

			int maxWidth, minLength, maxBreak;

			// Converts to pixels as millimeters times resolution over 1000: MaxWidth 0.5 mm at
			// 11811 gives 5.9, truncated to 5 pixels; inch values are first multiplied by 25.4.
			// All three thresholds use the X resolution, even for vertical lines.
			if (options.Unit != ImGearICUnits.PIXEL)
			{
				maxWidth	= (int)(ToMillimeters(options.Unit, options.MaxWidth)	* XResolution/1000.0);
				minLength	= (int)(ToMillimeters(options.Unit, options.MinLength)	* XResolution/1000.0);
				maxBreak	= (int)(ToMillimeters(options.Unit, options.MaxBreak)	* XResolution/1000.0); 
			}
			else
			{
				maxWidth	= (int)options.MaxWidth;
				minLength	= (int)options.MinLength;
				maxBreak	= (int)options.MaxBreak; 
			}

			// With angleDelta 0 the sine is 0, Math.Max returns 1.0, and minLength is left
			// unchanged.
			double angleDelta = 0;

			minLength = (int)(minLength / Math.Max(1.0,minLength*Math.Sin(angleDelta)));

			for (n = 0; n < lines.B.A; n++)
			{
				WBE t = (WBE)NBE.G(lines.B, n);
				// 5 marks the group as not qualifying; it becomes 1 as soon as one member block
				// passes a direction test.
				t.A = 5;
				if (t != null)
				{
					int m = 0;
					t.B = new ImGearRectangle(0,0);
					// t.B grows to the union of the member rectangles visited; because of the
					// break below, it covers members only up to the first qualifying one.
					for (m = 0; m < t.C.A; m++)
					{
						int number = (int)NBE.G(t.C, m);
						VBE block = (VBE)NBE.G(lines.A, number);
						if (m == 0)
						{
							t.B = block.B;
						}
						else
						{
							t.B.Left   = Math.Min(t.B.Left, block.B.Left);
							t.B.Top    = Math.Min(t.B.Top, block.B.Top);
							t.B.Right  = Math.Max(t.B.Right, block.B.Right);
							t.B.Bottom = Math.Max(t.B.Bottom, block.B.Bottom);
						}
						// Horizontal test with strict bounds: with minLength 100 and maxWidth 5, a
						// 300x3 block passes, while a 300x5 or 100x3 block fails.
						if (((options.Direction & ImGearICDirection.HORIZONTAL) != 0) && 
							(block.B.Width > minLength))
						{
							if (block.B.Height < maxWidth)
							{
								t.A = 1;
							}
						}
						if ((options.Direction & ImGearICDirection.VERTICAL) != 0)
						{
							if (block.B.Height > minLength) 
							{
								if (block.B.Width < maxWidth)
								{
									t.A = 1;
								}
							}
						}
						// lines_num counts qualifying groups; the break stops scanning members
						// once the group has qualified.
						if (t.A == 1)
						{
							lines_num++;
							break;
						}
					}
					if (t.A == 1)
					{
						m = 0;
						for (m = 0; m < t.C.A; m++)
						{
							int number = (int)NBE.G(t.C, m);
							VBE block = (VBE)NBE.G(lines.A, number);
							// Member test for erasure, with inclusive bounds unlike the strict
							// tests above: a block exactly minLength long or exactly maxWidth
							// thick still counts.
							bool isHorz = ((options.Direction & ImGearICDirection.HORIZONTAL) != 0) &&
								!((block.B.Width < minLength) || (block.B.Height > maxWidth));
							bool isVert = ((options.Direction & ImGearICDirection.VERTICAL) != 0) &&
								!((block.B.Height < minLength) || (block.B.Width > maxWidth));
							if (!isHorz && !isVert)
								continue;

							int tmp_y2 = 0;
							{
								int l = 0;

								// Classifies each child of the member block; code 1 means a long
								// thin child, 4 long but thick, 5 short and thin, 3 short and
								// thick.
								for (l = 0; l < block.C.A; l++)
								{
									int number2 = (int)NBE.G(block.C, l);
									VBE block2 = (VBE)NBE.G(lines.A, number2);

									int code = 5;
									if ((options.Direction & ImGearICDirection.HORIZONTAL) != 0)
									{
										if (block2.B.Width > minLength)
										{
											if (block2.B.Height < maxWidth)
											{
												code = 1;
											}
											else
											{
												code = 4;
											}
										}
										else // short horizontal line
										{
											if (block2.B.Height < maxWidth)
											{
												code = 5;
											}
											else
											{
												code = 3;
											}
										}
									}
									// The vertical test runs after the horizontal one, so when
									// both directions are enabled the vertical result overwrites
									// code.
									if ((options.Direction & ImGearICDirection.VERTICAL) != 0)
									{
										if (block2.B.Height > minLength)
										{
											if (block2.B.Width < maxWidth)
											{
												code = 1;
											}
											else
											{
												code = 4;
											}
										}
										else // short vertical line
										{
											if (block2.B.Width < maxWidth)
											{
												code = 5;
											}
											else
											{
												code = 3;
											}
										}
									}

									// A long but thick child clears the member block's tag and
									// stops its child scan, so the member block is not erased.
									if (code == 4)
									{
										//break the whole loop
										block.A = 0;
										tmp_y2 = 1;
										break;
									}
									// Short thin children are tagged for erasure alongside their
									// member block; codes 1 and 3 leave the child's tag unchanged.
									if ((code == 5) || (code == 2))
									{
										block2.A = 1;
									}

								}
								// tmp_y2 records whether a code-4 child was met; without one the
								// member block is tagged for erasure.
								if (tmp_y2 == 0)
								{
									block.A = 1;
								}
							}
						}
	
					}
				}
			}
		}

		///<summary>Remove dotted lines from an image.</summary>
		///<param name="dib">Image to remove lines from.</param>
		///<param name="options">Remove dotted lines options.</param>
		///<remarks>
		///<para>
		///This function removes straight dotted lines from an image.
		///</para>
		///<para>
		///You can remove horizontal lines, vertical lines, or both types of lines. By specifying
		///a maximum and minimum diameters for dots in the line, you can remove
		///only "big" or /or "small" dots.
		///</para>
		///</remarks>
		public static void S(KBB dib, ImGearICDotLineOptions options)
		{
			// Order matters: FilterDotCandidates drops badly sized blocks and sets blocks.F,
			// FindDottedLines tags aligned dots with E = -2, and EraseDots whitens only tagged
			// dots that pass its roundness test.
			KBE				 blocks;
			blocks = new KBE();

			int width = dib.Width;
			int height = dib.Height;

			if (!NBE.C(ref blocks)) return; 			//initialization
			//find all candidates for dotted lines
			if (!XBE.C(dib, ref blocks, false, 0, 1)) return;
			FilterDotCandidates(ref blocks, dib, options);
			FindDottedLines(ref blocks, dib, options);
			EraseDots(ref blocks, dib, options);
		}

		public static void T(KBB dib, ImGearICPunchHoleOptions options)
		{
			// Same pipeline as dotted-line removal, but without line finding: every candidate that
			// survives the size and aspect filter goes to the roundness test in EraseHoles.
			KBE			   blocks;
			blocks = new KBE();

			int width = dib.Width;
			int height = dib.Height;

			//initialization
			if (!NBE.C(ref blocks)) return;
			//find all candidates for punch holes
			if (!XBE.C(dib, ref blocks, false, 0, 1)) return;
			FilterHoleCandidates(dib, ref blocks, width, height, options);
			EraseHoles(ref blocks, dib, options);
		}

		/// <summary>
		/// Only INCH is converted, 0.25 in becoming 6.35 mm; any other unit is returned unchanged,
		/// and callers skip this step for PIXEL.
		/// </summary>
		private static double ToMillimeters(ImGearICUnits unit, double value)
		{
			if (unit == ImGearICUnits.INCH) 
				return value * 25.4; 
			return value;
		}

		/// <summary>
		/// Runs the vote once per requested direction; both passes tag the same blocks array, so
		/// dots found in either direction are erased. The matrix lists passed in are not read by
		/// VoteDottedLines.
		/// </summary>
		private static void FindDottedLines(ref KBE blocks, KBB dib, ImGearICDotLineOptions options)
		{
			if ((options.Direction & ImGearICDirection.HORIZONTAL) != 0) 
			{
				double aMin, aMax, aStep;
				LBE	  matrix;
				matrix = new LBE();

				// A line's normal angle lies near 90 degrees for horizontal lines in the x*cos +
				// y*sin parametrization, hence 80 to 100 here and -10 to 10 for vertical lines.
				aMin  = 80;					//horizontal lines
				aMax  = 100;
				aStep = 0.5;
				
				NBE.K(ref matrix);
			
				VoteDottedLines(ref blocks, dib, options, aMin, aMax, aStep, ref matrix);
			}

			if ((options.Direction & ImGearICDirection.VERTICAL) != 0) 
			{
				double aMin, aMax, aStep;
				LBE	  matrix2;
				matrix2 = new LBE();

				aMin  = -10;					//vertical lines
				aMax  = 10;
				aStep = 0.5;
				
				bool test = NBE.K(ref matrix2);
				VoteDottedLines(ref blocks, dib, options, aMin, aMax, aStep, ref matrix2);
			}
		}

		/// <summary>
		/// Accumulates angle/distance votes from block midpoints, keeps buckets with at least lmin
		/// votes as DotLine candidates, assigns blocks to candidates within 2 pixels, drops
		/// candidates with fewer than options.MinNumber members, and sets E = -2 on the members of
		/// the rest.
		/// </summary>
		private static void VoteDottedLines(ref KBE blocks, KBB dib, ImGearICDotLineOptions options, double aMin, double aMax, double aStep, ref LBE aMatrix)
		{
			int width,height,n;
			int m;
			int numAngles;
			int middle;
			int lmin; 						//minimum number of aligned blocks in line
										//should be min number of dotted line;
			int dx, dy, x, y, ab;
			int[] sinArr, cosArr;
			const double ShiftValue = 65536.0; //fixed point format

			width	= dib.Width;
			height	= dib.Height;

			// At least 3 votes are required: MinNumber 5 gives 4, while MinNumber 2 still gives 3.
			lmin = Math.Max(options.MinNumber-1, 3);
	
			//building tables
			numAngles = (int)(Math.Abs(aMax-aMin)/aStep);

			sinArr = new int[numAngles];
			cosArr = new int[numAngles]; 
			for (m = 0; m < numAngles; m++)
			{
				double testvalue = Math.PI*(aMin+m*aStep)/180.0;
				// Sines and cosines are stored as integers scaled by 65536, so a product shifted
				// right by 16 gives whole pixels; cos 0 becomes 65536.
				dx = (int)(Math.Sin(testvalue)*ShiftValue);	 //sin of aMin+m*step
				sinArr[m] = dx;
				dy = (int)(Math.Cos(testvalue)*ShiftValue);	//cos of aMin+m*step
				cosArr[m] = dy; 
			}
	
			// Distance buckets are 2 pixels wide and cover half the diagonal: a 2000x1500 image
			// has a 2500-pixel diagonal and 1250 buckets.
			middle = (int)(Math.Sqrt(1.0*width*width + height*height))/2;	 //max number of lines in matrix
			int[] angleToLine = new int[middle*numAngles];

			// Zero angleToLine array
			for (m = 0; m < middle*numAngles; m++)
			{
				angleToLine[m] = 0;
			}
	
			//processing
			for (m = 0; m < blocks.B; m++)
			{
				JBE block = blocks.G[m];
				if (block.A != -1)
				{
					// best point to process the Candidate is a midpoint
					x = (block.C+block.A)/2;
					y = (block.D+block.B)/2;
	
					for (n = 0; n < numAngles; n++)
					{
						// Projects the midpoint onto the line normal and halves it to a bucket:
						// x=300, y=400 at 90 degrees gives (400*65536)>>16 = 400, bucket 200.
						ab = ((x*cosArr[n] + y*sinArr[n]) >> 16) / 2;	
						if (ab < 0)		      //must not happen
						{
							ab = Math.Abs(ab);
						}
						// The vote table is stored row by row, one row of numAngles counters per
						// distance bucket.
						angleToLine[n + numAngles*ab]++;
					}
				}
			}

			int		k,j;
			//finding the best lines
			DotLine line_it;
			LBE lines;
			lines = new LBE();

			bool test2 = NBE.K(ref lines);

			// Every bucket with at least lmin votes becomes a candidate; Distance turns the bucket
			// index back into pixels, so bucket 200 becomes 400.
			for (k = 0; k < middle; k++)
			{
				for (j = 0; j < numAngles; j++)
				{
					if (angleToLine[k*numAngles+j] >= lmin)
					{
						line_it = new DotLine();
		
						line_it.Angle = aMin + j*aStep;
						line_it.Sin = sinArr[j];
						line_it.Cos = cosArr[j];
						line_it.Distance = k*2;
						line_it.Votes = angleToLine[k*numAngles+j];
						NBE.K(ref line_it.Members);
						int testretval = NBE.M(ref lines, line_it);							
					}
				}
			}
	
			//processing
			m = 0;
			// A block can join several candidates, such as neighbouring angles; a projection of
			// 401 joins a candidate at distance 400 because |401 - 400| < 2.
			for (m = 0; m < blocks.B; m++)
			{
				JBE block = blocks.G[m];
				if (block.A != -1)
				{
					x = (block.C+block.A)/2;
					y = (block.D+block.B)/2;
						  
					n = 0;
					for (n = 0; n < lines.A; n++)
					{
						DotLine line = (DotLine)NBE.G(lines, n);
						if (line != null)
						{
							// The shifted projection is masked to its low 16 bits before it is
							// compared with Distance.
							if (Math.Abs((((x*line.Cos+y*line.Sin) >> 16)&65535)-line.Distance)<2)
							{
								int retval = NBE.M(ref line.Members, (object)m);
							}
						}
					}
				}
			}
	
			//removing non-lines
			n = 0;
			// Rejected candidates are set to null in place, so the list keeps its length and later
			// loops skip null entries.
			for (n = 0; n < lines.A; n++) 
			{
				DotLine line = (DotLine)NBE.G(lines, n);
				if ((line != null) && (line.Members.A < options.MinNumber))
				{
					NBE.H(ref lines, n, null);
				}
			}
	
			//setting values
			n = 0;
			// E = -2 is the tag EraseDots checks; blocks already rejected with A = -1 are never
			// tagged.
			for (n = 0; n < lines.A; n++) 
			{
				DotLine line = (DotLine)NBE.G(lines, n);
				if ((line != null) && (line.Members.A > 0))
				{
					m = 0;
					for (m = 0; m < line.Members.A; m++)
					{
						int number = (int)NBE.G(line.Members, m);
						if (blocks.G[number].A != -1)
						{
							blocks.G[number].E = -2;
						}
					}
				}
			}
		}

		/// <summary>
		/// Rejects blocks whose width or height falls outside the dot diameter range, then stores
		/// the survivor count in blocks.C and the tallest survivor height in blocks.F, which
		/// EraseDots uses to size its scratch rows.
		/// </summary>
		private static void FilterDotCandidates(ref KBE blocks, KBB dib, ImGearICDotLineOptions options)
		{
			int n;
			int sizeMaxY  = 0;
			int num_chars = 0;

			ImGearResolution  res = (ImGearResolution)dib.ImageResolution;
			res.ConvertUnits(ImGearResolutionUnits.METERS);
			int XResolution = res.XNumerator/res.XDenominator;
			int YResolution = res.YNumerator/res.YDenominator;

			if (XResolution == 0)
				XResolution = 11811;
			if (YResolution == 0)
				YResolution = 11811;

			int maxDiameterX, minDiameterX, maxDiameterY, minDiameterY;

			if (options.Unit != ImGearICUnits.PIXEL)
			{
				// X limits use the X resolution and Y limits the Y resolution: 0.2 to 1 mm at
				// 11811 gives 2 to 11 pixels on each axis.
				maxDiameterX = (int)(ToMillimeters(options.Unit, options.MaxDiameter)	* XResolution/1000.0);
				minDiameterX = (int)(ToMillimeters(options.Unit, options.MinDiameter)	* XResolution/1000.0);
				maxDiameterY = (int)(ToMillimeters(options.Unit, options.MaxDiameter)	* YResolution/1000.0);
				minDiameterY = (int)(ToMillimeters(options.Unit, options.MinDiameter)	* YResolution/1000.0); 
			}
			else
			{
				maxDiameterX = (int)options.MaxDiameter;
				minDiameterX = (int)options.MinDiameter;
				maxDiameterY = (int)options.MaxDiameter;
				minDiameterY = (int)options.MinDiameter;
			}

			for (n = 0; n < blocks.B; n++)
			{
				JBE block = blocks.G[n];
				int dx =Math.Abs(block.C-block.A) + 1;
				int dy =Math.Abs(block.D-block.B) + 1;

				if (block.A != -1)
				{
					if ((dx > maxDiameterX) || (dx < minDiameterX) ||   //dot too big or too small
						(dy > maxDiameterY) || (dy < minDiameterY))
					{
						blocks.G[n].A = -1;
						continue; 
					}
					sizeMaxY = Math.Max(sizeMaxY, dy);
					num_chars++; 
				}			 
			}
			blocks.C = num_chars; 
			blocks.F = sizeMaxY;
		}

		/// <summary>
		/// Same size filter as for dots, followed by an aspect test on width over height: a 30x28
		/// block has aspect 1.07 and must lie between MinAspect and MaxAspect.
		/// </summary>
		private static void FilterHoleCandidates(KBB dib, ref KBE blocks, int width, int height, ImGearICPunchHoleOptions options)
		{
			int n;
			int sizeMaxY  = 0;
			int num_chars = 0;

			ImGearResolution  res = (ImGearResolution)dib.ImageResolution;
			res.ConvertUnits(ImGearResolutionUnits.METERS);
			int XResolution = res.XNumerator/res.XDenominator;
			int YResolution = res.YNumerator/res.YDenominator;

			if (XResolution == 0)
				XResolution = 11811;
			if (YResolution == 0)
				YResolution = 11811;

			int maxDiameterX, minDiameterX, maxDiameterY, minDiameterY;
			
			if (options.Unit != ImGearICUnits.PIXEL)
			{
				maxDiameterX = (int)(ToMillimeters(options.Unit, options.MaxDiameter)	* XResolution/1000.0);
				minDiameterX = (int)(ToMillimeters(options.Unit, options.MinDiameter)	* XResolution/1000.0);
				maxDiameterY = (int)(ToMillimeters(options.Unit, options.MaxDiameter)	* YResolution/1000.0);
				minDiameterY = (int)(ToMillimeters(options.Unit, options.MinDiameter)	* YResolution/1000.0); 
			}
			else
			{
				maxDiameterX = (int)options.MaxDiameter;
				minDiameterX = (int)options.MinDiameter;
				maxDiameterY = (int)options.MaxDiameter;
				minDiameterY = (int)options.MinDiameter;
			}

			for (n = 0; n < blocks.B; n++)
			{
				JBE block = blocks.G[n];
				int dx =Math.Abs(block.C-block.A) + 1;
				int dy =Math.Abs(block.D-block.B) + 1;
		
				// The aspect is computed for every block but only compared for blocks still in
				// play; dx and dy are at least 1, so there is no division by zero.
				double aspect  = ((double)dx)/((double)dy);

				if (block.A != -1)
				{
					if ((dx > maxDiameterX) || (dx < minDiameterX) ||   //hole too big or too small
						(dy > maxDiameterY) || (dy < minDiameterY))
					{
						blocks.G[n].A = -1;
						continue; 
					}
 
					if ((aspect > options.MaxAspect) || (aspect < options.MinAspect))
					{
						blocks.G[n].A = -1;
						continue;
					}			  

					sizeMaxY = Math.Max(sizeMaxY, dy);
					num_chars++; 
				}			 
			}
			blocks.C = num_chars; 
			blocks.F = sizeMaxY;
		}

		/// <summary>
		/// For each tagged dot, reads its rows into scratch rows, sums the black run through the
		/// middle of each row, and whitens the dot's bounding box when that sum is close to the
		/// area of a disc of the dot's height.
		/// </summary>
		private static void EraseDots(ref KBE blocks, KBB dib, ImGearICDotLineOptions options)
		{
			int n;
			LBE runs = new LBE();
			int width, height;
			byte[] scanLine = null;

			if (!NBE.K(ref runs)) 
				return;

			// blocks.F is the tallest surviving height, so scratch rows and totArray hold at least
			// dy entries for every dot reaching the loop below.
			NBE.E(ref runs, blocks.F);

			width = dib.Width; height = dib.Height;

			for (n = 0; n < blocks.F; n++)
			{
				scanLine = new byte[width];
				NBE.M(ref runs, scanLine);
			}

			int[] totArray = new int[blocks.F];

			for (n = 0; n < blocks.B; n++)
			{
				JBE block = blocks.G[n];
				int dx =Math.Abs(block.C-block.A) + 1;
				int dy =Math.Abs(block.D-block.B) + 1;

				//processing dots of found lines one by one
				if ((block.A != -1) && (block.E == -2))
				{
					byte[] bits = new byte[(dib.Width + 7) / 8];
					int[] pArr = GDB.M(dib.Width);
					int i, j;

					for (j = 0; j < dy; j++)
					{
						int[] ptr = dib.D[j + block.B];
						if (GDB.I(ptr))
						{
							ptr = pArr;
						}

						GDB.S(ptr, bits, 0, -1);

						scanLine = (byte[])NBE.G(runs, j);

						//need one bit per pixel
						int size = scanLine.Length;
						for(int z = 0; z < size; z++)
						{
							if ((bits[z/8] & (1 << (7 - z%8))) != 0)
								//bit is 1
								scanLine[z] = 1;
							else
								scanLine[z] = 0; 
						}

						//calculating how many black pixels surround the middle of the dot
						totArray[j] = CB(scanLine, block.A, block.C);
					}

					i = 0;
					for (j = 0; j < dy; j++)
					{
						i += totArray[j];
					}
					// Compares the summed runs with pi*dy*dy/4: for dy 10 the disc area is 78.5,
					// so a sum of 80 gives |1| / 10 = 0.1 and is erased, while a filled 10x10
					// square gives 21 / 10 = 2.1 and is kept.
					i = Math.Abs((int)(i-(Math.PI*dy*dy)/4)); //difference
														    //between dot length and its area
	
					double testvalue = 2.0;  //this is a "how cut" parameter. ideally should be 0
															//it happens when some non-hole black marks are left

					if ((double)i / (double)dy < testvalue)
					{
						// discarding dots
						j = 0;
						// Scratch row j still holds image row block.B + j from the reading loop,
						// so only the dot's columns change when the row is packed back.
						for (j = 0; j < dy; j++)
						{
							scanLine = (byte[])NBE.G(runs, j);
							i = 0;
							for (i = 0; i < dx; i++)
							{
								scanLine[i + block.A] = 1;
							}

							int size;
							//need one bit per pixel
							size = scanLine.Length;
							for(int z = 0; z < size; z++)
							{
								int wh = z/8, rem = z%8;
								if (scanLine[z] != 0) //bit is 1
									bits[wh] = (byte)(bits[wh] | (1 << (7 - rem)));
								else //bit is 0
									bits[wh] = (byte)(bits[wh] & (~(1 << (7 - rem))));
							}

							int[] tmp;
							tmp = GDB.O(dib.Width);
							GDB.R(bits, 0, tmp, dib.Width);
							dib.D[j + block.B] = GDB.P(tmp);
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes value into the rectangle's columns on each of its rows; rows for which GDB.I is
		/// true start from all zeros instead of their stored pixels.
		/// </summary>
		private static void FillRectangle(KBB dib, ImGearRectangle rect, byte value)
		{
			int width = dib.Width;
			int height = dib.Height;
			int i, j;

			byte[] scanLine = new byte[width];

		
			int w = rect.Width;
			int h = rect.Height;
			byte[] bits = new byte[(dib.Width + 7) / 8];
			int[] pArr = GDB.M(dib.Width);
		
			for (j = 0; j < h; j++)
			{
				int[] ptr = dib.D[j + rect.Top];
				if (GDB.I(ptr))
				{
					for (i = 0; i < scanLine.Length; i++)
					{
						scanLine[i] = 0;
					}
				}
				else
				{
					GDB.S(ptr, bits, 0, -1);
					for(int z = 0; z < scanLine.Length; z++)
					{
						if ((bits[z/8] & (1 << (7 - z%8))) != 0) //bit is 1
							scanLine[z] = 1;
						else //bit is 0
							scanLine[z] = 0; 
					}
				}

				for (i = 0; i < w; i++)
					scanLine[i + rect.Left] = value;

				{
					for(int z = 0; z < scanLine.Length; z++)
					{
						int wh = z/8, rem = z%8;
						if (scanLine[z] != 0) //bit is 1
							bits[wh] = (byte)(bits[wh] | (1 << (7 - rem)));
						else //bit is 0
							bits[wh] = (byte)(bits[wh] & (~(1 << (7 - rem))));
					}
				}
				int[] tmp;
				tmp = GDB.O(dib.Width);
				GDB.R(bits, 0, tmp, dib.Width);
				dib.D[j + rect.Top] = GDB.P(tmp);
			}
		}

		/// <summary>
		/// Same roundness test and erasure as EraseDots, applied to every hole candidate that
		/// survived FilterHoleCandidates rather than only to tagged blocks.
		/// </summary>
		private static void EraseHoles(ref KBE blocks, KBB dib, ImGearICPunchHoleOptions options)
		{
			int n;
			LBE runs = new LBE();
			int width, height;
			byte[] scanLine = null;

			if (!NBE.K(ref runs)) 
				return;

			NBE.E(ref runs, blocks.F);

			width = dib.Width; height = dib.Height;

			for (n = 0; n < blocks.F; n++)
			{
				scanLine = new byte[width];
				NBE.M(ref runs, scanLine);
			}

			int[] totArray = new int[blocks.F];

			for (n = 0; n < blocks.B; n++)
			{
				JBE block = blocks.G[n];
				int dx =Math.Abs(block.C-block.A) + 1;
				int dy =Math.Abs(block.D-block.B) + 1;

				//processing holes one by one
				if (block.A != -1)
				{
					byte[] bits = new byte[(dib.Width + 7) / 8];
					int[] pArr = GDB.M(dib.Width);
					int i, j;

					for (j = 0; j < dy; j++)
					{
						int[] ptr = dib.D[j + block.B];
						if (GDB.I(ptr))
						{
							ptr = pArr;
						}

						GDB.S(ptr, bits, 0, -1);

						scanLine = (byte[])NBE.G(runs, j);

						//need one bit per pixel
						int size = scanLine.Length;
						for(int z = 0; z < size; z++)
						{
							if ((bits[z/8] & (1 << (7 - z%8))) != 0)
								//bit is 1
								scanLine[z] = 1;
							else
								scanLine[z] = 0; 
						}

						//calculating how many black pixels surround the middle of the hole
						totArray[j] = CB(scanLine, block.A, block.C);
					}

					i = 0;
					for (j = 0; j < dy; j++)
					{
						i += totArray[j];
					}
					i = Math.Abs((int)(i-(Math.PI*dy*dy)/4)); //difference
														    //between hole length and its area
	
					double testvalue = 2.0;  //this is a "how cut" parameter. ideally should be 0

					if ((double)i / (double)dy < testvalue)
					{
						// discarding holes
						for (j = 0; j < dy; j++)
						{
							scanLine = (byte[])NBE.G(runs, j);
							for (i = 0; i < dx; i++)
							{
								scanLine[i + block.A] = 1;
							}

							int size;
							//need one bit per pixel
							size = scanLine.Length;
							for(int z = 0; z < size; z++)
							{
								int wh = z/8, rem = z%8;
								if (scanLine[z] != 0) //bit is 1
									bits[wh] = (byte)(bits[wh] | (1 << (7 - rem)));
								else //bit is 0
									bits[wh] = (byte)(bits[wh] & (~(1 << (7 - rem))));
							}

							int[] tmp;
							tmp = GDB.O(dib.Width);
							GDB.R(bits, 0, tmp, dib.Width);
							dib.D[j + block.B] = GDB.P(tmp);
						}
					}
				}
			}
		}

		/// <summary>
		/// Counts consecutive zero (black) entries on each side of the middle within [left, right]:
		/// with left 10, right 20 and zeros on 12..18, the middle is 15, the right scan adds 3 and
		/// the left scan adds 4, giving 7.
		/// </summary>
		public static int CB(byte[] scanLine, int left, int right)
		{
			int i = (left+right)/2;		   // middle point
			int j = 0;

			int l;
			for (l = i+1; (l<=right) && (scanLine[l] == 0); l++) {}
			j +=l-i-1;

			for (l = i; (l>= left) && (scanLine[l] == 0); l--) {}
			j +=i-l;
	
			return j;
		}
		
		/// <summary>
		/// Crops the page to the rows and columns that hold runs, plus a 2-pixel margin clamped to
		/// the image, and stores the cropped KBB in page.VC; if no row qualifies, the full image is
		/// kept.
		/// </summary>
		public static void DB(ImGearPage page) //page
		{	
			ImGearDIB dib = page.DIB;
			if (dib is KBB)
			{
				KBB dib1 = (KBB)dib;
				int width  = dib1.Width;
				int height = dib1.Height;
				int i;
				ImGearRectangle d;
				d = new ImGearRectangle();
				bool bRun; //has run

				d.Top = 0;
				d.Bottom = height - 1;
				bRun = false;
				//find the first row that has black pixels
				for (i = 0; i < height; i++)
				{
					// A row qualifies when (ptr[0] - 1) / 2 - 1 is positive, for example ptr[0] =
					// 5 gives 1; the top edge is moved up 2 rows, but not above row 0.
					if ((((dib1.D[i][0]-1)/2-1) > 0)&&(bRun == false))
					{
						d.Top = i-2<=0?0:i-2;
						bRun = true;
						break;
					}
					else
						if (bRun == true)
						{
							break;
						}
				}

		
				bRun = false;
				//find the last row that has black pixels
				for (i = height-1; i>=0; i--)
				{
					// Mirrors the top search from the last row; the bottom edge moves down 2 rows,
					// but not past height - 1.
					if ((((dib1.D[i][0]-1)/2-1) > 0)&&(bRun == false))
					{
						d.Bottom = i+2<height-1?i+2:height-1;
						bRun = true;
						break;
					}
					else
						if (bRun == true)
						{
							break;
						}
				}

				// Starting Left at width and Right at -1 lets the first qualifying row set both;
				// if none does, Right stays below Left and the fallback below selects the full
				// width.
				d.Left = width;
				d.Right = -1;

				//find the left and right bounds of the black pixels
				for (i = d.Top; i <= d.Bottom; i++)
				{
					int[] ptr = dib1.D[i];
					int length = (ptr[0] - 1) / 2 - 1;
					if (length > 0)
					{
						int x = ptr[1];
						if (x < d.Left)
						{
							d.Left = x;
						}
						// The right edge comes from element 2*length minus 1: ptr[0] = 7 gives
						// length 2, so ptr[4] - 1 is used.
						x = ptr[(((int)length)<<1)]-1;
						if (x > d.Right)
						{
							d.Right = x;
						}
					}
				}

				if (d.Right < d.Left)
				{
					d.Left = 0;
					d.Right = width - 1;
				}

				// Adds the 2-pixel side margins with clamping: Left 50 and Right 900 in a
				// 1000-wide image become 48 and 902.
				if (d.Left-2 > 0)
					d.Left=d.Left-2;
				else
					d.Left = 0;
				
				if (d.Right+2 < (width-1))
					d.Right = d.Right+2;
				else
					d.Right = (width-1);

				//here we cut the dib with sizes defined above
				dib1 = (KBB)MR.A(dib1, d.Left, d.Top, d.Width, d.Height);
				page.VC = dib1; //here is the result
			}
		}
		
		/// <summary>
		/// Inverts the whole image when black pixels exceed percentage percent of its area: 600000
		/// black pixels in a 1000x1000 image is 60 percent, which exceeds 50.
		/// </summary>
		private static void InvertMostlyBlack(ImGearPage page, int percentage)
		{
			ImGearDIB dib = page.DIB;
			if (dib is KBB) 
			{
				KBB image_dib1 = (KBB)dib;
				int dx, dy, full_area;
				double precent_black;
				double PERCENTAGE = percentage; //blank threshold
				bool nInvertFlag	= false;
				bool bMustBlank  = false;

				dx = image_dib1.Width;
				dy = image_dib1.Height;
				bMustBlank = false; //false for mostly black picures

				//"manual" count of black pixels
				full_area = CountBlackPixels(image_dib1);

				if (full_area == -1)
				{
					return;
				}

				precent_black = ((double)full_area) / ((double)(dx*dy));

				// bMustBlank is set to false above, so the decision uses the black share rather
				// than the white share.
				if (bMustBlank == false)
				{
					if (precent_black*100 > PERCENTAGE) //if black area/image area more that we allow
					{
						nInvertFlag = true;
					}
				}
				else if ( (1-precent_black)*100 > PERCENTAGE)
				{
					nInvertFlag = true;
				}

				if (nInvertFlag == true)
				{
					ImGearRectangle rec = new ImGearRectangle(0, 0, dx, dy);

					// The inverted KBB returned by NK.B becomes the page content through page.VC.
					image_dib1 = (KBB)NK.B(image_dib1, ImGearContrastModes.INVERSE, rec);
					page.VC = image_dib1;
				}
			}
		}
		
		/// <summary>
		/// Sums CountRowPixels over all rows; bBlankMust stays false, so every row is added.
		/// </summary>
		private static int CountBlackPixels(KBB dib)
		{
			int width, height, sum;
			width     = dib.Width;
			height    = dib.Height;
			
			bool bBlankMust = false;
		
			sum = 0;
			for (int y = 0; y < height; y++)
			{
				if (!bBlankMust)
					sum += CountRowPixels(dib, y);
			}
			return sum;
		}

		/// <summary>
		/// Reads (ptr[0] - 1) / 2 pairs and sums the difference within each pair: ptr = {5, 10, 20,
		/// 30, 35} gives 2 pairs and (20 - 10) + (35 - 30) = 15.
		/// </summary>
		private static int CountRowPixels(KBB dib, int row)
		{
			int arr_0, j;
			int retval = 0;
			int[] ptr = dib.D[row];
			arr_0 = (ptr[0]-1)/ 2;
			for (j=0; j<arr_0; ++j)
			{
				retval += ptr[j*2+1+1] - ptr[j*2+1];
			}

			return retval;
		}
		
		/// <summary>
		/// Handles one edge at a time: a horizontal flip lets the same routine treat the opposite
		/// edge, and each flip is undone before the next step; the 90-degree rotation exposes the
		/// remaining two edges, and the final 270-degree rotation restores the original orientation
		/// before the result goes to page.VC.
		/// </summary>
		private static void RemoveBorders(ImGearRasterPage page, ImGearICBorderOptions options)
		{
			ImGearDIB dib = page.DIB;
			if (dib is KBB) 
			{
				KBB dib1 = (KBB)dib;
				int dx = dib1.Width;
				int dy = dib1.Height;
				ImGearPalette palette = dib1.Palette;

				if (options != null)
				{
					RemoveBorderSide(dib1, 0, options, 0, dy-1, 1);
					FX.A(dib1, ImGearFlipModes.HORIZONTAL);
			
					RemoveBorderSide(dib1, 1, options, 0, dy-1, 1);
					FX.A(dib1, ImGearFlipModes.HORIZONTAL);

					dib1 = (KBB)VX.B(dib1, ImGearRotationValues.VALUE_90);

					// After the 90-degree rotation the row count equals the original width, so the
					// ranges switch from dy - 1 to dx - 1.
					RemoveBorderSide(dib1, 3, options, 0, dx-1, 1);
					FX.A(dib1, ImGearFlipModes.HORIZONTAL);

					RemoveBorderSide(dib1, 2, options, 0, dx-1, 1);
					FX.A(dib1, ImGearFlipModes.HORIZONTAL);

					dib1 = (KBB)VX.B(dib1, ImGearRotationValues.VALUE_270);
				}
				else
				{
					// Without options, RemoveBorderLines scans from an edge toward the middle row,
					// once from each end in most calls.
					RemoveBorderLines(dib1, dy -1, 0, -1);
					FX.A(dib1, ImGearFlipModes.HORIZONTAL);

					RemoveBorderLines(dib1, 0, dy -1, 1);
					RemoveBorderLines(dib1, dy -1, 0, -1);
					FX.A(dib1, ImGearFlipModes.HORIZONTAL);

					dib1 = (KBB)VX.B(dib1, ImGearRotationValues.VALUE_90);

					RemoveBorderLines(dib1, 0, dx-1, 1);
					RemoveBorderLines(dib1, dx-2, 0, -1);
					FX.A(dib1, ImGearFlipModes.HORIZONTAL);

					RemoveBorderLines(dib1, 0, dx-1, 1);
					RemoveBorderLines(dib1, dx-2, 0, -1);
					FX.A(dib1, ImGearFlipModes.HORIZONTAL);

					dib1 = (KBB)VX.B(dib1, ImGearRotationValues.VALUE_270);
				}

				page.VC = dib1;
			}
		}
		
		/// <summary>
		/// Walks rows from start toward height / 2, finds bands of consecutive rows where XBE.E is
		/// non-zero, and when a band looks like a border traces blocks from its busiest row in both
		/// directions; afterwards it whitens every run of each traced group that passes XBE.F.
		/// </summary>
		private static void RemoveBorderLines(KBB dib, int start, int end, int step)
		{
			int width, height;
			LBE	   blocks;
			blocks = new LBE();
			KBE		 lines;
			lines = new KBE();
			int y;
			int maxy = 0;

			width = dib.Width;
			height = dib.Height;

			if (!NBE.K(ref blocks)) 
				return;
			if (!NBE.C(ref lines))
				return;
			
			// Starting one step before start makes the first row examined equal start.
			y = start - step;
			while ((step > 0 && y < height/2) || (step < 0 && y > height/2))
			{
				// Skips rows where XBE.E is 0, stopping at height / 2 so the scan never passes the
				// middle.
				do
				{
					y += step;
					bool Retval = XBE.B(ref lines, dib, y);
				}
				while (XBE.E(ref lines) == 0 && y != height/2);

				int max = 0;
				int nLinesFound = 0;
				int nLines;
				while ((nLines = XBE.E(ref lines)) != 0 && y != height/2)
				{
					if (max < nLines)
					{
						max	 = nLines;
						maxy = y;
					}

					// A row counts as dense at 20 or more; maxy records the row with the highest
					// count, keeping the first on ties.
					if (nLines >= 20)
						nLinesFound++;

					y += step;
					XBE.B(ref lines, dib, y);
				}
				// A band is taken as a border when it has at least 6 dense rows, or at least 2
				// dense rows with its busiest row less than 5 rows from start.
				if ((nLinesFound >= 6 && max >= 20) ||
					(nLinesFound >= 2 && max >= 20 && Math.Abs(maxy-start) < 5))
				{
					if (!XBE.D(dib, ref blocks, maxy, end, step, 0, 0, 0, null, true))
						return;
					
					if (!XBE.D(dib, ref blocks, maxy, start, -step, 0, 0, 0, null, true))
						return;
				}
			}

			int n;
			n = 0;
			//now find first non-empty line
			while (NBE.G(blocks, n) == null && n < blocks.A)
				n++;
			if (n == blocks.A)
				return; //nothing found

			for (; n < blocks.A; n++)
			{
				if (NBE.G(blocks, n) == null) 
					continue;
				KBE current = (KBE)NBE.G(blocks, n);
				if (!XBE.F(ref current)) 
					continue;
				{
					int j;
					byte[] bits;
					int[] pArr = GDB.M(dib.Width);
					int[] parr2 = GDB.O(dib.Width);
					bits = new byte[(dib.Width + 7) / 8];

					for (j = 0; j<current.B;j++)
					{
						int Height, x1, x2;
						x1 = current.G[j].A;
						x2 = current.G[j].C;
						Height = current.G[j].B;

						int [] ptr = dib.D[Height];
						if (GDB.I(ptr))
						{
							ptr = pArr;
						}
						GDB.S(ptr, bits, 0, -1);
		
						//whitening the run
						{
							// Sets bits x1 through x2 inclusive: x1 = 5 and x2 = 12 set 8 pixels,
							// bits 2..7 of byte 0 and bits 0..1 of byte 1.
							int size = x2 - x1 + 1;
							for(int z = 0; z < size; z++)
							{
								int h = (x1+z)/8, l = (x1+z)%8; 
								bits[h] = (byte)(bits[h] | (1 << (7 - l)));
							}
						}
						GDB.R(bits, 0, parr2, dib.Width);
						RAB.O(bits, (byte)0);
						dib.D[Height] = GDB.P(parr2);
					}
				}
			}
			return;
		}

		/// <summary>
		/// Traces blocks from the middle row toward end and then back toward start, with side and
		/// options passed to XBE.D, and whitens a traced group only if enough of its runs are long.
		/// </summary>
		private static void RemoveBorderSide(KBB dib, int side, ImGearICBorderOptions options, int start, int end, int step)
		{
			int height, n;
			LBE	   blocks;
			blocks = new LBE();
			KBE		 lines;
			lines = new KBE();

			height = dib.Height;

			if (!NBE.K(ref blocks)) 
				return;
			if (!NBE.C(ref lines))
				return;

			if (!XBE.D(dib, ref blocks, height/2, end, step, 0, 0, side, options, true))
				return;
			if (!XBE.D(dib, ref blocks, height/2, start, -step, 0, 0, side, options, true))
				return;

			for (n = 0; n < blocks.A; n++)
			{
				if (NBE.G(blocks, n) == null)
					continue;
				KBE current = (KBE)NBE.G(blocks, n);
				int j;
				int nLongLines = 0;
				for (j = 0; j < current.B; j++)
				{
					// With nMinLineWidth 50 and nMinLinesNum 3, a group whose runs are 60, 70 and
					// 20 pixels wide has 2 long runs and is left alone.
					if (current.G[j].C - current.G[j].A + 1 >= options.nMinLineWidth)
						nLongLines++;
				}

				int[] pArr = GDB.M(dib.Width);
				int[] parr2 = GDB.O(dib.Width);
				byte[] bits = new byte[(dib.Width + 7) / 8];

				if (nLongLines >= options.nMinLinesNum)
				{
					for (j = 0; j < current.B; j++)
					{
						int Height, x1, x2;
						x1 = current.G[j].A;
						x2 = current.G[j].C;
						Height = current.G[j].B;

						int[] ptr = dib.D[Height];
						if (GDB.I(ptr))
						{
							ptr = pArr;
						}
						GDB.S(ptr, bits, 0, -1);

						//whitening the run
						{
							int size = x2 - x1 + 1;
							for(int z = 0; z < size; z++)
							{
								int h = (x1+z)/8, l = (x1+z)%8; 
								bits[h] = (byte)(bits[h] | (1 << (7 - l)));
							}
						}
						GDB.R(bits, 0, parr2, dib.Width);
						RAB.O(bits, (byte)0);
						dib.D[Height] = GDB.P(parr2);
					}
				}
			}
		}

		/// <summary>
		/// Collects blocks with the given gap, drops small and nested ones, and returns early when
		/// the filter leaves a zero count in C; otherwise EraseBlockRows blanks the remaining
		/// blocks.
		/// </summary>
		private static void RemoveSolidBlocks(ImGearDIB dib, int minWidth, int minHeight, int gap)
		{
			if (dib is KBB) 
			{
				KBB dib1 = (KBB)dib;
				KBE solidLines;
				solidLines = new KBE();
				bool bResult;

				int nWidth  = dib1.Width;
				int nHeight = dib1.Height;

				bResult = NBE.C(ref solidLines);
				if (!XBE.C(dib1, ref solidLines, false, gap, 1))
					return;

				FilterSmallBlocks(ref solidLines, minWidth, minHeight);
				if (solidLines.C == 0)
				{
					return;
				}

				EraseBlockRows(ref solidLines, dib1, gap);
			}
		}
		
		/// <summary>
		/// Rejects blocks narrower than minWidth or shorter than minHeight, records each survivor's
		/// index in L, sets C to the survivor count, F to the tallest height and E to the widest
		/// width, then removes nested blocks; C is set before that last step.
		/// </summary>
		private static void FilterSmallBlocks(ref KBE blocks, int minWidth, int minHeight)
		{
			int num_lines = 0;
			int i;
			int SizeMaxY = 0;
			int SizeMaxX = 0;
			int dx,dy;
			KBE	   L;
			L = new KBE();

			//creating an array containing only solid blocks
			int num = blocks.B;
			NBE.C(ref L);
			for (i = 0; i < num; i++)
			{
				JBE block = blocks.G[i];
				if (block.A != -1)
				{
					dx =Math.Abs(block.C-block.A) + 1;
					dy =Math.Abs(block.D-block.B) + 1;
					if ((dx < minWidth) || (dy < minHeight))
					{
						blocks.G[i].A = -1;
						continue;
					}
					SizeMaxY = Math.Max(SizeMaxY, dy);
					SizeMaxX = Math.Max(SizeMaxX, dx);

					num_lines++;
					// DiscardNestedBlocks reads these recorded indices back as solid.G[k].A.
					NBE.F(ref L, i, 0, 0, 0);
				}
			}

			blocks.C = num_lines; blocks.F = SizeMaxY; blocks.E = SizeMaxX;
			DiscardNestedBlocks(ref blocks, ref L);
		}

		/// <summary>
		/// Compares every pair of survivors and rejects any block lying inside another, edges
		/// included; of two identical rectangles the first in L rejects the second, and the
		/// rejected one is then skipped as an outer block, so one of them remains.
		/// </summary>
		private static void DiscardNestedBlocks(ref KBE blocks, ref KBE solid)
		{
			int i, j;
			for (i = 0; i < solid.B; i++)
			{
				int number1 = solid.G[i].A;
				JBE B1 = blocks.G[number1];
				if (B1.A == -1)
					continue;
				for (j = 0; j < solid.B; j++)
				{
					int number2 = solid.G[j].A;
					JBE B2 = blocks.G[number2];
					if ((number2 == number1) || (B2.A == -1)) 
						continue;

					//drop blocks lying inside another one
					if ((B1.A <= B2.A) && (B1.B <= B2.B) && 
						(B1.C >= B2.C) && (B1.D >= B2.D))
					{
						blocks.G[number2].A = -1;
					}
				}
			}
		}

		/// <summary>
		/// For each kept block, traces its rows with the gap, picks the widest traced group,
		/// records that group's row extents, and sets every pixel of the affected rows, across the
		/// full image width, to 255 bytes.
		/// </summary>
		private static void EraseBlockRows(ref KBE blocks, KBB dib, int gap)
		{
			int j, num;
			int[] arrLine;

			int width, height;
			width = dib.Width;
			height = dib.Height;
			arrLine = new int[height*2];
			for (num = 0; num < blocks.B; num++)
			{
				JBE block = blocks.G[num];
				int dy =Math.Abs(block.D-block.B);
				if (block.A != -1)
				{
					LBE rows;
					rows = new LBE();
					NBE.K(ref rows);
					NBE.E(ref rows, blocks.F);
					if (!XBE.D(dib, ref rows, block.B, block.D, 1, 1, gap, 0, null, false))
					{
						return;
					}
					
					int maxBlock = FindWidestRow(ref rows);

					KBE blk = (KBE)NBE.G(rows, maxBlock);
					// dy is overwritten with the largest row offset of the chosen group: runs on
					// rows top through top + 9 give 9, so the loop below handles rows top through
					// top + 8.
					CollectRowExtents(ref blk, arrLine, block.B, ref dy);	

					int[] temp_dib = GDB.M(dib.Width);
					int[] temp_diblp = GDB.O(dib.Width);
					byte[] temp_image = new byte[(dib.Width + 7) / 8];

					for (j=0; j<dy; j++)
					{
						int[] ptr = dib.D[j+block.B];
						if (GDB.I(ptr))
						{
							ptr = temp_dib;
						}
						GDB.S(ptr, temp_image, 0, -1);

						//blank the whole row
						RAB.O(temp_image, (byte)255);

						//updating the initial image
						GDB.R(temp_image, 0, temp_diblp, dib.Width);
						RAB.O(temp_image, (byte)0);

						dib.D[j+block.B] = GDB.P(temp_diblp);
					}
				}
			}
		}

		/// <summary>
		/// Stores for each row offset the leftmost and rightmost column of the group's runs in
		/// extents[2k] and extents[2k+1]; the first pass seeds each touched slot from a run on that
		/// row so values left by earlier blocks do not leak in, and the second pass widens it to
		/// the true minimum and maximum. Always returns true.
		/// </summary>
		private static bool CollectRowExtents(ref KBE row, int[] extents, int top, ref int rows)
		{
			rows = 0;
			int i;
			
			for (i=0; i<row.B; i++) 
			{  
				extents[2*(row.G[i].B-top)]   = row.G[i].A;
				extents[2*(row.G[i].B-top)+1] = row.G[i].C;
				rows = Math.Max(row.G[i].B-top,rows);
			}

			for (i=0; i<row.B; i++) 
			{
				extents[2*(row.G[i].B-top)]   = Math.Min(extents[2*(row.G[i].B-top)],row.G[i].A);
				extents[2*(row.G[i].B-top)+1] = Math.Max(extents[2*(row.G[i].B-top)+1],row.G[i].C);
			}

			return true;
		}

		/// <summary>
		/// Returns the index of the non-null entry passing XBE.F with the largest C; ties keep the
		/// earlier entry, and 0 is returned when none qualifies.
		/// </summary>
		private static int FindWidestRow(ref LBE rows)
		{
			int i;
			int b;
			int max_width;
			max_width = 0;

			b = 0;
			for (i = 0; i < rows.A; i++)
			{
				if (NBE.G(rows, i) == null) continue;
				KBE blocks = (KBE)NBE.G(rows, i);
				if (XBE.F(ref blocks))
				{
					if (blocks.C > max_width)
					{
						b = i;
						max_width = blocks.C;
					}
				}
			}
			return b;
		}

		/// <summary>
		/// Chooses a quicksort pivot over order[first..last], keyed on B when byX is false and on A
		/// otherwise: it looks for an entry whose key differs from the first one, searching forward
		/// from just past the midpoint and then backward, and returns the larger of the two keys.
		/// Returning 0 means all keys are equal or the range is empty.
		/// </summary>
		private static int FindPivot(ref KBE blocks, int[] order, int first, int last, bool byX)
		{
			int middle = first;
			if (first != last)
			{
				middle = ((first + last) >> 1) + 1;
				if (!byX)
				{
					while ((middle <= last) && (blocks.G[order[first]].B == blocks.G[order[middle]].B))
						middle++;
					if (middle > last)
					{
						middle = ((first + last) >> 1) + 1;
						while ((middle > first) && (blocks.G[order[first]].B == blocks.G[order[middle]].B))
							middle--;
					}
				}

				if (byX)
				{
					while ((middle <= last) && (blocks.G[order[first]].A == blocks.G[order[middle]].A)) 
						middle++;
					if (middle > last)
					{
						middle = ((first + last) >> 1) + 1;
						while ((middle > first) && (blocks.G[order[first]].A == blocks.G[order[middle]].A)) 
							middle--;
					}
				}
		
			}
			// With keys 5, 5, 8 at first = 0 and last = 2, the search starts at 2, finds 8 and
			// returns 8; taking the larger of two distinct keys guarantees both partitions below
			// are non-empty.
			if (middle != first)
			{
				if (!byX)
				{
					if (blocks.G[order[first]].B > blocks.G[order[middle]].B) 
						return blocks.G[order[first]].B;
					else
						return blocks.G[order[middle]].B;
				}
				else
				{
					if (blocks.G[order[first]].A > blocks.G[order[middle]].A) 
						return blocks.G[order[first]].A;
					else
						return blocks.G[order[middle]].A;
				}
			}
			else
				return 0;
		}

		/// <summary>
		/// Sorts the index array order by block key without moving blocks: entries below the pivot
		/// move left, entries at or above it move right, and each side is sorted recursively.
		/// </summary>
		private static void SortBlocks(ref KBE blocks, int[] order, int first, int last, bool byX)
		{
			int middle = FindPivot(ref blocks, order, first, last, byX);		
			if (middle != 0)
			{
				int left_center = first;
				int right_center = last;
				while (left_center < right_center)
				{
					if (!byX)
					{
						while((blocks.G[order[left_center]].B<middle) && (left_center < right_center))
						{
							left_center++;
						}
					}
					else 
					{
						while((blocks.G[order[left_center]].A<middle) && (left_center < right_center))
						{
							left_center++;
						}
					}

					if (!byX)
					{
						while((blocks.G[order[right_center]].B>=middle) && (left_center < right_center))
						{
							right_center--;
						}
					}
					else
					{
						while((blocks.G[order[right_center]].A>=middle) && (left_center < right_center))
						{
							right_center--;
						}					
					}
					if (left_center < right_center)
					{
						int tmp = order[left_center];
						order[left_center] = order[right_center];
						order[right_center] = tmp;
					}
				}
	
				SortBlocks(ref blocks, order, first, left_center-1, byX);
				SortBlocks(ref blocks, order, left_center, last, byX);
			}
		}
		
		/// <summary>
		/// Finds dense boxed areas, keeps the mid-sized blocks lying inside them, merges blocks
		/// that sit close together on the same text row, and inverts the contrast of the page only
		/// under a mask made of those blocks plus a margin.
		/// </summary>
		private static void InvertBoxedText(ImGearRasterPage page, int minWidth, int minHeight, int gap, int minSize, int maxSize, int margin)
		{
			ImGearDIB dib = page.DIB;
			if (!(dib is KBB)) 
				return;

			KBB dib_pbp = (KBB)dib;
			KBE line, line2;
			line = new KBE();
			line2 = new KBE();
		
			int[] arr, arr32;

			int iWidth, iHeight;
			int x,y;

			ImGearRectangle g_rc, block_grc;
			g_rc = new ImGearRectangle();
			block_grc = new ImGearRectangle();

			iWidth = dib_pbp.Width;
			iHeight = dib_pbp.Height;
		
			bool bResult = NBE.C(ref line2);
			// The first scan uses the gap so nearby pixels join into larger boxes; the second scan
			// below uses gap 0.
			if (!XBE.C(dib_pbp, ref line2, false, gap, 1))
				return;
			FilterSmallBlocks(ref line2, minWidth, minHeight);
			if (line2.C == 0)
				return;

			for (y = 0; y < line2.B; y++)
			{
				// black pixels must fill at least a third of the rectangle
				if (line2.G[y].A != -1)
				{ 
					int nBlackPixels = 0;
					int nBlackAndWhitePixels;
					byte[] temp_image;
					int[] temp_dib;
					int[] ptr;

					temp_image = new byte[(dib_pbp.Width + 7) / 8];
					temp_dib = GDB.M(dib_pbp.Width);

					for (int row = line2.G[y].B; row < (line2.G[y].D+1); row++)
					{
						ptr = dib_pbp.D[row];
						if (GDB.I(ptr))
						{
							ptr = temp_dib;
						}
						GDB.S(ptr, temp_image, 0, -1);
						for (x = line2.G[y].A; x < (line2.G[y].C+1); x++)
						{
							if ((temp_image[x/8] & (1 << (7 - x%8))) == 0) //bit is 0
								nBlackPixels++;
						}
					}

					nBlackAndWhitePixels = (line2.G[y].C-line2.G[y].A+1)*(line2.G[y].D-line2.G[y].B+1);

					// Rejects a box whose black pixels fill less than a third of it: a 100x20 box
					// has 2000 pixels and needs at least 667 black ones, since 3 * 666 = 1998 <
					// 2000.
					if ((3*nBlackPixels) < nBlackAndWhitePixels)
					{
						line2.G[y].A = -1;
					}
				}
			}

			g_rc.Left = g_rc.Top = 0;
			g_rc.Right = iWidth - 1;
			g_rc.Bottom = iHeight - 1;
			// The image is passed through NK.C with the full-image rectangle before the second
			// block scan and again after it.
			dib_pbp = (KBB)NK.C(dib_pbp, g_rc);

			//initialization
			bool bResult2 = NBE.C(ref line);
			if (!XBE.C(dib_pbp, ref line, false, 0, 1))
				return;
			int colDiff;
			colDiff = line.B;

			int numBlobLs  = 0;
			for (y = 0; y < colDiff; y++) 
			{
				//analyse only significant blocks
				if (line.G[y].A != -1)
				{
					int dx = Math.Abs(line.G[y].C-line.G[y].A)+1;
					int dy = Math.Abs(line.G[y].D-line.G[y].B)+1;
					// Size is judged by the longer side: a 5x40 block counts as 40 and must lie
					// within minSize..maxSize.
					dx = Math.Max(dx, dy);
					if (dx < minSize || dx > maxSize)					
					{
						line.G[y].A = -1;
						continue;
					}
					else
					{
						bool bBox = false;
						int nChild;

						// A block survives only if it lies entirely, edges included, inside some
						// box still kept by the density test.
						for (nChild = 0; nChild < line2.B; nChild++)
						{
							if ((line2.G[nChild].A != -1) && 
								(line.G[y].B >= line2.G[nChild].B) && (line.G[y].D <= line2.G[nChild].D) &&
								(line.G[y].A >= line2.G[nChild].A) && (line.G[y].C <= line2.G[nChild].C))
							{
								bBox = true;
								break;
							}
						} // child bound box check

						if (!bBox)
						{
							line.G[y].A = -1;
							continue;
						}

						numBlobLs++;
					}
				}
			} // line check

			dib_pbp = (KBB)NK.C(dib_pbp, g_rc);
		
			if (numBlobLs>0) 
			{
				arr = new int[numBlobLs];
				arr32 = new int[numBlobLs];

				int numBlocks = 0;
				for (y = 0; y < colDiff; y++) 
				{
					if (line.G[y].A != -1)
					{
						arr[numBlocks++] = y;
					}
				}
				// Sorting by top row first lets blocks be grouped by text row; arr32 records where
				// each group ends, for example tops 10, 12, 40, 41 with gap 5 split at index 2,
				// giving arr32 = {2, 4}.
				SortBlocks(ref line, arr, 0, numBlocks-1, false);
				int numGroups = 0;
				for (y = 0; y < numBlobLs-1; y++)
				{
					if ((line.G[arr[y+1]].B) > (line.G[arr[y]].B + gap))
					{ //if characters were too far
						arr32[numGroups++] = y+1;
					}
				}
				arr32[numGroups++] = numBlobLs;
				int bndLeftIndex, bndRightIndex;
				bndLeftIndex = bndRightIndex = 0;
				for (y = 0; y < numGroups; y++)
				{ //merging horizontally close characters in each group
					bndRightIndex = arr32[y]-1;
					// Within a group, blocks are sorted by left edge and merged into the current
					// anchor while they start no more than gap pixels past its right edge: with
					// the anchor's C at 100 and gap 5, a block at 104 merges and one at 106
					// becomes the new anchor.
					SortBlocks(ref line, arr, bndLeftIndex, bndRightIndex, true);
					int tmp_bndLeftIndex = bndLeftIndex;
					for (x = bndLeftIndex+1; x <= bndRightIndex; x++)
					{
						if ((line.G[arr[x]].A) <= (line.G[arr[tmp_bndLeftIndex]].C + gap))
						{
							bool merged = NBE.Q(ref line, arr[tmp_bndLeftIndex], arr[x]);
						}
						else
						{
							tmp_bndLeftIndex = x;
						}
					} 
					bndLeftIndex = bndRightIndex + 1;
				} // end of blocks loop

				//the number of blocks may have changed after merging
				colDiff = line.B;

				KBB block;
				ImGearRectangle rc;

				// The mask image matches the page image in size, color space and channel depths,
				// and each row is replaced from GDB.M before it is used.
				block = (KBB)ImGearDIB.M(dib_pbp.Width, dib_pbp.Height, dib_pbp.ColorSpace, dib_pbp.ChannelDepths, true);

				for (y = 0; y < block.Height; y++)
				{
					int[] temp_dibBl;
					temp_dibBl =  GDB.M(block.Width);

					block.D[y] = GDB.P(temp_dibBl);
				}
			
				rc = new ImGearRectangle(0, 0, block.Width, block.Height);
				block = (KBB)NK.C(block, rc);

				//creating block image
				for (y = 0; y < colDiff; y++)
				{
					if (line.G[y].A!=-1)
					{
						//to avoid images edge effects
						block_grc.Left	= Math.Max(0, line.G[y].A-margin);
						block_grc.Right	= Math.Min(iWidth-1, line.G[y].C+margin);
						block_grc.Top	= Math.Max(0, line.G[y].B-margin);
						block_grc.Bottom = Math.Min(iHeight-1, line.G[y].D+margin);
						FillRectangle(block, block_grc, 1); 
					}
				}
				//creating mask replacing old ROI
				ImGearROIMask roi;
				ImGearROI tempROI;
				// The page's own ROI is saved and restored after InvertContrast, so only this call
				// sees the mask.
				roi = new ImGearROIMask(0, 0, block);

				tempROI = page.ROI;
				page.ROI = roi;
				page.VC = dib_pbp;

				ImGearRasterProcessing.InvertContrast(page);
				page.ROI = tempROI;
			}
		}
		
		/// <summary>
		/// Returns 0 when the DIB is not a KBB; otherwise passes value to BS.R, with the invert
		/// flag set when palette entry 0 is not gray 0 or entry 1 is not gray 255, and returns the
		/// res it fills. A null palette leaves the flag false.
		/// </summary>
		private static int MeasureDib(ImGearDIB dib, int value)
		{
			if(!(dib is KBB)) 
				return 0;
			KBB dib1 = (KBB)dib;

			int res = 0;
			bool bInvert = false;

			if (dib1.Palette != null)
			{
				if (!dib1.Palette[0].IsGray(0) || !dib1.Palette[1].IsGray(255))
					bInvert = true;
			}
			bool found = BS.R(dib1, bInvert, value, ref res);
			return res;			
		}

		/// <summary>
		/// Calls BS.S on the page first, groups its blocks into text lines, then decides whether to
		/// rotate the page 180 degrees: the page is rotated when isInverted ends up false, and
		/// document types other than the three handled keep isInverted true and are not rotated.
		/// </summary>
		private static void CorrectOrientation(ImGearPage page, ImGearICDocumentType documentType)
		{
			TextLines	  bands;
			bands = new TextLines();
			KBE		matr;
			matr = new KBE();

			int left = 0, right = 0;
			bool isInverted = true;

			if (page.DIB is KBB)
			{
				BS.S((ImGearRasterPage)page, 0, ImGearRotationModes.EXPAND, false);

				KBB dib = (KBB)page.DIB;

				bands.Lines = null;

				BuildTextLines(dib, ref bands, ref matr);
				switch (documentType)
				{
					case ImGearICDocumentType.STANDARD:
						VoteOrientation(ref bands, ref matr, ref left, ref right);
						// For STANDARD pages, the page is kept when left votes at least equal
						// right votes; for example 12 left and 9 right keeps it, while 3 left and
						// 9 right rotates it.
						isInverted = left >= right;
						break;

					case ImGearICDocumentType.LEFT_ALIGNED:
						CompareMargins(ref bands, ref matr, ref isInverted);
						break;

					case ImGearICDocumentType.RIGHT_ALIGNED:
						CompareMargins(ref bands, ref matr, ref isInverted);
						isInverted = !isInverted;
						break;
				}

				if (!isInverted)
					dib	= (KBB)VX.B(dib, ImGearRotationValues.VALUE_180);

				page.VC = dib;
			}
		}
		
		/// <summary>
		/// Walks each line with at least two items in x order and compares each neighbouring pair
		/// of blocks, counting pair shapes of two mirrored kinds into left and right.
		/// </summary>
		private static void VoteOrientation(ref TextLines lines, ref KBE blocks, ref int left, ref int right)
		{
			int i;
			TextLine  ba;
			LineItem  bd;
			bd = new LineItem();
			LineItem  be;
			be = new LineItem();

			bd.Index = be.Index = 0;
			left = right = 0;

			int x1, x2, y1, y2, x1_, x2_, y1_, y2_, dx, dy, ddx, ddy;
			for (i = 0; i < lines.Count; i++)
			{
				ba = lines.Lines[i];
				if (ba.Count > 1)
				{ 
					be = ba.Head;
					bd = ba.Head.Next;
	 
					do
					{
						y1 = blocks.G[be.Index].B;
						y2 = blocks.G[be.Index].D;
						y1_= blocks.G[bd.Index].B;
						y2_= blocks.G[bd.Index].D;
						x1 = blocks.G[be.Index].A;
						x2 = blocks.G[be.Index].C;
						x1_= blocks.G[bd.Index].A;
						x2_= blocks.G[bd.Index].C;
						// Despite their names, dx and dy are the heights of the first and second
						// block, and ddx and ddy their widths.
						dx  = y2  - y1;
						dy  = y2_ - y1_;
						ddx = x2  - x1;
						ddy = x2_ - x1_;
						if ((dx > 5) || (dy > 5))
						{
							if (dx > dy)
							{
								// Counts toward left when the first block is 1.1 to 2 times
								// taller, the height difference lies mostly at its top, and it
								// starts the line or is separated from its neighbour by at least
								// 0.75 of the narrower width; heights 20 and 12 pass the ratio
								// test, since 13.2 <= 20 <= 24.
								if ((1.1 * dy <= dx) && (2 * dy >= dx) && ((y1_ - y1) > Math.Abs(y2_ - y2)) && 
									(be.Equals(ba.Head) || (x1_ - x2 >= 0.75 * Math.Min(ddx, ddy))))
								{
									left = left + 1;
								}
							}
							else if ((1.1 * dx <= dy) && (2 * dx >= dy))
							{
								// Mirror case for right: the second block is 1.1 to 2 times
								// taller, the difference lies mostly at its bottom, and it ends
								// the line or is separated by the same spacing rule.
								if ((y2_ - y2) > Math.Abs(y1_ - y1))
								{
									if ((bd.Next == null) || (x1_ - x2 >= 0.75 * Math.Min(ddx, ddy)))
									{
										right = right + 1;
									}
								}
							}
						}
						be = bd;
						bd = bd.Next;
					}
					while (bd != null);
				}
			}

		}

		/// <summary>
		/// Averages the first block's left edge and the last block's right edge over non-empty
		/// lines, then sums each side's absolute deviation from its average; leftAligned is true
		/// when the left side deviates no more. Example: lefts 100, 102, 98 give a deviation of 4,
		/// and rights 900, 700, 850 average 816 with a deviation of 234, so the result is true.
		/// </summary>
		private static void CompareMargins(ref TextLines lines, ref KBE blocks, ref bool leftAligned)
		{
			int i;
			TextLine  ba;
			LineItem  bd;
			bd = new LineItem();
			LineItem  be;
			be = new LineItem();
			int x1, y1;
			int l, r, leftBorder, rightBorder;
			l = r = leftBorder = rightBorder = 0;

			bd.Index = be.Index = 0;

			int n = 0;

			for (i = 0; i < lines.Count; i++)
			{
				ba = lines.Lines[i];
				if (ba.Count > 0)
				{
					be = ba.Head;
					x1 = blocks.G[be.Index].A;
					l += x1;

					// The list is walked to its end so bd holds the rightmost item, because items
					// are kept ordered by CenterX.
					while (be != null)
					{
						bd = be;
						be = be.Next;
					}
					y1 = blocks.G[bd.Index].C;

					r += y1;
					n++;
				}
			}
			if (n != 0)
			{
				l = l/n;
				r = r/n;
			}

			for (i = 0; i < lines.Count; i++)
			{
				ba = lines.Lines[i];
				if (ba.Count > 0)
				{
					be = ba.Head;
					x1 = blocks.G[be.Index].A;
					leftBorder += Math.Abs(x1-l);

					while (be != null)
					{
						bd = be;
						be = be.Next;
					}
					y1 = blocks.G[bd.Index].C;

					rightBorder +=  Math.Abs(y1-r);
				}
			}
			leftAligned = leftBorder <= rightBorder;

		}

		/// <summary>
		/// Builds a histogram of block vertical centers, merges each run of non-empty rows into one
		/// band whose total sits at its peak row, turns the histogram into a row-to-band map,
		/// assigns every block to the nearest band peak, and moves blocks whose bottom reaches near
		/// the next band into that band.
		/// </summary>
		private static void BuildTextLines(ImGearDIB dib, ref TextLines lines, ref KBE blocks)
		{
			int[] arrRow = null;
			int height = 0;
			int i;

			if (dib is KBB) 
			{
				KBB dib1 = (KBB)dib;

				bool Retval = NBE.C(ref blocks);
				if (XBE.C(dib1, ref blocks, false, 0, 1))
				{
					int width  = dib1.Width;
					height = dib1.Height;

					arrRow = new int[height];
					if (arrRow != null) RAB.O(arrRow, 0);
					else return;
				}

				for (i = 0; i < blocks.B; i++)
				{
					JBE block = blocks.G[i];
					if (block.A == -1) continue;
 
					int iYCenter = (block.D + block.B) / 2;
					arrRow[iYCenter]++;
				}
			
				lines.Lines = null;
				lines.Count = 0;

				int iMax, iMaxY, iAcc;
				bool bStart;
				iMax = iMaxY = -1;
				iAcc = 0;
				bStart = false; 

				// The band total is stored at the first row holding the band's maximum, and every
				// other row of the band is cleared, so afterwards exactly one non-zero row remains
				// per closed band.
				for (i = 0; i < height; i++)
				{
					if (bStart == false)
					{
						if (arrRow[i] == 0)
							continue;
						iMax = arrRow[i];
						iMaxY = i;
						iAcc += arrRow[i];
						arrRow[i] = 0;
						bStart = true;
						continue;
					}

					if (arrRow[i] == 0)
					{
						arrRow[iMaxY] = iAcc;
						iAcc = 0;
						bStart = false;
						// A band is counted when a zero row follows it.
						lines.Count++;
						iMax = iMaxY = -1;
					}
					else
					{
						if (iMax < arrRow[i])
						{
							iMax = arrRow[i];
							iMaxY = i;
						}
						iAcc += arrRow[i];
						arrRow[i] = 0;
					}
				}

				lines.Lines = new TextLine[lines.Count];
				int nBound;
				for (nBound = 0; nBound < lines.Count; nBound++)
				{
					lines.Lines[nBound] = new TextLine();
				}

				nBound = 0;
				// Each row is mapped to the number of band peaks strictly above it, while a peak
				// row gets its own band index; with peaks at 50 and 80, row 60 maps to 1 and row
				// 80 maps to 1.
				for (i = 0; i < height; i++)
				{
					if (arrRow[i] == 0)
					{
						arrRow[i] = nBound;
					}
					else
					{
						lines.Lines[nBound].CenterY = i;
						lines.Lines[nBound].Count = 0;
						lines.Lines[nBound].Head = null;
						arrRow[i] = nBound;
						nBound++;
					}
				}

				for (i = 0; i < blocks.B; i++)
				{
					JBE item = blocks.G[i];
					if (item.A != -1) 
					{
						int yCenter = (item.D + item.B)/2;
						int nLine = arrRow[yCenter];

						LineItem b;
						b = new LineItem();

						b.Index = i;
						b.CenterX = (item.C+item.A)/2;
						b.Next = null;
						// A block whose map value is 0 or Count goes to the first or last band;
						// otherwise it goes to the nearer of peaks nLine - 1 and nLine, ties going
						// to nLine: a center at 60 between peaks 50 and 80 joins band 0.
						if (nLine == 0)
						{
							bool qPlacedFlag = InsertIntoLine(ref lines, 0, ref b);
						}
						else if (nLine == lines.Count)
						{
							InsertIntoLine(ref lines, nLine - 1, ref b);
						}
						else if ((yCenter - lines.Lines[nLine - 1].CenterY) < (lines.Lines[nLine].CenterY - yCenter))
						{
							InsertIntoLine(ref lines, nLine - 1, ref b);
						}
						else
						{
							bool line2 = InsertIntoLine(ref lines, nLine, ref b);
						}
					}
				}

				for (i = 0; i < lines.Count - 1; i++)
				{
					LineItem p;
					p = lines.Lines[i].Head;
					LineItem q = null;
					while (p != null)
					{ // go through all items in line
						JBE m = blocks.G[p.Index];
						// A block stays in its band while its bottom plus 5 lies above the next
						// band's center: with that center at 80, a bottom at 70 stays and a bottom
						// at 76 moves down.
						if ((m.D + 5) < lines.Lines[i + 1].CenterY) 
						{
							q = p;
							p = p.Next; 
							continue;
						}
	
						if (q == null)
							lines.Lines[i].Head = p.Next;
						else
							q.Next = p.Next;

						// Next is saved before reinserting, because InsertIntoLine rewrites
						// p.Next; moved blocks are checked again when the next band is processed.
						LineItem next = p.Next;
						InsertIntoLine(ref lines, i + 1, ref p);
						lines.Lines[i].Count--;
						p = next;
					}
				}
			}
		}
		
		/// <summary>
		/// Inserts item before the first node with a strictly larger CenterX, so equal centers go
		/// after existing ones: inserting 30 into 10, 30, 50 gives 10, 30, 30, 50. It always
		/// overwrites item.Next, and returns false without changes when index is outside the band
		/// range.
		/// </summary>
		private static bool InsertIntoLine(ref TextLines lines, int index, ref LineItem item)
		{
			if ((index < 0) || (index >= lines.Count)) 
				return false;

			TextLine line = lines.Lines[index];

			LineItem i1;
			i1 = line.Head;
			LineItem p = null;

			while (i1 != null)
			{
				if (i1.CenterX > item.CenterX)
				{
					if (p != null)
					{
						p.Next = item;
						item.Next = i1;
					}
					else
					{
						line.Head = item;
						item.Next = i1;
					}
					break;
				}

				p = i1; i1 = i1.Next;
			}

			if (i1 == null)
			{
				if (p != null) 
				{
					p.Next = item; item.Next = null;
				}
				else
				{
					line.Head = item; item.Next = null;
				}
			}

			line.Count++;

			return true;
		}
	}
}
