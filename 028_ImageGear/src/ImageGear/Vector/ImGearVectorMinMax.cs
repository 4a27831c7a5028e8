/*
 * Float minimum and maximum pairs for x, y and z; the default value is all zeros.
 */
namespace ImageGear.Vector;

public struct ImGearVectorMinMax
{
	public float m_xmin;

	public float m_xmax;

	public float m_ymin;

	public float m_ymax;

	public float m_zmin;

	public float m_zmax;
}
