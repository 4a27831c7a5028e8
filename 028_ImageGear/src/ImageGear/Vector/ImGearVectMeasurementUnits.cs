/*
 * Implicit values run from UNKNOWN at 0 to TWIPS at 6; the default is UNKNOWN.
 */
namespace ImageGear.Vector;

public enum ImGearVectMeasurementUnits
{
	UNKNOWN,
	MM,
	CM,
	M,
	INCHES,
	PLTS,
	TWIPS,
}
