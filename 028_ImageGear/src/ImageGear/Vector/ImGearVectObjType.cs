/*
 * Implicit values run from UNKNOWN at 0 to HATCHLINE at 15; the default is UNKNOWN.
 */
namespace ImageGear.Vector;

public enum ImGearVectObjType
{
	UNKNOWN,
	ENTITY,
	DRWNG,
	VIEW,
	FONT,
	VERTEXCONT,
	DBLCONT,
	ROTATION,
	LINETYPE,
	FILLTYPE,
	LAYER,
	LAYERCONT,
	ENTITYCONT,
	TEXTOBJ,
	VECTORHATCH,
	HATCHLINE,
}
