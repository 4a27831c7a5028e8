/*
 * Pairs an ImGearVectorColor with an int m_flags field.
 */
namespace ImageGear.Vector;

public struct ImGearVectorColorEx
{
	public ImGearVectorColor m_color;

	public int m_flags;
}
