/*
 * Sample layouts valued 2, 3 and 6; Packed is implicitly 3.
 */
namespace A
{
	internal enum SampleLayout
	{
		Planar = 2,
		Packed,
		Interleaved = 6
	}
}
