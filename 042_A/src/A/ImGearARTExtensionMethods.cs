/*
 * Static helpers that ask a page's access controller whether given rights are allowed, overall,
 * for a group or for a mark.
 */
using ImageGear.ART;

namespace A
{
	internal class ImGearARTExtensionMethods
	{
		public static bool CheckAccess(ImGearARTPage page, ImGearARTAccessRights rights)
		{
			if (page != null)
			{
				if (page.AccessController != null)
				{
					return page.AccessController.IsAccessAllowed(rights);
				}
			}
			// A null page or a null access controller means nothing is restricted, so the check
			// passes.
			return true;
		}
		public static bool CheckAccess(ImGearARTPage page, ImGearARTAccessRights rights, ImGearARTGroup group)
		{
			if (page != null && page.AccessController != null)
			{
				return page.AccessController.IsAccessAllowed(rights, group);
			}
			return true;
		}
		public static bool CheckAccess(ImGearARTPage page, ImGearARTAccessRights rights, ImGearARTMark mark)
		{
			if (page != null)
			{
				if (page.AccessController != null)
				{
					return page.AccessController.IsAccessAllowed(rights, mark);
				}
			}
			return true;
		}
	}
}
