namespace ImageGear.Formats
{
	// The per-format compression enums whose Native member ImGearMetadataHead.SetTargetFormat tags a new
	// metadata tree with; Native, the format's own compression, is each one's first value.
	public enum ImGearMemoryCompression
	{
		Native
	}
	public enum ImGearDIBCompression
	{
		Native
	}
	public enum ImGearCLPCompression
	{
		Native
	}
	public enum ImGearSPCCompression
	{
		Native
	}
	public enum ImGearGIFCompression
	{
		Native
	}
	public enum ImGearIMGCompression
	{
		Native
	}
	public enum ImGearJBIGCompression
	{
		Native
	}
	public enum ImGearJP2Compression
	{
		Native
	}
	public enum ImGearJPGCompression
	{
		Native
	}
	public enum ImGearMTVCompression
	{
		Native
	}
	public enum ImGearPCXCompression
	{
		Native
	}
	public enum ImGearTGACompression
	{
		Native
	}
	public enum ImGearTIFCompression
	{
		Native
	}
	public enum ImGearPNGCompression
	{
		Native
	}
	public enum ImGearPDFCompression
	{
		Native
	}
	public enum ImGearFPXCompression
	{
		Native
	}
	public enum ImGearPSCompression
	{
		Native
	}
	public enum ImGearJPCCompression
	{
		Native
	}
	public enum ImGearMNGCompression
	{
		Native
	}
	public enum ImGearGFFCompression
	{
		Native
	}
	public enum ImGearXPMCompression
	{
		Native
	}
	public enum ImGearWMFCompression
	{
		Native
	}
	public enum ImGearICOCompression
	{
		Native
	}
	public enum ImGearEMFCompression
	{
		Native
	}
	public enum ImGearDICOMCompression
	{
		Native
	}
	public enum ImGearSVGCompression
	{
		Native
	}
	public enum ImGearDOCCompression
	{
		Native
	}
	public enum ImGearXLSCompression
	{
		Native
	}
	public enum ImGearRTFCompression
	{
		Native
	}
	public enum ImGearPPTCompression
	{
		Native
	}
	public enum ImGearSVGZCompression
	{
		Native
	}
	public enum ImGearDOCXCompression
	{
		Native
	}
	public enum ImGearXLSXCompression
	{
		Native
	}
	public enum ImGearPPTXCompression
	{
		Native
	}
	public enum ImGearRAWCompression
	{
		Native
	}
}
