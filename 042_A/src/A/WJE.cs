using ImageGear.ART;

namespace A
{
	/// <summary>
	/// Hidden-string lookup of the annotator (B) and its page access check (A). The encrypted
	/// string data is not in the repository, so each lookup returns a stable token made of its
	/// number.
	/// </summary>
	internal static class WJE
	{
		/// <summary>
		/// True when the page grants the rights: a page without an access controller allows all.
		/// </summary>
		internal static bool A(ImGearARTPage page, ImGearARTAccessRights rights)
		{
			return page.AccessController == null || page.AccessController.IsAccessAllowed(rights);
		}

		/// <summary>
		/// True when the page grants the rights on the mark: a page without an access controller allows all.
		/// </summary>
		internal static bool A(ImGearARTPage page, ImGearARTAccessRights rights, ImGearARTMark mark)
		{
			return page.AccessController == null || page.AccessController.IsAccessAllowed(rights, mark);
		}

		internal static string B(int id)
		{
			return "#" + id;
		}
	}
}
