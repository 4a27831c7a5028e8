/*
 * Holds one ImGearLUT per channel in a fixed-length array. The three-argument constructor fills
 * each slot with an unsigned ImGearFullLUT, while the one-argument constructor leaves the slots
 * null.
 */
using System;
using System.ComponentModel;

namespace ImageGear.Core
{
	public class ImGearMultichannelLUT : ICloneable, INotifyPropertyChanged
	{
		protected ImGearLUT[] luts_;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		public ImGearMultichannelLUT(int channelCount)
		{
			luts_ = new ImGearLUT[channelCount];
		}

		public ImGearMultichannelLUT(int channelCount, int inputDepth, int outputDepth)
		{
			luts_ = new ImGearLUT[channelCount];
			for (int index = 0; index < channelCount; index++)
			{
				luts_[index] = new ImGearFullLUT(inputDepth, false, outputDepth, false);
			}
		}

		public ImGearLUT this[int index]
		{
			get
			{
				return luts_[index];
			}
			set
			{
				// Raises PropertyChanged only when the new value differs by !=, so assigning the
				// same LUT again notifies nobody.
				if (luts_[index] != value)
				{
					luts_[index] = value;
					OnPropertyChanged(Resources.ResourceStrings.StringForValue());
				}
			}
		}

		public int ChannelCount
		{
			get
			{
				return luts_.Length;
			}
		}

		#region ICloneable Members
		object ICloneable.Clone()
		{
			return this.Clone();
		}
		#endregion

		/// <summary>
		/// Clones each channel's LUT, so a null slot throws here. The copies go through the
		/// indexer, which raises events only on the new object before anyone can subscribe.
		/// </summary>
		public ImGearMultichannelLUT Clone()
		{
			ImGearMultichannelLUT result = new ImGearMultichannelLUT(ChannelCount);
			for (int bandIndex = 0; bandIndex < ChannelCount; bandIndex++)
			{
				result[bandIndex] = luts_[bandIndex].Clone();
			}

			return result;
		}
	}
}
