using System;
using System.ComponentModel;

namespace ImageGear.Core
{
	/// <summary>
	/// A colour of four 8-bit components: red, green, blue and a reserved (alpha) byte. Palettes
	/// are arrays of it.
	/// </summary>
	[Serializable]
	public struct ImGearRGBQuad : IImGearRGBQuad
	{
		private byte red;
		private byte green;
		private byte blue;
		private byte reserved;

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>A black quad with every component 0.</summary>
		public static readonly ImGearRGBQuad Empty = new ImGearRGBQuad();

		public ImGearRGBQuad(byte red, byte green, byte blue)
			: this(red, green, blue, (byte)0)
		{
		}

		public ImGearRGBQuad(byte red, byte green, byte blue, byte reserved)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
			this.reserved = reserved;
			PropertyChanged = null;
		}

		public ImGearRGBQuad(int red, int green, int blue)
			: this((byte)red, (byte)green, (byte)blue, (byte)0)
		{
		}

		/// <summary>Takes red, green and blue of a colour, and its alpha as the reserved byte.</summary>
		public ImGearRGBQuad(System.Drawing.Color color)
			: this(color.R, color.G, color.B, color.A)
		{
		}

		public ImGearRGBQuad(IImGearRGBQuad quad)
			: this(quad.Red, quad.Green, quad.Blue, quad.Reserved)
		{
		}

		public byte Red
		{
			get { return red; }
			set { red = value; OnPropertyChanged("Red"); }
		}

		public byte Green
		{
			get { return green; }
			set { green = value; OnPropertyChanged("Green"); }
		}

		public byte Blue
		{
			get { return blue; }
			set { blue = value; OnPropertyChanged("Blue"); }
		}

		public byte Reserved
		{
			get { return reserved; }
			set { reserved = value; OnPropertyChanged("Reserved"); }
		}

		/// <summary>Gets whether every component is 0.</summary>
		public bool IsEmpty
		{
			get { return red == 0 && green == 0 && blue == 0 && reserved == 0; }
		}

		/// <summary>Whether red, green and blue are equal.</summary>
		public bool IsGray()
		{
			return red == green && green == blue;
		}

		/// <summary>Whether red, green and blue all equal the given level (a bitonal palette check).</summary>
		public bool IsGray(byte level)
		{
			return red == level && green == level && blue == level;
		}

		private void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		public override bool Equals(object obj)
		{
			if (!(obj is IImGearRGBQuad))
			{
				return false;
			}
			IImGearRGBQuad other = (IImGearRGBQuad)obj;
			return other.Red == red && other.Green == green && other.Blue == blue && other.Reserved == reserved;
		}

		public override int GetHashCode()
		{
			return (reserved << 24) | (red << 16) | (green << 8) | blue;
		}

		/// <summary>Takes red, green and blue of a colour, and its alpha as the reserved byte.</summary>
		public static implicit operator ImGearRGBQuad(System.Drawing.Color color)
		{
			return new ImGearRGBQuad(color);
		}

		/// <summary>An opaque colour of the quad's red, green and blue.</summary>
		public static implicit operator System.Drawing.Color(ImGearRGBQuad quad)
		{
			return System.Drawing.Color.FromArgb(quad.red, quad.green, quad.blue);
		}

		public static bool operator ==(ImGearRGBQuad left, ImGearRGBQuad right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ImGearRGBQuad left, ImGearRGBQuad right)
		{
			return !left.Equals(right);
		}

		public override string ToString()
		{
			return string.Format("R={0} G={1} B={2} Reserved={3}", red, green, blue, reserved);
		}
	}
}
