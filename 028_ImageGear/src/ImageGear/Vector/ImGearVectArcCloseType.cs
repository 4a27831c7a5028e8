/*
 * Three arc closing kinds: NONE is 0, SECTOR is 1 and SEGMENT is 2.
 */
namespace ImageGear.Vector;

public enum ImGearVectArcCloseType
{
	NONE = 0,
	SECTOR = 1,
	SEGMENT = 2,
}
