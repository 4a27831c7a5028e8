using System.Collections.Generic;
using System.ComponentModel;

namespace ImageGear.Core
{
	/// <summary>
	/// Whether a display shows one channel of the image.
	/// </summary>
	public class ImGearDisplayChannel : INotifyPropertyChanged
	{
		private bool visible = true;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Gets or sets whether the channel is shown.</summary>
		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible != value)
				{
					visible = value;
					PropertyChangedEventHandler handler = PropertyChanged;
					if (handler != null)
					{
						handler(this, new PropertyChangedEventArgs("Visible"));
					}
				}
			}
		}
	}

	/// <summary>
	/// The channels of an image as a display shows them: one entry per channel, each shown when
	/// created.
	/// </summary>
	public class ImGearDisplayChannels : INotifyPropertyChanged
	{
		private readonly List<ImGearDisplayChannel> channels = new List<ImGearDisplayChannel>();

		public event PropertyChangedEventHandler PropertyChanged;

		public ImGearDisplayChannels(ImGearDIB dib)
		{
			for (int i = 0; i < dib.ChannelCount; i++)
			{
				channels.Add(new ImGearDisplayChannel());
			}
		}

		/// <summary>Gets the number of channels.</summary>
		public int Count
		{
			get { return channels.Count; }
		}

		/// <summary>Gets the entry of a channel.</summary>
		public ImGearDisplayChannel this[int index]
		{
			get { return channels[index]; }
		}

		internal void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
