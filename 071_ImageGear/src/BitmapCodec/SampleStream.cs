using ImageGear.Core;

namespace BitmapCodec
{
	/// <summary>
	/// Cursor over one row of samples. Samples is reused between calls, so callers must copy it
	/// before the next read.
	/// </summary>
	internal abstract class SampleStream
	{
		protected int Position;

		public uint[] Samples;

		protected SampleStream(int sampleCount)
		{
			this.Samples = new uint[sampleCount];
		}

		public abstract void Attach(object buffer, int offset, int count);

		public virtual void AttachArray(ImGearArrayRef array, int count)
		{
			this.Attach(array.Content, array.Offset, count);
		}

		public abstract void Reset();

		public abstract uint[] ReadNext();

		public abstract uint[] ReadAt(int index);

		public abstract void WriteNext();

		public abstract void WriteSamples(uint[] samples);

		// the names ColorReducer calls the row buffer, the read and the write by
		public uint[] ajc
		{
			get { return this.Samples; }
		}

		public uint[] a()
		{
			return this.ReadNext();
		}

		public void B()
		{
			this.WriteNext();
		}

		// the names the resampler reads one pixel at a column and writes the row by
		public uint[] ReadPixel(int index)
		{
			return this.ReadAt(index);
		}

		public void WritePixel()
		{
			this.WriteNext();
		}
	}
}
