/*
 * Two halftone resamplers that map a cell of source pixels to output values. Each builds four
 * tables, for cells of Step or Step + 1 columns by VerticalStep or VerticalStep + 1 rows, stored
 * at row * 2 + column, with size + 1 entries per table. GrayHalftone maps to 16 gray levels with a
 * matching 16-entry palette; ThresholdHalftone maps to one of two values.
 */
using System;
using ImageGear.Core;
using ImageGear.Processing;

namespace ColorTransforms
{
	internal class GrayHalftone : Pipelines.HalftoneResampler
	{
		public GrayHalftone(ImGearDIB image)
			: base(image, ImGearInterpolations.GRAYSCALE, Imaging.ResizeMode.FixedSize, Imaging.AlignMode.DefaultAlign)
		{
		}

		protected override void BuildTables()
		{
			// Levels above 50 are mirrored (75 becomes 25) and the table is filled in reverse.
			bool invert = Level > 50;
			int level = invert ? (100 - Level) : Level;
			double scale = 0.0;
			int rows = VerticalStep;
			int row = 0;
			int table = 0;
			while (row < 2)
			{
				int columns = Step;
				for (int column = 0; column < 2; column++)
				{
					int size = columns * rows;
					// A one-pixel cell keeps the earlier scale, but then no inner entries are
					// written.
					if (size > 1)
					{
						scale = level / 50.0 * 15.0 / (size - 1);
					}
					Tables[table] = new int[size + 1];
					if (invert)
					{
						for (int j = 1; j < size; j++)
						{
							Tables[table][j] = 15 - Math.Min(Math.Max((int)(scale * j - 0.5), 0), 15);
						}
					}
					else
					{
						// Entries fall from 15 toward 0 as k grows; Level 50 with a 2x2 cell gives
						// scale 5 and the table 15, 15, 10, 5, 0.
						for (int k = 1; k < size; k++)
						{
							Tables[table][k] = Math.Min((int)(scale * (size - k) + 0.5), 15);
						}
					}
					Tables[table][0] = 15;
					Tables[table][size] = 0;
					columns++;
					table++;
				}
				rows++;
				row++;
			}
		}

		protected override void BuildPalette()
		{
			Palette = new ImGearRGBQuad[16];
			ImGearRGBQuad[] source = SourcePalette ?? DefaultPalette;
			ImGearRGBQuad first = source[0];
			ImGearRGBQuad last = source[1];
			int redRange = last.Red - first.Red;
			int greenRange = last.Green - first.Green;
			int blueRange = last.Blue - first.Blue;
			// Linear ramp from source entry 0 (index 0) to source entry 1 (index 15); integer
			// division truncates toward zero when a range is negative.
			for (int index = 15; index >= 0; index--)
			{
				Palette[index].Red = (byte)(first.Red + index * redRange / 15);
				Palette[index].Green = (byte)(first.Green + index * greenRange / 15);
				Palette[index].Blue = (byte)(first.Blue + index * blueRange / 15);
			}
		}
	}

	internal class ThresholdHalftone : Pipelines.HalftoneResampler
	{
		private int targetValue = -1;

		public ThresholdHalftone(ImGearDIB image, int targetValue)
			: base(image, (ImGearInterpolations)((targetValue == Annotations.Model.DibBitmap.a) ? 6 : 5), Imaging.ResizeMode.FixedSize, Imaging.AlignMode.DefaultAlign)
		{
			this.targetValue = targetValue;
		}

		protected override void BuildTables()
		{
			// Fraction of entries, from index 0, that get DibBitmap.cut, mirrored when the target
			// is DibBitmap.a. Level 30 with a 4-pixel cell: j of 0 and 1 (at most 1.2) get cut, 2
			// to 4 get a.
			double threshold = ((Annotations.Model.DibBitmap.a == targetValue) ? Math.Max(0.0, 1.0 - Level / 100.0) : (Level / 100.0));
			int rows = VerticalStep;
			int row = 0;
			int table = 0;
			while (row < 2)
			{
				int columns = Step;
				for (int column = 0; column < 2; column++)
				{
					int size = columns * rows;
					Tables[table] = new int[size + 1];
					for (int j = 0; j <= size; j++)
					{
						Tables[table][j] = ((j <= threshold * size) ? Annotations.Model.DibBitmap.cut : Annotations.Model.DibBitmap.a);
					}
					columns++;
					table++;
				}
				rows++;
				row++;
			}
		}

		protected override void BuildPalette()
		{
			Palette = SourcePalette ?? DefaultPalette;
		}
	}
}
