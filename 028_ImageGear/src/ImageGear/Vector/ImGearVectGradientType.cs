/*
 * Linear is 0, and therefore the default; Radial is 1.
 */
namespace ImageGear.Vector;

public enum ImGearVectGradientType
{
	Linear,
	Radial,
}
