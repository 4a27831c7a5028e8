/*
 * Licence status in three states; Unknown is zero and so is the default value.
 */
namespace A
{
	internal enum LicenseState
	{
		Unknown,
		Valid,
		Invalid
	}
}
