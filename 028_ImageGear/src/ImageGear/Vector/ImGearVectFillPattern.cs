/*
 * Hatch styles 1 to 7 fit within HATCH_MASK 15, and no member has the value 5; SHADOW_MASK 0x7F0
 * covers bits 0x10 to 0x400, which includes GRADIENT.
 */
namespace ImageGear.Vector;

public enum ImGearVectFillPattern
{
	SOLID = 0,
	HATCH_BDIAGONAL = 1,
	HATCH_CROSS = 2,
	HATCH_DIAGCROSS = 3,
	HATCH_FDIAGONAL = 4,
	HATCH_HORIZONTAL = 6,
	HATCH_VERTICAL = 7,
	HATCH_MASK = 15,
	GRADIENT = 16,
	SHADOW_MASK = 0x7F0,
	HATCH_VECTOR = 0x800,
}
