/*
 * Supplies the JZ base with PackBits-style counts: HB gives one minus the signed byte (-3 gives 4)
 * and GB gives the byte plus one (5 gives 6).
 */
using ImageGear.Core;
using ImageGear;
using ImageGear.Formats;

namespace A
{
	/// <summary>
	/// PackBits style run-length packet reader
	/// </summary>
	internal class GMB : JZ
	{
		public GMB() : base()
		{
			C = 128;
		}

		public override bool FB(sbyte value, long position)
		{
			return true;
		}

		public override int HB(sbyte value)
		{
			return -value + 1;
		}

		public override void EB()
		{
		}

		public override int GB(sbyte value)
		{
			return value + 1;
		}
	}
}
