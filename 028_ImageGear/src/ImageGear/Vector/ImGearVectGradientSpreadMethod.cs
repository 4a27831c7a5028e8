/*
 * Pad, Reflect and Repeat take implicit values 0, 1 and 2.
 */
namespace ImageGear.Vector;

public enum ImGearVectGradientSpreadMethod
{
	Pad,
	Reflect,
	Repeat,
}
