/*
 * The flags start at 0x2, so bit 0x1 has no name; NONE is 0.
 */
using System;

namespace ImageGear.Vector;

[Flags]
public enum ImGearVectVertexData
{
	NONE = 0x0,
	BULGE = 0x2,
	THICKNESS = 0x4,
	WEIGHT = 0x8,
}
