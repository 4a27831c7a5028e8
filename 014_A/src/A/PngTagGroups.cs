using ImageGear.Formats;

namespace A
{
	// The PNG filter names its metadata ids by chunk; each value is the ImGearPNGTagIDs id it stands for.

	internal enum PNGMetadataTreeTags
	{
		IHDR_TREE = ImGearPNGTagIDs.IHDR,
		iCCP_TREE = ImGearPNGTagIDs.ICC_PROFILE,
		pHYs_TREE = ImGearPNGTagIDs.RESOLUTION,
	}

	internal enum IHDRChunk
	{
		WIDTH = ImGearPNGTagIDs.HEADER_WIDTH,
		HEIGHT = ImGearPNGTagIDs.HEADER_HIGHT,
		BIT_DEPTH = ImGearPNGTagIDs.HEADER_BIT_DEPTH,
		COLOR_TYPE = ImGearPNGTagIDs.HEADER_COLOR_TYPE,
		COMPRESSION_METHOD = ImGearPNGTagIDs.HEADER_COMPRESSION_METHOD,
		FILTER_METHOD = ImGearPNGTagIDs.HEADER_FILTER_METHOD,
		INTERLACE_METHOD = ImGearPNGTagIDs.HEADER_INTERLACE_METHOD,
	}

	internal enum PhysChunk
	{
		UNIT = ImGearPNGTagIDs.PHYS_UNIT,
		X_AXIS = ImGearPNGTagIDs.PHYS_X_AXIS,
		Y_AXIS = ImGearPNGTagIDs.PHYS_Y_AXIS,
	}

	internal enum ICCProfileChunk
	{
		PROFILE = ImGearPNGTagIDs.ICCP_DATA,
	}

	internal enum DataTags
	{
		TRANSPARENCY = ImGearPNGTagIDs.TRANSPARENCY,
	}
}
