/*
 * Base for halftone resamplers: each ApplyResample refreshes the index maps, reads the threshold
 * level from the options, has the subclass rebuild its four tables and palette, and gives every
 * output column a left and a right table.
 */
using ImageGear.Core;
using ImageGear.Processing;

namespace Pipelines
{
	internal abstract class HalftoneResampler : Conversion.IndexedResampler
	{
		public int[][] LeftTables;

		public int[][] RightTables;

		public int[] WorkBuffer;

		public ImGearRGBQuad[] Palette;

		protected ImGearRGBQuad[] SourcePalette;

		protected abstract void BuildTables();

		protected abstract void BuildPalette();

		public int Level = -1;

		public int Step = -1;

		public int VerticalStep = -1;

		protected static readonly ImGearRGBQuad[] DefaultPalette = Palettes.PaletteHelper.CreateAscendingRamp(1);

		protected int[][] Tables = new int[4][];

		public HalftoneResampler(ImGearDIB image, ImGearInterpolations interpolation, Imaging.ResizeMode resizeMode, Imaging.AlignMode alignMode)
			: base(image, interpolation, resizeMode, alignMode)
		{
		}

		public override void ApplyResample(IImGearRectangle clipRect, IImGearRectangle outputRect, IImGearRectangle targetRect, ImGearInterpolationOptions options)
		{
			int width = targetRect.Width;
			// Per-column arrays are reallocated only when the target width changes, checked before
			// the base call copies the new rectangle.
			if (TargetRect.Width != width)
			{
				WorkBuffer = new int[width];
				LeftTables = new int[width][];
				RightTables = new int[width][];
			}
			base.ApplyResample(clipRect, outputRect, targetRect, options);
			int level = GetThreshold(options);
			Level = level;
			// The first map step is the cell size the tables are built for; wider columns use the
			// Step + 1 tables.
			Step = HorizontalMap[1];
			VerticalStep = VerticalMap[1];
			BuildTables();
			AssignTables();
			// The palette is rebuilt when none exists or when the image palette differs from the
			// one it was built from.
			if (Palette == null || (Image.Palette != null && !Image.Palette.Equals(SourcePalette)))
			{
				SourcePalette = Image.Palette;
				BuildPalette();
			}
		}

		private void AssignTables()
		{
			int column = TargetRect.Left;
			int index = 0;
			while (column <= TargetRect.Right)
			{
				// Source 10 onto 4 columns gives the map 0, 2, 5, 7, 10 and Step 2, so spans 2, 3,
				// 2, 3 pick tables 0, 1, 0, 1 on the left.
				int span = HorizontalMap[column + 1] - HorizontalMap[column];
				LeftTables[index] = ((Step < span) ? Tables[1] : Tables[0]);
				RightTables[index] = ((Step < span) ? Tables[3] : Tables[2]);
				column++;
				index++;
			}
		}

		private static int GetThreshold(ImGearInterpolationOptions options)
		{
			if (options is ImGearGrayScaleInterpolationOptions)
			{
				return ((ImGearGrayScaleInterpolationOptions)options).Threshold;
			}
			if (options is ImGearPreserveBlackInterpolationOptions)
			{
				return ((ImGearPreserveBlackInterpolationOptions)options).Threshold;
			}
			if (options is ImGearPreserveWhiteInterpolationOptions)
			{
				return ((ImGearPreserveWhiteInterpolationOptions)options).Threshold;
			}
			// Any other options type leaves Level at -1.
			return -1;
		}
	}
}
