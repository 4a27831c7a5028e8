/*
 * ACTUAL and NONE both equal -1, so they cannot be told apart at runtime.
 */
namespace ImageGear.Vector;

public enum ImGearVectAttrSource
{
	ACTUAL = -1,
	NONE = -1,
	BLOCK = -2,
	LAYER = -3,
}
