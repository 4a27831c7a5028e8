/*
 * Resizable point list written as capacity, used count and then only the used points.
 */
using System.IO;
using AnnotationCollections;
using ImageGear.Core;
using Palettes;

namespace Annotations;

internal class PointArrayRecord : RecordBase {
	/// <summary>
	/// One slot, none in use.
	/// </summary>
	public PointArrayRecord() {
		Capacity = 1;
		Points = new ImGearPoint[1];
	}

	/// <summary>
	/// Every slot counts as used.
	/// </summary>
	public PointArrayRecord(int capacity) {
		Capacity = capacity;
		PointCount = capacity;
		Points = new ImGearPoint[Capacity];
	}

	/// <summary>
	/// Rejects negative sizes and a count above capacity before allocating, and unread slots keep
	/// default points. Capacity 5 with count 3 reads 8 size bytes and 24 point bytes.
	/// </summary>
	public static PointArrayRecord Read(BinaryStream input, uint length) {
		int capacity = input.ReadInt32();
		int pointCount = input.ReadInt32();
		if (capacity < 0 || pointCount < 0 || pointCount > capacity) {
			throw new InvalidDataException("Invalid point array size.");
		}
		PointArrayRecord record = new PointArrayRecord(capacity) {
			Capacity = capacity
		};
		record.PointCount = pointCount;
		ImGearPoint[] points = record.Points;
		for (int i = 0; i < record.PointCount; i++) {
			points[i].X = input.ReadInt32();
			points[i].Y = input.ReadInt32();
		}
		return record;
	}

	/// <summary>
	/// Unused slots are not written, so Read rebuilds them from the capacity alone.
	/// </summary>
	public static void Write(PointArrayRecord record, BinaryStream output) {
		output.WriteInt32(record.Capacity);
		output.WriteInt32(record.PointCount);
		ImGearPoint[] points = record.Points;
		for (int i = 0; i < record.PointCount; i++) {
			output.WriteInt32(points[i].X);
			output.WriteInt32(points[i].Y);
		}
	}

	public override void WriteTo(BinaryStream output) {
		Write(this, output);
	}

	public int Capacity;

	public int PointCount;

	public ImGearPoint[] Points;
}
