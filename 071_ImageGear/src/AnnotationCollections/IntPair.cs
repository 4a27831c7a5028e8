/*
 * Reads two consecutive 32-bit integers into First, then Second.
 */
using Palettes;

namespace AnnotationCollections;

internal struct IntPair {
	public int First;

	public int Second;

	public static IntPair Read(BinaryStream input) {
		return new IntPair {
			First = input.ReadInt32(),
			Second = input.ReadInt32()
		};
	}
}
