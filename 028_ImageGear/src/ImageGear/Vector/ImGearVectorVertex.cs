/*
 * Pairs an ImGearVectorPoint3D with m_flags, which is uint here but int in ImGearVectorColorEx.
 */
namespace ImageGear.Vector;

public struct ImGearVectorVertex
{
	public ImGearVectorPoint3D m_point;

	public uint m_flags;
}
