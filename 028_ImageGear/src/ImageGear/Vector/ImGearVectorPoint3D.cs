/*
 * Three float coordinates; the default value has all three set to zero.
 */
namespace ImageGear.Vector;

public struct ImGearVectorPoint3D
{
	public float m_x;

	public float m_y;

	public float m_z;
}
