/*
 * Base for serializable records: subclasses implement WriteTo, and ToBytes captures what it
 * writes.
 */
using Palettes;

namespace AnnotationCollections;

internal abstract class RecordBase {
	protected RecordBase() {
	}

	public abstract void WriteTo(BinaryStream output);

	/// <summary>
	/// Writes into an in-memory stream, rewinds and reads back as many bytes as were written. A
	/// subclass whose WriteTo calls ToBytes must override this method, or the two recurse.
	/// </summary>
	public virtual byte[] ToBytes() {
		BinaryStream buffer = BinaryStream.CreateInMemory();
		WriteTo(buffer);
		long length = buffer.Position();
		buffer.Position(0L);
		return buffer.ReadBytes((int)length);
	}
}
