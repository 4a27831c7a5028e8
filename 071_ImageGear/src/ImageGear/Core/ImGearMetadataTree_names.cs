using System;

using ImageGear.Formats;
using Palettes;

namespace ImageGear.Core
{
	// The metadata classes (EXIF, TIFF, IPTC, XMP) read and write tree values under several names, one set per
	// generation of those classes. Each name here hands on to the member that holds the value.
	public sealed partial class ImGearMetadataTree
	{
		/// <summary>The format metadata object that wraps this tree, if any.</summary>
		internal Object F { get { return UserData; } set { UserData = value; } }
		internal Object Object { get { return UserData; } set { UserData = value; } }
		internal Object _Tag { get { return UserData; } set { UserData = value; } }
		internal Object TreeMeta { get { return UserData; } set { UserData = value; } }
		internal Object Formatter { get { return UserData; } set { UserData = value; } }
		internal Object FormatMetadata { get { return UserData; } set { UserData = value; } }

		/// <summary>The node at the end of the path, made with the nodes on the way where missing.</summary>
		internal ImGearMetadataTree EnsurePath(params MetadataKey[] path) { return GetOrCreateNode(path); }

		internal String O(Enum tag) { return GetString(tag); }
		internal void P(ImGearMetadataFormats format, Enum tag, String value) { SetString(format, tag, value); }
		internal String GetStringValue(Enum tag) { return GetString(tag); }
		internal void SetStringValue(ImGearMetadataFormats format, Enum tag, String value) { SetString(format, tag, value); }
		internal String GetTextItemValue(Enum tag) { return GetString(tag); }
		internal void SetTextItemValue(ImGearMetadataFormats format, Enum tag, String value) { SetString(format, tag, value); }

		internal String[] GetStringArray(Enum tag) { return GetStrings(tag); }
		internal void SetStringArray(ImGearMetadataFormats format, Enum tag, String[] value) { SetStrings(format, tag, value); }

		internal byte? S(Enum tag) { return GetUInt8(tag); }
		internal void T(ImGearMetadataFormats format, Enum tag, byte? value) { SetInt16(format, tag, value); }

		internal UInt16? W(Enum tag) { return GetUInt16(tag); }
		internal void X(ImGearMetadataFormats format, Enum tag, UInt16? value) { SetInt16(format, tag, value); }
		internal UInt16? GetUshortItemValue(Enum tag) { return GetUInt16(tag); }
		internal void SetUshortItemValue(ImGearMetadataFormats format, Enum tag, UInt16? value) { SetInt16(format, tag, value); }
		internal void SetUInt16(ImGearMetadataFormats format, Enum tag, UInt16? value) { SetInt16(format, tag, value); }

		internal UInt32? AB(Enum tag) { return GetUInt32(tag); }
		internal void BB(ImGearMetadataFormats format, Enum tag, UInt32? value) { SetInt16(format, tag, value); }
		internal UInt32? GetUintItemValue(Enum tag) { return GetUInt32(tag); }
		internal void SetUintItemValue(ImGearMetadataFormats format, Enum tag, UInt32? value) { SetInt16(format, tag, value); }
		internal void SetUInt32(ImGearMetadataFormats format, Enum tag, UInt32? value) { SetInt16(format, tag, value); }

		internal ImGearRationalInt? GB(Enum tag) { return GetRationalInt(tag); }
		internal void HB(ImGearMetadataFormats format, Enum tag, ImGearRationalInt? value) { SetInt16(format, tag, value); }

		internal ImGearRationalUInt? IB(Enum tag) { return GetRationalUInt(tag); }
		internal void JB(ImGearMetadataFormats format, Enum tag, ImGearRationalUInt? value) { SetInt16(format, tag, value); }
		internal ImGearRationalUInt? GetRationalUIntItemValue(Enum tag) { return GetRationalUInt(tag); }
		internal void SetRationalUIntItemValue(ImGearMetadataFormats format, Enum tag, ImGearRationalUInt? value) { SetInt16(format, tag, value); }
		internal void SetRationalUInt(ImGearMetadataFormats format, Enum tag, ImGearRationalUInt? value) { SetInt16(format, tag, value); }

		internal Byte[] PB(Enum tag) { return GetUInt8Array(tag); }
		internal void QB(ImGearMetadataFormats format, Enum tag, Byte[] value) { SetUInt8Array(format, tag, value); }
		internal Byte[] GetBinary(Enum tag) { return GetUInt8Array(tag); }
		internal void SetBinary(ImGearMetadataFormats format, Enum tag, Byte[] value) { SetUInt8Array(format, tag, value); }
		internal Byte[] GetByteArray(Enum tag) { return GetUInt8Array(tag); }
		internal void SetByteArray(ImGearMetadataFormats format, Enum tag, Byte[] value) { SetUInt8Array(format, tag, value); }
		internal Byte[] GetByteArrayItemValue(Enum tag) { return GetUInt8Array(tag); }
		internal void SetByteArrayItemValue(ImGearMetadataFormats format, Enum tag, Byte[] value) { SetUInt8Array(format, tag, value); }

		internal UInt16[] TB(Enum tag) { return GetUInt16Array(tag); }
		internal void UB(ImGearMetadataFormats format, Enum tag, UInt16[] value) { SetUInt16Array(format, tag, value); }
		internal UInt16[] GetUshortArrayItemValue(Enum tag) { return GetUInt16Array(tag); }
		internal void SetUshortArrayItemValue(ImGearMetadataFormats format, Enum tag, UInt16[] value) { SetUInt16Array(format, tag, value); }

		internal UInt32[] XB(Enum tag) { return GetUInt32Array(tag); }
		internal void YB(ImGearMetadataFormats format, Enum tag, UInt32[] value) { SetUInt32Array(format, tag, value); }
		internal UInt32[] GetUintArrayItemValue(Enum tag) { return GetUInt32Array(tag); }
		internal void SetUintArrayItemValue(ImGearMetadataFormats format, Enum tag, UInt32[] value) { SetUInt32Array(format, tag, value); }

		internal ImGearRationalUInt[] BC(Enum tag) { return GetRationalUIntArray(tag); }
		internal void CC(ImGearMetadataFormats format, Enum tag, ImGearRationalUInt[] value) { SetRationalUIntArray(format, tag, value); }
		internal ImGearRationalUInt[] GetRationalUIntArrayItemValue(Enum tag) { return GetRationalUIntArray(tag); }
		internal void SetRationalUIntArrayItemValue(ImGearMetadataFormats format, Enum tag, ImGearRationalUInt[] value) { SetRationalUIntArray(format, tag, value); }
	}

	public sealed partial class ImGearMetadataNodeList
	{
		internal ImGearMetadataLeaf A(Enum tag) { return LookUpLeafByEnum(tag); }
		internal ImGearMetadataLeaf FindLeaf(Enum tag) { return LookUpLeafByEnum(tag); }
		internal ImGearMetadataLeaf L(Enum tag) { return LookUpLeafByEnum(tag); }
		internal ImGearMetadataLeaf GetLeaf(Enum tag) { return LookUpLeafByEnum(tag); }
		// the XMP codec looks trees up by number and name and adds nodes under the same short name
		internal ImGearMetadataTree A(int tag) { return LookUpTreeByTag(tag); }
		internal ImGearMetadataTree A(string name) { return LookUpTreeByName(name); }
		internal int A(ImGearMetadataNode node) { return Add(node); }
		internal int P(ImGearMetadataNode node) { return Add(node); }
		internal ImGearMetadataLeaf LookUpByPath(Enum[] path) { return LookUpLeafByPath(path); }
		internal ImGearMetadataLeaf LookUpLeafByTag(Enum tag) { return LookUpLeafByEnum(tag); }
		internal ImGearMetadataTree GetChildTreeByTag(Enum tag) { return LookUpTreeByEnum(tag); }
		internal ImGearMetadataTree Find(Enum tag) { return LookUpTreeByEnum(tag); }
		internal ImGearMetadataNode GetMetadataNode(int tag) { return LookUp(tag); }
		internal ImGearMetadataTree FindTree(Enum[] path) { return LookUpTreeByEnumPath(path); }
		internal ImGearMetadataTree LookUpTree(Enum[] path) { return LookUpTreeByEnumPath(path); }
		internal ImGearMetadataTree a(Enum[] path) { return LookUpTreeByEnumPath(path); }
		internal ImGearMetadataTree Get(Enum[] path) { return LookUpTreeByEnumPath(path); }

		internal ImGearMetadataTree a(Enum tag) { return LookUpTreeByEnum(tag); }
		internal ImGearMetadataTree LookUpTree(Enum tag) { return LookUpTreeByEnum(tag); }
		internal ImGearMetadataTree GetTree(Enum tag) { return LookUpTreeByEnum(tag); }
		internal ImGearMetadataTree FindTree(Enum tag) { return LookUpTreeByEnum(tag); }
		internal ImGearMetadataTree Get(Enum tag) { return LookUpTreeByEnum(tag); }
		internal ImGearMetadataTree Find(Enum[] path) { return LookUpTreeByEnumPath(path); }
		internal ImGearMetadataTree FindFormat(string name) { return LookUpTreeByName(name); }

		internal ImGearMetadataNode M(Enum tag) { return LookUp(tag); }
		internal ImGearMetadataTree M(string name) { return LookUpTreeByName(name); }
		internal ImGearMetadataTree GetTree(string name) { return LookUpTreeByName(name); }
		internal ImGearMetadataTree GetByName(string name) { return LookUpTreeByName(name); }
	}
}
