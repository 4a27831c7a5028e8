/*
 * Implicit values: NONE is 0, BACK is 1 and FRONT is 2; the default is NONE.
 */
namespace ImageGear.Vector;

public enum ImGearVectCullFace
{
	NONE,
	BACK,
	FRONT,
}
