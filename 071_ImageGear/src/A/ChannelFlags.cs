/*
 * Flag bits naming image channels, where All (783) is the OR of the other six: 1+2+4+8+256+512.
 */
using System;

namespace A
{
	[Flags]
	internal enum ChannelFlags
	{
		Red = 1,
		Green = 2,
		Blue = 4,
		Alpha = 8,
		Gray = 256,
		Extra = 512,
		All = 783
	}
}
