/*
 * Combines two run-length bilevel images into a new image the size of the left one, inside
 * matching windows, with the operator chosen by merge mode. Rows of the left image outside its
 * window are copied by RectangleHelper. Each row inside the window is rebuilt by walking both rows
 * with RunCursor, feeding the operator's results to RunAccumulator, and then appending the left
 * row's runs past the window. A row keeps its entry count in slot 0 and run end positions from
 * slot 1, and ends with the width written three times; a run's color follows from its index
 * through DibBitmap.ColorOfRun.
 */
using System;
using Annotations.Model;
using ImageGear.Core;
using ImageGear.Processing;
using Imaging;
using Palettes;
using Resources;

namespace BitmapCodec
{
	internal sealed class DibMerger
	{
		private DibMerger()
		{
		}

		public static ImGearDIB Merge( DibBitmap left, ImGearRectangle leftRect, DibBitmap right, ImGearRectangle rightRect, ImGearMergeModes mode )
		{
			RectangleHelper.IntersectWithImage( left, ref leftRect );
			RectangleHelper.IntersectWithImage( right, ref rightRect );

			// Shrinks the left window so both windows are the same size. Right and Bottom are
			// inclusive: Left 10 with widths 100 and 60 gives Right 69, which covers 60 columns.
			leftRect.Right = leftRect.Left - 1 + Math.Min( leftRect.Width, rightRect.Width );
			leftRect.Bottom = leftRect.Top - 1 + Math.Min( leftRect.Height, rightRect.Height );

			MergeOperation operation = MergeOperation.ForMode( mode );
			if( operation == null )
				ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.MergeModeParameter(), (int) mode );

			DibBitmap result = new DibBitmap( left.Width, left.Height, left.ColorSpace, true );
			ImGearDIB.CopyProperties( result, left );

			int[] scratch = PixelFormats.CreateRowBuffer( left.Width );
			int[] emptyLeft = PixelFormats.CreateRunRow( left.Width );
			int[] emptyRight = PixelFormats.CreateRunRow( right.Width );

			RectangleHelper.CopyOutsideRows( result, left, leftRect );

			int leftRow = leftRect.Top;
			int rightRow = rightRect.Top;
			while( leftRow <= leftRect.Bottom )
			{
				int[] leftRuns = left.Rows[ leftRow ];
				int[] rightRuns = right.Rows[ rightRow ];

				// A row that PixelFormats reports as empty is swapped for a prebuilt row sized to
				// that image's width, so the cursors always have run ends to walk.
				if( PixelFormats.IsEmptyRow( leftRuns ) )
					leftRuns = emptyLeft;

				if( PixelFormats.IsEmptyRow( rightRuns ) )
					rightRuns = emptyRight;

				RunCursor leftCursor = new RunCursor( leftRuns, leftRect.Left, leftRect.Right );
				RunCursor rightCursor = new RunCursor( rightRuns, rightRect.Left, rightRect.Right );
				// The accumulator starts with the left row's runs that end before the window, so
				// pixels left of the window keep their colors.
				RunAccumulator accumulator = new RunAccumulator( scratch, leftRuns, leftRect.Left );

				while( leftCursor.HasMore() )
				{
					// Each step covers the longest stretch in which neither input changes color,
					// so one operator call serves the whole stretch.
					int span = Math.Min( leftCursor.GetSpan(), rightCursor.GetSpan() );
					int value = operation.Apply( leftCursor.GetValue(), rightCursor.GetValue() );
					leftCursor.Advance( span );
					rightCursor.Advance( span );
					accumulator.Add( span, value );
				}

				// Widening the limit to the image width lets the same cursor supply the left row's
				// runs to the right of the window.
				leftCursor.SetLimit( left.Width );
				accumulator.AddRuns( leftCursor );
				accumulator.Finish( left.Width );

				// Scratch is reused for every row, so the result stores a copy.
				result.Rows[ leftRow ] = PixelFormats.CopyRow( scratch );

				leftRow++;
				rightRow++;
			}

			return result;
		}

		private struct RunCursor
		{
			private int[] runs;
			private int limit;
			private int runIndex;
			private int position;
			private int runEnd;
			private int value;

			public RunCursor( int[] runs, int start, int limit )
			{
				this.runs = runs;
				this.limit = limit;
				this.runIndex = 1;
				// Finds the first run whose end lies past start; with run ends 5 and 12, a start
				// of 7 selects the second run, which ends at 12.
				while( start >= runs[ this.runIndex ] )
				{
					this.runIndex++;
				}
				this.value = DibBitmap.ColorOfRun( this.runIndex );
				this.position = start;
				this.runEnd = runs[ this.runIndex ];
			}

			public int GetValue()
			{
				return this.value;
			}

			public int GetRemaining()
			{
				return this.runEnd - this.position;
			}

			public int GetSpan()
			{
				if( this.position > this.limit )
					return 0;

				// The span stops at the run end or just past the limit; position 7, run end 12 and
				// limit 9 give 3.
				return Math.Min( this.runEnd, this.limit + 1 ) - this.position;
			}

			public int GetLimit()
			{
				return this.limit;
			}

			public void SetLimit( int limit )
			{
				this.limit = limit;
			}

			public bool HasMore()
			{
				return this.position <= this.limit;
			}

			public void Advance( int length )
			{
				this.position += length;
				// Steps at most one run. A zero-length run leaves the position at its end, so the
				// next span is 0 and the next Advance steps again.
				if( this.runEnd <= this.position && this.runIndex + 1 < this.runs.Length )
				{
					this.runEnd = this.runs[ ++this.runIndex ];
					this.value = DibBitmap.ColorOfRun( this.runIndex );
				}
			}
		}

		private struct RunAccumulator
		{
			private int[] runs;
			private int runIndex;
			private int value;

			public RunAccumulator( int[] target, int[] source, int start )
			{
				this.runs = target;
				this.runIndex = 1;
				while( start > source[ this.runIndex ] )
				{
					target[ this.runIndex ] = source[ this.runIndex ];
					this.runIndex++;
				}
				this.value = DibBitmap.ColorOfRun( this.runIndex );
				target[ this.runIndex ] = start;
			}

			public void Add( int length, int value )
			{
				// Zero-length spans, which arise while the cursors skip empty runs, add nothing.
				if( 0 < length )
				{
					if( value == this.value )
					{
						this.runs[ this.runIndex ] += length;
						return;
					}

					// A new run's value comes from its index rather than from the argument, so
					// values alternate from run to run.
					this.runs[ this.runIndex + 1 ] = this.runs[ this.runIndex ] + length;
					this.value = DibBitmap.ColorOfRun( ++this.runIndex );
				}
			}

			/// <summary>
			/// The cursor arrives as a copy, so the caller's cursor does not move. At the row end
			/// its remaining length is 0, and the break ends the loop there.
			/// </summary>
			public void AddRuns( RunCursor cursor )
			{
				while( cursor.HasMore() )
				{
					int length = cursor.GetRemaining();
					this.Add( length, cursor.GetValue() );
					cursor.Advance( length );
					if( length == 0 )
						break;
				}
			}

			public void Finish( int width )
			{
				// Writes the three-entry width terminator and stores the used entry count in slot
				// 0; the target is then dropped, so this accumulator can't be reused.
				this.runs[ this.runIndex++ ] = width;
				this.runs[ this.runIndex++ ] = width;
				this.runs[ this.runIndex++ ] = width;
				this.runs[ 0 ] = this.runIndex;
				this.runs = null;
			}
		}

		/// <summary>
		/// Maps merge-mode values to operators through a table sized by the enum's value count.
		/// Slots left unfilled return null, which Merge reports as an invalid mode, and several
		/// mode values share one instance.
		/// </summary>
		private abstract class MergeOperation
		{
			private static MergeOperation[] operations;

			public abstract int Apply( int left, int right );

			public static MergeOperation ForMode( ImGearMergeModes mode )
			{
				return operations[ (int) mode ];
			}

			static MergeOperation()
			{
				operations = new MergeOperation[ Enum.GetValues( typeof( ImGearMergeModes ) ).Length ];
				operations[ 8 ] = new KeepLeftOperation();
				operations[ 9 ] = new KeepRightOperation();
				operations[ 6 ] = new XorOperation();
				operations[ 7 ] = operations[ 0 ] = operations[ 5 ] = new OrOperation();
				operations[ 2 ] = operations[ 4 ] = new AndOperation();
				operations[ 1 ] = new AndNotOperation();
				operations[ 3 ] = new OrNotOperation();
			}

			protected MergeOperation()
			{
			}
		}

		private class KeepLeftOperation : MergeOperation
		{
			public override int Apply( int left, int right )
			{
				return left;
			}
		}

		private class KeepRightOperation : MergeOperation
		{
			public override int Apply( int left, int right )
			{
				return right;
			}
		}

		private class OrOperation : MergeOperation
		{
			public override int Apply( int left, int right )
			{
				// As in the And, AndNot and Xor operators, the result is foreground only when the
				// combined bits are positive; zero or negative gives background.
				if( 0 >= ( left | right ) )
					return DibBitmap.BackgroundValue;

				return DibBitmap.ForegroundValue;
			}
		}

		private class AndOperation : MergeOperation
		{
			public override int Apply( int left, int right )
			{
				if( 0 >= ( left & right ) )
					return DibBitmap.BackgroundValue;

				return DibBitmap.ForegroundValue;
			}
		}

		private class AndNotOperation : MergeOperation
		{
			public override int Apply( int left, int right )
			{
				// For example, left 1 and right 0 give 1 & ~0 = 1, so the result is foreground.
				if( 0 >= ( left & ~right ) )
					return DibBitmap.BackgroundValue;

				return DibBitmap.ForegroundValue;
			}
		}

		private class OrNotOperation : MergeOperation
		{
			public static MergeOperation Instance = new OrNotOperation();

			public override int Apply( int left, int right )
			{
				// The result is background only when left is background and right is foreground.
				if( 0 >= left && 0 < right )
					return DibBitmap.BackgroundValue;

				return DibBitmap.ForegroundValue;
			}
		}

		private class XorOperation : MergeOperation
		{
			public static MergeOperation Instance = new XorOperation();

			public override int Apply( int left, int right )
			{
				if( 0 >= ( left ^ right ) )
					return DibBitmap.BackgroundValue;

				return DibBitmap.ForegroundValue;
			}
		}
	}
}
