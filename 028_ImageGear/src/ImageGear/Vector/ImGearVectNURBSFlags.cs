/*
 * Eight single-bit flags, 0x1 to 0x80, fit in one byte; there is no zero member.
 */
using System;

namespace ImageGear.Vector;

[Flags]
public enum ImGearVectNURBSFlags
{
	UNIFORM = 0x1,
	RATIONAL = 0x2,
	MCLOSED = 0x4,
	NCLOSED = 0x8,
	MINTERPOLATE = 0x10,
	NINTERPOLATE = 0x20,
	MFIT = 0x40,
	NFIT = 0x80,
}
