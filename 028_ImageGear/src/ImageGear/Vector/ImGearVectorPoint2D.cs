/*
 * Two float coordinates; default(ImGearVectorPoint2D) has both coordinates zero.
 */
namespace ImageGear.Vector;

public struct ImGearVectorPoint2D
{
	public float m_x;

	public float m_y;
}
