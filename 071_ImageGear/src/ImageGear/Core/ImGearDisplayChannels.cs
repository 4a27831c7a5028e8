using System.ComponentModel;

namespace ImageGear.Core
{
	/// <summary>
	/// The range of channels a display shows: <see cref="Count"/> channels from
	/// <see cref="Start"/>. For a new image that is its colour channels.
	/// </summary>
	public class ImGearDisplayChannels : INotifyPropertyChanged
	{
		private int start;
		private int count;

		public event PropertyChangedEventHandler PropertyChanged;

		public ImGearDisplayChannels(ImGearDIB dib)
		{
			start = 0;
			count = dib.ColorSpace.ColorChannelCount;
		}

		public ImGearDisplayChannels(int start, int count)
		{
			this.start = start;
			this.count = count;
		}

		/// <summary>Gets or sets the index of the first channel shown.</summary>
		public int Start
		{
			get { return start; }
			set
			{
				if (start != value)
				{
					start = value;
					OnPropertyChanged("Start");
				}
			}
		}

		/// <summary>Gets or sets the number of channels shown.</summary>
		public int Count
		{
			get { return count; }
			set
			{
				if (count != value)
				{
					count = value;
					OnPropertyChanged("Count");
				}
			}
		}

		private void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
