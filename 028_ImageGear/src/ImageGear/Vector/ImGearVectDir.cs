/*
 * XY, YZ and XZ take implicit values 0, 1 and 2; the default is XY.
 */
namespace ImageGear.Vector;

public enum ImGearVectDir
{
	XY,
	YZ,
	XZ,
}
