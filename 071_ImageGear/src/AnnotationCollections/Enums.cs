/*
 * Declares internal enums for the annotation collections: a numbered color-format scale where most
 * levels are followed by an Alt value, plus sort, access, priority, capability, role and status
 * values.
 */
using System;

namespace AnnotationCollections
{
	internal enum ColorFormat
	{
		Level01 = 0,
		Level01Alt = 1,
		Level02 = 2,
		Level02Alt = 3,
		Level03 = 4,
		Level03Alt = 5,
		Level04 = 6,
		Level04Alt = 7,
		Level05 = 8,
		/// <summary>
		/// FormatHandlers takes 9, between Level05 and Level06, so the values run without gaps from
		/// 0 to 26.
		/// </summary>
		FormatHandlers = 9,
		Level06 = 10,
		Level06Alt = 11,
		Level07 = 12,
		Level07Alt = 13,
		Level08 = 14,
		Level08Alt = 15,
		Level09 = 16,
		Level09Alt = 17,
		Level10 = 18,
		Level10Alt = 19,
		Level11 = 20,
		Level11Alt = 21,
		Level12 = 22,
		Level12Alt = 23,
		Level13 = 24,
		Level13Alt = 25,
		Level14 = 26,
	}

	internal enum SortOrder
	{
		Ascending = 0,
		AscendingAlt = 1,
	}

	internal enum SortDirection
	{
		Forward = 0,
		Backward = 1,
	}

	/// <summary>
	/// Members are powers of two so they combine, for example Read | Write gives 3.
	/// </summary>
	[Flags]
	internal enum AccessFlags
	{
		None = 0,
		Read = 1,
		Write = 2,
	}

	internal enum Priority
	{
		/// <summary>
		/// Priority starts at 2, so default(Priority) is 0, which names no member.
		/// </summary>
		Low = 2,
		Medium = 5,
		High = 6,
	}

	[Flags]
	internal enum Capabilities
	{
		NoCapability = 0,
		CanRead = 1,
		CanWrite = 2,
		CanExecute = 4,
		CanAdmin = 8,
	}

	internal enum Role
	{
		RoleNone = 0,
		RoleDefault = 1,
	}

	internal enum Collections2
	{
		StatusNone = 0,
		StatusDefault = 1,
	}
}
