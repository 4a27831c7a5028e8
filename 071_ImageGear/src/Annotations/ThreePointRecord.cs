/*
 * Fixed 64-byte record of six integers, four more in Values and three points, read and written in
 * the same order. The length argument is ignored.
 */
using AnnotationCollections;
using ImageGear.Core;
using Palettes;

namespace Annotations;

internal class ThreePointRecord : RecordBase {
	/// <summary>
	/// The arrays must keep lengths 4 and 3, the values of ValueCount and PointCount, because the
	/// loops use those literal counts.
	/// </summary>
	public ThreePointRecord() {
		Values = new int[4];
		Points = new ImGearPoint[3];
	}

	public static ThreePointRecord Read(BinaryStream input, uint length) {
		ThreePointRecord record = new ThreePointRecord();
		record.FirstValue = input.ReadInt32();
		record.SecondValue = input.ReadInt32();
		record.ThirdValue = input.ReadInt32();
		record.FourthValue = input.ReadInt32();
		record.FifthValue = input.ReadInt32();
		record.SixthValue = input.ReadInt32();
		for (int i = 0; i < 4; i++) {
			record.Values[i] = input.ReadInt32();
		}
		ImGearPoint[] points = record.Points;
		for (int j = 0; j < 3; j++) {
			points[j].X = input.ReadInt32();
			points[j].Y = input.ReadInt32();
		}
		return record;
	}

	public static void Write(ThreePointRecord record, BinaryStream output) {
		output.WriteInt32(record.FirstValue);
		output.WriteInt32(record.SecondValue);
		output.WriteInt32(record.ThirdValue);
		output.WriteInt32(record.FourthValue);
		output.WriteInt32(record.FifthValue);
		output.WriteInt32(record.SixthValue);
		for (int i = 0; i < 4; i++) {
			output.WriteInt32(record.Values[i]);
		}
		ImGearPoint[] points = record.Points;
		for (int j = 0; j < 3; j++) {
			output.WriteInt32(points[j].X);
			output.WriteInt32(points[j].Y);
		}
	}

	public override void WriteTo(BinaryStream output) {
		Write(this, output);
	}

	public const int ValueCount = 4;

	public const int PointCount = 3;

	public int FirstValue;

	public int SecondValue;

	public int ThirdValue;

	public int FourthValue;

	public int FifthValue;

	public int SixthValue;

	public int[] Values;

	public ImGearPoint[] Points;
}
