/*
 * Why a mark changed: a text or RTF edit, an attribute change, a move or a resize.
 */
namespace ImageGear.ART.Forms
{
	public enum ImGearARTModifyReason
	{
		TEXT_EDIT,
		RTF_EDIT,
		ATTRIBUTE_CHANGE,
		MOVE,
		RESIZE
	}
}
