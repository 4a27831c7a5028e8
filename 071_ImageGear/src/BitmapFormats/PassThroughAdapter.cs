/*
 * Gives callers the bound array reference itself, so there is no staging copy and Commit and Fetch
 * have nothing to move.
 */
using BitmapCodec;
using ImageGear.Core;

namespace BitmapFormats
{
	internal class PassThroughAdapter : BufferTransfer
	{
		private ImGearArrayRef arrayRef;

		public PassThroughAdapter()
		{
		}

		#region BufferTransfer Members

		public override ImGearArrayRef Buffer
		{
			get
			{
				return this.arrayRef;
			}
		}

		public override void Bind( ImGearArrayRef buffer, int width )
		{
			this.arrayRef = buffer;
		}

		public override void Commit()
		{
		}

		public override void Fetch()
		{
		}

		#endregion
	}
}
