/*
 * A settable scale value paired with a settable Fixed flag.
 */
namespace A
{
	internal interface IScaleSetting
	{
		double Value { get; set; }

		bool Fixed { get; set; }
	}
}
