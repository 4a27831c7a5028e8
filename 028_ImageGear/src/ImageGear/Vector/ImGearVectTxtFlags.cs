/*
 * Five combinable bits, 0x1 to 0x10; a value of zero means no flag is set.
 */
using System;

namespace ImageGear.Vector;

[Flags]
public enum ImGearVectTxtFlags
{
	UNDERLINED = 0x1,
	STRUCK = 0x2,
	DBLSTRUCK = 0x4,
	SUPERSCRIPT = 0x8,
	SUBSCRIPT = 0x10,
}
