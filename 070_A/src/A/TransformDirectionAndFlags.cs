/*
 * Declares small value types. TransformDirection is the one the frequency operations pass to
 * select a forward or inverse transform.
 */
using System;
using ImageGear.Core;

namespace A
{
	[Flags]
	internal enum TransformFlags : uint
	{
		None = 0u,
		Bit0 = 1u,
		Bit1 = 2u,
		Bit2 = 4u,
		Bit3 = 8u,
		Bit4 = 16u,
		Bit5 = 32u,
		Bit6 = 64u
	}

	internal struct ObjectBlock
	{
		public int Value0;
		public int Value1;

		public object[] Items;
	}

	internal enum TransformDirection
	{
		Forward = 0,
		Inverse = 1
	}

	internal struct ParameterSet
	{
		public double[] Values;
		public double Value0, Value1, Value2, Value3, Value4;
	}

	internal struct QuadValues
	{
		public double Value0, Value1, Value2, Value3;
	}
}
