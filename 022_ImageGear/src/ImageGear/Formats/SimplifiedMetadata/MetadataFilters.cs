using ImageGear.Core;
using Palettes;

namespace ImageGear.Formats
{
	/// <summary>
	/// The metadata filters ImGearSimplifiedMetadata.Initialize registers with the file filters: each hands
	/// the filter calls (IMetadataStore) on to one of the simplified metadata format processors.
	/// </summary>
	internal abstract class SimplifiedMetadataFilter : IMetadataStore
	{
		private readonly ImGearFormatProcessor processor;

		protected SimplifiedMetadataFilter(ImGearFormatProcessor processor)
		{
			this.processor = processor;
		}

		public ImGearFormatMetadata GetIptcMetadata(ImGearMetadataHead head)
		{
			return processor.GetFormatMetadata(head);
		}

		public void SetMetadata(ImGearMetadataHead head, ImGearFormatMetadata metadata)
		{
			processor.SetFormatMetadata(head, metadata);
		}

		public ImGearMetadataFormats Format
		{
			get { return processor.MetadataFormat; }
		}
	}

	/// <summary>TIFF metadata.</summary>
	internal sealed class FirstMetadataFilter : SimplifiedMetadataFilter
	{
		public FirstMetadataFilter() : base(new A.TIFFMetadataHandler()) { }
	}

	/// <summary>EXIF metadata.</summary>
	internal sealed class SecondMetadataFilter : SimplifiedMetadataFilter
	{
		public SecondMetadataFilter() : base(new SimplifiedMetadata.EXIFSimplifiedMetadataManager()) { }
	}

	/// <summary>IPTC metadata.</summary>
	internal sealed class ThirdMetadataFilter : SimplifiedMetadataFilter
	{
		public ThirdMetadataFilter() : base(new IPTCMetadataUtils()) { }
	}

	/// <summary>XMP metadata.</summary>
	internal sealed class FourthMetadataFilter : SimplifiedMetadataFilter
	{
		public FourthMetadataFilter() : base(new global::ImGearXMPFormatProcessor()) { }
	}
}
