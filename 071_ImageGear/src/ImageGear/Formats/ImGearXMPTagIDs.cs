using System;

namespace ImageGear.Formats
{
	/// <summary>
	/// Node ids of an XMP metadata tree, the numbers the XMP codec (XmpCodec) writes and reads: the
	/// root, one context per schema (about, namespace description items with prefix and URI, property list),
	/// and per property its value, array (ordered Seq, orderless Bag, alternative Alt) whose items
	/// are 12, structure 14 and qualifiers 15.
	/// The short names (Properties, Seq, ...) are the spellings other callers use.
	/// </summary>
	[Serializable]
	public enum ImGearXMPTagIDs
	{
		RootTag = 0,
		ContextTag = 1,
		ContextAboutTag = 2,
		ContextDescrTag = 3,
		ContextNamespacePrefixTag = 4,
		ContextNamespaceUriTag = 5,
		ContextDataPropertyListTag = 6,
		PropertyItemTag = 7,
		PropertyItemValueTag = 8,
		PropertyItemOrderedTag = 9,
		PropertyItemOrderlessTag = 10,
		PropertyItemAlternativeTag = 11,
		PropertyItemArrayItemTag = 12,
		PropertyItemAlternativeValueTag = 13,
		PropertyItemStructureTag = 14,
		Qualifiers = 15,

		Prefix = ContextNamespacePrefixTag,
		PREFIX = ContextNamespacePrefixTag,
		URI = ContextNamespaceUriTag,
		Properties = ContextDataPropertyListTag,
		Property = PropertyItemTag,
		PROPERTY = PropertyItemTag,
		Value = PropertyItemValueTag,
		PROPERTY_VALUE = PropertyItemValueTag,
		Struct = PropertyItemStructureTag,
		Seq = PropertyItemOrderedTag,
		SEQUENCE = PropertyItemOrderedTag,
		Bag = PropertyItemOrderlessTag,
		BAG = PropertyItemOrderlessTag,
		Alt = PropertyItemAlternativeTag,
		ALTERNATIVE = PropertyItemAlternativeTag,
		Lang = PropertyItemAlternativeValueTag,
	}

	/// <summary>
	/// Photoshop (PSD) metadata path to XMP: the resources tree (1121, the Photoshop resources
	/// format id), the XMP image resource (1060) and the XMP tree under it (2200), the numbers the
	/// XMP writer uses.
	/// </summary>
	[Serializable]
	public enum ImGearPSDTagIDs
	{
		PHOTOSHOP_RESOURCES = 1121,
		XMP_DATA = 1060,
		XMP = 2200,

		PS50RES = PHOTOSHOP_RESOURCES,
		PS50NAMED = XMP_DATA,
		RESOURCE_DATA = XMP,
	}
}
