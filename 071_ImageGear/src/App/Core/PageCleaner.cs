/*
 * Cleans bilevel page bitmaps held as per-row run arrays: it removes lines, dotted lines, punch
 * holes, borders and filled blocks, crops to the inked area, inverts pages that are mostly set,
 * counts long lines, and rotates a page 180 degrees when its line geometry votes for it. The
 * public entry points hand a page's DIB to private steps only when it is a DibBitmap; other DIB
 * types are left untouched. Most removals follow one sequence: label connected regions through
 * RunLabeler into a RegionBounds, mark rejected regions with Offset -1 in a size filter, then
 * unpack each affected row to one byte per pixel, set pixels over the chosen area, repack, trim
 * and store the row back into bitmap.Rows. The filters leave their kept count and tallest height
 * in Flags and Order, and the erase steps size their scratch rows from Order, so a filter must run
 * before its erase step. Orientation detection groups region centres into row bands held in
 * x-sorted linked buckets.
 */
using System;
using Annotations.Model;
using App.ByteConversion;
using BitmapCodec;
using Imaging;
using Palettes;

namespace App.Core {
	
	
	/// <summary>
	/// Static holder for the cleaning steps; the public methods at the top only forward to private
	/// cores that do the work.
	/// </summary>
	internal sealed class PageCleaner {
		
		/// <summary>
		/// Returns the long-line count from MeasureInkCore; a page whose DIB is not a DibBitmap
		/// yields 0.
		/// </summary>
		public static int MeasureInk(ImageGear.Core.ImGearRasterPage page, int minLength) {
			return MeasureInkCore(page.DIB, minLength);
		}
		
		/// <summary>
		/// A null options object selects the fixed edge-line scan in RemoveBordersCore instead of
		/// the option-driven side scan.
		/// </summary>
		public static void RemoveBorders(ImageGear.Core.ImGearRasterPage page, ImageGear.Processing.ImageClean.ImGearICBorderOptions options) {
			RemoveBordersCore(page, options);
		}
		
		/// <summary>
		/// Full form of the block-guided dot removal: minSize and maxSize bound the larger side of
		/// a dot in pixels, and margin widens each inverted box on every side.
		/// </summary>
		public static void RemoveLines(ImageGear.Core.ImGearRasterPage page, int minWidth, int minHeight, int gap, int minSize, int maxSize, int margin) {
			RemoveLinesCore(page, minWidth, minHeight, gap, minSize, maxSize, margin);
		}
		
		/// <summary>
		/// Shorter form that fixes minSize 10, maxSize 100 and margin 10 before calling the same
		/// core.
		/// </summary>
		public static void RemoveLines(ImageGear.Core.ImGearRasterPage page, int minWidth, int minHeight, int gap) {
			RemoveLinesCore(page, minWidth, minHeight, gap, 10, 100, 10);
		}
		
		/// <summary>
		/// Deskews, then rotates the page 180 degrees when the test chosen by the document type
		/// says it is not upright.
		/// </summary>
		public static void CleanDocument(ImageGear.Core.ImGearPage page, ImageGear.Processing.ImageClean.ImGearICDocumentType documentType) {
			CleanDocumentCore(page, documentType);
		}
		
		/// <summary>
		/// Only calls InvertIfDark, so threshold is read as a percentage of set pixels above which
		/// the whole page is inverted; no individual specks are examined here.
		/// </summary>
		public static void RemoveSpeckles(ImageGear.Core.ImGearPage page, int threshold) {
			InvertIfDark(page, threshold);
		}
		
		/// <summary>
		/// Crops to the rows and columns that hold runs, keeping two pixels of padding, through
		/// CropToBlackBorder.
		/// </summary>
		public static void AutoCrop(ImageGear.Core.ImGearPage page) {
			CropToBlackBorder(page);
		}
		
		/// <summary>
		/// Forwards to RemovePunchHolesFromPage, which substitutes default options for null.
		/// </summary>
		public static void RemovePunchHoles(ImageGear.Core.ImGearPage page, ImageGear.Processing.ImageClean.ImGearICPunchHoleOptions options) {
			RemovePunchHolesFromPage(page, options);
		}
		
		/// <summary>
		/// Forwards to RemoveDotLinesFromPage, which substitutes default options for null.
		/// </summary>
		public static void RemoveDotLines(ImageGear.Core.ImGearPage page, ImageGear.Processing.ImageClean.ImGearICDotLineOptions options) {
			RemoveDotLinesFromPage(page, options);
		}
		
		/// <summary>
		/// This overload works on an ImGearPage and uses the component-based line classifier,
		/// unlike the raster-page overloads above.
		/// </summary>
		public static void RemoveLines(ImageGear.Core.ImGearPage page, ImageGear.Processing.ImageClean.ImGearICLineOptions options) {
			RemoveLinesFromPage(page, options);
		}
		/// <summary>
		/// Private constructor so the class is never instantiated; every method is static.
		/// </summary>
		private PageCleaner() {
		}
		
		/// <summary>
		/// Default option factories, used by the FromPage methods when the caller passes null
		/// options.
		/// </summary>
		public static ImageGear.Processing.ImageClean.ImGearICLineOptions CreateLineOptions() {
			return new ImageGear.Processing.ImageClean.ImGearICLineOptions();
		}
		
		public static ImageGear.Processing.ImageClean.ImGearICPunchHoleOptions CreatePunchHoleOptions() {
			return new ImageGear.Processing.ImageClean.ImGearICPunchHoleOptions();
		}
		
		public static ImageGear.Processing.ImageClean.ImGearICDotLineOptions CreateDotLineOptions() {
			return new ImageGear.Processing.ImageClean.ImGearICDotLineOptions();
		}
		
		/// <summary>
		/// Resolves null options to defaults, then runs the punch-hole pipeline only when the DIB
		/// is a DibBitmap; any other DIB type returns with the page untouched.
		/// </summary>
		public static void RemovePunchHolesFromPage(ImageGear.Core.ImGearPage page, ImageGear.Processing.ImageClean.ImGearICPunchHoleOptions options) {
			ImageGear.Core.ImGearDIB dib = page.DIB;
			ImageGear.Processing.ImageClean.ImGearICPunchHoleOptions effective;
			if (options != null) {
				effective = options;
			}
			else {
				effective = CreatePunchHoleOptions();
			}
			if (dib is DibBitmap) {
				RemovePunchHolesFromBitmap(((DibBitmap)dib), effective);
			}
		}
		
		/// <summary>
		/// Same null-to-default and DibBitmap guard as RemovePunchHolesFromPage, feeding the
		/// dotted-line pipeline.
		/// </summary>
		public static void RemoveDotLinesFromPage(ImageGear.Core.ImGearPage page, ImageGear.Processing.ImageClean.ImGearICDotLineOptions options) {
			ImageGear.Core.ImGearDIB dib = page.DIB;
			ImageGear.Processing.ImageClean.ImGearICDotLineOptions effective;
			if (options != null) {
				effective = options;
			}
			else {
				effective = CreateDotLineOptions();
			}
			if (dib is DibBitmap) {
				RemoveDotLinesFromBitmap(((DibBitmap)dib), effective);
			}
		}
		
		/// <summary>
		/// Same null-to-default and DibBitmap guard, feeding the component line pipeline.
		/// </summary>
		public static void RemoveLinesFromPage(ImageGear.Core.ImGearPage page, ImageGear.Processing.ImageClean.ImGearICLineOptions options) {
			ImageGear.Core.ImGearDIB dib = page.DIB;
			ImageGear.Processing.ImageClean.ImGearICLineOptions effective;
			if (options != null) {
				effective = options;
			}
			else {
				effective = CreateLineOptions();
			}
			if (dib is DibBitmap) {
				RemoveLinesFromBitmap(((DibBitmap)dib), effective);
			}
		}
		
		/// <summary>
		/// Labels runs into a BlockPair whose Left buffer holds LayerEntry items and whose Right
		/// buffer holds ComponentInfo items listing indices into Left. Classification must run
		/// first because erasing acts only on layers left with Index 1. When labelling fails
		/// nothing is changed.
		/// </summary>
		public static void RemoveLinesFromBitmap(DibBitmap bitmap, ImageGear.Processing.ImageClean.ImGearICLineOptions options) {
			BlockPair pair = new BlockPair();
			BufferOps.InitPair(pair);
			if (RunLabeler.LabelRuns(bitmap, pair)) {
				ClassifyLineComponents(ref pair, bitmap, options);
				EraseLineComponents(ref pair, bitmap, options);
			}
		}
		
		/// <summary>
		/// Sets to 1 every pixel inside the Area of each layer marked Index 1 by
		/// ClassifyLineComponents, row by row, and writes the repacked rows back into bitmap.Rows.
		/// The scratch buffer holds one byte array per bitmap row, and row r of a layer uses
		/// scratch row r.
		/// </summary>
		private static void EraseLineComponents(ref BlockPair pair, DibBitmap bitmap, ImageGear.Processing.ImageClean.ImGearICLineOptions options) {
			int column;
			int row;
			int layerIndex;
			PageBuffer rows;
			rows = default(PageBuffer);
			int width;
			int height;
			byte[] pixels = null;
			if ((!BufferOps.InitItems(ref rows))) {
				return;
			}
			width = bitmap.Width;
			height = bitmap.Height;
			BufferOps.GrowItems(ref rows, height);
			column = 0;
			for (; (column < height); column++) {
				pixels = new byte[width];
				BufferOps.AddItem(ref rows, pixels);
			}
			for (layerIndex = 0; (layerIndex < pair.Left.Index); layerIndex++) {
				// packed holds one bit per pixel, eight per byte, most significant bit first;
				// (Width + 7) / 8 rounds up, so a 10-pixel row needs 2 bytes.
				byte[] packed = new byte[((bitmap.Width + 7) / 8)];
				int[] blankRow = PackedRowUtil.CreateBlankRow(bitmap.Width);
				LayerEntry layer = ((LayerEntry)(BufferOps.GetItem(pair.Left, layerIndex)));
				if ((layer.Index == 1)) {
					for (row = 0; (row < layer.Area.Height); row++) {
						int[] runs = bitmap.Rows[(row + layer.Area.Top)];
						if (PackedRowUtil.IsBlank(runs)) {
							runs = blankRow;
						}
						PackedRowUtil.Unpack(runs, packed, 0, -1);
						pixels = ((byte[])(BufferOps.GetItem(rows, row)));
						int[] packedRow;
						// Expands the packed bits to one byte per pixel: pixel 13 lives in byte 1
						// under mask 1 << (7 - 5), that is 0x04.
						for (int bit = 0; (bit < pixels.Length); bit++) {
							if (((packed[(bit / 8)] & (1 << (7 - (bit % 8)))) != 0)) {
								pixels[bit] = ((byte)(1));
							}
							else {
								pixels[bit] = ((byte)(0));
							}
						}
						column = 0;
						for (; (column < layer.Area.Width); column++) {
							// Sets the layer's columns, from Area.Left for Area.Width pixels;
							// other pixels keep the value read from the row.
							pixels[(column + layer.Area.Left)] = ((byte)(1));
						}
						// Repacks the whole width from the byte array, clearing as well as setting
						// bits, so every bit within the width comes from pixels and nothing else
						// left in packed reaches the written row.
						for (int bit = 0; (bit < pixels.Length); bit++) {
							int byteIndex = (bit / 8);
							int bitIndex = (bit % 8);
							if ((pixels[bit] != 0)) {
								packed[byteIndex] = ((byte)((packed[byteIndex] | (1 << (7 - bitIndex)))));
							}
							else {
								packed[byteIndex] = ((byte)((packed[byteIndex] & (~(1 << (7 - bitIndex))))));
							}
						}
						packedRow = PackedRowUtil.CreateRow(bitmap.Width);
						PackedRowUtil.Pack(packed, 0, packedRow, bitmap.Width);
						bitmap.Rows[(row + layer.Area.Top)] = PackedRowUtil.Trim(packedRow);
					}
				}
			}
		}
		
		/// <summary>
		/// Decides which layers are line pieces. Option widths and lengths are turned into pixels
		/// from the horizontal resolution; a component qualifies when any of its layers is longer
		/// than minLength and thinner than maxWidth in an enabled direction. Within a qualifying
		/// component each layer meeting the inclusive bounds gets Index 1 unless a neighbour is
		/// long but thick, which sets Index 0; short thin neighbours are pulled in with Index 1.
		/// </summary>
		private static void ClassifyLineComponents(ref BlockPair pair, DibBitmap bitmap, ImageGear.Processing.ImageClean.ImGearICLineOptions options) {
			int maxWidth;
			int minLength;
			int componentIndex;
			ImageGear.Core.ImGearResolution resolution = ((ImageGear.Core.ImGearResolution)(bitmap.ImageResolution));
			resolution.ConvertUnits(ImageGear.Core.ImGearResolutionUnits.METERS);
			// Integer division: a resolution under one dot per meter becomes 0 and falls back to
			// 11811.
			int dotsPerMeter = (resolution.XNumerator / resolution.XDenominator);
			if ((dotsPerMeter == 0)) {
				dotsPerMeter = 11811;
			}
			// With a nonzero Unit the options are lengths: ToMillimeters gives millimetres, times
			// dots per meter over 1000 gives pixels, truncated. MaxWidth 2 mm at 11811 dots per
			// meter gives 23.622, so 23 pixels. With Unit 0 the values are taken directly as pixel
			// counts.
			if ((options.Unit != 0)) {
				maxWidth = ((int)((ToMillimeters(options.Unit, options.MaxWidth) * dotsPerMeter / 1000d)));
				minLength = ((int)((ToMillimeters(options.Unit, options.MinLength) * dotsPerMeter / 1000d)));
			}
			else {
				maxWidth = ((int)(options.MaxWidth));
				minLength = ((int)(options.MinLength));
			}
			// Math.Sin(0) is 0, so the Max yields 1 and minLength is divided by 1, leaving it
			// unchanged.
			minLength = ((int)((minLength / ((int)(Math.Max(1d, (minLength * Math.Sin(0d))))))));
			for (componentIndex = 0; (componentIndex < pair.Right.Index); componentIndex++) {
				ComponentInfo component = ((ComponentInfo)(BufferOps.GetItem(pair.Right, componentIndex)));
				component.Index = 5;
				if ((component != null)) {
					int entryIndex;
					// Box is rebuilt from the layers: the first sets it and later ones widen it to
					// the union of their areas. The loop stops at the first layer that qualifies
					// the component, so Box covers only the layers visited up to then.
					component.Box = new ImageGear.Core.ImGearRectangle(0, 0);
					entryIndex = 0;
					for (; (entryIndex < component.Entries.Index); entryIndex++) {
						int layerIndex = ((int)(BufferOps.GetItem(component.Entries, entryIndex)));
						LayerEntry layer = ((LayerEntry)(BufferOps.GetItem(pair.Left, layerIndex)));
						if ((entryIndex == 0)) {
							component.Box = layer.Area;
						}
						else {
							component.Box.Left = Math.Min(component.Box.Left, layer.Area.Left);
							component.Box.Top = Math.Min(component.Box.Top, layer.Area.Top);
							component.Box.Right = Math.Max(component.Box.Right, layer.Area.Right);
							component.Box.Bottom = Math.Max(component.Box.Bottom, layer.Area.Bottom);
						}
						// Horizontal test, both bounds strict: with minLength 100 and maxWidth 5,
						// a layer 150 wide and 3 tall qualifies, one exactly 100 wide does not.
						if ((((options.Direction & ImageGear.Processing.ImageClean.ImGearICDirection.HORIZONTAL) != 0) 
									&& (layer.Area.Width > minLength) 
									&& (layer.Area.Height < maxWidth))) {
							component.Index = 1;
						}
						// Vertical test mirrors it with width and height swapped; either test
						// alone is enough to qualify the component.
						if ((((options.Direction & ImageGear.Processing.ImageClean.ImGearICDirection.VERTICAL) != 0) 
									&& (layer.Area.Height > minLength) 
									&& (layer.Area.Width < maxWidth))) {
							component.Index = 1;
						}
						if ((component.Index == 1)) {
							break;
						}
					}
					if ((component.Index == 1)) {
						entryIndex = 0;
						for (; (entryIndex < component.Entries.Index); entryIndex++) {
							int layerIndex = ((int)(BufferOps.GetItem(component.Entries, entryIndex)));
							LayerEntry layer = ((LayerEntry)(BufferOps.GetItem(pair.Left, layerIndex)));
							// This pass uses inclusive bounds, so a layer exactly minLength long
							// or exactly maxWidth thick becomes a candidate here, though it could
							// not qualify the component above.
							if (((((options.Direction & ImageGear.Processing.ImageClean.ImGearICDirection.HORIZONTAL) != 0) 
											&& ((layer.Area.Width >= minLength) 
												&& (layer.Area.Height <= maxWidth))) 
										|| (((options.Direction & ImageGear.Processing.ImageClean.ImGearICDirection.VERTICAL) != 0) 
											&& ((layer.Area.Height >= minLength) 
												&& (layer.Area.Width <= maxWidth))))) {
								int itemIndex;
								int blocked = 0;
								itemIndex = 0;
								// Checks each neighbour listed in layer.Items; one long thick
								// neighbour is enough to set this layer to Index 0 and stop the
								// scan.
								for (; (itemIndex < layer.Items.Index); itemIndex++) {
									int neighbourIndex = ((int)(BufferOps.GetItem(layer.Items, itemIndex)));
									LayerEntry neighbour = ((LayerEntry)(BufferOps.GetItem(pair.Left, neighbourIndex)));
									// kind starts at 5. When both directions are enabled the
									// vertical test runs last, so its result replaces the
									// horizontal one. In either direction: long and thin gives 1,
									// long and thick 4, short and thin 5, short and thick 3.
									int kind = 5;
									if (((options.Direction & ImageGear.Processing.ImageClean.ImGearICDirection.HORIZONTAL) != 0)) {
										if ((neighbour.Area.Width > minLength)) {
											if ((neighbour.Area.Height < maxWidth)) {
												kind = 1;
											}
											else {
												kind = 4;
											}
										}
										else if ((neighbour.Area.Height < maxWidth)) {
											kind = 5;
										}
										else {
											kind = 3;
										}
									}
									if (((options.Direction & ImageGear.Processing.ImageClean.ImGearICDirection.VERTICAL) != 0)) {
										if ((neighbour.Area.Height > minLength)) {
											if ((neighbour.Area.Width < maxWidth)) {
												kind = 1;
											}
											else {
												kind = 4;
											}
										}
										else if ((neighbour.Area.Width < maxWidth)) {
											kind = 5;
										}
										else {
											kind = 3;
										}
									}
									// A long thick neighbour blocks erasure of this layer;
									// neighbours already marked 1 earlier in this loop keep that
									// mark.
									if ((kind == 4)) {
										layer.Index = 0;
										blocked = 1;
										break;
									}
									// A short thin neighbour is marked for erasure with the line;
									// kind 1 and kind 3 neighbours are left as they are.
									if (((kind == 5) 
												|| (kind == 2))) {
										neighbour.Index = 1;
									}
								}
								// Only a layer with no blocking neighbour is marked for erasure.
								if ((blocked == 0)) {
									layer.Index = 1;
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Dotted-line pipeline: label every connected region without a gap, keep those whose size
		/// fits the dot diameter range, find straight rows or columns of dots by a vote over
		/// angles, then fill each dot on a found line. Each step passes its result through the
		/// shared RegionBounds, so the order is fixed; a failed init or labelling returns with the
		/// bitmap unchanged.
		/// </summary>
		public static void RemoveDotLinesFromBitmap(DibBitmap bitmap, ImageGear.Processing.ImageClean.ImGearICDotLineOptions options) {
			RegionBounds regions;
			regions = default(RegionBounds);
			if ((!BufferOps.InitRecord(ref regions))) {
				return;
			}
			if ((!RunLabeler.LabelRowsWithStep(bitmap, ref regions, false, 0, 1))) {
				return;
			}
			FilterDots(ref regions, bitmap, options);
			FindDotLines(ref regions, bitmap, options);
			EraseDots(ref regions, bitmap, options);
		}
		
		/// <summary>
		/// Punch-hole pipeline: label regions, keep those whose size and aspect ratio fit the
		/// options, then fill each kept region whose shape passes the gap test in ErasePunchHoles.
		/// </summary>
		public static void RemovePunchHolesFromBitmap(DibBitmap bitmap, ImageGear.Processing.ImageClean.ImGearICPunchHoleOptions options) {
			RegionBounds regions;
			regions = default(RegionBounds);
			int width = bitmap.Width;
			int height = bitmap.Height;
			if ((!BufferOps.InitRecord(ref regions))) {
				return;
			}
			if ((!RunLabeler.LabelRowsWithStep(bitmap, ref regions, false, 0, 1))) {
				return;
			}
			FilterPunchHoles(bitmap, ref regions, width, height, options);
			ErasePunchHoles(ref regions, bitmap, options);
		}
		
		/// <summary>
		/// Only INCH is scaled, by 25.4 millimetres per inch; every other unit value passes through
		/// unchanged and is treated as millimetres.
		/// </summary>
		private static double ToMillimeters(ImageGear.Processing.ImageClean.ImGearICUnits unit, double value) {
			if ((unit != ImageGear.Processing.ImageClean.ImGearICUnits.INCH)) {
				return value;
			}
			return (value * 25.4);
		}
		
		/// <summary>
		/// Runs the angle vote once per enabled direction. Because rho = x cos θ + y sin θ, angles
		/// near 90 degrees make rho follow the y coordinate, so dots on one row share a bin and
		/// horizontal lines are found; angles near 0 follow x and find vertical lines. Both ranges
		/// span 20 degrees in half-degree steps.
		/// </summary>
		private static void FindDotLines(ref RegionBounds regions, DibBitmap bitmap, ImageGear.Processing.ImageClean.ImGearICDotLineOptions options) {
			if (((options.Direction & ImageGear.Processing.ImageClean.ImGearICDirection.HORIZONTAL) != 0)) {
				double startAngle = 80d;
				double endAngle = 100d;
				double angleStep = 0.5;
				PageBuffer candidates;
				candidates = default(PageBuffer);
				BufferOps.InitItems(ref candidates);
				FindDotLinesInRange(ref regions, bitmap, options, startAngle, endAngle, angleStep, ref candidates);
			}
			if (((options.Direction & ImageGear.Processing.ImageClean.ImGearICDirection.VERTICAL) != 0)) {
				double startAngle = -10d;
				double endAngle = 10d;
				double angleStep = 0.5;
				PageBuffer candidates;
				candidates = default(PageBuffer);
				BufferOps.InitItems(ref candidates);
				FindDotLinesInRange(ref regions, bitmap, options, startAngle, endAngle, angleStep, ref candidates);
			}
		}
		
		/// <summary>
		/// Hough-style line search over region centres. Each kept region votes once per angle into
		/// a distance-by-angle accumulator; cells with at least minVotes become candidates; every
		/// region near a candidate's line is recorded as a member; candidates with fewer than
		/// MinNumber members are dropped; members of the rest get Stride -2 for EraseDots.
		/// </summary>
		private static void FindDotLinesInRange(ref RegionBounds regions, DibBitmap bitmap, ImageGear.Processing.ImageClean.ImGearICDotLineOptions options, double startAngle, double endAngle, double angleStep, ref PageBuffer candidates) {
			int[] sines;
			int[] cosines;
			int[] accumulator;
			int index;
			int candidateIndex;
			int angleIndex;
			int distance;
			int maxDistance;
			int angleCount;
			int centerX;
			int centerY;
			int width;
			int height;
			PixelCounts region;
			// Sines and cosines are stored as fixed-point integers scaled by 65536, so a product
			// with a pixel coordinate is shifted right by 16 to get pixels again.
			double scale = 65536d;
			// minVotes is MinNumber - 1 but never below 3: MinNumber 6 gives 5, MinNumber 2 gives
			// 3. The member count checked later uses MinNumber itself.
			int minVotes = Math.Max((options.MinNumber - 1), 3);
			width = bitmap.Width;
			height = bitmap.Height;
			// The int cast truncates: a 20-degree span at 0.5 degrees gives 40 angles, and the end
			// angle itself is not included.
			angleCount = ((int)((Math.Abs((endAngle - startAngle)) / angleStep)));
			sines = new int[angleCount];
			cosines = new int[angleCount];
			index = 0;
			int value;
			for (; (index < angleCount); index++) {
				// 0.017453292519943295 is π/180, turning degrees into radians.
				double radians = ((startAngle + (index * angleStep)) * 0.017453292519943295);
				value = ((int)((Math.Sin(radians) * scale)));
				sines[index] = value;
				value = ((int)((Math.Cos(radians) * scale)));
				cosines[index] = value;
			}
			// Distance bins cover half the page diagonal because each distance is halved before
			// binning. For a 2550 by 3300 page the diagonal is about 4170, so maxDistance is 2085
			// and the accumulator has 2085 × 40 = 83400 cells.
			maxDistance = (((int)(Math.Sqrt(((double)(((width * width) + (height * height))))))) / 2);
			accumulator = new int[(maxDistance * angleCount)];
			index = 0;
			for (; (index < (maxDistance * angleCount)); index++) {
				accumulator[index] = 0;
			}
			index = 0;
			for (; (index < regions.Count); index++) {
				region = regions.Children[index];
				if ((region.Offset != -1)) {
					// Region centre: midpoint of the left and right columns and of the top and
					// bottom rows.
					centerX = ((region.Height + region.Offset) / 2);
					centerY = ((region.Depth + region.Width) / 2);
					for (angleIndex = 0; (angleIndex < angleCount); angleIndex++) {
						// The bin is rho halved, so each bin spans two pixels of distance, and a
						// negative rho is folded to its absolute value. At 90 degrees a centre at
						// (100, 200) has rho 200 and lands in bin 100.
						distance = ((((centerX * cosines[angleIndex]) + (centerY * sines[angleIndex])) >> 16) / 2);
						if ((distance < 0)) {
							distance = Math.Abs(distance);
						}
						// The accumulator is laid out distance-major: cell (distance, angle) sits
						// at angle + angleCount × distance, matching the readout loop below.
						accumulator[(angleIndex + (angleCount * distance))]++;
					}
				}
			}
			int distanceIndex;
			int angleSlot;
			DotLineCandidate candidate;
			PageBuffer lines;
			lines = default(PageBuffer);
			BufferOps.InitItems(ref lines);
			for (distanceIndex = 0; (distanceIndex < maxDistance); distanceIndex++) {
				for (angleSlot = 0; (angleSlot < angleCount); angleSlot++) {
					// Every cell reaching minVotes becomes its own candidate, so adjacent cells of
					// one line can each yield a candidate.
					if ((accumulator[((distanceIndex * angleCount) + angleSlot)] >= minVotes)) {
						candidate = new DotLineCandidate();
						candidate.Angle = (startAngle + (angleSlot * angleStep));
						candidate.Sin = sines[angleSlot];
						candidate.Cos = cosines[angleSlot];
						// Bin stores the distance back at full scale, twice the bin index, for the
						// membership test below.
						candidate.Bin = (distanceIndex * 2);
						candidate.Votes = accumulator[((distanceIndex * angleCount) + angleSlot)];
						BufferOps.InitItems(ref candidate.Members);
						BufferOps.AddItem(ref lines, candidate);
					}
				}
			}
			index = 0;
			for (; (index < regions.Count); index++) {
				region = regions.Children[index];
				if ((region.Offset != -1)) {
					centerX = ((region.Height + region.Offset) / 2);
					centerY = ((region.Depth + region.Width) / 2);
					candidateIndex = 0;
					for (; (candidateIndex < lines.Index); candidateIndex++) {
						DotLineCandidate match = ((DotLineCandidate)(BufferOps.GetItem(lines, candidateIndex)));
						if (((match != null) 
									&& (Math.Abs((((((centerX * match.Cos) + (centerY * match.Sin)) >> 16) & 65535) - match.Bin)) < 2d))) {
							BufferOps.AddItem(ref match.Members, index);
						}
					}
				}
			}
			candidateIndex = 0;
			for (; (candidateIndex < lines.Index); candidateIndex++) {
				DotLineCandidate weak = ((DotLineCandidate)(BufferOps.GetItem(lines, candidateIndex)));
				// Candidates with fewer than MinNumber members are nulled in place rather than
				// removed, so later loops skip null entries.
				if (((weak != null) 
							&& (weak.Members.Index < options.MinNumber))) {
					BufferOps.SetItem(ref lines, candidateIndex, null);
				}
			}
			candidateIndex = 0;
			for (; (candidateIndex < lines.Index); candidateIndex++) {
				DotLineCandidate line = ((DotLineCandidate)(BufferOps.GetItem(lines, candidateIndex)));
				if (((line != null) 
							&& (line.Members.Index > 0))) {
					index = 0;
					for (; (index < line.Members.Index); index++) {
						int member = ((int)(BufferOps.GetItem(line.Members, index)));
						// Members of surviving lines that are still kept are flagged with Stride
						// -2; EraseDots fills only regions carrying that flag.
						if ((regions.Children[member].Offset != -1)) {
							regions.Children[member].Stride = -2;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Drops regions whose width or height lies outside the diameter range converted to pixels,
		/// using the horizontal and vertical resolution separately, by setting Offset to -1. It
		/// stores the number kept in Flags and the tallest kept height in Order; EraseDots sizes
		/// its scratch rows from Order, so this must run before it.
		/// </summary>
		private static void FilterDots(ref RegionBounds regions, DibBitmap bitmap, ImageGear.Processing.ImageClean.ImGearICDotLineOptions options) {
			int maxWidth;
			int minWidth;
			int maxHeight;
			int minHeight;
			int kept = 0;
			int index;
			int tallest = 0;
			ImageGear.Core.ImGearResolution resolution = ((ImageGear.Core.ImGearResolution)(bitmap.ImageResolution));
			resolution.ConvertUnits(ImageGear.Core.ImGearResolutionUnits.METERS);
			int dotsPerMeterX = (resolution.XNumerator / resolution.XDenominator);
			int dotsPerMeterY = (resolution.YNumerator / resolution.YDenominator);
			if ((dotsPerMeterX == 0)) {
				dotsPerMeterX = 11811;
			}
			if ((dotsPerMeterY == 0)) {
				dotsPerMeterY = 11811;
			}
			if ((options.Unit != 0)) {
				maxWidth = ((int)((ToMillimeters(options.Unit, options.MaxDiameter) * dotsPerMeterX / 1000d)));
				minWidth = ((int)((ToMillimeters(options.Unit, options.MinDiameter) * dotsPerMeterX / 1000d)));
				maxHeight = ((int)((ToMillimeters(options.Unit, options.MaxDiameter) * dotsPerMeterY / 1000d)));
				minHeight = ((int)((ToMillimeters(options.Unit, options.MinDiameter) * dotsPerMeterY / 1000d)));
			}
			else {
				maxWidth = ((int)(options.MaxDiameter));
				minWidth = ((int)(options.MinDiameter));
				maxHeight = ((int)(options.MaxDiameter));
				minHeight = ((int)(options.MinDiameter));
			}
			for (index = 0; (index < regions.Count); index++) {
				PixelCounts region = regions.Children[index];
				// In these region records Offset and Height hold the left and right columns and
				// Width and Depth the top and bottom rows, as the erase steps read row
				// region.Width + row and column region.Offset + column; the +1 makes both bounds
				// inclusive, so columns 4 to 9 give a width of 6.
				int regionWidth = (Math.Abs((region.Height - region.Offset)) + 1);
				int regionHeight = (Math.Abs((region.Depth - region.Width)) + 1);
				if ((region.Offset != -1)) {
					// Both bounds are inclusive: with MinDiameter 3 and MaxDiameter 8 pixels, a
					// region 3 wide and 8 tall is kept and one 9 wide and 5 tall is dropped.
					if (((regionWidth > maxWidth) 
								|| (regionWidth < minWidth) 
								|| (regionHeight > maxHeight) 
								|| (regionHeight < minHeight))) {
						regions.Children[index].Offset = -1;
					}
					else {
						tallest = Math.Max(tallest, regionHeight);
						kept++;
					}
				}
			}
			regions.Flags = kept;
			regions.Order = tallest;
		}
		
		/// <summary>
		/// Same diameter filter as FilterDots with an added aspect test; Flags and Order are set
		/// the same way for ErasePunchHoles.
		/// </summary>
		private static void FilterPunchHoles(DibBitmap bitmap, ref RegionBounds regions, int width, int height, ImageGear.Processing.ImageClean.ImGearICPunchHoleOptions options) {
			int maxWidth;
			int minWidth;
			int maxHeight;
			int minHeight;
			int kept = 0;
			int index;
			int tallest = 0;
			ImageGear.Core.ImGearResolution resolution = ((ImageGear.Core.ImGearResolution)(bitmap.ImageResolution));
			resolution.ConvertUnits(ImageGear.Core.ImGearResolutionUnits.METERS);
			int dotsPerMeterX = (resolution.XNumerator / resolution.XDenominator);
			int dotsPerMeterY = (resolution.YNumerator / resolution.YDenominator);
			if ((dotsPerMeterX == 0)) {
				dotsPerMeterX = 11811;
			}
			if ((dotsPerMeterY == 0)) {
				dotsPerMeterY = 11811;
			}
			if ((options.Unit != 0)) {
				maxWidth = ((int)((ToMillimeters(options.Unit, options.MaxDiameter) * dotsPerMeterX / 1000d)));
				minWidth = ((int)((ToMillimeters(options.Unit, options.MinDiameter) * dotsPerMeterX / 1000d)));
				maxHeight = ((int)((ToMillimeters(options.Unit, options.MaxDiameter) * dotsPerMeterY / 1000d)));
				minHeight = ((int)((ToMillimeters(options.Unit, options.MinDiameter) * dotsPerMeterY / 1000d)));
			}
			else {
				maxWidth = ((int)(options.MaxDiameter));
				minWidth = ((int)(options.MinDiameter));
				maxHeight = ((int)(options.MaxDiameter));
				minHeight = ((int)(options.MinDiameter));
			}
			for (index = 0; (index < regions.Count); index++) {
				PixelCounts region = regions.Children[index];
				int regionWidth = (Math.Abs((region.Height - region.Offset)) + 1);
				int regionHeight = (Math.Abs((region.Depth - region.Width)) + 1);
				// Aspect is width over height: a region 30 wide and 20 tall gives 1.5 and is kept
				// only when MinAspect ≤ 1.5 ≤ MaxAspect.
				double aspect = (((double)(regionWidth)) / ((double)(regionHeight)));
				if ((region.Offset != -1)) {
					if (((regionWidth > maxWidth) 
								|| (regionWidth < minWidth) 
								|| (regionHeight > maxHeight) 
								|| (regionHeight < minHeight))) {
						regions.Children[index].Offset = -1;
					}
					else if (((aspect > options.MaxAspect) 
								|| (aspect < options.MinAspect))) {
						regions.Children[index].Offset = -1;
					}
					else {
						tallest = Math.Max(tallest, regionHeight);
						kept++;
					}
				}
			}
			regions.Flags = kept;
			regions.Order = tallest;
		}
		
		/// <summary>
		/// For each region flagged by FindDotLines, reads its rows into scratch byte rows, measures
		/// how many zero pixels surround the middle column in each row, and fills the region's box
		/// with 1 when the total is close enough to the area of a disc whose diameter is the region
		/// height.
		/// </summary>
		private static void EraseDots(ref RegionBounds regions, DibBitmap bitmap, ImageGear.Processing.ImageClean.ImGearICDotLineOptions options) {
			int column;
			PageBuffer rows;
			rows = default(PageBuffer);
			int width;
			byte[] pixels = null;
			int[] gaps = null;
			if ((!BufferOps.InitItems(ref rows))) {
				return;
			}
			// Scratch rows and the gaps array are sized by regions.Order, the tallest kept height
			// from FilterDots, so a kept region's row index never goes past them.
			BufferOps.GrowItems(ref rows, regions.Order);
			width = bitmap.Width;
			column = 0;
			for (; (column < regions.Order); column++) {
				pixels = new byte[width];
				BufferOps.AddItem(ref rows, pixels);
			}
			gaps = new int[regions.Order];
			{
				int gapSum;
				int row;
				int regionIndex = 0;
				for (; (regionIndex < regions.Count); regionIndex++) {
					double tolerance;
					PixelCounts region = regions.Children[regionIndex];
					int regionWidth = (Math.Abs((region.Height - region.Offset)) + 1);
					int regionHeight = (Math.Abs((region.Depth - region.Width)) + 1);
					if (((region.Offset != -1) 
								&& (region.Stride == -2))) {
						byte[] packed = new byte[((bitmap.Width + 7) / 8)];
						int[] blankRow = PackedRowUtil.CreateBlankRow(bitmap.Width);
						row = 0;
						for (; (row < regionHeight); row++) {
							int[] runs = bitmap.Rows[(row + region.Width)];
							if (PackedRowUtil.IsBlank(runs)) {
								runs = blankRow;
							}
							PackedRowUtil.Unpack(runs, packed, 0, -1);
							pixels = ((byte[])(BufferOps.GetItem(rows, row)));
							for (int bit = 0; (bit < pixels.Length); bit++) {
								if (((packed[(bit / 8)] & (1 << (7 - (bit % 8)))) != 0)) {
									pixels[bit] = ((byte)(1));
								}
								else {
									pixels[bit] = ((byte)(0));
								}
							}
							// gaps[row] is the run of zero pixels through the middle of the
							// region's column span in that row, from CountZeroGap.
							gaps[row] = CountZeroGap(pixels, region.Offset, region.Height);
						}
						gapSum = 0;
						row = 0;
						for (; (row < regionHeight); row++) {
							gapSum = (gapSum + gaps[row]);
						}
						// 0.7853981633974483 is π/4, so the product is the area of a disc whose
						// diameter is the region height. For height 10 that is 78.54; a gap total
						// of 80 leaves 1.46, truncated to 1, and 1 / 10 = 0.1 is under the
						// tolerance 2, so the region is filled.
						gapSum = Math.Abs(((int)((gapSum - ((0.7853981633974483 * regionHeight) * regionHeight)))));
						tolerance = 2d;
						if (((((double)(gapSum)) / ((double)(regionHeight))) < tolerance)) {
							row = 0;
							for (; (row < regionHeight); row++) {
								pixels = ((byte[])(BufferOps.GetItem(rows, row)));
								column = 0;
								// Fills the region's full box width in this row; pixels outside it
								// keep what the first pass read for the same row.
								for (; (column < regionWidth); column++) {
									pixels[(column + region.Offset)] = ((byte)(1));
								}
								int[] packedRow;
								// Repacks into packed, which still holds the region's last
								// unpacked row; every bit within the width is rewritten from
								// pixels, so that leftover does not reach the written row.
								for (int bit = 0; (bit < pixels.Length); bit++) {
									int byteIndex = (bit / 8);
									int bitIndex = (bit % 8);
									if ((pixels[bit] != 0)) {
										packed[byteIndex] = ((byte)((packed[byteIndex] | (1 << (7 - bitIndex)))));
									}
									else {
										packed[byteIndex] = ((byte)((packed[byteIndex] & (~(1 << (7 - bitIndex))))));
									}
								}
								packedRow = PackedRowUtil.CreateRow(bitmap.Width);
								PackedRowUtil.Pack(packed, 0, packedRow, bitmap.Width);
								bitmap.Rows[(row + region.Width)] = PackedRowUtil.Trim(packedRow);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Writes value into every pixel of area, row by row, keeping other pixels as read; blank
		/// rows are taken as all zero without unpacking. The area must lie inside the bitmap, which
		/// RemoveLinesCore ensures by clamping each box to the page.
		/// </summary>
		private static void FillRectangle(DibBitmap bitmap, ImageGear.Core.ImGearRectangle area, byte value) {
			int width = bitmap.Width;
			int column;
			int row;
			byte[] pixels = new byte[width];
			int areaWidth = area.Width;
			int areaHeight = area.Height;
			byte[] packed = new byte[((bitmap.Width + 7) / 8)];
			for (row = 0; (row < areaHeight); row++) {
				int[] runs = bitmap.Rows[(row + area.Top)];
				int[] packedRow;
				if (PackedRowUtil.IsBlank(runs)) {
					for (int bit = 0; (bit < pixels.Length); bit++) {
						pixels[bit] = 0;
					}
				}
				else {
					PackedRowUtil.Unpack(runs, packed, 0, -1);
					for (int bit = 0; (bit < pixels.Length); bit++) {
						if (((packed[(bit / 8)] & (1 << (7 - (bit % 8)))) != 0)) {
							pixels[bit] = 1;
						}
						else {
							pixels[bit] = 0;
						}
					}
				}
				for (column = 0; (column < areaWidth); column++) {
					pixels[(column + area.Left)] = value;
				}
				for (int bit = 0; (bit < pixels.Length); bit++) {
					int byteIndex = (bit / 8);
					int bitIndex = (bit % 8);
					if ((pixels[bit] != 0)) {
						packed[byteIndex] = ((byte)((packed[byteIndex] | (1 << (7 - bitIndex)))));
					}
					else {
						packed[byteIndex] = ((byte)((packed[byteIndex] & (~(1 << (7 - bitIndex))))));
					}
				}
				packedRow = PackedRowUtil.CreateRow(bitmap.Width);
				PackedRowUtil.Pack(packed, 0, packedRow, bitmap.Width);
				bitmap.Rows[(row + area.Top)] = PackedRowUtil.Trim(packedRow);
			}
		}
		
		/// <summary>
		/// Same read, gap-test and fill sequence as EraseDots, but it tests every region left by
		/// FilterPunchHoles rather than only flagged ones; scratch rows are sized from
		/// regions.Order set by that filter.
		/// </summary>
		private static void ErasePunchHoles(ref RegionBounds regions, DibBitmap bitmap, ImageGear.Processing.ImageClean.ImGearICPunchHoleOptions options) {
			int column;
			PageBuffer rows;
			rows = default(PageBuffer);
			int width;
			byte[] pixels = null;
			int[] gaps = null;
			if ((!BufferOps.InitItems(ref rows))) {
				return;
			}
			BufferOps.GrowItems(ref rows, regions.Order);
			width = bitmap.Width;
			column = 0;
			for (; (column < regions.Order); column++) {
				pixels = new byte[width];
				BufferOps.AddItem(ref rows, pixels);
			}
			gaps = new int[regions.Order];
			{
				int gapSum;
				int row;
				int regionIndex = 0;
				for (; (regionIndex < regions.Count); regionIndex++) {
					double tolerance;
					PixelCounts region = regions.Children[regionIndex];
					int regionWidth = (Math.Abs((region.Height - region.Offset)) + 1);
					int regionHeight = (Math.Abs((region.Depth - region.Width)) + 1);
					if ((region.Offset != -1)) {
						byte[] packed = new byte[((bitmap.Width + 7) / 8)];
						int[] blankRow = PackedRowUtil.CreateBlankRow(bitmap.Width);
						row = 0;
						for (; (row < regionHeight); row++) {
							int[] runs = bitmap.Rows[(row + region.Width)];
							if (PackedRowUtil.IsBlank(runs)) {
								runs = blankRow;
							}
							PackedRowUtil.Unpack(runs, packed, 0, -1);
							pixels = ((byte[])(BufferOps.GetItem(rows, row)));
							for (int bit = 0; (bit < pixels.Length); bit++) {
								if (((packed[(bit / 8)] & (1 << (7 - (bit % 8)))) != 0)) {
									pixels[bit] = ((byte)(1));
								}
								else {
									pixels[bit] = ((byte)(0));
								}
							}
							gaps[row] = CountZeroGap(pixels, region.Offset, region.Height);
						}
						gapSum = 0;
						row = 0;
						for (; (row < regionHeight); row++) {
							gapSum = (gapSum + gaps[row]);
						}
						gapSum = Math.Abs(((int)((gapSum - ((0.7853981633974483 * regionHeight) * regionHeight)))));
						tolerance = 2d;
						// A region is filled when the measured zero gaps differ from the disc area
						// by less than 2 pixels per row on average.
						if (((((double)(gapSum)) / ((double)(regionHeight))) < tolerance)) {
							row = 0;
							for (; (row < regionHeight); row++) {
								pixels = ((byte[])(BufferOps.GetItem(rows, row)));
								column = 0;
								for (; (column < regionWidth); column++) {
									pixels[(column + region.Offset)] = ((byte)(1));
								}
								int[] packedRow;
								for (int bit = 0; (bit < pixels.Length); bit++) {
									int byteIndex = (bit / 8);
									int bitIndex = (bit % 8);
									if ((pixels[bit] != 0)) {
										packed[byteIndex] = ((byte)((packed[byteIndex] | (1 << (7 - bitIndex)))));
									}
									else {
										packed[byteIndex] = ((byte)((packed[byteIndex] & (~(1 << (7 - bitIndex))))));
									}
								}
								packedRow = PackedRowUtil.CreateRow(bitmap.Width);
								PackedRowUtil.Pack(packed, 0, packedRow, bitmap.Width);
								bitmap.Rows[(row + region.Width)] = PackedRowUtil.Trim(packedRow);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Counts zero pixels touching the middle column of [start, end]: rightward from middle + 1
		/// and leftward from middle down to start, each scan stopping at the first nonzero pixel or
		/// the bound. For start 10 and end 20, middle is 15; zeros at 16–18 with 19 set add 3,
		/// zeros at 15 and 14 with 13 set add 2, giving 5. A set middle pixel still lets the right
		/// scan count. Indices start to end must lie inside pixels.
		/// </summary>
		public static int CountZeroGap(byte[] pixels, int start, int end) {
			int middle;
			int gap;
			int position;
			middle = ((start + end) / 2);
			gap = 0;
			for (position = (middle + 1); ((position <= end) 
						&& (pixels[position] == 0)); position++) {
			}
			gap = (gap + ((position - middle) - 1));
			for (position = middle; ((position >= start) 
						&& (pixels[position] == 0)); position--) {
			}
			gap = (gap + (middle - position));
			return gap;
		}
		
		/// <summary>
		/// Finds the first and last rows holding runs and the leftmost and rightmost inked columns
		/// between them, widens that box by 2 pixels per side within the page, and replaces the
		/// page DIB with a window of the box. A non-DibBitmap page is left unchanged.
		/// </summary>
		public static void CropToBlackBorder(ImageGear.Core.ImGearPage page) {
			ImageGear.Core.ImGearDIB dib = page.DIB;
			if ((dib is DibBitmap)) {
				DibBitmap bitmap = ((DibBitmap)(dib));
				int width = bitmap.Width;
				int height = bitmap.Height;
				int row;
				ImageGear.Core.ImGearRectangle bounds;
				bounds = default(ImageGear.Core.ImGearRectangle);
				bounds.Top = 0;
				bounds.Bottom = height - 1;
				for (row = 0; (row < height); row++) {
					// A row counts as inked when ((runs[0] - 1) / 2) - 1 is positive, so runs[0]
					// must be at least 5: runs[0] 5 gives 2 - 1 = 1, runs[0] 4 gives 1 - 1 = 0.
					if (((((bitmap.Rows[row][0] - 1) / 2) - 1) > 0)) {
						// Two rows of padding above, clamped at 0; with no inked row Top stays 0
						// and Bottom stays the last row.
						bounds.Top = (((row - 2) > 0) ? (row - 2) : 0);
						break;
					}
				}
				for (row = (height - 1); (row >= 0); row--) {
					if (((((bitmap.Rows[row][0] - 1) / 2) - 1) > 0)) {
						bounds.Bottom = (((row + 2) < (height - 1)) ? (row + 2) : (height - 1));
						break;
					}
				}
				// Left starts at the width and right at -1, so any run found narrows them. When no
				// row has ink, Right stays -1: Left then clamps to 0 and Right to the last column,
				// so the window keeps the whole width, as the rows keep the whole height.
				bounds.Left = width;
				bounds.Right = -1;
				for (row = bounds.Top; (row <= bounds.Bottom); row++) {
					int[] runs = bitmap.Rows[row];
					// Same run count as the row test; runs[1] is taken as the first inked column
					// and the entry at runCount × 2, minus one, as the last.
					int runCount = (((runs[0] - 1) / 2) - 1);
					if ((runCount > 0)) {
						int first = runs[1];
						if ((first < bounds.Left)) {
							bounds.Left = first;
						}
						int last = (runs[(runCount * 2)] - 1);
						if ((last > bounds.Right)) {
							bounds.Right = last;
						}
					}
				}
				// Left moves out by 2 only when the result stays above 0, otherwise it clamps to
				// 0: Left 5 becomes 3, Left 2 becomes 0.
				if ((((bounds.Left - 2) > 0) && (bounds.Right >= 0))) {
					bounds.Left -= 2;
				}
				else {
					bounds.Left = 0;
				}
				// Right moves out by 2 only while the result stays below the last column: in a
				// 1000-wide page Right 990 becomes 992, Right 997 becomes 999.
				if ((((bounds.Right + 2) < (width - 1)) && (bounds.Right >= 0))) {
					bounds.Right += 2;
				}
				else {
					bounds.Right = width - 1;
				}
				// The window replaces the page DIB, so the page's width and height change.
				bitmap = ((DibBitmap)(DibBuilder.CreateWindow(bitmap, bounds.Left, bounds.Top, bounds.Width, bounds.Height)));
				page.SetDIB(bitmap);
			}
		}
		
		/// <summary>
		/// Counts set pixels; when they exceed threshold percent of the page, the bitmap goes
		/// through PaletteContrast.ApplyContrast in PIXEL mode over the whole area and the result
		/// replaces the DIB. For a 100 by 100 page with 3000 set pixels the ratio is 30 percent,
		/// which inverts at threshold 25 but not at 30, since the test is strict.
		/// </summary>
		private static void InvertIfDark(ImageGear.Core.ImGearPage page, int threshold) {
			bool invert = false;
			ImageGear.Core.ImGearDIB dib = page.DIB;
			if ((dib is DibBitmap)) {
				DibBitmap bitmap = ((DibBitmap)(dib));
				int width;
				int height;
				int inkPixels;
				double ratio;
				width = bitmap.Width;
				height = bitmap.Height;
				inkPixels = CountInkPixels(bitmap);
				if ((inkPixels == -1)) {
					return;
				}
				ratio = (((double)(inkPixels)) / ((double)((width * height))));
				if (((ratio * 100d) > threshold)) {
					invert = true;
				}
				if (invert) {
					ImageGear.Core.ImGearRectangle area = new ImageGear.Core.ImGearRectangle(0, 0, width, height);
					bitmap = ((DibBitmap)(PaletteContrast.ApplyContrast(bitmap, ImageGear.Processing.ImGearContrastModes.PIXEL, area)));
					page.SetDIB(bitmap);
				}
			}
		}
		
		/// <summary>
		/// Sums CountRowInk over all rows; the total is in pixels.
		/// </summary>
		private static int CountInkPixels(DibBitmap bitmap) {
			int height = bitmap.Height;
			int row;
			int total = 0;
			for (row = 0; (row < height); row++) {
				total = (total + CountRowInk(bitmap, row));
			}
			return total;
		}
		
		/// <summary>
		/// Runs are read as start and end pairs after the count word: run r spans runs[2r + 1] up
		/// to, not including, runs[2r + 2], with (runs[0] - 1) / 2 pairs. Runs {5, 3, 7, 10, 12}
		/// hold 2 pairs and give 4 + 2 = 6 pixels.
		/// </summary>
		private static int CountRowInk(DibBitmap bitmap, int row) {
			int runCount;
			int run;
			int total = 0;
			int[] runs = bitmap.Rows[row];
			for (runCount = ((runs[0] - 1) / 2), run = 0; (run < runCount); run++) {
				total = (total + (runs[(((run * 2) + 1) + 1)] - runs[((run * 2) + 1)]));
			}
			return total;
		}
		
		/// <summary>
		/// With options, RemoveBorderSide scans the bitmap as given, then flips and rotations bring
		/// the other three sides into the same scanned position. Each flip is undone right after
		/// its scan and the 270-degree turn undoes the 90-degree one, so the bitmap ends in its
		/// starting orientation; rotation returns a new bitmap, so the result is set back on the
		/// page. After the 90-degree turn the row range becomes 0 to width - 1, since the original
		/// width is now the height.
		/// </summary>
		private static void RemoveBordersCore(ImageGear.Core.ImGearRasterPage page, ImageGear.Processing.ImageClean.ImGearICBorderOptions options) {
			ImageGear.Core.ImGearDIB dib = page.DIB;
			if ((dib is DibBitmap)) {
				DibBitmap bitmap = ((DibBitmap)(dib));
				int width = bitmap.Width;
				int height = bitmap.Height;
				if ((options != null)) {
					RemoveBorderSide(bitmap, 0, options, 0, height - 1, 1);
					RunLengthFlipper.Flip(bitmap, ImageGear.Core.ImGearFlipModes.HORIZONTAL);
					RemoveBorderSide(bitmap, 1, options, 0, height - 1, 1);
					RunLengthFlipper.Flip(bitmap, ImageGear.Core.ImGearFlipModes.HORIZONTAL);
					bitmap = ((DibBitmap)(BitmapRotator.Rotate(bitmap, ImageGear.Core.ImGearRotationValues.VALUE_90)));
					RemoveBorderSide(bitmap, 3, options, 0, width - 1, 1);
					RunLengthFlipper.Flip(bitmap, ImageGear.Core.ImGearFlipModes.HORIZONTAL);
					RemoveBorderSide(bitmap, 2, options, 0, width - 1, 1);
					RunLengthFlipper.Flip(bitmap, ImageGear.Core.ImGearFlipModes.HORIZONTAL);
					bitmap = ((DibBitmap)(BitmapRotator.Rotate(bitmap, ImageGear.Core.ImGearRotationValues.VALUE_270)));
				}
				else {
					// Without options the fixed scan RemoveEdgeLines runs from each end toward the
					// middle row, using the same flip and rotation sequence to reach every side;
					// the rotated upward passes start at width - 2.
					RemoveEdgeLines(bitmap, height - 1, 0, -1);
					RunLengthFlipper.Flip(bitmap, ImageGear.Core.ImGearFlipModes.HORIZONTAL);
					RemoveEdgeLines(bitmap, 0, height - 1, 1);
					RemoveEdgeLines(bitmap, height - 1, 0, -1);
					RunLengthFlipper.Flip(bitmap, ImageGear.Core.ImGearFlipModes.HORIZONTAL);
					bitmap = ((DibBitmap)(BitmapRotator.Rotate(bitmap, ImageGear.Core.ImGearRotationValues.VALUE_90)));
					RemoveEdgeLines(bitmap, 0, width - 1, 1);
					RemoveEdgeLines(bitmap, width - 2, 0, -1);
					RunLengthFlipper.Flip(bitmap, ImageGear.Core.ImGearFlipModes.HORIZONTAL);
					RemoveEdgeLines(bitmap, 0, width - 1, 1);
					RemoveEdgeLines(bitmap, width - 2, 0, -1);
					RunLengthFlipper.Flip(bitmap, ImageGear.Core.ImGearFlipModes.HORIZONTAL);
					bitmap = ((DibBitmap)(BitmapRotator.Rotate(bitmap, ImageGear.Core.ImGearRotationValues.VALUE_270)));
				}
				page.SetDIB(bitmap);
			}
		}
		
		/// <summary>
		/// Scans rows from start toward the middle row by step. For each streak of rows whose
		/// leading run length is nonzero, it records the longest length and its row and counts rows
		/// of length 20 or more. A streak counts as an edge line with at least 6 such rows, or at
		/// least 2 when its longest row lies within 5 rows of start; it is then labelled from that
		/// row toward end and back toward start, and every run of every labelled group has its bits
		/// set.
		/// </summary>
		private static void RemoveEdgeLines(DibBitmap bitmap, int start, int end, int step) {
			int height;
			int row;
			int index;
			RegionBounds lineRegions;
			PageBuffer groups;
			groups = default(PageBuffer);
			RegionBounds runs;
			runs = default(RegionBounds);
			int bestRow = 0;
			height = bitmap.Height;
			if ((!BufferOps.InitItems(ref groups))) {
				return;
			}
			if ((!BufferOps.InitRecord(ref runs))) {
				return;
			}
			// row begins one step before start because the inner loop advances before reading a
			// row.
			row = (start - step);
			while ((((step > 0) && (row < (height / 2))) 
						|| ((step < 0) && (row > (height / 2))))) {
				// Skips rows with no leading run, stopping at the middle row.
				do {
					row = (row + step);
					RunLabeler.LoadRowRuns(ref runs, bitmap, row);
				}
				while (((RunLabeler.LeadingRunLength(ref runs) == 0) 
							&& (row != (height / 2))));
				int longest;
				int longCount = 0;
				longest = 0;
				int length;
				while ((((length = RunLabeler.LeadingRunLength(ref runs)) != 0) 
							&& (row != (height / 2)))) {
					if ((longest < length)) {
						longest = length;
						bestRow = row;
					}
					if ((length >= 20)) {
						longCount++;
					}
					row = (row + step);
					RunLabeler.LoadRowRuns(ref runs, bitmap, row);
				}
				// For example, 8 consecutive rows with leading runs of 25 qualify by count alone;
				// 3 such rows qualify only when the longest lies within 5 rows of start.
				if ((((longCount >= 6) && (longest >= 20)) 
							|| ((longCount >= 2) 
								&& (longest >= 20) 
								&& (Math.Abs((bestRow - start)) < 5)))) {
					if ((!RunLabeler.LabelWithBorder(bitmap, ref groups, bestRow, end, step, 0, 0, 0, null, true))) {
						return;
					}
					if ((!RunLabeler.LabelWithBorder(bitmap, ref groups, bestRow, start, (0 - step), 0, 0, 0, null, true))) {
						return;
					}
				}
			}
			// Finds the first non-null group; if there is none, nothing is changed.
			for (index = 0; ((BufferOps.GetItem(groups, index) == null) 
						&& (index < groups.Index)); index++) {
			}
			if ((index == groups.Index)) {
				return;
			}
			for (; (index < groups.Index); index++) {
				object item = BufferOps.GetItem(groups, index);
				if ((item != null)) {
					lineRegions = ((RegionBounds)(BufferOps.GetItem(groups, index)));
					// UpdateBounds must succeed before a group's runs are used; each run gives its
					// left column in Offset, its right column in Height and its row in Width.
					if ((RunLabeler.UpdateBounds(ref lineRegions) 
								&& (item != null))) {
						int runIndex;
						int[] blankRow = PackedRowUtil.CreateBlankRow(bitmap.Width);
						int[] packedRow = PackedRowUtil.CreateRow(bitmap.Width);
						byte[] packed = new byte[((bitmap.Width + 7) / 8)];
						for (runIndex = 0; (runIndex < lineRegions.Count); runIndex++) {
							int left = lineRegions.Children[runIndex].Offset;
							int right = lineRegions.Children[runIndex].Height;
							int runRow = lineRegions.Children[runIndex].Width;
							int[] rowRuns = bitmap.Rows[runRow];
							if (PackedRowUtil.IsBlank(rowRuns)) {
								rowRuns = blankRow;
							}
							PackedRowUtil.Unpack(rowRuns, packed, 0, -1);
							// Sets bits from left through right inclusive: left 6 and right 9 set
							// bits 6, 7, 8 and 9.
							for (int bit = 0; (bit < ((right - left) + 1)); bit++) {
								int byteIndex = ((left + bit) / 8);
								int bitIndex = ((left + bit) % 8);
								packed[byteIndex] = ((byte)((packed[byteIndex] | (1 << (7 - bitIndex)))));
							}
							PackedRowUtil.Pack(packed, 0, packedRow, bitmap.Width);
							ArrayCodec.FillBytes(packed, ((byte)(0)));
							bitmap.Rows[runRow] = PackedRowUtil.Trim(packedRow);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Labels from the middle row toward end and then toward start, passing side and options to
		/// RunLabeler.LabelWithBorder. A group counts as a border when at least nMinLinesNum of its
		/// runs are nMinLineWidth pixels or longer; then every run of the group has its bits set.
		/// With nMinLineWidth 50 and nMinLinesNum 3, runs of 60, 55, 70 and 10 pixels qualify and
		/// all four are set, the short one included.
		/// </summary>
		private static void RemoveBorderSide(DibBitmap bitmap, int side, ImageGear.Processing.ImageClean.ImGearICBorderOptions options, int start, int end, int step) {
			int height;
			int groupIndex;
			RegionBounds lineRegions;
			PageBuffer groups;
			groups = default(PageBuffer);
			RegionBounds runs;
			runs = default(RegionBounds);
			height = bitmap.Height;
			if ((!BufferOps.InitItems(ref groups))) {
				return;
			}
			if ((!BufferOps.InitRecord(ref runs))) {
				return;
			}
			if ((!RunLabeler.LabelWithBorder(bitmap, ref groups, (height / 2), end, step, 0, 0, side, options, true))) {
				return;
			}
			if ((!RunLabeler.LabelWithBorder(bitmap, ref groups, (height / 2), start, (0 - step), 0, 0, side, options, true))) {
				return;
			}
			for (groupIndex = 0; (groupIndex < groups.Index); groupIndex++) {
				if ((BufferOps.GetItem(groups, groupIndex) != null)) {
					lineRegions = ((RegionBounds)(BufferOps.GetItem(groups, groupIndex)));
					int runIndex;
					int longRuns = 0;
					for (runIndex = 0; (runIndex < lineRegions.Count); runIndex++) {
						if ((((lineRegions.Children[runIndex].Height - lineRegions.Children[runIndex].Offset) + 1) >= options.nMinLineWidth)) {
							longRuns++;
						}
					}
					int[] blankRow = PackedRowUtil.CreateBlankRow(bitmap.Width);
					int[] packedRow = PackedRowUtil.CreateRow(bitmap.Width);
					byte[] packed = new byte[((bitmap.Width + 7) / 8)];
					if ((longRuns >= options.nMinLinesNum)) {
						for (runIndex = 0; (runIndex < lineRegions.Count); runIndex++) {
							int left = lineRegions.Children[runIndex].Offset;
							int right = lineRegions.Children[runIndex].Height;
							int runRow = lineRegions.Children[runIndex].Width;
							int[] rowRuns = bitmap.Rows[runRow];
							if (PackedRowUtil.IsBlank(rowRuns)) {
								rowRuns = blankRow;
							}
							PackedRowUtil.Unpack(rowRuns, packed, 0, -1);
							for (int bit = 0; (bit < ((right - left) + 1)); bit++) {
								int byteIndex = ((left + bit) / 8);
								int bitIndex = ((left + bit) % 8);
								packed[byteIndex] = ((byte)((packed[byteIndex] | (1 << (7 - bitIndex)))));
							}
							PackedRowUtil.Pack(packed, 0, packedRow, bitmap.Width);
							ArrayCodec.FillBytes(packed, ((byte)(0)));
							bitmap.Rows[runRow] = PackedRowUtil.Trim(packedRow);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Labels regions with the given gap, keeps those at least minWidth by minHeight that no
		/// other kept region contains, and hands them to EraseBlocks; it returns early when
		/// labelling fails or nothing is kept.
		/// </summary>
		private static void RemoveBlocks(ImageGear.Core.ImGearDIB dib, int minWidth, int minHeight, int gap) {
			if ((dib is DibBitmap)) {
				DibBitmap bitmap = ((DibBitmap)(dib));
				RegionBounds regions;
				regions = default(RegionBounds);
				BufferOps.InitRecord(ref regions);
				if ((!RunLabeler.LabelRowsWithStep(bitmap, ref regions, false, gap, 1))) {
					return;
				}
				FilterBySize(ref regions, minWidth, minHeight);
				if ((regions.Flags == 0)) {
					return;
				}
				EraseBlocks(ref regions, bitmap, gap);
			}
		}
		
		/// <summary>
		/// Marks regions under minWidth or minHeight with Offset -1, records the kept count,
		/// tallest height and widest width in Flags, Order and Layer, and passes the survivors'
		/// indices, stored in the Offset of a second record list, to DropContained.
		/// </summary>
		private static void FilterBySize(ref RegionBounds regions, int minWidth, int minHeight) {
			int kept = 0;
			int index;
			int maxHeight = 0;
			int maxWidth = 0;
			PixelCounts region;
			int regionWidth;
			int regionHeight;
			int count = regions.Count;
			RegionBounds keptRegions;
			keptRegions = default(RegionBounds);
			BufferOps.InitRecord(ref keptRegions);
			for (index = 0; (index < count); index++) {
				region = regions.Children[index];
				if ((region.Offset != -1)) {
					regionWidth = (Math.Abs((region.Height - region.Offset)) + 1);
					regionHeight = (Math.Abs((region.Depth - region.Width)) + 1);
					if (((regionWidth < minWidth) 
								|| (regionHeight < minHeight))) {
						regions.Children[index].Offset = -1;
					}
					else {
						maxHeight = Math.Max(maxHeight, regionHeight);
						maxWidth = Math.Max(maxWidth, regionWidth);
						kept++;
						BufferOps.AddRecord(ref keptRegions, index, 0, 0, 0);
					}
				}
			}
			regions.Flags = kept;
			regions.Order = maxHeight;
			regions.Layer = maxWidth;
			DropContained(ref regions, ref keptRegions);
		}
		
		/// <summary>
		/// Marks any kept region whose box lies inside another kept region's box, edges included,
		/// with Offset -1. Both entries are read fresh from regions, so of two identical boxes the
		/// one listed first drops the other, which is then skipped as a container. Flags keeps the
		/// count from before this step.
		/// </summary>
		private static void DropContained(ref RegionBounds regions, ref RegionBounds kept) {
			for (int outer = 0; (outer < kept.Count); outer++) {
				int inner;
				int outerIndex = kept.Children[outer].Offset;
				PixelCounts container = regions.Children[outerIndex];
				if ((container.Offset != -1)) {
					for (inner = 0; (inner < kept.Count); inner++) {
						int innerIndex = kept.Children[inner].Offset;
						PixelCounts contained = regions.Children[innerIndex];
						if (((innerIndex != outerIndex) 
									&& (contained.Offset != -1) 
									&& (container.Offset <= contained.Offset) 
									&& (container.Width <= contained.Width) 
									&& (container.Height >= contained.Height) 
									&& (container.Depth >= contained.Depth))) {
							regions.Children[innerIndex].Offset = -1;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// For each kept region, labels its rows with the gap, picks the group with the largest
		/// Flags, collects that group's per-row extents, and sets every bit of the rows from the
		/// region's top for the row count found in the group.
		/// </summary>
		private static void EraseBlocks(ref RegionBounds regions, DibBitmap bitmap, int gap) {
			int row;
			int index;
			int[] extents;
			// extents holds a left and a right column per row, two ints each, for up to the bitmap
			// height.
			extents = new int[(bitmap.Height * 2)];
			for (index = 0; (index < regions.Count); index++) {
				PixelCounts region = regions.Children[index];
				int rowCount = Math.Abs((region.Depth - region.Width));
				if ((region.Offset != -1)) {
					PageBuffer groups;
					groups = default(PageBuffer);
					BufferOps.InitItems(ref groups);
					BufferOps.GrowItems(ref groups, regions.Order);
					if ((!RunLabeler.LabelWithBorder(bitmap, ref groups, region.Width, region.Depth, 1, 1, gap, 0, null, false))) {
						return;
					}
					int largest = FindLargestGroup(ref groups);
					RegionBounds group = ((RegionBounds)(BufferOps.GetItem(groups, largest)));
					// rowCount is replaced by the largest row offset in the group, so the loop
					// below covers offsets 0 to rowCount - 1 from region.Width.
					CollectRowExtents(ref group, extents, region.Width, ref rowCount);
					int[] blankRow = PackedRowUtil.CreateBlankRow(bitmap.Width);
					int[] packedRow = PackedRowUtil.CreateRow(bitmap.Width);
					byte[] packed = new byte[((bitmap.Width + 7) / 8)];
					for (row = 0; (row < rowCount); row++) {
						int[] runs = bitmap.Rows[(row + region.Width)];
						if (PackedRowUtil.IsBlank(runs)) {
							runs = blankRow;
						}
						PackedRowUtil.Unpack(runs, packed, 0, -1);
						// Every byte is set to 255, so every bit of the row ends up set whatever
						// was unpacked; the buffer is then zeroed for the next row.
						ArrayCodec.FillBytes(packed, ((byte)(255)));
						PackedRowUtil.Pack(packed, 0, packedRow, bitmap.Width);
						ArrayCodec.FillBytes(packed, ((byte)(0)));
						bitmap.Rows[(row + region.Width)] = PackedRowUtil.Trim(packedRow);
					}
				}
			}
		}
		
		/// <summary>
		/// Records for each row, relative to firstRow, the leftmost and rightmost columns among the
		/// group's runs: the first pass stores the last run seen, the second takes min and max over
		/// all runs, so runs 20–30 and 5–9 on one row give 5 and 30. lastRow receives the largest
		/// relative row; the method always returns true.
		/// </summary>
		private static bool CollectRowExtents(ref RegionBounds group, int[] extents, int firstRow, ref int lastRow) {
			int index;
			lastRow = 0;
			for (index = 0; (index < group.Count); index++) {
				extents[(2 * (group.Children[index].Width - firstRow))] = group.Children[index].Offset;
				extents[((2 * (group.Children[index].Width - firstRow)) + 1)] = group.Children[index].Height;
				lastRow = Math.Max((group.Children[index].Width - firstRow), lastRow);
			}
			for (index = 0; (index < group.Count); index++) {
				extents[(2 * (group.Children[index].Width - firstRow))] = Math.Min(extents[(2 * (group.Children[index].Width - firstRow))], group.Children[index].Offset);
				extents[((2 * (group.Children[index].Width - firstRow)) + 1)] = Math.Max(extents[((2 * (group.Children[index].Width - firstRow)) + 1)], group.Children[index].Height);
			}
			return true;
		}
		
		/// <summary>
		/// Returns the index of the group with the most Flags among those whose bounds update
		/// succeeds; ties keep the earlier one, and with no such group it returns 0.
		/// </summary>
		private static int FindLargestGroup(ref PageBuffer groups) {
			RegionBounds group;
			int best = 0;
			int index;
			int bestFlags = 0;
			for (index = 0; (index < groups.Index); index++) {
				if ((BufferOps.GetItem(groups, index) != null)) {
					group = ((RegionBounds)(BufferOps.GetItem(groups, index)));
					if ((RunLabeler.UpdateBounds(ref group) 
								&& (group.Flags > bestFlags))) {
						best = index;
						bestFlags = group.Flags;
					}
				}
			}
			return best;
		}
		
		/// <summary>
		/// Chooses a pivot for order[low..high] on Offset or Width: looks from just past the
		/// midpoint upward, then downward, for a key different from order[low]'s, and returns the
		/// larger of the two keys, so keys 3 and 7 give pivot 7. A return of 0 means no differing
		/// key was found, including one-element ranges, and ends the recursion.
		/// </summary>
		private static int FindPivot(ref RegionBounds regions, int[] order, int low, int high, bool byOffset) {
			int probe = low;
			if ((low != high)) {
				probe = (((low + high) >> 1) + 1);
				if (byOffset) {
					for (; ((probe <= high) 
								&& (regions.Children[order[low]].Offset == regions.Children[order[probe]].Offset)); probe++) {
					}
					if ((probe > high)) {
						probe = (((low + high) >> 1) + 1);
						for (; ((probe > low) 
									&& (regions.Children[order[low]].Offset == regions.Children[order[probe]].Offset)); probe--) {
						}
					}
				}
				else {
					for (; ((probe <= high) 
								&& (regions.Children[order[low]].Width == regions.Children[order[probe]].Width)); probe++) {
					}
					if ((probe > high)) {
						probe = (((low + high) >> 1) + 1);
						for (; ((probe > low) 
									&& (regions.Children[order[low]].Width == regions.Children[order[probe]].Width)); probe--) {
						}
					}
				}
			}
			if ((probe != low)) {
				if ((!byOffset)) {
					if ((regions.Children[order[low]].Width > regions.Children[order[probe]].Width)) {
						return regions.Children[order[low]].Width;
					}
					return regions.Children[order[probe]].Width;
				}
				if ((regions.Children[order[low]].Offset > regions.Children[order[probe]].Offset)) {
					return regions.Children[order[low]].Offset;
				}
				return regions.Children[order[probe]].Offset;
			}
			return 0;
		}
		
		/// <summary>
		/// Sorts the index array order in place by each region's Width or Offset without moving the
		/// region records. Elements below the pivot move left and the rest right; the recursion
		/// then sorts low to left - 1 and left to high.
		/// </summary>
		private static void SortRuns(ref RegionBounds regions, int[] order, int low, int high, bool byOffset) {
			int pivot = FindPivot(ref regions, order, low, high, byOffset);
			if ((pivot != 0)) {
				int swap;
				int left = low;
				int right = high;
				while ((left < right)) {
					if (byOffset) {
						while (((regions.Children[order[left]].Offset < pivot) 
									&& (left < right))) {
							left++;
						}
						while (((regions.Children[order[right]].Offset >= pivot) 
									&& (left < right))) {
							right--;
						}
					}
					else {
						while (((regions.Children[order[left]].Width < pivot) 
									&& (left < right))) {
							left++;
						}
						while (((regions.Children[order[right]].Width >= pivot) 
									&& (left < right))) {
							right--;
						}
					}
					if ((left < right)) {
						swap = order[left];
						order[left] = order[right];
						order[right] = swap;
					}
				}
				SortRuns(ref regions, order, low, (left - 1), byOffset);
				SortRuns(ref regions, order, left, high, byOffset);
			}
		}
		
		/// <summary>
		/// Finds filled blocks, then small components inside them, merges nearby components and
		/// inverts the page contrast only inside their margin-widened boxes. Blocks come from
		/// gap-joined labelling and FilterBySize; dots are gap-free regions whose larger side lies
		/// in [minSize, maxSize] and that lie wholly inside a remaining block.
		/// </summary>
		private static void RemoveLinesCore(ImageGear.Core.ImGearRasterPage page, int minWidth, int minHeight, int gap, int minSize, int maxSize, int margin) {
			ImageGear.Core.ImGearDIB dib = page.DIB;
			if (!(dib is DibBitmap)) {
				return;
			}
			DibBitmap bitmap = ((DibBitmap)(dib));
			RegionBounds dots;
			dots = default(RegionBounds);
			RegionBounds lines;
			lines = default(RegionBounds);
			int[] order;
			int[] groupEnds;
			int width;
			int height;
			ImageGear.Core.ImGearRectangle full;
			full = default(ImageGear.Core.ImGearRectangle);
			ImageGear.Core.ImGearRectangle dotArea;
			dotArea = default(ImageGear.Core.ImGearRectangle);
			width = bitmap.Width;
			height = bitmap.Height;
			BufferOps.InitRecord(ref lines);
			if ((!RunLabeler.LabelRowsWithStep(bitmap, ref lines, false, gap, 1))) {
				return;
			}
			FilterBySize(ref lines, minWidth, minHeight);
			if ((lines.Flags == 0)) {
				return;
			}
			int dotCount;
			int kept;
			int index = 0;
			int inner;
			int column;
			int orderCount;
			int groupCount;
			int size;
			int extent;
			int groupStart;
			int groupEnd;
			int anchor;
			bool inside;
			// Counts zero bits inside each block's columns, over rows from its top up to but not
			// including its bottom row.
			for (; (index < lines.Count); index++) {
				if ((lines.Children[index].Offset != -1)) {
					int whiteCount = 0;
					int boxArea;
					byte[] packed = new byte[((bitmap.Width + 7) / 8)];
					int[] blankRow = PackedRowUtil.CreateBlankRow(bitmap.Width);
					inner = lines.Children[index].Width;
					for (; (inner < lines.Children[index].Depth); inner++) {
						int[] runs = bitmap.Rows[inner];
						if (PackedRowUtil.IsBlank(runs)) {
							runs = blankRow;
						}
						PackedRowUtil.Unpack(runs, packed, 0, -1);
						for (column = lines.Children[index].Offset; (column < (lines.Children[index].Height + 1)); column++) {
							if (((packed[(column / 8)] & (1 << (7 - (column % 8)))) == 0)) {
								whiteCount++;
							}
						}
					}
					boxArea = (((lines.Children[index].Height - lines.Children[index].Offset) + 1) 
								* ((lines.Children[index].Depth - lines.Children[index].Width) + 1));
					// A block stays only when at least a third of its box is zero: in a 10 by 10
					// box, 40 zero pixels give 120 ≥ 100 and keep it, 30 give 90 and drop it.
					if (((3 * whiteCount) < boxArea)) {
						lines.Children[index].Offset = -1;
					}
				}
			}
			full.Left = (full.Top = 0);
			full.Right = (width - 1);
			full.Bottom = (height - 1);
			bitmap = ((DibBitmap)(PaletteContrast.ClipRuns(bitmap, full)));
			BufferOps.InitRecord(ref dots);
			if ((!RunLabeler.LabelRowsWithStep(bitmap, ref dots, false, 0, 1))) {
				return;
			}
			dotCount = dots.Count;
			kept = 0;
			for (index = 0; (index < dotCount); index++) {
				if ((dots.Children[index].Offset != -1)) {
					size = (Math.Abs((dots.Children[index].Height - dots.Children[index].Offset)) + 1);
					extent = (Math.Abs((dots.Children[index].Depth - dots.Children[index].Width)) + 1);
					// A dot's size is its larger side, so a dot 4 wide and 12 tall passes minSize
					// 10.
					size = Math.Max(size, extent);
					if (((size < minSize) 
								|| (size > maxSize))) {
						dots.Children[index].Offset = -1;
					}
					else {
						inside = false;
						for (inner = 0; (inner < lines.Count); inner++) {
							// Containment is inclusive on all four edges and tested against every
							// remaining block; the first match is enough.
							if (((lines.Children[inner].Offset != -1) 
										&& (dots.Children[index].Width >= lines.Children[inner].Width) 
										&& (dots.Children[index].Depth <= lines.Children[inner].Depth) 
										&& (dots.Children[index].Offset >= lines.Children[inner].Offset) 
										&& (dots.Children[index].Height <= lines.Children[inner].Height))) {
								inside = true;
								break;
							}
						}
						if ((!inside)) {
							dots.Children[index].Offset = -1;
						}
						else {
							kept++;
						}
					}
				}
			}
			bitmap = ((DibBitmap)(PaletteContrast.ClipRuns(bitmap, full)));
			if ((kept > 0)) {
				order = new int[kept];
				groupEnds = new int[kept];
				orderCount = 0;
				for (index = 0; (index < dotCount); index++) {
					if ((dots.Children[index].Offset != -1)) {
						order[orderCount++] = index;
					}
				}
				// Sorts kept dot indices by top row, then splits them into bands wherever the next
				// top lies more than gap rows below the previous one; groupEnds holds each band's
				// exclusive end. With gap 5, tops 10, 12 and 30 split into {10, 12} and {30}.
				SortRuns(ref dots, order, 0, (orderCount - 1), false);
				groupCount = 0;
				for (index = 0; (index < (kept - 1)); index++) {
					if ((dots.Children[order[(index + 1)]].Width > (dots.Children[order[index]].Width + gap))) {
						groupEnds[groupCount++] = (index + 1);
					}
				}
				groupEnds[groupCount++] = kept;
				groupStart = 0;
				for (index = 0; (index < groupCount); index++) {
					groupEnd = (groupEnds[index] - 1);
					// Within a band, dots are sorted by left column and each is merged into the
					// current anchor through BufferOps.MergeRecords when its left column is at
					// most gap past the anchor's right column; otherwise it becomes the new
					// anchor.
					SortRuns(ref dots, order, groupStart, groupEnd, true);
					anchor = groupStart;
					for (inner = (groupStart + 1); (inner <= groupEnd); inner++) {
						if ((dots.Children[order[inner]].Offset <= (dots.Children[order[anchor]].Height + gap))) {
							BufferOps.MergeRecords(ref dots, order[anchor], order[inner]);
						}
						else {
							anchor = inner;
						}
					}
					groupStart = (groupEnd + 1);
				}
				// dots.Count is read again after merging, before the mask pass.
				dotCount = dots.Count;
				// The mask is a new bitmap of the same size, colour space and depths, with every
				// row set blank before the dot boxes are filled with 1.
				DibBitmap mask = ((DibBitmap)(ImageGear.Core.ImGearDIB.Create(bitmap.Width, bitmap.Height, bitmap.ColorSpace, bitmap.ChannelDepths, true)));
				for (index = 0; (index < mask.Height); index++) {
					int[] blank = PackedRowUtil.CreateBlankRow(mask.Width);
					mask.Rows[index] = PackedRowUtil.Trim(blank);
				}
				ImageGear.Core.ImGearRectangle maskArea;
				maskArea = new ImageGear.Core.ImGearRectangle(0, 0, mask.Width, mask.Height);
				mask = ((DibBitmap)(PaletteContrast.ClipRuns(mask, maskArea)));
				for (index = 0; (index < dotCount); index++) {
					if ((dots.Children[index].Offset != -1)) {
						// Each remaining dot's box is widened by margin on every side and clamped
						// to the page: columns 5–20 with margin 10 give columns 0–30.
						dotArea.Left = Math.Max(0, (dots.Children[index].Offset - margin));
						dotArea.Right = Math.Min((width - 1), (dots.Children[index].Height + margin));
						dotArea.Top = Math.Max(0, (dots.Children[index].Width - margin));
						dotArea.Bottom = Math.Min((height - 1), (dots.Children[index].Depth + margin));
						FillRectangle(mask, dotArea, ((byte)(1)));
					}
				}
				// The mask becomes the page ROI so InvertContrast acts only inside the dot boxes;
				// the bitmap is set on the page first so it is the one inverted, and the earlier
				// ROI is restored afterwards.
				ImageGear.Core.ImGearROIMask roiMask = new ImageGear.Core.ImGearROIMask(0, 0, mask);
				ImageGear.Core.ImGearROI previousROI = page.ROI;
				page.ROI = roiMask;
				page.SetDIB(bitmap);
				ImageGear.Processing.ImGearRasterProcessing.InvertContrast(page);
				page.ROI = previousROI;
			}
		}
		
		/// <summary>
		/// Treats the bitmap as inverted when palette entry 0 is not gray 0 or entry 1 is not gray
		/// 255, passes that flag and minLength to SkewDetector.CountLongLines and returns its
		/// count. Without a palette the bitmap is taken as not inverted, and a non-DibBitmap gives
		/// 0.
		/// </summary>
		private static int MeasureInkCore(ImageGear.Core.ImGearDIB dib, int minLength) {
			int count = 0;
			if ((dib is DibBitmap)) {
				DibBitmap bitmap = ((DibBitmap)(dib));
				bool inverted = false;
				if ((bitmap.Palette != null)) {
					if (((!bitmap.Palette[0].IsGray(((byte)(0)))) 
								|| (!bitmap.Palette[1].IsGray(((byte)(255)))))) {
						inverted = true;
					}
				}
				SkewDetector.CountLongLines(bitmap, inverted, minLength, out count);
			}
			return count;
		}
		
		/// <summary>
		/// Deskews first, so the row bands built next come from the straightened bitmap, which is
		/// then read back from page.DIB. STANDARD decides orientation by region-height votes,
		/// LEFT_ALIGNED by whether left edges vary no more than right edges, RIGHT_ALIGNED by the
		/// opposite; any other type keeps upright true. A page not upright is rotated 180 degrees,
		/// and the bitmap is set on the page in either case.
		/// </summary>
		private static void CleanDocumentCore(ImageGear.Core.ImGearPage page, ImageGear.Processing.ImageClean.ImGearICDocumentType documentType) {
			BucketList buckets = new BucketList();
			RegionBounds regions;
			regions = default(RegionBounds);
			int uprightVotes = 0;
			int invertedVotes = 0;
			bool upright = true;
			if ((page.DIB is DibBitmap)) {
				SkewDetector.DeskewPage(((ImageGear.Core.ImGearRasterPage)(page)), 0d, ImageGear.Processing.ImGearRotationModes.EXPAND, false);
				DibBitmap bitmap = ((DibBitmap)(page.DIB));
				buckets.Buckets = null;
				BuildBuckets(bitmap, ref buckets, ref regions);
				switch (documentType) {
					case ImageGear.Processing.ImageClean.ImGearICDocumentType.STANDARD:
					{
						CountOrientationVotes(ref buckets, ref regions, ref uprightVotes, ref invertedVotes);
						// A tie counts as upright.
						upright = (uprightVotes >= invertedVotes);
						break;
					}
					case ImageGear.Processing.ImageClean.ImGearICDocumentType.LEFT_ALIGNED:
					{
						CheckLeftAlignment(ref buckets, ref regions, ref upright);
						break;
					}
					case ImageGear.Processing.ImageClean.ImGearICDocumentType.RIGHT_ALIGNED:
					{
						CheckLeftAlignment(ref buckets, ref regions, ref upright);
						upright = !upright;
						break;
					}
				}
				if ((!upright)) {
					bitmap = ((DibBitmap)(BitmapRotator.Rotate(bitmap, ImageGear.Core.ImGearRotationValues.VALUE_180)));
				}
				page.SetDIB(bitmap);
			}
		}
		
		/// <summary>
		/// Compares neighbouring regions, left to right, within each band of more than one region.
		/// When either is over 5 rows tall and the first is 1.1 to 2 times the second's height with
		/// tops differing more than bottoms, it votes upright; the mirrored case, second taller
		/// with bottoms differing more than tops, votes inverted. Away from the band's ends both
		/// also need a horizontal gap of at least three quarters of the narrower width.
		/// </summary>
		private static void CountOrientationVotes(ref BucketList buckets, ref RegionBounds regions, ref int uprightVotes, ref int invertedVotes) {
			int bucketIndex;
			SegmentBucket bucket;
			LinkedSegment second;
			LinkedSegment first;
			uprightVotes = invertedVotes = 0;
			for (bucketIndex = 0; (bucketIndex < buckets.Size); bucketIndex++) {
				bucket = buckets.Buckets[bucketIndex];
				if ((bucket.Count > 1)) {
					first = bucket.Head;
					second = bucket.Head.Next;
					do {
						int firstTop = regions.Children[first.SegmentIndex].Width;
						int firstBottom = regions.Children[first.SegmentIndex].Depth;
						int secondTop = regions.Children[second.SegmentIndex].Width;
						int secondBottom = regions.Children[second.SegmentIndex].Depth;
						int firstLeft = regions.Children[first.SegmentIndex].Offset;
						int firstRight = regions.Children[first.SegmentIndex].Height;
						int secondLeft = regions.Children[second.SegmentIndex].Offset;
						int secondRight = regions.Children[second.SegmentIndex].Height;
						int firstSize = (firstBottom - firstTop);
						int secondSize = (secondBottom - secondTop);
						int firstWidth = (firstRight - firstLeft);
						int secondWidth = (secondRight - secondLeft);
						// Example: heights 20 and 15 give 1.1 × 15 = 16.5 ≤ 20 ≤ 30, so the ratio
						// passes; first top 100 and bottom 120 with second top 105 and bottom 120
						// give 5 > 0, so the vote is upright when the gap test holds.
						if (((firstSize > 5) || (secondSize > 5))) {
							if ((firstSize > secondSize)) {
								if ((((1.1d * secondSize) <= firstSize) 
											&& ((2d * secondSize) >= firstSize) 
											&& ((secondTop - firstTop) > Math.Abs((secondBottom - firstBottom))) 
											&& (first.Equals(bucket.Head) 
												|| ((secondLeft - firstRight) >= (0.75 * Math.Min(firstWidth, secondWidth)))))) {
									uprightVotes = (uprightVotes + 1);
								}
							}
							else if ((((1.1d * firstSize) <= secondSize) 
										&& ((2d * firstSize) >= secondSize) 
										&& ((secondBottom - firstBottom) > Math.Abs((secondTop - firstTop))))) {
								if (((second.Next == null) 
											|| ((secondLeft - firstRight) >= (0.75 * Math.Min(firstWidth, secondWidth))))) {
									invertedVotes = (invertedVotes + 1);
								}
							}
						}
						first = second;
						second = second.Next;
					}
					while ((second != null));
				}
			}
		}
		
		/// <summary>
		/// Averages, over non-empty bands, the left column of each band's first region and the
		/// right column of its last region, the lists being sorted by centre x, then sums each
		/// side's absolute deviation from its average. Lefts 100, 102, 98 give mean 100 and
		/// deviation 4; rights 500, 450, 480 give mean 476 and deviation 54, so leftAligned is
		/// true. Ties count as left-aligned.
		/// </summary>
		private static void CheckLeftAlignment(ref BucketList buckets, ref RegionBounds regions, ref bool leftAligned) {
			int bucketIndex;
			SegmentBucket bucket;
			LinkedSegment segment;
			LinkedSegment last = null;
			int left;
			int right;
			int leftSum = 0;
			int rightSum = 0;
			int leftDeviation = 0;
			int rightDeviation = 0;
			int bucketCount = 0;
			for (bucketIndex = 0; (bucketIndex < buckets.Size); bucketIndex++) {
				bucket = buckets.Buckets[bucketIndex];
				if ((bucket.Count > 0)) {
					segment = bucket.Head;
					left = regions.Children[segment.SegmentIndex].Offset;
					leftSum = (leftSum + left);
					for (; (segment != null); segment = segment.Next) {
						last = segment;
					}
					right = regions.Children[last.SegmentIndex].Height;
					rightSum = (rightSum + right);
					bucketCount++;
				}
			}
			// With no non-empty band both deviations stay 0 and leftAligned ends true.
			if ((bucketCount != 0)) {
				leftSum = (leftSum / bucketCount);
				rightSum = (rightSum / bucketCount);
			}
			for (bucketIndex = 0; (bucketIndex < buckets.Size); bucketIndex++) {
				bucket = buckets.Buckets[bucketIndex];
				if ((bucket.Count > 0)) {
					segment = bucket.Head;
					left = regions.Children[segment.SegmentIndex].Offset;
					leftDeviation = (leftDeviation + Math.Abs((left - leftSum)));
					for (; (segment != null); segment = segment.Next) {
						last = segment;
					}
					right = regions.Children[last.SegmentIndex].Height;
					rightDeviation = (rightDeviation + Math.Abs((right - rightSum)));
				}
			}
			leftAligned = (leftDeviation <= rightDeviation);
		}
		
		/// <summary>
		/// Labels regions and builds a histogram of their vertical centres per row. Each run of
		/// consecutive nonzero rows becomes one band whose total moves to its peak row, and each
		/// band becomes a bucket starting at that row. Every region is then linked into the nearest
		/// bucket in centre-x order, and regions whose bottom comes within 5 rows of the next
		/// bucket's start are moved down into it.
		/// </summary>
		private static void BuildBuckets(ImageGear.Core.ImGearDIB dib, ref BucketList buckets, ref RegionBounds regions) {
			int[] histogram = null;
			int height = 0;
			if ((dib is DibBitmap)) {
				int index;
				PixelCounts region;
				int center;
				int peak;
				int peakRow;
				bool inGroup;
				int groupSum;
				DibBitmap bitmap = ((DibBitmap)(dib));
				BufferOps.InitRecord(ref regions);
				// histogram is created only when labelling succeeds.
				if ((RunLabeler.LabelRowsWithStep(bitmap, ref regions, false, 0, 1))) {
					height = bitmap.Height;
					histogram = new int[height];
					ArrayCodec.FillInts(histogram, 0);
				}
				for (index = 0; (index < regions.Count); index++) {
					region = regions.Children[index];
					if ((region.Offset != -1)) {
						center = ((region.Depth + region.Width) / 2);
						histogram[center]++;
					}
				}
				buckets.Buckets = null;
				buckets.Size = 0;
				peak = (peakRow = -1);
				groupSum = 0;
				inGroup = false;
				for (index = 0; (index < height); index++) {
					// Band collapse: a nonzero row starts a band; the highest count in it,
					// earliest on ties, marks the peak; the band's total goes to the peak row and
					// its other rows are zeroed. Counts 2, 5, 3 on rows 40–42 leave 10 on row 41.
					if ((!inGroup)) {
						if ((histogram[index] != 0)) {
							peak = histogram[index];
							peakRow = index;
							groupSum = (groupSum + histogram[index]);
							histogram[index] = 0;
							inGroup = true;
						}
					}
					else if ((histogram[index] == 0)) {
						histogram[peakRow] = groupSum;
						groupSum = 0;
						inGroup = false;
						buckets.Size++;
						peak = (peakRow = -1);
					}
					else {
						if ((peak < histogram[index])) {
							peak = histogram[index];
							peakRow = index;
						}
						groupSum = (groupSum + histogram[index]);
						histogram[index] = 0;
					}
				}
				buckets.Buckets = new SegmentBucket[buckets.Size];
				int bucketIndex;
				for (bucketIndex = 0; (bucketIndex < buckets.Size); bucketIndex++) {
					buckets.Buckets[bucketIndex] = new SegmentBucket();
				}
				int nextBucket = 0;
				// Rewrites the histogram as a row-to-bucket map: a peak row gets its own bucket
				// number and every other row the number of peaks above it. With peaks on rows 10
				// and 30, rows 0–10 map to 0, rows 11–30 to 1 and later rows to 2.
				for (index = 0; (index < height); index++) {
					if ((histogram[index] == 0)) {
						histogram[index] = nextBucket;
					}
					else {
						buckets.Buckets[nextBucket].Start = index;
						buckets.Buckets[nextBucket].Count = 0;
						buckets.Buckets[nextBucket].Head = null;
						histogram[index] = nextBucket;
						nextBucket++;
					}
				}
				LinkedSegment segment;
				LinkedSegment previous;
				for (index = 0; (index < regions.Count); index++) {
					region = regions.Children[index];
					if ((region.Offset != -1)) {
						int centerX;
						int centerY = ((region.Depth + region.Width) / 2);
						centerX = ((region.Height + region.Offset) / 2);
						segment = new LinkedSegment();
						int owner = histogram[centerY];
						segment.SegmentIndex = index;
						segment.Position = centerX;
						segment.Next = null;
						// A map value of 0 or Size leaves one bucket to choose; otherwise the
						// region joins whichever of buckets owner - 1 and owner starts nearer,
						// ties going to owner. With starts 10 and 30, a centre on row 20 joins
						// bucket 1 and one on row 18 joins bucket 0.
						if ((owner == 0)) {
							InsertSegment(ref buckets, 0, ref segment);
						}
						else if ((owner == buckets.Size)) {
							InsertSegment(ref buckets, (owner - 1), ref segment);
						}
						else if (((centerY - buckets.Buckets[(owner - 1)].Start) < (buckets.Buckets[owner].Start - centerY))) {
							InsertSegment(ref buckets, (owner - 1), ref segment);
						}
						else {
							InsertSegment(ref buckets, owner, ref segment);
						}
					}
				}
				// Moves down any region whose bottom lies within 5 rows of the next bucket's
				// start, keeping x order there; since the loop then visits bucket index + 1, a
				// moved region can move again.
				for (index = 0; (index < (buckets.Size - 1)); index++) {
					segment = buckets.Buckets[index].Head;
					previous = null;
					while ((segment != null)) {
						region = regions.Children[segment.SegmentIndex];
						if (((region.Depth + 5) >= buckets.Buckets[(index + 1)].Start)) {
							if ((previous == null)) {
								buckets.Buckets[index].Head = segment.Next;
							}
							else {
								previous.Next = segment.Next;
							}
							LinkedSegment next = segment.Next;
							InsertSegment(ref buckets, (index + 1), ref segment);
							buckets.Buckets[index].Count--;
							segment = next;
						}
						else {
							previous = segment;
							segment = segment.Next;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Links segment before the first entry with a larger Position, so the list stays in
		/// ascending x and equal positions keep insertion order, and Count grows by one. An index
		/// outside the buckets returns false and inserts nothing.
		/// </summary>
		private static bool InsertSegment(ref BucketList buckets, int bucketIndex, ref LinkedSegment segment) {
			if (((bucketIndex < 0) 
						|| (bucketIndex >= buckets.Size))) {
				return false;
			}
			SegmentBucket bucket = buckets.Buckets[bucketIndex];
			LinkedSegment current = bucket.Head;
			LinkedSegment previous = null;
			while ((current != null)) {
				if ((current.Position > segment.Position)) {
					if ((previous != null)) {
						previous.Next = segment;
						segment.Next = current;
						break;
					}
					bucket.Head = segment;
					segment.Next = current;
					break;
				}
				previous = current;
				current = current.Next;
			}
			if ((current == null)) {
				if ((previous != null)) {
					previous.Next = segment;
					segment.Next = null;
				}
				else {
					bucket.Head = segment;
					segment.Next = null;
				}
			}
			bucket.Count++;
			return true;
		}
		
		/// <summary>
		/// A candidate line from the angle vote: Angle in degrees, Sin and Cos fixed-point at
		/// 65536, Bin the full-scale distance, Votes its accumulator count, and Members the indices
		/// of regions found on it.
		/// </summary>
		internal class DotLineCandidate {
			
			public double Angle;
			
			public int Sin;
			
			public int Cos;
			
			public double Bin;
			
			public int Votes;
			
			public PageBuffer Members;
			public DotLineCandidate() {
				Members = default(PageBuffer);
			}
		}
		
		/// <summary>
		/// One region in a band's list: SegmentIndex points into the RegionBounds children,
		/// Position is its centre column and orders the list, and Next links to the region on its
		/// right.
		/// </summary>
		private class LinkedSegment {
			
			public int SegmentIndex;
			
			public int Position;
			
			public LinkedSegment Next;
			public LinkedSegment() {
				this.SegmentIndex = 0;
				this.Position = 0;
				Next = null;
			}
		}
		
		/// <summary>
		/// A band of regions: Head of its x-sorted list, Count of linked regions and Start, the
		/// peak row used for nearest-band tests. BuildBuckets sets Head to null before linking,
		/// replacing the placeholder made here.
		/// </summary>
		private class SegmentBucket {
			
			public LinkedSegment Head;
			
			public int Count;
			
			public int Start;
			public SegmentBucket() {
				this.Head = new LinkedSegment();
				Count = 0;
				this.Start = 0;
			}
		}
		
		/// <summary>
		/// The band array and its length; Size is counted while bands are found and the array is
		/// allocated afterwards.
		/// </summary>
		private class BucketList {
			
			public SegmentBucket[] Buckets;
			
			public int Size;
			public BucketList() {
				this.Buckets = null;
				Size = 0;
			}
		}
	}
}
