/*
 * The three annotator modes: edit, run and view.
 */
namespace ImageGear.ART.Forms
{
	public enum ImGearARTModes
	{
		EDIT,
		RUN,
		VIEW
	}
}
