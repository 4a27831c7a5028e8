/*
 * Adds a fourth float, m_w, to the three coordinates of ImGearVectorPoint3D.
 */
namespace ImageGear.Vector;

public struct ImGearVectorPoint3DEx
{
	public float m_x;

	public float m_y;

	public float m_z;

	public float m_w;
}
