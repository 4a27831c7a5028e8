/*
 * Implicit values run from ODD at 0 to ABS_GEQ_TWO at 4; the default is ODD.
 */
namespace ImageGear.Vector;

public enum ImGearVectFillMode
{
	ODD,
	NONZERO,
	POSITIVE,
	NEGATIVE,
	ABS_GEQ_TWO,
}
