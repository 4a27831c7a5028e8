using AnnotationCollections;
using ImageGear.Core;
using ImageGear.Formats;
using Palettes;

namespace Annotations;

internal class PageRecord : RecordBase {
	public PageRecord() {
	}

	public static PageRecord Read(BinaryStream input, uint length) {
		return new PageRecord {
			Page = ImGearFileFormats.LoadPageFromStream(input.BaseStream, 0)
		};
	}

	public static void Write(PageRecord record, BinaryStream output) {
		if (record.Page != null) {
			BinaryStream buffer = BinaryStream.CreateInMemory();
			ImGearFileFormats.SavePageToStream(record.Page, buffer.BaseStream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.BMP_UNCOMP);
			long length = buffer.Position() - 14L;
			buffer.Position(14L);
			byte[] data = buffer.ReadBytes((int)length);
			output.WriteBytes(data);
		}
	}

	public override void WriteTo(BinaryStream output) {
		Write(this, output);
	}

	public ImGearPage Page;
}
