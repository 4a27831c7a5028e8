/*
 * A short-backed enum whose only named value is Default, which is 1.
 */
namespace A
{
	internal enum StorageKind : short
	{
		Default = 1
	}
}
