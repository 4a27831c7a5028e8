using App.Core;

namespace A
{
	/// <summary>
	/// The JPEG engine under the short names the camera RAW filters call it by, run by the core's JpegCodec: AB
	/// decodes the JPEG image at the stream position into a DIB; V reads a JPEG stream's frame header up to its first
	/// scan (EBC.A: F width, E height, D sample precision, H the components with their sampling, F across, G down).
	/// </summary>
	internal class MBC
	{
		public static void AB(LBB dib, VDB stream, JpegCodec.JpegFrame frame)
		{
			Palettes.BinaryStream readable = VDBStreams.Readable(stream);
			JpegCodec.ReadImage((Annotations.Model.AlignedDib)dib, readable, frame);
			stream.GB = readable.Position();
		}

		public EBC V(VDB stream, YZB options)
		{
			Palettes.BinaryStream readable = VDBStreams.Readable(stream);
			JpegScanDecoder.JpegDecoderState state = (JpegScanDecoder.JpegDecoderState)new JpegCodec().ReadFrame(readable, options);
			stream.GB = readable.Position();
			return new EBC(state.Frame);
		}

		/// <summary>The options a frame header is read with.</summary>
		internal class YZB : JpegCodec.JpegEncodeOptions
		{
		}

		internal class EBC
		{
			public FrameHeader A;

			public EBC(JpegScanDecoder.JpegFrameHeader frame)
			{
				A = new FrameHeader();
				A.F = frame.Width;
				A.E = frame.Height;
				A.D = frame.Precision;
				A.H = new Component[frame.Components.Length];
				for (int i = 0; i < A.H.Length; i++)
				{
					A.H[i] = new Component();
					A.H[i].F = frame.Components[i].H;
					A.H[i].G = frame.Components[i].V;
				}
			}
		}

		internal class FrameHeader
		{
			public int F;
			public int E;
			public int D;
			public Component[] H;
		}

		internal class Component
		{
			public int F;
			public int G;
		}
	}
}
