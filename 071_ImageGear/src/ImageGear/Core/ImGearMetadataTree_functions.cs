using System;
using System.Collections;

using App.ByteConversion;
using ImageGear.Formats;
using Palettes;

namespace ImageGear.Core
{
	public sealed partial class ImGearMetadataTree : ImGearMetadataNode, ICloneable
	{
		/// <summary>
		/// Creates tree with the specified list of children
		/// </summary>
		/// <param name="children">List of children</param>
		private ImGearMetadataTree(ImGearMetadataNodeList children)
		{
			// The list is taken as given and then re-owned by this tree, so it must not still
			// belong to another tree.
			this.children = children;
			// Without this the cloned children would still point at the source tree as owner.
			this.children.SetOwner(this);
		}

		/// <summary>
		/// Looks up child by path, creating missing children
		/// </summary>
		/// <param name="names">List of names</param>
		/// <returns>Found or created child</returns>
		internal ImGearMetadataTree GetOrCreateNode(MetadataKey[] names)
		{
			ImGearMetadataTree node;
			ImGearMetadataTree curNode = this;
			//look up children recursively
			for (int i = 0; i < names.Length; i++) {
				node = curNode;
				// A key with a name is matched by name and its tag is ignored; only a nameless key
				// is matched by tag.
				if (names[i].Name != null) {
					curNode = node.Children.LookUpTreeByName(names[i].Name);
				}
				else {
					curNode = node.Children.LookUpTreeByEnum(names[i].Tag);
				}
				//create child if not found
				if (curNode == null) {
					// Each missing level is created with the key's own format, tag and name, so
					// later lookups by the same key find it. An empty path returns this tree
					// itself.
					curNode = new ImGearMetadataTree(names[i].Format, Convert.ToInt32(names[i].Tag), names[i].Name);
					node.Children.Add(curNode);
				}
			}
			return curNode;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns String value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>String value</returns>
		internal String GetString(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is String) {
				return String.Copy(node.Data as String);
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">String value</param>
		internal void SetString(ImGearMetadataFormats format, Enum tag, String value)
		{
			// Only the first match is removed, so duplicates with the same tag beyond it are kept.
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			// Passing null only deletes the entry, which is how a value is cleared.
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value, ImGearNativeDataTypes.STRING, false);
				// String and array setters insert in order, while the scalar setters append to the
				// end.
				this.children.AddOrdered(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns signed byte value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>Signed byte value</returns>
		internal sbyte? GetInt8(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			// The type must match exactly: a leaf holding another integer type yields null, not a
			// converted value.
			if (node != null && node.Data is SByte) {
				return (SByte) node.Data;
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">Signed byte value</param>
		internal void SetInt16(ImGearMetadataFormats format, Enum tag, sbyte? value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				// Despite the name SetInt16, each overload stores the type of its argument, chosen
				// by overload resolution on the nullable type.
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value.Value, ImGearNativeDataTypes.INT8, false);
				this.children.Add(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns byte value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>Byte value</returns>
		internal byte? GetUInt8(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is Byte) {
				return (Byte) node.Data;
			}
			return null;

		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">Byte value</param>
		internal void SetInt16(ImGearMetadataFormats format, Enum tag, byte? value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value.Value, ImGearNativeDataTypes.UINT8, false);
				this.children.Add(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns Int16 value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>Int16 value</returns>
		internal Int16? GetInt16(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is Int16) {
				return (Int16) node.Data;
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">Int16 value</param>
		internal void SetInt16(ImGearMetadataFormats format, Enum tag, Int16? value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value.Value, ImGearNativeDataTypes.INT16, false);
				this.children.Add(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns UInt16 value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>UInt16 value</returns>
		internal UInt16? GetUInt16(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null) {
				// Both signed and unsigned 16-bit data are accepted; a stored -1 reads back as
				// 65535.
				if (node.Data is Int16 || node.Data is UInt16) {
					return toU16(node.Data);
				}
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">UInt16 value</param>
		internal void SetInt16(ImGearMetadataFormats format, Enum tag, UInt16? value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				// The unsigned value is stored as Int16, so 65535 is kept as -1 and GetUInt16
				// turns it back into 65535.
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), (Int16)value.Value, ImGearNativeDataTypes.UINT16, false);
				this.children.Add(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns Int32 value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>Int32 value</returns>
		internal Int32? GetInt32(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is Int32) {
				return (Int32) node.Data;
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">Int32 value</param>
		internal void SetInt16(ImGearMetadataFormats format, Enum tag, Int32? value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value.Value, ImGearNativeDataTypes.INT32, false);
				this.children.Add(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns UInt32 value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>UInt32 value</returns>
		internal UInt32? GetUInt32(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null) {
				// Any leaf with this tag gives a value: unsupported data types read as 0 rather
				// than null.
				return toU32(node.Data);
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">UInt32 value</param>
		internal void SetInt16(ImGearMetadataFormats format, Enum tag, UInt32? value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value.Value, ImGearNativeDataTypes.UINT32, false);
				this.children.Add(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns Int64 value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>Int64 value</returns>
		internal Int64? GetInt64(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is Int64) {
				return (Int64) node.Data;
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">Int64 value</param>
		internal void SetInt16(ImGearMetadataFormats format, Enum tag, Int64? value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value.Value, ImGearNativeDataTypes.INT64, false);
				this.children.Add(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns UInt64 value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>UInt64 value</returns>
		internal UInt64? GetUInt64(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null) {
				// Int64 and UInt64 data are read directly; other types go through the 32-bit
				// conversion.
				if (node.Data is UInt64) {
					return (UInt64) node.Data;
				}
				if (node.Data is Int64) {
					return (UInt64)(Int64) node.Data;
				}
				return (UInt64) toU32(node.Data);
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">UInt64 value</param>
		internal void SetInt16(ImGearMetadataFormats format, Enum tag, UInt64? value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value.Value, ImGearNativeDataTypes.UINT64, false);
				this.children.Add(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns ImGearRationalInt value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>ImGearRationalInt value</returns>
		internal ImGearRationalInt? GetRationalInt(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is ImGearRationalInt) {
				return (ImGearRationalInt) node.Data;
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">ImGearRationalInt value</param>
		internal void SetInt16(ImGearMetadataFormats format, Enum tag, ImGearRationalInt? value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				// The boxed nullable is stored; it boxes to the underlying value or to null.
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value, ImGearNativeDataTypes.RATIONAL_INT32, false);
				this.children.Add(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns ImGearRationalUInt value
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>ImGearRationalUInt value</returns>
		internal ImGearRationalUInt? GetRationalUInt(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null) {
				if (node.Data is ImGearRationalUInt) {
					return (ImGearRationalUInt) node.Data;
				}
				if (node.Data is ImGearRationalInt) {
					// Signed rationals are accepted and converted, matching how SetInt16 stores
					// unsigned rationals as signed.
					return new ImGearRationalUInt((ImGearRationalInt) node.Data);
				}
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">ImGearRationalUInt value</param>
		internal void SetInt16(ImGearMetadataFormats format, Enum tag, ImGearRationalUInt? value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				// Unsigned rationals are stored as signed data and marked RATIONAL_UINT32; readers
				// rely on that marker or on the conversion here.
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), new ImGearRationalInt(value.Value), ImGearNativeDataTypes.RATIONAL_UINT32, false);
				this.children.Add(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns String array
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>String array</returns>
		internal String[] GetStrings(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is String[]) {
				return this.CopyStrings(node.Data as String[]);
			}
			return null;
		}

		/// <summary>
		/// Clones string array.
		/// </summary>
		/// <param name="original">The string array which has to be copied.</param>
		/// <returns>Copy of the string array.</returns>
		internal String[] CopyStrings(String[] original)
		{
			// Throws if the array is null; a null element makes String.Copy throw too.
			String[] clone = new String[original.Length];
			for (int i = 0; i < original.Length; i++) {
				clone[i] = String.Copy(original[i]);
			}
			return clone;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">String array</param>
		internal void SetStrings(ImGearMetadataFormats format, Enum tag, String[] value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), this.CopyStrings(value), ImGearNativeDataTypes.STRING, false);
				this.children.AddOrdered(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns signed byte array
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>Signed byte array</returns>
		internal sbyte[] GetInt8Array(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is sbyte[]) {
				// The stored array itself is returned, so changes by the caller alter the tree;
				// GetUInt8Array returns a copy instead.
				return node.Data as sbyte[];
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">Signed byte array</param>
		internal void SetInt8Array(ImGearMetadataFormats format, Enum tag, sbyte[] value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value as sbyte[], ImGearNativeDataTypes.INT8, false);
				this.children.AddOrdered(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns byte array
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>Byte array</returns>
		internal Byte[] GetUInt8Array(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is Byte[]) {
				return (node.Data as Byte[]).Clone() as Byte[];
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">Byte array</param>
		internal void SetUInt8Array(ImGearMetadataFormats format, Enum tag, Byte[] value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				// Stored as a copy so later changes to the caller's array do not reach the tree.
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value.Clone(), ImGearNativeDataTypes.UINT8, false);
				this.children.AddOrdered(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns Int16 array
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>Int16 array</returns>
		internal Int16[] GetInt16Array(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is Int16[]) {
				return node.Data as Int16[];
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">Int16 array</param>
		internal void SetInt16Array(ImGearMetadataFormats format, Enum tag, Int16[] value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value as Int16[], ImGearNativeDataTypes.INT16, false);
				this.children.AddOrdered(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns UInt16 array
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>UInt16 array</returns>
		internal UInt16[] GetUInt16Array(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null) {
				// Int16 and byte data, single or array, and UInt16 arrays are converted; other types give null.
				return Int16toU16(node.Data);
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">UInt16 array</param>
		internal void SetUInt16Array(ImGearMetadataFormats format, Enum tag, UInt16[] value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value, ImGearNativeDataTypes.UINT16, false);
				this.children.AddOrdered(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns Int32 array
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>Int32 array</returns>
		internal Int32[] GetInt32Array(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is Int32[]) {
				return node.Data as Int32[];
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">Int32 array</param>
		internal void SetInt32Array(ImGearMetadataFormats format, Enum tag, Int32[] value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value, ImGearNativeDataTypes.INT32, false);
				this.children.AddOrdered(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns UInt32 array
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>UInt32 array</returns>
		internal UInt32[] GetUInt32Array(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null) {
				return ImGearMetadataTree.toU32Array(node.Data);
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">UInt32 array</param>
		internal void SetUInt32Array(ImGearMetadataFormats format, Enum tag, UInt32[] value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value, ImGearNativeDataTypes.UINT32, false);
				this.children.AddOrdered(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns ImGearRationalInt array
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>ImGearRationalInt array</returns>
		internal ImGearRationalInt[] GetRationalIntArray(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null && node.Data is ImGearRationalInt[]) {
				return node.Data as ImGearRationalInt[];
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">ImGearRationalInt array</param>
		internal void SetRationalIntArray(ImGearMetadataFormats format, Enum tag, ImGearRationalInt[] value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), value, ImGearNativeDataTypes.RATIONAL_INT32, false);
				this.children.AddOrdered(node);
			}
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and returns ImGearRationalUInt array
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>ImGearRationalUInt array</returns>
		internal ImGearRationalUInt[] GetRationalUIntArray(Enum tag)
		{
			ImGearMetadataLeaf node = this.children.LookUpLeafByEnum(tag);
			if (node != null) {
				return ImGearMetadataTree.toRatUIntArray(node.Data);
			}
			return null;
		}

		/// <summary>
		/// Searches for leaf by leaf unique ID (tag) and sets value
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="value">ImGearRationalUInt array</param>
		internal void SetRationalUIntArray(ImGearMetadataFormats format, Enum tag, ImGearRationalUInt[] value)
		{
			ImGearMetadataNode oldNode = this.children.LookUp(tag);
			if (oldNode != null) {
				this.children.Remove(oldNode);
			}
			if (value != null) {
				// Kept as signed rationals, the same form the single-value setter uses.
				ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), toRatIntArray(value), ImGearNativeDataTypes.RATIONAL_UINT32, false);
				this.children.AddOrdered(node);
			}
		}

		/// <summary>
		/// Searches for all leafs with specified leaf tag and returns array of leaf data as strings
		/// </summary>
		/// <param name="tag">Enum tag name</param>
		/// <returns>String values</returns>
		internal String[] CollectStrings(Enum tag)
		{
			int tagValue = Convert.ToInt32(tag);
			ArrayList strList = new ArrayList();
			// Unlike the single lookups, this gathers every matching leaf; an empty result gives
			// null, not an empty array.
			foreach (Object node in this.children) {
				if (node is ImGearMetadataLeaf) {
					ImGearMetadataLeaf leaf = (ImGearMetadataLeaf) node;
					if (leaf.Tag == tagValue && leaf.Data is String) {
						strList.Add(leaf.Data);
					}
				}
			}
			if (strList.Count == 0) {
				return null;
			}
			String[] retArr = new String[strList.Count];
			for (int i = 0; i < strList.Count; i++) {
				retArr[i] = (String) strList[i];
			}
			return retArr;
		}

		/// <summary>
		/// Searches for all leafs with specified leaf tag and sets data
		/// </summary>
		/// <param name="format">Data item format</param>
		/// <param name="tag">Enum tag name</param>
		/// <param name="data">String values</param>
		internal void ReplaceStrings(ImGearMetadataFormats format, Enum tag, String[] data)
		{
			int tagValue = Convert.ToInt32(tag);
			//first step - removing all items with this tag
			for (int i = this.children.Count - 1; i >= 0; i--) {
				if (this.children[i] is ImGearMetadataLeaf && ((ImGearMetadataLeaf)this.children[i]).Tag == tagValue) {
					this.children.RemoveAt(i);
				}
			}
			if (data != null) {
				for (int i = 0; i < data.Length; i++) {
					// One leaf per string, so several leaves end up sharing this tag; null data
					// only removes them.
					ImGearMetadataLeaf node = new ImGearMetadataLeaf(format, Convert.ToInt32(tag), data[i], ImGearNativeDataTypes.STRING, false);
					this.children.AddOrdered(node);
				}
			}
		}

		/// <summary>
		/// Converts integer value to UInt32
		/// </summary>
		/// <param name="data">Source value</param>
		/// <returns>UInt32 value or 0 for unsupported types</returns>
		private static UInt32 toU32(Object data)
		{
			if (data is UInt32) {
				return (UInt32) data;
			}
			if (data is UInt16) {
				return (UInt16) data;
			}
			if (data is Byte) {
				return (Byte) data;
			}
			if (data is Int32) {
				// Negative values wrap: -1 becomes 4294967295.
				return (UInt32)(Int32) data;
			}
			if (data is Int16) {
				return (UInt32)(Int16) data;
			}
			if (data is SByte) {
				return (UInt32)(SByte) data;
			}
			// 0 cannot be told apart from a stored zero.
			return 0;
		}

		/// <summary>
		/// Converts integer value to UInt16
		/// </summary>
		/// <param name="data">Source value</param>
		/// <returns>UInt16 value or 0 for unsupported types</returns>
		private static UInt16 toU16(Object data)
		{
			if (data is UInt16) {
				return (UInt16) data;
			}
			if (data is Byte) {
				return (Byte) data;
			}
			if (data is Int16) {
				// Negative values wrap: -1 becomes 65535.
				return (UInt16)(Int16) data;
			}
			if (data is SByte) {
				return (UInt16)(SByte) data;
			}
			return 0;
		}

		/// <summary>
		/// Converts value or array to UInt16 array
		/// </summary>
		/// <param name="data">Source data</param>
		/// <returns>UInt16 array or null for unsupported types</returns>
		private static UInt16[] Int16toU16(Object data)
		{
			if (data is UInt16[]) {
				return (data as UInt16[]).Clone() as UInt16[];
			}
			if (data is Int16[]) {
				return ArrayCodec.ToUShortArray(data as Int16[]);
			}
			if (data is Byte[]) {
				return ArrayCodec.ToUShortArray(data as Byte[]);
			}
			if (data is Int16 || data is Byte) {
				return new UInt16[] { toU16(data) };
			}
			return null;
		}

		/// <summary>
		/// Converts value or array to UInt32 array
		/// </summary>
		/// <param name="data">Source data</param>
		/// <returns>UInt32 array or null for unsupported types</returns>
		private static UInt32[] toU32Array(Object data)
		{
			if (data is UInt32[]) {
				return (data as UInt32[]).Clone() as UInt32[];
			}
			if (data is Int32[]) {
				return ArrayCodec.ToUIntArray(data as Int32[]);
			}
			if (data is Int16[]) {
				return ArrayCodec.ToUIntArray(data as Int16[]);
			}
			if (data is Byte[]) {
				return ArrayCodec.ToUIntArray(data as Byte[]);
			}
			// A single stored value is returned as a one-element array.
			if (data is UInt32 || data is Int32 || data is Int16 || data is Byte) {
				return new UInt32[] { toU32(data) };
			}
			return null;
		}

		/// <summary>
		/// Converts rational value or array to ImGearRationalUInt array
		/// </summary>
		/// <param name="data">Source data</param>
		/// <returns>ImGearRationalUInt array or null for unsupported types</returns>
		private static ImGearRationalUInt[] toRatUIntArray(Object data)
		{
			if (data is ImGearRationalInt[]) {
				ImGearRationalInt[] source = data as ImGearRationalInt[];
				ImGearRationalUInt[] result = new ImGearRationalUInt[source.Length];
				for (int i = 0; i < source.Length; i++) {
					result[i] = new ImGearRationalUInt(source[i]);
				}
				return result;
			}
			// A single signed rational is returned as a one-element array; unsigned rational data
			// gives null.
			if (data is ImGearRationalInt) {
				return new ImGearRationalUInt[] { new ImGearRationalUInt((ImGearRationalInt) data) };
			}
			return null;
		}

		/// <summary>
		/// Converts ImGearRationalUInt array to ImGearRationalInt array
		/// </summary>
		/// <param name="source">Source array</param>
		/// <returns>ImGearRationalInt array</returns>
		private static ImGearRationalInt[] toRatIntArray(ImGearRationalUInt[] source)
		{
			ImGearRationalInt[] result = new ImGearRationalInt[source.Length];
			for (int i = 0; i < source.Length; i++) {
				result[i] = new ImGearRationalInt(source[i]);
			}
			return result;
		}
	}
}
