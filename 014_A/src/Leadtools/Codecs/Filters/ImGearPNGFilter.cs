/*
 * Converts image metadata trees (PNG tag trees and, for some chunks, GIF trees) into flat byte
 * buffers and attaches each buffer to the image info structure through AddIFDTag, under a key name
 * taken from the string table. Each Add method first checks the head and the format of its root
 * child. It then finds one subtree by tag and calls small getters in a fixed order; that order is
 * the byte layout of the stored value. Each getter looks up a leaf and checks both its declared
 * native type and its boxed runtime type. On a missing or mistyped leaf it adds a warning and
 * returns a fallback (zeros, 1, an empty array or a string-table default), so a buffer is still
 * produced.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using Leadtools;
using Leadtools.Codecs;

namespace Leadtools.Codecs.Filters
{
	internal partial class ImGearPNGFilter : ImGearGeneralFilter
	{
		/// <summary>
		/// Runs only when the root child is a TagTree tree holding a bKGD0 subtree; otherwise
		/// nothing is written and no warning is raised. The buffer is positional: gray part, one
		/// zero byte, red and green parts, one byte each from the blue and alpha tags, then the red
		/// and green parts of each palette subtree.
		/// </summary>
		private static void AddPngBackgroundMetadata(ImGearImageInfoStructure filter, ImGearMetadataHead head)
		{
			if (head != null && head.Child != null)
			{
				if (head.Child.Format == ImGearMetadataFormats.TagTree && head.Child is ImGearMetadataTree)
				{
					// FindFirstTag takes the first match, and the as cast yields null when that
					// node is a leaf, so a leaf-only bKGD0 skips the whole chunk.
					ImGearMetadataTree tempTree = ((ImGearMetadataTree)head.Child).Children.FindFirstTag(ImGearPNGTagIDs.bKGD0) as ImGearMetadataTree;
					if (tempTree != null)
					{
						List<byte> buffer = new List<byte>();

						buffer.AddRange(GetBGraySingle(tempTree));
						// This zero byte sits between the gray section and the RGB section;
						// removing it shifts every later field by one.
						buffer.Add(0);
						buffer.AddRange(GetBRGBSpecific(tempTree, ImGearPNGTagIDs.bKGD_Red, "AddPngBackgroundGenericMetadata:bKGD_Red"));
						buffer.AddRange(GetBRGBSpecific(tempTree, ImGearPNGTagIDs.bKGD_Green, "AddPngBackgroundGenericMetadata:bKGD_Green"));
						buffer.Add(GetBAlpha(tempTree, ImGearPNGTagIDs.bKGD_Blue, "AddPngBackgroundGenericMetadata:bKGD_Blue"));
						buffer.Add(GetBAlpha(tempTree, ImGearPNGTagIDs.bKGD_Alpha, "AddPngBackgroundGenericMetadata:bKGD_Alpha"));

						// Every tree child tagged bKGD_Palette3Bytes contributes, so repeated
						// palette subtrees are appended again, in child order.
						foreach (ImGearMetadataNode tempNode in tempTree.Children)
						{
							if (tempNode is ImGearMetadataTree && tempNode.Tag == (long)(ImGearPNGTagIDs.bKGD_Palette3Bytes))
							{
								ImGearMetadataTree paletteTree = (ImGearMetadataTree)tempNode;
								buffer.AddRange(GetBPaletteRed(paletteTree));
								buffer.AddRange(GetBPaletteGreen(paletteTree));
							}
						}

						// The key comes from string table entry 6855, the same entry
						// AddPngCgbiMetadata uses for its tag.
						byte[] bytes = EncodeUtils.GetBytes(StringTable.Get(6855));
						int result = AddIFDTag(filter, bytes, buffer.ToArray(), buffer.Count);
					}
				}
			}
		}

		/// <summary>
		/// Defaults to 1 when the leaf is missing or mistyped. Out-of-range values are warned about
		/// but still returned: a stored 5 yields a warning and the byte 5.
		/// </summary>
		private static byte GetCgBIOrBaseBitDepth(ImGearMetadataTree tempCgBITree)
		{
			byte bitDepth = 1;
			ImGearMetadataLeaf bitDepthLeaf = tempCgBITree.Children.FindFirstTag(ImGearPNGTagIDs.CgBI_BitDepth) as ImGearMetadataLeaf;

			if (bitDepthLeaf != null)
			{
				// The `is byte` test is exact, so a leaf declared BYTE but holding a boxed int
				// fails here and falls back to 1.
				if (
					(bitDepthLeaf.NativeType is ImGearNativeDataTypes) && 
					((ImGearNativeDataTypes)bitDepthLeaf.NativeType == ImGearNativeDataTypes.BYTE) && 
					(bitDepthLeaf.Data  != null) &&
					(bitDepthLeaf.Data is byte))
				{
					bitDepth = (byte)bitDepthLeaf.Data;

					if (bitDepth == 0 || bitDepth > 2)
					{
						ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngCgbiMetadata(CgBI_BitDepth): Value is out of range.");
					}
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngCgbiMetadata(CgBI_BitDepth): (bitDepthLeaf.NativeType == ImGearPNGNativeDataTypes.BYTE) && (bitDepthLeaf.Data != null) && (bitDepthLeaf.Data is byte) failed.");
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngCgbiMetadata(CgBI_BitDepth): Missing Tag.");
			}

			return bitDepth;
		}

		/// <summary>
		/// Numbers are written as text using the invariant culture, so the decimal
		/// separator does not follow the thread culture.
		/// </summary>
		private static byte[] ConvertToGenericBuffer(ImGearMetadataTree tempCgBITree, ImGearPNGTagIDs requestedTag, string tagname)
		{
			// The string-table default is returned whenever the leaf is missing or not a DOUBLE
			// holding a double. The number becomes variable-length text: 2.5 gives the bytes of
			// "2.5", with no terminator added here.
			byte[] buffer = EncodeUtils.GetBytes(StringTable.Get(21142));
			ImGearMetadataLeaf offsetLeaf = tempCgBITree.Children.FindFirstTag(requestedTag) as ImGearMetadataLeaf;

			if (offsetLeaf != null)
			{
				if ((offsetLeaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)offsetLeaf.NativeType == ImGearNativeDataTypes.DOUBLE) &&
					(offsetLeaf.Data != null) && (offsetLeaf.Data is double))
				{
					buffer = EncodeUtils.GetBytes(((double)offsetLeaf.Data).ToString(CultureInfo.InvariantCulture));
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + ": (offsetLeaf.NativeType == ImGearPNGNativeDataTypes.DOUBLE) failed.");
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + ": Missing Tag.");
			}

			return buffer;
		}

		/// <summary>
		/// Layout: one bit-depth byte, the X offset as text, a zero byte, then the Y offset as
		/// text. The zero byte is the only boundary between the two variable-length numbers. For
		/// example, depth 1, X 2.5 and Y 10 give 1, "2.5", 0, "10", which is 7 bytes.
		/// </summary>
		private static void AddPngCgbiMetadata(ImGearImageInfoStructure filter, ImGearMetadataHead head)
		{
			if (head != null && head.Child != null)
			{
				if (head.Child.Format == ImGearMetadataFormats.TagTree && head.Child is ImGearMetadataTree)
				{
					ImGearMetadataTree tempCgBITree = ((ImGearMetadataTree)head.Child).Children.FindFirstTag(ImGearPNGTagIDs.CgBI0) as ImGearMetadataTree;
					
					if (tempCgBITree != null)
					{
						List<byte> buffer = new List<byte>();
						// The bit depth goes first because it is the only fixed-width field in
						// this layout.
						buffer.Add(GetCgBIOrBaseBitDepth(tempCgBITree));
						
						// CgBI_Offset_X
						buffer.AddRange(
							ConvertToGenericBuffer(tempCgBITree, ImGearPNGTagIDs.CgBI_Offset_X, "AddPngCgbiMetadata:CgBI_Offset_X"));

						// CgBI_Zero_Byte
						buffer.Add(0);

						// CgBI_Offset_Y
						buffer.AddRange(
							ConvertToGenericBuffer(tempCgBITree, ImGearPNGTagIDs.CgBI_Offset_Y, "AddPngCgbiMetadata:CgBI_Offset_Y"));
						
						byte[] bytes = EncodeUtils.GetBytes(StringTable.Get(6855));
						int result = AddIFDTag(filter, bytes, buffer.ToArray(), buffer.Count);
					}
				}
			}
		}

		/// <summary>
		/// When isCLSpColorProfile is true, the value is read from the GIF ApplicationIdentifier
		/// tag instead of cLSp_ICCProfile. A valid string is forced to exactly 8 characters: "ABC"
		/// becomes "ABC" plus five spaces, and a 10-character string keeps its first 8 characters
		/// and raises a warning.
		/// </summary>
		private static byte[] GetBICCProfile(ImGearMetadataTree tempColorSpace, bool isCLSpColorProfile)
		{
			byte[] profileValue = EncodeUtils.GetBytes(StringTable.Get(21523));
			ImGearMetadataLeaf iccProfile = tempColorSpace.Children.FindFirstTag(isCLSpColorProfile ? (Enum)ImGearGIFTagIDs.ApplicationIdentifier : ImGearPNGTagIDs.cLSp_ICCProfile) as ImGearMetadataLeaf;

			if (iccProfile != null)
			{
				if (
					(iccProfile.NativeType is ImGearNativeDataTypes) && 
					((ImGearNativeDataTypes)iccProfile.NativeType == ImGearNativeDataTypes.AscSingleByte) && 
					(iccProfile.Data != null) &&
					(iccProfile.Data is string))
				{
					string tempString = (string)iccProfile.Data;

					// Identifier must be 8 characters
					if (tempString.Length < 8)
					{
						// PadRight with no pad character pads with spaces.
						tempString = tempString.PadRight(8);
					}
					else if (tempString.Length > 8)
					{
						tempString = tempString.Substring(0, 8);
						ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngColorSpaceMetadata:cLSp_ICCProfile: Too Large");
					}

					profileValue = EncodeUtils.GetBytes(tempString);
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngColorSpaceMetadata:cLSp_ICCProfile: Missing/Bad Data");
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngColorSpaceMetadata:cLSp_ICCProfile: Missing Tag");
			}

			return profileValue;
		}

		/// <summary>
		/// Aims for a 3-byte result. A 2-byte array [7, 8] becomes [7, 8, 0]; a 5-byte array keeps
		/// its first 3 bytes with a warning; a missing or mistyped leaf yields [0, 0, 0]. The tag
		/// comes from GIF AuthenticationCode or cLSp_BgColor, chosen by the flag.
		/// </summary>
		private static byte[] GetBBgColor(ImGearMetadataTree tempColorSpace, bool isCLSpColorProfile)
		{
			byte[] bgColorValue = new byte[3];
			ImGearMetadataLeaf bgColor = tempColorSpace.Children.FindFirstTag(isCLSpColorProfile ? (Enum)ImGearGIFTagIDs.AuthenticationCode : ImGearPNGTagIDs.cLSp_BgColor) as ImGearMetadataLeaf;

			if (bgColor != null)
			{
				if (
					(bgColor.NativeType is ImGearNativeDataTypes) && 
					((ImGearNativeDataTypes)bgColor.NativeType == ImGearNativeDataTypes.BYTE) &&
					(bgColor.Data != null) && 
					(bgColor.Data is byte[]))
				{
					byte[] data = (byte[])bgColor.Data;

					// Array.Copy copies only data.Length bytes here, so the unfilled tail of
					// bgColorValue stays zero.
					if (data.Length < 3)
					{
						ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngColorSpaceMetadata:cLSp_BgColor: Array data too small");
						Array.Copy(data, bgColorValue, data.Length);
					}
					else if (data.Length > 3)
					{
						ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngColorSpaceMetadata:cLSp_BgColor: Array data too large");
						Array.Copy(data, bgColorValue, bgColorValue.Length); 
					}
					else
					{
						bgColorValue = data;
					}
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngColorSpaceMetadata:cLSp_BgColor: Missing/Bad Data");
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngColorSpaceMetadata:cLSp_BgColor: Missing Tag");
			}

			return bgColorValue;
		}

		/// <summary>
		/// Variable-length result, empty by default. It first looks for a leaf whose native type
		/// equals UM and which holds a byte[]. Only when no such leaf exists does it try a subtree
		/// and join its sub-blocks. A present but mistyped leaf warns and returns empty without
		/// trying the subtree.
		/// </summary>
		private static byte[] GetBBitsPerPixel(ImGearMetadataTree tempColorSpace, bool isCLSpColorProfile)
		{
			byte[] bitsPerPixelValue = new byte[0];
			ImGearMetadataLeaf bitsPerPixel = tempColorSpace.Children.FindFirstTag(isCLSpColorProfile ? (Enum)ImGearGIFTagIDs.ApplicationData : ImGearPNGTagIDs.cLSp_BitsPerPixel) as ImGearMetadataLeaf;

			if (bitsPerPixel != null)
			{
				if ((bitsPerPixel.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)bitsPerPixel.NativeType == (ImGearNativeDataTypes)UM) && 
					(bitsPerPixel.Data != null) && (bitsPerPixel.Data is byte[]))
				{
					bitsPerPixelValue = (byte[])bitsPerPixel.Data;
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngColorSpaceMetadata:cLSp_BitsPerPixel: Missing/Bad Data");
				}
			}
			else
			{
				ImGearMetadataTree bitsPerPixelTree = tempColorSpace.Children.FindFirstTag(isCLSpColorProfile ? (Enum)ImGearGIFTagIDs.ApplicationDataSubBlocks : ImGearPNGTagIDs.cLSp_BitsPerPixelTree) as ImGearMetadataTree;

				if (bitsPerPixelTree != null)
				{
					// GetSubBlockBytes supplies the joined sub-block bytes of the subtree, for
					// example a GIF ApplicationDataSubBlocks tree.
					bitsPerPixelValue = MetadataTreeUtils.GetSubBlockBytes(bitsPerPixelTree);
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "AddPngColorSpaceMetadata:cLSp_BitsPerPixel: Missing Tag");
				}
			}

			return bitsPerPixelValue;
		}

		/// <summary>
		/// Concatenates profile, background colour and bits-per-pixel bytes and stores them under
		/// string entry 6864. With a valid profile "ABC", colour [1, 2, 3] and data [9], the buffer
		/// is 8 + 3 + 1 = 12 bytes.
		/// </summary>
		private static void AddPngColorSpaceMetadata(ImGearImageInfoStructure filter, ImGearMetadataTree tempColorSpace, bool isCLSpColorProfile)
		{
			List<byte> buffer = new List<byte>();

			buffer.AddRange(
				GetBICCProfile(tempColorSpace, isCLSpColorProfile));

			buffer.AddRange(
				GetBBgColor(tempColorSpace, isCLSpColorProfile));

			buffer.AddRange(
				GetBBitsPerPixel(tempColorSpace, isCLSpColorProfile));

			byte[] bytes = EncodeUtils.GetBytes(StringTable.Get(6864));
			AddIFDTag(filter, bytes, buffer.ToArray(), buffer.Count);
		}

		/// <summary>
		/// Walks only the direct children of the root tree and stores one tag per matching subtree,
		/// so several matches give several AddIFDTag calls. For GIF, a direct ApplicationExtension
		/// is handled, and so is each ApplicationExtension inside an ApplicationExtensions
		/// container. When skipRecognized is set, extensions for which FindRecognizedExtension
		/// returns non-null are left out.
		/// </summary>
		private static void AddPngColorSpaceMetadata(ImGearImageInfoStructure filter, ImGearMetadataHead head, bool skipRecognized)
		{
			if (head != null && head.Child != null)
			{
				if (head.Child is ImGearMetadataTree)
				{
					bool isGif = head.Child.Format == ImGearMetadataFormats.GIF;
					bool isPng = head.Child.Format == ImGearMetadataFormats.TagTree;

					// `|` on two bools gives the same result as `||`; both flags are already
					// computed.
					if (isGif | isPng)
					{
						foreach (ImGearMetadataNode node in ((ImGearMetadataTree)head.Child).Children)
						{
							if (node is ImGearMetadataTree)
							{
								if (isGif)
								{
									ImGearMetadataTree extensionTree = (ImGearMetadataTree)node;

									if (node.Tag == (long)(ImGearGIFTagIDs.ApplicationExtension))
									{
										if (!skipRecognized || MetadataTreeUtils.FindRecognizedExtension(extensionTree) == null)
										{
											// Passing isGif as isCLSpColorProfile makes the
											// getters look up the GIF tag IDs in this extension
											// tree.
											AddPngColorSpaceMetadata(filter, extensionTree, isGif);
										}
									}
									else if (node.Tag == (long)(ImGearGIFTagIDs.ApplicationExtensions))
									{
										foreach (ImGearMetadataNode childNode in extensionTree.Children)
										{
											if (childNode is ImGearMetadataTree && childNode.Tag == (long)(ImGearGIFTagIDs.ApplicationExtension))
											{
												ImGearMetadataTree childTree = (ImGearMetadataTree)childNode;

												if (skipRecognized && MetadataTreeUtils.FindRecognizedExtension(childTree) != null)
												{
													continue;
												}

												AddPngColorSpaceMetadata(filter, childTree, isGif);
											}
										}
									}
								}
								else if (node.Tag == (long)(ImGearPNGTagIDs.cLSp_ColorSpace0))
								{
									// In the PNG branch isGif is false, so the getters read the
									// cLSp_* tag IDs.
									AddPngColorSpaceMetadata(filter, (ImGearMetadataTree)node, isGif);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 when the disposition leaf is missing or is not a BYTE holding a byte.
		/// </summary>
		private static byte GetDispositionMethod(ImGearMetadataTree tempCanvasTree, bool isAnim)
		{
			byte value = 0;
			ImGearMetadataLeaf tempDispositionMethod = tempCanvasTree.Children.FindFirstTag(isAnim ? (Enum)ImGearGIFTagIDs.DispositionMethod : ImGearPNGTagIDs.cnvs_DispositionMethod) as ImGearMetadataLeaf;

			if (tempDispositionMethod != null)
			{
				if ((tempDispositionMethod.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)tempDispositionMethod.NativeType == ImGearNativeDataTypes.BYTE) &&
					(tempDispositionMethod.Data != null) && (tempDispositionMethod.Data is byte))
				{
					value = (byte)tempDispositionMethod.Data;
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "GetDispositionMethod:cnvs_DispositionMethod: Bad Data");
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, "GetDispositionMethod:cnvs_DispositionMethod: Missing Tag");
			}

			return value;
		}

		/// <summary>
		/// Maps a Boolean leaf to 1 for true and 0 for false; a missing or mistyped leaf also gives
		/// 0, together with a warning.
		/// </summary>
		private static byte GetUserInputFlag(ImGearMetadataTree tempCanvasTree, bool isAnim)
		{
			byte value = 0;
			ImGearMetadataLeaf tempUserInput = tempCanvasTree.Children.FindFirstTag(isAnim ? (Enum)ImGearGIFTagIDs.UserInputFlag : ImGearPNGTagIDs.cnvs_UserInput) as ImGearMetadataLeaf;

			if (tempUserInput != null)
			{
				if ((tempUserInput.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)tempUserInput.NativeType == ImGearNativeDataTypes.Boolean) &&
					(tempUserInput.Data != null) && (tempUserInput.Data is bool))
				{
					value = (bool)tempUserInput.Data ? (byte)1 : (byte)0;
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, StringTable.Get(23676));
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, StringTable.Get(23858));
			}

			return value;
		}

		/// <summary>
		/// Returns 2 bytes, zero unless a UInt16 leaf holds a ushort. The cast to short keeps the
		/// same 16-bit pattern before packing: 65535 becomes -1.
		/// </summary>
		private static byte[] GetBDelayTime(ImGearMetadataTree tempCanvasTree, bool isAnim)
		{
			byte[] buffer = new byte[2];
			ImGearMetadataLeaf tempDelay = tempCanvasTree.Children.FindFirstTag(isAnim ? (Enum)ImGearGIFTagIDs.DelayTime : ImGearPNGTagIDs.cnvs_DelayTime) as ImGearMetadataLeaf;

			if (tempDelay != null)
			{
				if ((tempDelay.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)tempDelay.NativeType == ImGearNativeDataTypes.UInt16) &&
					(tempDelay.Data != null) && (tempDelay.Data is ushort))
				{
					PackUtils.Pack((short)(ushort)tempDelay.Data, buffer, 0, PackOptions.False);
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, StringTable.Get(24038));
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, StringTable.Get(24210));
			}

			return buffer;
		}

		/// <summary>
		/// Returns 4 bytes, zero unless an Int32 leaf holds an int. It packs with PackOptions.True,
		/// whereas GetBDelayTime and the Int32/UInt32 getters below use PackOptions.False.
		/// </summary>
		private static byte[] GetBCanvasDataUnique(ImGearMetadataTree tempCanvasTree, ImGearPNGTagIDs PNGID, string tagname)
		{
			byte[] buffer = new byte[4];
			ImGearMetadataLeaf tempFrame = tempCanvasTree.Children.FindFirstTag(PNGID) as ImGearMetadataLeaf;

			if (tempFrame != null)
			{
				if ((tempFrame.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)tempFrame.NativeType == ImGearNativeDataTypes.Int32) &&
					(tempFrame.Data != null) && (tempFrame.Data is int))
				{
					PackUtils.Pack((int)tempFrame.Data, buffer, 0, PackOptions.True);
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + ": Bad Data");
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + ": Missing Tag");
			}

			return buffer;
		}

		/// <summary>
		/// Writes a 4-byte value under string entry 6873: disposition byte, user-input byte and 2
		/// delay bytes. For GIF, the first two fields come from the GraphicControlPackedFields
		/// subtree and the delay from the GraphicControlExtension tree itself. For PNG, all three
		/// come from the cnvs0 subtree.
		/// </summary>
		private static void GetBCanvasData(ImGearImageInfoStructure filter, ImGearMetadataHead head)
		{
			if (head != null && head.Child != null)
			{
				if (head.Child is ImGearMetadataTree)
				{
					bool isAnim = head.Child.Format == ImGearMetadataFormats.GIF;
					bool isPng = head.Child.Format == ImGearMetadataFormats.TagTree;

					if (isAnim | isPng)
					{
						ImGearMetadataTree cnvs = ((ImGearMetadataTree)head.Child).Children.FindFirstTag(isAnim ? (Enum)ImGearGIFTagIDs.GraphicControlExtension : ImGearPNGTagIDs.cnvs0) as ImGearMetadataTree;

						if (cnvs != null)
						{
							byte[] bytes = EncodeUtils.GetBytes(StringTable.Get(6873));

							if (isAnim)
							{
								ImGearMetadataTree parsedNode = cnvs.Children.FindFirstTag(ImGearGIFTagIDs.GraphicControlPackedFields) as ImGearMetadataTree;

								if (parsedNode != null)
								{
									List<byte> animBuffer = new List<byte>();
									animBuffer.Add(GetDispositionMethod(parsedNode, isAnim));
									animBuffer.Add(GetUserInputFlag(parsedNode, isAnim));
									animBuffer.AddRange(GetBDelayTime(cnvs, isAnim));
									AddIFDTag(filter, bytes, animBuffer.ToArray(), animBuffer.Count);
									// Returning here keeps the PNG path below from also running
									// for a GIF tree.
									return;
								}

								// A GIF tree without packed fields writes no tag at all, only this
								// warning.
								ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, StringTable.Get(24380));
								return;
							}

							List<byte> buffer = new List<byte>();
							buffer.Add(GetDispositionMethod(cnvs, isAnim));
							buffer.Add(GetUserInputFlag(cnvs, isAnim));
							buffer.AddRange(GetBDelayTime(cnvs, isAnim));
							int len = AddIFDTag(filter, bytes, buffer.ToArray(), buffer.Count);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 when the unit leaf is missing or is not a BYTE holding a byte.
		/// </summary>
		private static byte GetOffsetUnit(ImGearMetadataTree tempOffsetTree)
		{
			byte value = 0;
			ImGearMetadataLeaf tempUnit = tempOffsetTree.Children.FindFirstTag(ImGearPNGTagIDs.oFFs_UnitSpecifier) as ImGearMetadataLeaf;

			if (tempUnit != null)
			{
				if ((tempUnit.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)tempUnit.NativeType == ImGearNativeDataTypes.BYTE) &&
					(tempUnit.Data != null) && (tempUnit.Data is byte))
				{
					value = (byte)tempUnit.Data;
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, StringTable.Get(24890));
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, StringTable.Get(25086));
			}

			return value;
		}

		/// <summary>
		/// Layout: 4 bytes of X position, 4 bytes of Y position, then 1 unit byte, so 9 bytes in
		/// total under string entry 6882. A missing coordinate still takes its 4 zero bytes, which
		/// keeps the unit byte at offset 8.
		/// </summary>
		private static void AddPngOffsetMetadata(ImGearImageInfoStructure filter, ImGearMetadataHead head)
		{
			if (head != null && head.Child != null)
			{
				if (head.Child.Format == ImGearMetadataFormats.TagTree && head.Child is ImGearMetadataTree)
				{
					ImGearMetadataTree tempOffsetTree = ((ImGearMetadataTree)head.Child).Children.FindFirstTag(ImGearPNGTagIDs.oFFs0) as ImGearMetadataTree;

					if (tempOffsetTree != null)
					{
						List<byte> buffer = new List<byte>();
						buffer.AddRange(GetBCanvasDataUnique(tempOffsetTree, ImGearPNGTagIDs.oFFs_X_Position, StringTable.Get(25256)));
						buffer.AddRange(GetBCanvasDataUnique(tempOffsetTree, ImGearPNGTagIDs.oFFs_Y_Position, StringTable.Get(25277)));
						buffer.Add(GetOffsetUnit(tempOffsetTree));

						byte[] bytes = EncodeUtils.GetBytes(StringTable.Get(6882));
						AddIFDTag(filter, bytes, buffer.ToArray(), buffer.Count);
					}
				}
			}
		}

		/// <summary>
		/// The fRAc leaf's byte array is passed through unchanged at its own length. Unlike the
		/// other handlers, a missing or mistyped leaf is skipped with no warning.
		/// </summary>
		private static void AddPngFractalMetadata(ImGearImageInfoStructure filter, ImGearMetadataHead head)
		{
			if (head != null && head.Child != null)
			{
				if (head.Child.Format == ImGearMetadataFormats.TagTree && head.Child is ImGearMetadataTree)
				{
					ImGearMetadataLeaf fractalLeaf = ((ImGearMetadataTree)head.Child).Children.FindFirstTag(ImGearPNGTagIDs.fRAc) as ImGearMetadataLeaf;

					if (fractalLeaf != null && fractalLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)fractalLeaf.NativeType == (ImGearNativeDataTypes)UM)
					{
						if (fractalLeaf.Data != null && fractalLeaf.Data is byte[])
						{
							byte[] data = (byte[])fractalLeaf.Data;
							byte[] bytes = EncodeUtils.GetBytes(StringTable.Get(6891));
							int len = AddIFDTag(filter, bytes, data, data.Length);
						}
					}
				}
			}
		}

		/// <summary>
		/// isUInt16 selects which leaf type is accepted; a ushort is widened to int, so 65535 stays
		/// 65535. A mistyped leaf packs the value 0, while a missing leaf skips packing and returns
		/// the freshly allocated zero buffer.
		/// </summary>
		private static byte[] GetBInt32Data(ImGearMetadataTree tree, Enum tagId, string tagname, bool isUInt16)
		{
			byte[] buffer = new byte[4];
			ImGearMetadataLeaf leaf = tree.Children.FindFirstTag(tagId) as ImGearMetadataLeaf;

			if (leaf != null)
			{
				int value = 0;

				if (isUInt16)
				{
					if ((leaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.UInt16) &&
						(leaf.Data != null) && (leaf.Data is ushort))
					{
						value = (ushort)leaf.Data;
					}
					else
					{
						ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25298));
					}
				}
				else
				{
					if ((leaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.Int32) &&
						(leaf.Data != null) && (leaf.Data is int))
					{
						value = (int)leaf.Data;
					}
					else
					{
						ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25298));
					}
				}

				PackUtils.Pack(value, buffer, 0, PackOptions.False);
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25440));
			}

			return buffer;
		}

		/// <summary>
		/// Mirrors GetBInt32Data for unsigned values: it accepts a UInt16 or UInt32 leaf depending
		/// on isUInt16 and packs into 4 bytes with PackOptions.False.
		/// </summary>
		private static byte[] GetBUInt32Data(ImGearMetadataTree tree, Enum tagId, string tagname, bool isUInt16)
		{
			byte[] buffer = new byte[4];
			ImGearMetadataLeaf leaf = tree.Children.FindFirstTag(tagId) as ImGearMetadataLeaf;

			if (leaf != null)
			{
				uint value = 0u;

				if (isUInt16)
				{
					if ((leaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.UInt16) &&
						(leaf.Data != null) && (leaf.Data is ushort))
					{
						value = (ushort)leaf.Data;
					}
					else
					{
						ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25298));
					}
				}
				else if ((leaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.UInt32) &&
					(leaf.Data != null) && (leaf.Data is uint))
				{
					value = (uint)leaf.Data;
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25298));
				}

				PackUtils.Pack(value, buffer, 0, PackOptions.False);
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25440));
			}

			return buffer;
		}

		/// <summary>
		/// Generic byte reader: 0 with a warning when the leaf is missing or mistyped; warning
		/// texts are the caller's tagname plus a string-table suffix.
		/// </summary>
		private static byte GetByteData(ImGearMetadataTree tree, Enum tagId, string tagname)
		{
			byte value = 0;
			ImGearMetadataLeaf leaf = tree.Children.FindFirstTag(tagId) as ImGearMetadataLeaf;

			if (leaf != null)
			{
				if ((leaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.BYTE) &&
					(leaf.Data != null) && (leaf.Data is byte))
				{
					value = (byte)leaf.Data;
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25298));
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25440));
			}

			return value;
		}

		/// <summary>
		/// Same 3-byte rule as GetBBgColor, for any tag. [5] becomes [5, 0, 0], four bytes keep the
		/// first three, and a missing leaf gives [0, 0, 0], each with a warning.
		/// </summary>
		private static byte[] GetBRgbData(ImGearMetadataTree tree, Enum tagId, string tagname)
		{
			byte[] rgbValue = new byte[3];
			ImGearMetadataLeaf leaf = tree.Children.FindFirstTag(tagId) as ImGearMetadataLeaf;

			if (leaf != null)
			{
				if ((leaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.BYTE) &&
					(leaf.Data != null) && (leaf.Data is byte[]))
				{
					byte[] data = (byte[])leaf.Data;

					if (data.Length < 3)
					{
						ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25580));
						Array.Copy(data, rgbValue, data.Length);
					}
					else if (data.Length > 3)
					{
						ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25697));
						Array.Copy(data, rgbValue, rgbValue.Length);
					}
					else
					{
						rgbValue = data;
					}
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25298));
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25440));
			}

			return rgbValue;
		}

		/// <summary>
		/// Returns the encoded bytes of an AscSingleByte string leaf with no length or terminator
		/// added, so a caller placing fields after it must delimit them itself. A missing or
		/// mistyped leaf returns an empty array.
		/// </summary>
		private static byte[] GetBStringData(ImGearMetadataTree tree, Enum tagId, string tagname)
		{
			byte[] stringValue = new byte[0];
			ImGearMetadataLeaf leaf = tree.Children.FindFirstTag(tagId) as ImGearMetadataLeaf;

			if (leaf != null)
			{
				if ((leaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.AscSingleByte) &&
					(leaf.Data != null) && (leaf.Data is string))
				{
					stringValue = EncodeUtils.GetBytes((string)leaf.Data);
				}
				else
				{
					ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25298));
				}
			}
			else
			{
				ImGearWarning.AddWarning(ImGearErrorCodes.InternalError, tagname + StringTable.Get(25440));
			}

			return stringValue;
		}
	}
}
