/*
 * Record of four integers, four more in Values, then an embedded point list in PointArrayRecord's
 * capacity, count and points layout. Read and Write handle that list inline instead of calling
 * PointArrayRecord.
 */
using System.IO;
using AnnotationCollections;
using ImageGear.Core;
using Palettes;

namespace Annotations;

internal class PointSetRecord : RecordBase {
	public const int ValueCount = 4;
	public const int DefaultSpan = 15;
	public const int DefaultExtent = 15;

	/// <summary>
	/// SecondValue and ThirdValue default to 15, the values of DefaultSpan and DefaultExtent. The
	/// embedded list starts with two used points, so a fresh record writes 32 + 8 + 16 = 56 bytes.
	/// </summary>
	public PointSetRecord() {
		FirstValue = 0;
		SecondValue = 15;
		ThirdValue = 15;
		FourthValue = 0;
		PointSet = new PointArrayRecord(2);
		Values = new int[ValueCount];
	}

	public static PointSetRecord Read(BinaryStream input, uint length) {
		PointSetRecord record = new PointSetRecord();
		record.FirstValue = input.ReadInt32();
		record.SecondValue = input.ReadInt32();
		record.ThirdValue = input.ReadInt32();
		record.FourthValue = input.ReadInt32();
		for (int i = 0; i < ValueCount; i++) {
			record.Values[i] = input.ReadInt32();
		}
		PointArrayRecord pointSet = record.PointSet;
		int capacity = input.ReadInt32();
		int pointCount = input.ReadInt32();
		// Same checks as PointArrayRecord.Read. The constructor's two-point array is replaced by
		// one sized to the stored capacity.
		if (capacity < 0 || pointCount < 0 || pointCount > capacity) {
			throw new InvalidDataException("Invalid point set size.");
		}
		pointSet.Capacity = capacity;
		pointSet.PointCount = pointCount;
		pointSet.Points = new ImGearPoint[pointSet.Capacity];
		ImGearPoint[] points = pointSet.Points;
		for (int j = 0; j < pointSet.PointCount; j++) {
			points[j].X = input.ReadInt32();
			points[j].Y = input.ReadInt32();
		}
		return record;
	}

	public static void Write(PointSetRecord record, BinaryStream output) {
		output.WriteInt32(record.FirstValue);
		output.WriteInt32(record.SecondValue);
		output.WriteInt32(record.ThirdValue);
		output.WriteInt32(record.FourthValue);
		for (int i = 0; i < ValueCount; i++) {
			output.WriteInt32(record.Values[i]);
		}
		// Capacity is written even when PointCount is smaller, and slots past PointCount are left
		// out.
		PointArrayRecord pointSet = record.PointSet;
		output.WriteInt32(pointSet.Capacity);
		output.WriteInt32(pointSet.PointCount);
		ImGearPoint[] points = pointSet.Points;
		for (int j = 0; j < pointSet.PointCount; j++) {
			output.WriteInt32(points[j].X);
			output.WriteInt32(points[j].Y);
		}
	}

	public override void WriteTo(BinaryStream output) {
		Write(this, output);
	}

	public int FirstValue;

	public int SecondValue;

	public int ThirdValue;

	public int FourthValue;

	public int[] Values;

	public PointArrayRecord PointSet;
}
