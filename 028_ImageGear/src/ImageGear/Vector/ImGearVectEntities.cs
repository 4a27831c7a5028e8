/*
 * Implicit values run from UNKNOWN at 0 to GEOMETRY at 21, so inserting a member renumbers every
 * member after it.
 */
namespace ImageGear.Vector;

public enum ImGearVectEntities
{
	UNKNOWN,
	BLOCK,
	EASYLINE,
	POLYLINE,
	POLYLINEEX,
	ELLIPSE,
	ARC,
	TEXT,
	BEZIER_CURVE,
	NURBS_CURVE,
	EASY_SURFACE,
	NURBS_SURFACE,
	FIGURE,
	CONNECTION,
	RASTER,
	VIEWPORT,
	BEZIER_SURFACE,
	SHELL,
	SHELLEX,
	SOLID,
	INSERTION,
	GEOMETRY,
}
