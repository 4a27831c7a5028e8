/*
 * Selects one of two toolbar modes, ART30 or ART20.
 */
namespace ImageGear.ART.Forms
{
	public enum ImGearARTToolBarModes
	{
		ART30,
		ART20
	}
}
