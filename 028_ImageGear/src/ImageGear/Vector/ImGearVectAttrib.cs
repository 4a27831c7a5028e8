/*
 * Nine combinable bit flags from 0x1 to 0x100, with no member for zero.
 */
using System;

namespace ImageGear.Vector;

[Flags]
public enum ImGearVectAttrib
{
	DRAWCOLOR = 0x1,
	FILLCOLOR = 0x2,
	LINETYPEINDEX = 0x4,
	THICKNESS = 0x8,
	FILLTYPEINDEX = 0x10,
	OFFSET = 0x20,
	ROTATION = 0x40,
	SCALE = 0x80,
	POSITION = 0x100,
}
