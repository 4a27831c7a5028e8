/*
 * Base of the display settings: reset to defaults, or copy values from another object.
 */
namespace ImageGear.Display
{
	public interface IImGearDisplayObject
	{
		void InitToDefault();

		void CopyFrom(IImGearDisplayObject value);
	}
}
