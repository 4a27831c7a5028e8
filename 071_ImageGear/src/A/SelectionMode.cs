/*
 * Single or multiple selection; Single is zero and so the default.
 */
using System;

namespace A
{
	internal enum SelectionMode
	{
		Single,
		Multiple
	}
}
