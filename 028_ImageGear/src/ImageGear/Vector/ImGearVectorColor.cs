/*
 * Four byte fields, m_r, m_g, m_b and m_a, each ranging from 0 to 255.
 */
namespace ImageGear.Vector;

public struct ImGearVectorColor
{
	public byte m_r;

	public byte m_g;

	public byte m_b;

	public byte m_a;
}
