using ImageGear.Core;
using ImageGear.Formats;

namespace A 
{
	internal class CgpRleDecoder : JZ 
	{
		public static int H;

		public static bool I;

		public const byte J = 0;

		static CgpRleDecoder() 
		{
		}

		public CgpRleDecoder(int A) 
		{
			H = A;
		}

		public override bool FB(sbyte A, long B) 
		{
			if (B < CgpRleDecoder.H) 
			{
				if (A != 0) 
				{
					return true;
				}
			}
		
			return false;
		}

		public override int HB(sbyte A) 
		{
			return (byte) ((byte) A + (byte) 128);
		}

		public override void EB() 
		{
			CgpRleDecoder.I = false;
		}

		public override int GB(sbyte A) 
		{
			return (byte) A;
		}
	}
}
