/*
 * Turns a flat float array of PDF path elements into path text: each element starts with a type
 * code, followed by coordinates mapped through the page matrix into device space. BuildPathString
 * walks the array. The Read helpers consume coordinates into the shared points buffer and move
 * currentPoint, and the Write helpers append numbers to output. Line and curve coordinates are
 * written relative to the point where the segment starts; move, rectangle and curve-to-y
 * coordinates are written absolute.
 */
using System.Globalization;
using System.Text;
using hb;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace App.Pdf
{
	internal class PathWriter
	{
		/// <summary>
		/// Scratch buffer for one element's points, with four slots to fit a rectangle's corners,
		/// so ReadPoints must not be asked for more than four.
		/// </summary>
		private ImGearDoublePoint[] points = new ImGearDoublePoint[4];

		private float[] data;

		/// <summary>
		/// Index of the next float to read in data; every read advances it, and BuildPathString
		/// does not reset it.
		/// </summary>
		private int position;

		private ImGearDoublePoint currentPoint;

		/// <summary>
		/// Device-space start of the current subpath; CLOSE_PATH copies it back into currentPoint
		/// so later relative offsets start from there.
		/// </summary>
		private ImGearDoublePoint subpathStart;

		internal StringBuilder output;

		private PageMatrix matrix;

		public PathWriter(float[] data, PageMatrix matrix)
		{
			this.data = data;
			this.matrix = matrix;
			output = new StringBuilder(1024);
		}

		public string BuildPathString(bool closed)
		{
			currentPoint.X = 0.0;
			currentPoint.Y = 0.0;
			// Previous element type. Starting at CLOSE_PATH makes the first line or curve write
			// its operator string, and repeats of the same type leave it out: MOVE_TO, LINE_TO,
			// LINE_TO gives the et() string and a point, then the eT() string once and two
			// offsets.
			ImGearPDEPathElementType iMGearPDEPathElementType = ImGearPDEPathElementType.CLOSE_PATH;
			// The do-while reads at least one type code, so data must not be empty.
			do
			{
				ImGearPDEPathElementType iMGearPDEPathElementType2 = (ImGearPDEPathElementType)data[position++];
				switch (iMGearPDEPathElementType2)
				{
				case ImGearPDEPathElementType.CLOSE_PATH:
					output.Append(ResourceStrings.er());
					currentPoint = subpathStart;
					break;
				case ImGearPDEPathElementType.CURVE_TO:
					if (iMGearPDEPathElementType != ImGearPDEPathElementType.CURVE_TO)
					{
						output.Append(ResourceStrings.eS());
					}
					ReadRelativePoints(3, currentPoint);
					break;
				case ImGearPDEPathElementType.CURVE_TO_V:
					if (iMGearPDEPathElementType != ImGearPDEPathElementType.CURVE_TO_V)
					{
						output.Append(ResourceStrings.eS());
					}
					// The first control point equals the segment start and is written as a zero
					// offset, ahead of the two points read from data.
					WriteRelativePoint(currentPoint, currentPoint);
					ReadRelativePoints(2, currentPoint);
					break;
				case ImGearPDEPathElementType.CURVE_TO_Y:
					// This case writes its operator every time and uses absolute points; after the
					// read, currentPoint is the endpoint, which is then written a second time as
					// the last point.
					output.Append(ResourceStrings.es());
					ReadAbsolutePoints(2);
					WritePoint(currentPoint);
					break;
				case ImGearPDEPathElementType.LINE_TO:
					if (iMGearPDEPathElementType != ImGearPDEPathElementType.LINE_TO)
					{
						output.Append(ResourceStrings.eT());
					}
					ReadRelativePoints(1, currentPoint);
					break;
				case ImGearPDEPathElementType.MOVE_TO:
					output.Append(ResourceStrings.et());
					ReadAbsolutePoints(1);
					subpathStart = currentPoint;
					break;
				case ImGearPDEPathElementType.RECT:
					// Corners come in the order origin, plus width, plus width and height, plus
					// height, each mapped to device space; the first corner becomes both the
					// subpath start and the current point.
					ReadRectangle();
					subpathStart = points[0];
					output.Append(ResourceStrings.et());
					WritePoint(points[0]);
					output.Append(ResourceStrings.eU());
					WritePoint(points[1]);
					WritePoint(points[2]);
					WritePoint(points[3]);
					output.Append(ResourceStrings.eu());
					currentPoint = points[0];
					break;
				}
				iMGearPDEPathElementType = iMGearPDEPathElementType2;
			}
			while (position < data.GetLength(0));
			return output.ToString();
		}

		/// <summary>
		/// origin is the current point from before this element, and ReadPoints then moves
		/// currentPoint, so all offsets are measured from the segment start. Example: from (10,10),
		/// a line to (15,12) is written as 5 and 2.
		/// </summary>
		private void ReadRelativePoints(int count, ImGearDoublePoint origin)
		{
			ReadPoints(count);
			WriteRelativePoints(count, origin);
		}

		private void ReadAbsolutePoints(int count)
		{
			ReadPoints(count);
			WritePoints(count);
		}

		private void ReadPoints(int count)
		{
			ImGearDoublePoint point = default(ImGearDoublePoint);
			for (int i = 0; i < count; i++)
			{
				point.X = data[position++];
				point.Y = data[position++];
				points[i] = matrix.ToDevicePoint(point, false);
			}
			currentPoint = points[count - 1];
		}

		private void ReadRectangle()
		{
			double x = data[position++];
			double y = data[position++];
			double num = data[position++];
			double num2 = data[position++];
			points[0] = matrix.ToDevicePoint(new ImGearDoublePoint(x, y), false);
			points[1] = matrix.ToDevicePoint(new ImGearDoublePoint(x + num, y), false);
			points[2] = matrix.ToDevicePoint(new ImGearDoublePoint(x + num, y + num2), false);
			points[3] = matrix.ToDevicePoint(new ImGearDoublePoint(x, y + num2), false);
		}

		private void WriteRelativePoints(int count, ImGearDoublePoint origin)
		{
			for (int i = 0; i < count; i++)
			{
				WriteRelativePoint(points[i], origin);
			}
		}

		private void WritePoints(int count)
		{
			for (int i = 0; i < count; i++)
			{
				WritePoint(points[i]);
			}
		}

		private void WritePoint(ImGearDoublePoint point)
		{
			WriteNumber(point.X);
			WriteNumber(point.Y);
		}

		private void WriteNumber(double value)
		{
			// Uses the ResourceStrings.H() format with the invariant culture, so the output does
			// not change with the machine locale; the ResourceStrings.W() string follows every
			// number.
			output.AppendFormat(value.ToString(ResourceStrings.H(), CultureInfo.InvariantCulture));
			output.Append(ResourceStrings.W());
		}

		private void WriteRelativePoint(ImGearDoublePoint point, ImGearDoublePoint origin)
		{
			WriteNumber(point.X - origin.X);
			WriteNumber(point.Y - origin.Y);
		}

		/// <summary>
		/// Writes the corners as absolute points, without the page matrix, in the order first,
		/// second, fourth, third and back to first, then the closing string; the text goes into the
		/// same output that BuildPathString uses.
		/// </summary>
		internal void WriteRectanglePath(ImGearDoublePoint first, ImGearDoublePoint second, ImGearDoublePoint third, ImGearDoublePoint fourth)
		{
			output.Append(ResourceStrings.et());
			WritePoint(first);
			output.Append(ResourceStrings.eU());
			WritePoint(second);
			output.Append(ResourceStrings.eU());
			WritePoint(fourth);
			output.Append(ResourceStrings.eU());
			WritePoint(third);
			output.Append(ResourceStrings.eU());
			WritePoint(first);
			output.Append(ResourceStrings.er());
		}
	}
}
