using System;
using System.ComponentModel;

namespace ImageGear.Core
{
	/// <summary>
	/// Base of the look-up tables: maps every input code of <see cref="InputDepth"/> bits to an
	/// output code of <see cref="OutputDepth"/> bits.
	/// </summary>
	public abstract class ImGearLUT : ICloneable, INotifyPropertyChanged
	{
		/// <summary>Raised when a value of the table changes.</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		protected ImGearLUT()
		{
		}

		/// <summary>Gets the input depth, in bits.</summary>
		public abstract int InputDepth { get; }

		/// <summary>Gets the output depth, in bits.</summary>
		public abstract int OutputDepth { get; }

		/// <summary>Gets whether input codes are signed.</summary>
		public abstract bool InputIsSigned { get; }

		/// <summary>Gets whether output codes are signed.</summary>
		public abstract bool OutputIsSigned { get; }

		/// <summary>Gets or sets the output code for an input code.</summary>
		public abstract int this[int index] { get; set; }

		/// <summary>Gets or sets the output code for an input code.</summary>
		public abstract long this[long index] { get; set; }

		/// <summary>Creates a copy of the table.</summary>
		public abstract ImGearLUT Clone();

		/// <summary>Returns the table that applies this table and then <paramref name="lookupTable"/>.</summary>
		public abstract ImGearLUT Concatenate(ImGearLUT lookupTable);

		/// <summary>Copies the values of another table into this one.</summary>
		public abstract void CopyFrom(ImGearLUT lookupTable);

		/// <summary>The stored table, or null for a table computed on the fly.</summary>
		internal abstract Array GetTable();

		/// <summary>The input codes at which the smallest and largest outputs occur.</summary>
		internal abstract Processing.ImGearChannelStatistics GetChannelStatistics();

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
