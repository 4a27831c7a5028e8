/*
 * Concrete G that adds nothing, so every mapping stays identity.
 */
using ImageGear.Display;
using ImageGear.Core;
using ImageGear.ART;

namespace A
{
	internal class H : G
	{
		public H( MBB in_MouseMode )
            : base( in_MouseMode )
		{
		}

	}
}
