/*
 * Writes DICOM files and reads back the frame and page information the coder needs. A fresh save
 * writes the preamble and file meta group, merges image tags from the page into a cloned metadata
 * tree, sorts it, and serializes it through SaveTree, which recurses into nested trees and closes
 * each one with a delimiter. Appending to an existing file with a compatible transfer syntax skips
 * the metadata: it patches the frame count and pixel data length in place and writes one more
 * frame. The tag helpers edit trees by removing any matching top-level leaf before adding a new
 * one, taking value representations from the DICOM dictionary.
 */
using System;

using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.DICOM {
	internal partial class ImGearDICOMCoder : CoderBase {

		#region Internal saving support
		// used for MultiFrame mode saving
		private void PrepareDICOMPage(ImGearRasterPage aPage, BaseFormat aFile) {
			//page description
			ImGearMetadataNode lPageNode = aPage.Metadata.Child;
		}
		#endregion

		#region Save frame implementation
		/// <summary>
		/// Overload for trees, forwarding to the node version so callers holding a tree reach the
		/// tree branch below.
		/// </summary>
		private ImGearDICOMValueRepresentations GetVR(
			ImGearMetadataTree aMetadataTree) {
			return GetVR((ImGearMetadataNode)aMetadataTree);
		}

		/// <summary>
		/// Picks the VR written in a tree or leaf header. A tree tagged 0xFFFEE000 (a DICOM
		/// sequence item) gets Unknown, and any other tree is a sequence. A leaf takes its VR from
		/// the dictionary; if the dictionary has no record, it falls back to the leaf's own
		/// NativeType, and otherwise stays Unknown.
		/// </summary>
		private ImGearDICOMValueRepresentations GetVR(
			ImGearMetadataNode aMetadataNode) {
			ImGearDICOMValueRepresentations lVR =
				ImGearDICOMValueRepresentations.Unknown;
			if (aMetadataNode is ImGearMetadataTree) {
				if (aMetadataNode.Tag == unchecked((int)0xFFFEE000)) {
					lVR = ImGearDICOMValueRepresentations.Unknown;
				}
				else {
					lVR = ImGearDICOMValueRepresentations.SequenceOfItems;
				}
			}
			else {
				IImGearMetadataDictRecord lDictRecord =
					ImGearMetadataDictionary.LookUp(
					ImGearMetadataFormats.DICOM, aMetadataNode.Tag);
				// A record whose Tag is 0 marks a tag the dictionary does not know.
				if (lDictRecord.Tag != 0) {
					lVR = ((ImGearDICOMMetadataDictRecord)lDictRecord)
						.ValueRepresentation;
				}
				else {
					// Any non-tree node reaching this branch is treated as a leaf.
					ImGearMetadataLeaf lLeaf = (ImGearMetadataLeaf)aMetadataNode;
					if (lLeaf.NativeType is ImGearDICOMValueRepresentations) {
						lVR = (ImGearDICOMValueRepresentations)lLeaf.NativeType;
					}
				}
			}
			return lVR;
		}

		/// <summary>
		/// Writes the opening header of a nested tree with a zero length, so its contents are
		/// closed later by an explicit delimiter rather than by a stated size.
		/// </summary>
		private void WriteElementTagVR(StreamSave aWriter,
			ImGearMetadataTree aTree, bool aExplicitVR) {
			aWriter.WriteElementTagVR(aTree.Tag, GetVR(aTree), 0, aExplicitVR);
		}

		/// <summary>
		/// Writes the closing delimiter for a tree already emitted by WriteElementTagVR and
		/// SaveTree. An item gets an item delimitation, a sequence gets a sequence delimitation,
		/// and a tree whose VR is neither gets nothing.
		/// </summary>
		private void WriteElementTagVRLengthTree(
			StreamSave aWriter, ImGearMetadataTree aTree, bool aExplicitVR) {
			ImGearMetadataDictionary.LookUp(
				ImGearMetadataFormats.DICOM, aTree.Tag);
			ImGearDICOMValueRepresentations lVR = GetVR(aTree);
			// Items are checked first because GetVR reports them as Unknown, so they would
			// otherwise fall through without a delimiter.
			if (aTree.Tag == unchecked((int)0xFFFEE000)) {
				//item delimitation item
				aWriter.WriteElementTagVR(
					unchecked((int)0xFFFEE00D), lVR, 0, aExplicitVR);
				return;
			}
			if (lVR == ImGearDICOMValueRepresentations.SequenceOfItems) {
				//sequence delimitation item
				aWriter.WriteElementTagVR(unchecked((int)0xFFFEE0DD),
					ImGearDICOMValueRepresentations.Unknown, 0, aExplicitVR);
			}
		}

		/// <summary>
		/// Serializes a tree's children in their current order. Leaves are written directly, and
		/// subtrees are written as header, recursive contents and delimiter. Trees of another
		/// metadata format write nothing, but the flush at the end still runs.
		/// </summary>
		private void SaveTree(StreamSave aWriter, ImGearMetadataTree aTree,
			bool aExplicitVR) {
			// lOldTag holds the previous leaf's tag. Only adjacent duplicates are caught, which is
			// why SavePage sorts the children before calling this.
			int lOldTag = 0;
			// lFirst makes sure the first leaf is written even when its tag equals the initial
			// lOldTag of 0.
			bool lFirst = true;
			if (aTree != null &&
				aTree.Format == ImGearMetadataFormats.DICOM) {
				foreach (ImGearMetadataNode lSubnode in aTree.Children) {
					if (lSubnode is ImGearMetadataLeaf) {
						ImGearMetadataLeaf lLeaf = (ImGearMetadataLeaf)lSubnode;
						if (lLeaf.Tag != lOldTag
							|| lFirst) {   //skip items with the same tags
							if (lFirst) {
								lFirst = false;
							}
							aWriter.WriteTag(lLeaf, aExplicitVR);
						}
						else {
							// A repeated tag is reported as a warning and the second leaf is
							// dropped. For example, leaves tagged A, A, B write A once and then B.
							ImGearWarning.RaiseEvent(
								ImGearErrorCodes.INVALID_FORMAT,
								"Metadata contains two ot more elements " +
								"with the same tags");
							// The debug text prints the repeated tag in hexadecimal.
							if (EO) {
								DebugMessage("Two ot more elements with the "
									+ "same tag " +
									Convert.ToString(lOldTag, 16));
							}
						}
						// lOldTag is updated for skipped leaves too, so a run of three equal tags
						// warns twice.
						lOldTag = lLeaf.Tag;
					}
					else {
						if (lSubnode is ImGearMetadataTree) {
							// DataSetLevel tracks nesting depth while a subtree is written and is
							// restored afterwards, so it stays balanced across the recursion.
							aWriter.DataSetLevel++;
							WriteElementTagVR(aWriter,
								(ImGearMetadataTree)lSubnode, aExplicitVR);
							SaveTree(aWriter, (ImGearMetadataTree)lSubnode,
								aExplicitVR);
								//recursive call
							WriteElementTagVRLengthTree(aWriter,
								(ImGearMetadataTree)lSubnode, aExplicitVR);
							aWriter.DataSetLevel--;
						}
					}
				}
			}
			// Every recursive call flushes in this mode, so nested trees flush before their parent
			// finishes.
			if (aWriter.Options.CompleteLoad) {
				aWriter.FlushMetadata();
			}
		}

		/// <summary>
		/// Returns the first leaf with the given tag, searching children in order. With
		/// aTopLevelOnly set, subtrees are skipped. Otherwise each subtree is searched depth first,
		/// and the first hit at any depth wins. It returns null when the tree is null, of another
		/// format, or has no match.
		/// </summary>
		private static ImGearMetadataLeaf GetTreeRecord(
			ImGearMetadataTree aTree, ImGearDICOMTagsIDs aTag,
			bool aTopLevelOnly) {
			ImGearMetadataLeaf lDICOMLeaf = null;
			if (aTree != null &&
				aTree.Format == ImGearMetadataFormats.DICOM) {
				foreach (object lItem in aTree.Children) {
					ImGearMetadataNode lSubnode = (ImGearMetadataNode)lItem;
					if (lSubnode is ImGearMetadataLeaf) {
						ImGearMetadataLeaf lLeaf = (ImGearMetadataLeaf)lSubnode;
						if (lLeaf.Tag != (int)aTag) {
							continue;
						}
						lDICOMLeaf = lLeaf;
						break;
					}
					// Non-leaf children are searched only in deep mode. The cast treats every
					// non-leaf child as a tree.
					if (!aTopLevelOnly) {
						lDICOMLeaf = GetTreeRecord(
							(ImGearMetadataTree)lSubnode, aTag, false);
						if (lDICOMLeaf != null) {
							break;   //leave external foreach loop
						}
					}
				}
			}
			return lDICOMLeaf;
		}

		/// <summary>
		/// Writes one meta group tag. An existing top-level leaf is written unchanged. If the tag
		/// is absent, aDefValue is stored into aTree first and then written, so the tree is changed
		/// as a side effect.
		/// </summary>
		private void SaveTag(ImGearMetadataTree aTree, ImGearDICOMTagsIDs aTag,
			StreamSave aWriter, bool aExplicitVR, object aDefValue) {
			ImGearMetadataLeaf lLeaf = GetTreeRecord(aTree, aTag, true);
			if (lLeaf != null) {
				// TransferSyntaxUID is never taken from the stored tree. It is always replaced by
				// aDefValue, so the header matches the syntax chosen in the options.
				if (aTag != ImGearDICOMTagsIDs.TransferSyntaxUID) {
					aWriter.WriteTag(lLeaf, aExplicitVR);
					return;
				}
			}
			SetDefValue(aTree, aTag, aDefValue);
			SaveDefValue(aTree, aTag, aWriter, aExplicitVR);
		}

		/// <summary>
		/// Writes the top-level leaf for aTag if there is one, and writes nothing otherwise.
		/// </summary>
		private void SaveDefValue(ImGearMetadataTree aTree,
			ImGearDICOMTagsIDs aTag, StreamSave aWriter, bool aExplicitVR) {
			ImGearMetadataLeaf lLeaf = GetTreeRecord(aTree, aTag, true);
			if (lLeaf != null) {
				aWriter.WriteTag(lLeaf, aExplicitVR);
			}
		}

		/// <summary>
		/// Writes the file meta group with explicit VR, in a fixed order. Missing tags are filled
		/// with defaults: version bytes 0x00 0x01, null-filled strings for the UIDs and names, and
		/// the mapped transfer syntax. PrivateInformation is written only if present.
		/// </summary>
		private void SaveDicomFileMetaInformation(BaseFormat aDicomStream,
			ImGearMetadataTree aTree, DICOMOptions.CoderOptions aOptions) {
			// CompleteLoad is captured on entry and restored after the flush, so the caller sees
			// the value it passed in.
			bool LoadComplete = aOptions.CompleteLoad;
			StreamSave lDICOMStream = new StreamSave(aDicomStream, aOptions);
			// The meta group is the child keyed 6. If there is none, an empty tree is used, and
			// every SaveTag call then falls back to its default.
			ImGearMetadataNode lMetaNode = aTree.Children.LookUp(6);
			ImGearMetadataTree lMetaTree;
			if (lMetaNode is ImGearMetadataTree) {
				lMetaTree = (ImGearMetadataTree)lMetaNode;
			}
			else {
				lMetaTree = new ImGearMetadataTree(
					ImGearMetadataFormats.DICOM, 6);
			}
			byte[] lFileMetaInverstion = { 0x00, 0x01 };
			//Version
			SaveTag(lMetaTree, ImGearDICOMTagsIDs.FileMetaInformationVersion,
				lDICOMStream, true, lFileMetaInverstion);
			//Here we are setting either number that must be unique for the type
			//or number that must be unique for such a file in the system
			//For example, this tag matters if files are transported over the network
			string lEmptyStringTag = new string('\0', 64);
			SaveTag(lMetaTree, ImGearDICOMTagsIDs.MediaStorageSOPClassUID, lDICOMStream, true, lEmptyStringTag);
			SaveTag(lMetaTree, ImGearDICOMTagsIDs.MediaStorageSOPInstanceUID, lDICOMStream, true, lEmptyStringTag);
			SaveTag(lMetaTree, ImGearDICOMTagsIDs.TransferSyntaxUID, lDICOMStream, true,
				TransferSyntaxUIDMapper.Map(aOptions.TransferSyntax));
			SaveTag(lMetaTree, ImGearDICOMTagsIDs.ImplementationClassUID, lDICOMStream, true, lEmptyStringTag);
			// The 16-character null string serves as the default for both
			// ImplementationVersionName and SourceApplicationEntityTitle.
			string lImpVerName = new string('\0', 16);
			SaveTag(lMetaTree, ImGearDICOMTagsIDs.ImplementationVersionName, lDICOMStream, true, lImpVerName);
			SaveTag(lMetaTree, ImGearDICOMTagsIDs.SourceApplicationEntityTitle, lDICOMStream, true, lImpVerName);
			SaveDefValue(lMetaTree, ImGearDICOMTagsIDs.PrivateInformation, lDICOMStream, true);
			// The meta group is flushed before the dataset writer starts on the same stream.
			lDICOMStream.FlushMetadata();
			aOptions.CompleteLoad = LoadComplete;
		}

		#region Save routine
		/// <summary>
		/// Writes the preamble of VN bytes followed by the "DICM" marker. A stored Preamble leaf is
		/// copied over the zeroed buffer up to the shorter length. For example, a stored value of
		/// 10 bytes fills the first 10 bytes and leaves the rest zero, while a longer value is cut
		/// to VN.
		/// </summary>
		private void SaveFilePreamble(
			BaseFormat aDICOMStream, ImGearMetadataTree aFileMetadata) {
			byte[] lPreamble = new byte[VN];
			ImGearArray.Set(lPreamble, (byte)0);
			ImGearMetadataLeaf lMetadataPreambleLeaf =
				GetTreeRecord(aFileMetadata, ImGearDICOMTagsIDs.Preamble, true);
			if (lMetadataPreambleLeaf != null) {
				byte[] lMetadataPreamble =
					(byte[])lMetadataPreambleLeaf.Data;
				for (int i = 0;
					i < lPreamble.Length && i < lMetadataPreamble.Length; i++) {
					lPreamble[i] = lMetadataPreamble[i];
				}
			}
			aDICOMStream.WriteBytes(lPreamble);
			aDICOMStream.WriteBytes(ImGearBitConverter.GetBytes("DICM"));
		}

		/// <summary>
		/// Writes the file header: preamble, marker and meta group. The stream syntax is reset to
		/// Unknown first; SavePage sets it to the transfer syntax's stream syntax after this
		/// returns.
		/// </summary>
		private void SaveDatasetInformation(BaseFormat aDicomStream,
			ImGearMetadataTree aTree, DICOMOptions.CoderOptions aOptions) {
			aDicomStream.MetaSyntax = StreamSyntaxes.Unknown;
			SaveFilePreamble(aDicomStream, aTree);
			SaveDicomFileMetaInformation(aDicomStream, aTree, aOptions);
		}

		/// <summary>
		/// Removes only a top-level leaf with aTag, and only the first one found. A leaf without a
		/// parent is left in place.
		/// </summary>
		internal static void RemoveTag(ImGearMetadataTree aTree,
			ImGearDICOMTagsIDs aTag) {
			ImGearMetadataLeaf lLeaf = GetTreeRecord(aTree, aTag, true);
			if (lLeaf != null) {
				if (lLeaf.Parent != null) {
					aTree.Children.Remove((ImGearMetadataNode)lLeaf);
				}
			}
		}

		/// <summary>
		/// Replaces a tag: the old top-level leaf is removed and a new leaf is appended at the end
		/// of the children.
		/// </summary>
		internal static void SetTag(ImGearMetadataTree aTree,
			ImGearDICOMTagsIDs aTag, ImGearDICOMValueRepresentations aVR,
			object aValue) {
			RemoveTag(aTree, aTag);
			aTree.Children.Add(new ImGearMetadataLeaf(
				ImGearMetadataFormats.DICOM, (int)aTag, aValue, aVR, true));
		}

		/// <summary>
		/// Same as SetTag, but the new leaf is inserted through AddOrdered instead of being
		/// appended.
		/// </summary>
		internal static void SetTagOrdered(ImGearMetadataTree aTree,
			ImGearDICOMTagsIDs aTag, ImGearDICOMValueRepresentations aVR,
			object aValue) {
			RemoveTag(aTree, aTag);
			aTree.Children.AddOrdered(new ImGearMetadataLeaf(
				ImGearMetadataFormats.DICOM, (int)aTag, aValue, aVR, true));
		}

		/// <summary>
		/// Replaces a tag using the VR recorded for it in the DICOM dictionary.
		/// </summary>
		internal static void SetDefValue(ImGearMetadataTree aTree,
			ImGearDICOMTagsIDs aTag, object aValue) {
			ImGearDICOMValueRepresentations lVR =
				((ImGearDICOMMetadataDictRecord)ImGearMetadataDictionary.LookUp(
				ImGearMetadataFormats.DICOM, (int)aTag)).ValueRepresentation;
			SetTag(aTree, aTag, lVR, aValue);
		}

		internal static void SetDefValueOrdered(ImGearMetadataTree aTree,
			ImGearDICOMTagsIDs aTag, object aValue) {
			ImGearDICOMValueRepresentations lVR =
				((ImGearDICOMMetadataDictRecord)ImGearMetadataDictionary.LookUp(
				ImGearMetadataFormats.DICOM, (int)aTag)).ValueRepresentation;
			SetTagOrdered(aTree, aTag, lVR, aValue);
		}

		/// <summary>
		/// Rewrites the image description tags in aTree from aDataSet. Conditional tags are added
		/// or removed to match the data set, so stale values copied from the page's metadata do not
		/// survive.
		/// </summary>
		private void SetImageTags(ImGearMetadataTree aTree,
			DataSetInfo aDataSet, bool aSetPixelRange) {
			SetDefValue(aTree, ImGearDICOMTagsIDs.SamplesPerPixel, aDataSet.SamplesPerPixel);
			SetDefValue(aTree, ImGearDICOMTagsIDs.PhotometricInterpretation,
				PhotometricInterpretationMapper.Map(aDataSet.PhotometricInterpretation));
			bool lRemoveSpacing;
			int lFrameSize;
			// PlanarConfiguration applies only to pixels with more than one sample; for
			// single-sample data any old value is deleted.
			if (aDataSet.SamplesPerPixel > 1) {
				SetDefValue(aTree, ImGearDICOMTagsIDs.PlanarConfiguration,
					(ushort)aDataSet.PlanarConfiguration);
			}
			else {
				ImGearMetadataLeaf lLeaf = GetTreeRecord(
					aTree, ImGearDICOMTagsIDs.PlanarConfiguration, true);
				if (lLeaf != null) {
					aTree.Children.Remove((ImGearMetadataNode)lLeaf);
				}
			}
			// NumberOfFrames is written only when the count is positive; a zero count leaves any
			// existing tag untouched.
			if (aDataSet.NumberOfFrames > 0u) {
				SetDefValue(aTree, ImGearDICOMTagsIDs.NumberOfFrames, aDataSet.NumberOfFrames);
			}
			SetDefValue(aTree, ImGearDICOMTagsIDs.Rows, aDataSet.Rows);
			SetDefValue(aTree, ImGearDICOMTagsIDs.Columns, aDataSet.Columns);
			SetDefValue(aTree, ImGearDICOMTagsIDs.BitsAllocated, aDataSet.BitsAllocated);
			SetDefValue(aTree, ImGearDICOMTagsIDs.BitsStored, aDataSet.BitsStored);
			SetDefValue(aTree, ImGearDICOMTagsIDs.HighBit, aDataSet.HighBit);
			SetDefValue(aTree, ImGearDICOMTagsIDs.PixelRepresentation,
				(ushort)aDataSet.PixelRepresentation);
			lRemoveSpacing = false;
			// With no absolute resolution units, spacing becomes an integer aspect ratio,
			// truncated. For example, row 1.5 and column 2.0 give [1, 2]. Both values must be
			// nonzero for this.
			if (aDataSet.ResolutionUnits == ImGearResolutionUnits.NO_ABS) {
				if (aDataSet.RowSpacing != 0d && aDataSet.ColumnSpacing != 0d) {
					int[] lAspectRatio = new int[2];
					lAspectRatio[0] = (int)aDataSet.RowSpacing;
					lAspectRatio[1] = (int)aDataSet.ColumnSpacing;
					SetDefValue(aTree, ImGearDICOMTagsIDs.PixelAspectRatio, lAspectRatio);
				}
				else {
					lRemoveSpacing = true;
				}
			}
			else if (aDataSet.RowSpacing != 0d || aDataSet.ColumnSpacing != 0d) {
				// With absolute units, either nonzero spacing is enough to write PixelSpacing as a
				// row/column pair.
				double[] lSpacing = new double[2];
				lSpacing[0] = aDataSet.RowSpacing;
				lSpacing[1] = aDataSet.ColumnSpacing;
				SetDefValue(aTree, ImGearDICOMTagsIDs.PixelSpacing, lSpacing);
			}
			else {
				lRemoveSpacing = true;
			}
			// When no spacing applies, both spacing tags are removed so neither one contradicts
			// the data set.
			if (lRemoveSpacing) {
				RemoveTag(aTree, ImGearDICOMTagsIDs.PixelAspectRatio);
				RemoveTag(aTree, ImGearDICOMTagsIDs.PixelSpacing);
			}
			lFrameSize = aDataSet.FrameSize;
			// The PixelData leaf carries FrameSize as its value. Its VR is OW when more than 8
			// bits are allocated and OB otherwise; for example, 16-bit samples give OW.
			if (aDataSet.BitsAllocated > 8) {
				SetTag(aTree, ImGearDICOMTagsIDs.PixelData,
					ImGearDICOMValueRepresentations.OtherWordString, lFrameSize);
			}
			else {
				SetTag(aTree, ImGearDICOMTagsIDs.PixelData,
					ImGearDICOMValueRepresentations.OtherByteString, lFrameSize);
			}
			// Palette tags are written only when all three tables exist and none is empty.
			if (aDataSet.RedTable != null && aDataSet.GreenTable != null &&
				aDataSet.BlueTable != null && aDataSet.RedTable.Size != 0 &&
				aDataSet.GreenTable.Size != 0 && aDataSet.BlueTable.Size != 0) {
				// Each descriptor is the triple Size, Index, Agg. For example, a 256-entry table
				// starting at 0 with Agg 16 gives [256, 0, 16].
				ushort[] lDescriptor = new ushort[3];
				lDescriptor[0] = (ushort)aDataSet.RedTable.Size;
				lDescriptor[1] = (ushort)aDataSet.RedTable.Index;
				lDescriptor[2] = (ushort)aDataSet.RedTable.Agg;
				SetDefValue(aTree, ImGearDICOMTagsIDs.RedPaletteColorLookupTableDescriptor, lDescriptor);
				lDescriptor = new ushort[3];
				lDescriptor[0] = (ushort)aDataSet.GreenTable.Size;
				lDescriptor[1] = (ushort)aDataSet.GreenTable.Index;
				lDescriptor[2] = (ushort)aDataSet.GreenTable.Agg;
				SetDefValue(aTree, ImGearDICOMTagsIDs.GreenPaletteColorLookupTableDescriptor, lDescriptor);
				lDescriptor = new ushort[3];
				lDescriptor[0] = (ushort)aDataSet.BlueTable.Size;
				lDescriptor[1] = (ushort)aDataSet.BlueTable.Index;
				lDescriptor[2] = (ushort)aDataSet.BlueTable.Agg;
				SetDefValue(aTree, ImGearDICOMTagsIDs.BluePaletteColorLookupTableDescriptor, lDescriptor);
				SetDefValue(aTree, ImGearDICOMTagsIDs.RedPaletteColorLookupTableData, aDataSet.RedTable.Descriptor);
				SetDefValue(aTree, ImGearDICOMTagsIDs.GreenPaletteColorLookupTableData, aDataSet.GreenTable.Descriptor);
				SetDefValue(aTree, ImGearDICOMTagsIDs.BluePaletteColorLookupTableData, aDataSet.BlueTable.Descriptor);
			}
			// Smallest and largest pixel values are written only when the caller asks for them;
			// SavePage asks when a VOI LUT is created or forced.
			if (aSetPixelRange) {
				SetDefValue(aTree, ImGearDICOMTagsIDs.SmallestImagePixelValue, aDataSet.PixelRange.Min);
				SetDefValue(aTree, ImGearDICOMTagsIDs.LargestImagePixelValue, aDataSet.PixelRange.Max);
			}
		}

		/// <summary>
		/// Moves to aPosition and, if the seek leaves the position short of it, fills the gap with
		/// zeros. For example, a stream ending at 1000 with a target of 1200 gets 200 zero bytes.
		/// </summary>
		private void PadTo(BaseFormat aDicomStream, long aPosition) {
			aDicomStream.Seek(aPosition, SeekOrigin.csoFromBeginning);
			if (aDicomStream.Position != aPosition) {
				byte[] lPadding = new byte[aPosition - aDicomStream.Position];
				ImGearArray.Set(lPadding, (byte)0);
				aDicomStream.WriteBytes(lPadding);
			}
		}

		/// <summary>
		/// Writes metadata from a source stream to a target without a raster page. The metadata is
		/// cloned under a new DICOM root, the transfer syntax is taken from the source file's meta
		/// information, image tags are refreshed without a pixel range, and the dataset is written
		/// by a writer that also reads from aSource.
		/// </summary>
		public void SaveMetadata(BaseFormat aSource, BaseFormat aTarget,
			ImGearMetadataHead aMetadata, PageExtractorContextInfo aInfo) {
			if (aInfo.CoderOptions == null) {
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM,
					"DICOM coder options are not specified.");
			}
			DICOMOptions.CoderOptions lOptions = aInfo.CoderOptions;
			// The root is keyed by the DICOM format value, so the LookUp below finds the node that
			// was just cloned under it.
			ImGearMetadataTree lRootTree = new ImGearMetadataTree(
				ImGearMetadataFormats.DICOM, (int)ImGearMetadataFormats.DICOM);
			lRootTree.Children.Add(aMetadata.Child.Clone());
			lOptions.TransferSyntax = aInfo.MetaInformation.TransferSyntax;
			TransferSyntaxInfo lSyntax = TransferSyntaxInfoMapper.Map(lOptions.TransferSyntax);
			// Image tags are refreshed only if a FORMAT tree with a DataSet child exists;
			// otherwise the cloned tags are written as they are.
			ImGearMetadataTree lDataSetTree =
				lRootTree.Children.LookUpTree(ImGearDICOMTagsIDs.FORMAT);
			if (lDataSetTree != null) {
				lDataSetTree = lDataSetTree.Children.LookUpTree(ImGearDICOMTagsIDs.DataSet);
			}
			if (lDataSetTree != null) {
				SetImageTags(lDataSetTree, aInfo.DataSet, false);
			}
			ImGearMetadataNode lNode =
				lRootTree.Children.LookUp((int)ImGearMetadataFormats.DICOM);
			// The preamble and meta group are written only when SetDefaultTags is on.
			if (lOptions.SetDefaultTags) {
				SaveDatasetInformation(aTarget, (ImGearMetadataTree)lNode, lOptions);
			}
			// The dataset to write is the child keyed 7 of the DICOM node; if it is missing, an
			// error is raised.
			lNode = ((ImGearMetadataTree)lNode).Children.LookUp(7);
			if (lNode == null) {
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM,
					"DICOM data set is not found in the metadata.");
				return;
			}
			StreamSave lWriter = new StreamSave(aTarget, aSource, aInfo.DataSet, lOptions);
			SaveTree(lWriter, (ImGearMetadataTree)lNode, lSyntax.IsExplicitVR);
		}

		/// <summary>
		/// Saves a page as a new file, or appends it as a frame to an existing one. The append path
		/// returns early. Every other case, including a non-overwrite save to a stream where no
		/// DICOM file is detected, falls through to writing a complete new file.
		/// </summary>
		public override void SavePage(ImGearRasterPage aPage, BaseFormat aDicomStream,
			int aPageNumber, ImGearCompressions aCompression,
			ImGearSavingModes aSavingMode, ImGearSaveOptions aSaveOptions,
			CoderOptionsBase aOptions) {
			DICOMOptions.CoderOptions lOptions = (DICOMOptions.CoderOptions)aOptions;
			using (PageSaveContext lContext = base.CreateSaveContext(
				aPage, aOptions, aCompression, aSaveOptions)) {
				int lFrame = 0;
				PageExtractorContextInfo lInfo =
					new PageExtractorContextInfo(aDicomStream);
				lInfo.CoderOptions = lOptions;
				TransferSyntaxInfo lSyntax =
					TransferSyntaxInfoMapper.Map(lOptions.TransferSyntax);
				ImGearDIB lDIB = aPage.DIB;
				DataSetInfo lPageDataSet;
				// An empty DIB leaves the data set null, so no image tags are set and append is
				// not attempted.
				if (!lDIB.IsEmpty()) {
					lPageDataSet = new DataSetInfo(lContext, lOptions, aPage);
				}
				else {
					lPageDataSet = null;
				}
				// The writer is created up front but is used only on the new-file path at the end.
				StreamSave lWriter = new StreamSave(
					aDicomStream, lOptions, aPage, lContext, lPageDataSet);
				FormatDetectionInfo lDetectionInfo = new FormatDetectionInfo();
				// Append is attempted only when not overwriting, the stream already holds a
				// detected DICOM file, and the page has pixels.
				if (aSavingMode != ImGearSavingModes.OVERWRITE) {
					if (DetectFormat(aDicomStream, ref lDetectionInfo, lOptions,
						new ImGearLoadOptions())) {
						if (!aPage.DIB.IsEmpty()) {
							if (aPage.DIB.IsEmpty()) {
								ImGearException.ThrowError(
									ImGearErrorCodes.UNSUPPORTED_PIXEL_TYPE,
									"Page does not contain image data.");
							}
							aDicomStream.Seek(0, SeekOrigin.csoFromBeginning);
							lInfo.ExtractInfo();
							// The existing frame count decides where the new frame goes.
							lFrame = (int)lInfo.DataSet.NumberOfFrames;
							ImGearDICOMTransferSyntaxes lFileSyntax =
								lInfo.MetaInformation.TransferSyntax;
							// Syntaxes must match exactly, or form one of two accepted pairs:
							// JPEG_LOSSY with JPEG_BASELINE_PR_1, or JPEG_LS_LOSSLESS with
							// JPEG_LOSSLESS_NONH_PR_14. The && operators bind tighter than ||, so
							// each pair is tested as a unit.
							if (lSyntax.Syntax == lFileSyntax ||
								(lSyntax.Syntax == ImGearDICOMTransferSyntaxes.JPEG_LOSSY &&
								lFileSyntax == ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1 ||
								lSyntax.Syntax == ImGearDICOMTransferSyntaxes.JPEG_LS_LOSSLESS &&
								lFileSyntax == ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14)) {
								if (aSavingMode == ImGearSavingModes.APPEND) {
									// The new page number is one past the stored count. For
									// example, a 3-frame file receives page 4.
									aPageNumber = lFrame + 1;
									// An offset of 0 means the file stores no frame count that
									// could be patched in place.
									if (lInfo.DataSet.NumberOfFramesOffset == 0L) {
										ImGearException.ThrowError(
											ImGearErrorCodes.INVALID_FORMAT,
											"Saving of the file with 0 frames" +
											" information is prohibited");
									}
									else if (lInfo.DataSet.Matches(lPageDataSet)) {
										// The frame count is overwritten in place at its recorded
										// offset using the file's stream syntax, and
										// PreviousFrames tells the frame writer how many frames
										// come before the new one.
										aDicomStream.MetaSyntax = lSyntax.StreamSyntax;
										aDicomStream.Seek(lInfo.DataSet.NumberOfFramesOffset,
											SeekOrigin.csoFromBeginning);
										lInfo.Reader.WriteNumberOfFrames((uint)aPageNumber);
										lInfo.DataSet.PreviousFrames = aPageNumber - 1;
										// For RLE, JPEG and JPEG 2000, pixel data is encapsulated.
										// The reader prepares the existing fragments at the pixel
										// data offset, and the frame is written as a new fragment.
										if (lSyntax.Compression == ImGearCompressions.RLE ||
											lSyntax.Compression == ImGearCompressions.JPEG ||
											lSyntax.Compression == ImGearCompressions.JPEG2K) {
											CodestreamCoder lCodestream = new CodestreamCoder(
												aDicomStream, aPage, lContext, lSyntax,
												lPageDataSet, lOptions);
											aDicomStream.Seek((long)lInfo.DataSet.PixelDataOffset,
												SeekOrigin.csoFromBeginning);
											lInfo.PreparePixelData();
											lCodestream.WriteFrame(true);
										}
										else {
											// For native pixels, the 4 bytes before the pixel data
											// offset hold the length, which is rewritten as
											// FrameSize times the page count. For example,
											// 524288-byte frames with page 4 give 2097152. The
											// stream is then padded to the end of the previous
											// frames and the new frame is written there.
											aDicomStream.Seek(
												(long)(lInfo.DataSet.PixelDataOffset - 4u),
												SeekOrigin.csoFromBeginning);
											aDicomStream.WriteValue(
												(uint)lInfo.DataSet.FrameSize * aPageNumber);
											PadTo(aDicomStream,
												(long)lInfo.DataSet.PixelDataOffset +
												lInfo.DataSet.FrameSize * (aPageNumber - 1));
											new CodestreamCoder(aDicomStream, aPage, lContext,
												lSyntax, lPageDataSet, lOptions).WriteFrame(false);
										}
									}
									else {
										ImGearException.ThrowError(
											ImGearErrorCodes.UNSUPPORTED_PIXEL_TYPE,
											"Save selected is not matching" +
											" to DICOM technical documentation");
									}
								}
								else {
									ImGearException.ThrowError(
										ImGearErrorCodes.UNSUPPORTED_MULTIPAGE_CAPABILITY,
										"Saving mode can be only NotMultipageFile or MultiFrame");
								}
							}
							else {
								ImGearException.ThrowError((ImGearErrorCodes)FO,
									"Transfer syntax of the file does not match" +
									" the selected compression.");
							}
							// Append writes no metadata, so the method returns here whatever path
							// it took above.
							return;
						}
					}
				}
				// Works on a clone of the page's metadata so that adding, removing and sorting
				// tags leaves the page unchanged.
				ImGearMetadataTree lTree;
				if (aPage.Metadata.Child is ImGearMetadataTree) {
					ImGearMetadataNode lMetadataNode = aPage.Metadata.Child;
					ImGearMetadataNode lExtractedMetadataNode = lMetadataNode.Clone();
					lTree = (ImGearMetadataTree)lExtractedMetadataNode;
				}
				else {
					lTree = new ImGearMetadataTree();
				}
				if (lOptions.SetDefaultTags) {
					SaveDatasetInformation(aDicomStream, lTree, lOptions);
				}
				// The header is written before this point; from here on, the stream uses the
				// transfer syntax's encoding.
				aDicomStream.MetaSyntax = lSyntax.StreamSyntax;
				ImGearMetadataNodeList lNodeList = lTree.Children;
				// The dataset is the child keyed 7; when it is absent, a fresh tree built only
				// from the page's image tags is written.
				ImGearMetadataNode lNodeFormat = lNodeList.LookUp(7);
				ImGearMetadataTree lNodeSyntaxTree;
				ImGearMetadataNode lNode = lNodeFormat;
				if (lNode is ImGearMetadataTree) {
					lNodeSyntaxTree = (ImGearMetadataTree)lNode;
				}
				else {
					lNodeSyntaxTree = new ImGearMetadataTree(
						ImGearMetadataFormats.DICOM, 7);
				}
				// Image tags, display settings and sorting apply only when the page has pixels.
				if (!aPage.DIB.IsEmpty()) {
					SetImageTags(lNodeSyntaxTree, lPageDataSet,
						lOptions.CreateVOILUT || lOptions.ForcedVOILUT);
					// Only grayscale pages get display settings. Existing settings are kept when
					// KeepDisplaySettings allows it. Otherwise new ones are built with an identity
					// rescale (slope 1, intercept 0) and a window taken from the first channel
					// spec.
					if (lContext.ColorSpace.Value == ImGearColorSpaceIDs.I) {
						IImGearDICOMDisplaySettings lDSet =
							aPage.DICOMDisplaySettings;
						if (lDSet != null && lContext.KeepDisplaySettings) {
							IImGearDICOMDisplaySettings
								lImGearDICOMDisplaySettings =
								aPage.DICOMDisplaySettings;
							(lImGearDICOMDisplaySettings as ImGearDICOMDisplaySettings)
								.WriteToMetadata(lNodeSyntaxTree);
						}
						else {
							ImGearDICOMDisplaySettings lDisplaySettings =
								new ImGearDICOMDisplaySettings();
							lDisplaySettings.Modality =
								new ImGearModalityTransform();
							lDisplaySettings.Modality.Rescale =
								new ImGearLinearTransform(1.0, 0.0);
							lDisplaySettings.VOI =
								new ImGearVOITransform();
							lDisplaySettings.VOI.Window =
								ImGearVOIWindow.CreateFromChannelSpec(
								lContext.ChannelSpecs[0], false);
							// Old modality and VOI LUT sequences are removed so they cannot
							// conflict with the rebuilt settings written below.
							lNodeSyntaxTree.Children.Remove(
								(int)ImGearDICOMTagsIDs.ModalityLUTSequence);
							lNodeSyntaxTree.Children.Remove(
								(int)ImGearDICOMTagsIDs.VOILUTSequence);
							IImGearDICOMDisplaySettings
								lImGearDICOMDisplaySettings = aPage.DICOMDisplaySettings;
							// Inversion is copied from the page only when the page has settings,
							// they are not being kept, and the source asks to keep inversion;
							// otherwise the image is saved non-inverted.
							if (lImGearDICOMDisplaySettings != null
								&& !lContext.KeepDisplaySettings
								&& lContext.Source.KeepInversion) {
								ImGearDICOMDisplaySettings
									lImGearDICOMDisplaySettings1 =
									lDisplaySettings;
								IImGearDICOMDisplaySettings tmp =
									aPage.DICOMDisplaySettings;
								lImGearDICOMDisplaySettings1.Inverted =
									tmp.Inverted;
							}
							else {
								lDisplaySettings.Inverted = false;
							}
							lDisplaySettings.WriteToMetadata(lNodeSyntaxTree);
						}
					}
					// Sorting puts tags in ascending order, which SaveTree's adjacent duplicate
					// check relies on.
					ImGearMetadataNodeList lSortList = lNodeSyntaxTree.Children;
					lSortList.Sort();
				}
				SaveTree(lWriter, lNodeSyntaxTree, lSyntax.IsExplicitVR);
			}
		}
		#endregion

		#region Info loading
		internal partial class SaveParams {
			public int Size;
			public int Index;
			public int Agg;
			public ushort[] Descriptor;
			/// <summary>
			/// Empty table of aSize zero entries with Index 0 and Agg 16.
			/// </summary>
			public SaveParams(int aSize) {
				Size = aSize;
				Index = 0;
				Agg = 16;
				Descriptor = new ushort[aSize];
			}
			/// <summary>
			/// Reads a palette from a tree. The header leaf supplies Size, Index and Agg when it is
			/// an array of at least three values. The data leaf then sets Size to its own length
			/// and copies its entries as ushort. Fields with no matching leaf keep their defaults
			/// of zero or null.
			/// </summary>
			public SaveParams(ImGearMetadataTree aNodeTree,
				ImGearDICOMTagsIDs aHeaderTag, ImGearDICOMTagsIDs aColorTableTag,
				bool aCreateLUT) {
				ImGearMetadataNode lNode =
					aNodeTree.Children.LookUp((int)aHeaderTag);
				if (lNode is ImGearMetadataLeaf) {
					ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)lNode;
					if (leaf.Data is Array) {
						Array lTagInfo = (Array)leaf.Data;
						if (lTagInfo.Length > 2) {
							Size = Convert.ToInt32(lTagInfo.GetValue(0));
							Index = Convert.ToInt32(lTagInfo.GetValue(1));
							Agg = Convert.ToInt32(lTagInfo.GetValue(2));
						}
					}
				}
				lNode = aNodeTree.Children.LookUp((int)aColorTableTag);
				if (lNode is ImGearMetadataLeaf) {
					ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)lNode;
					if (leaf.Data is Array) {
						Array lTagInfo = (Array)leaf.Data;
						// Size from the data overrides the header's size. For example, a header
						// saying 256 with 4096 data entries yields Size 4096.
						Size = lTagInfo.Length;
						Descriptor = new ushort[Size];
						for (int i = 0; i < lTagInfo.Length; i++) {
							Descriptor[i] =
								Convert.ToUInt16(lTagInfo.GetValue(i));
						}
					}
				}
			}
		}
		#endregion
		#endregion

		#region ImGearCoderBase implementations
		/// <summary>
		/// Reads the file's info for one page. When aKeepReaderState is set, the reader's current
		/// state is saved so reading can resume from it later.
		/// </summary>
		public override IImGearPageExtractorContextInfo CreateContextInfo(
			BaseFormat aFile, int aPageNumber, bool aKeepReaderState,
			CoderOptionsBase aOptions) {
			PageExtractorContextInfo lInfo =
				new PageExtractorContextInfo(aFile, aPageNumber);
			lInfo.CoderOptions = aOptions as DICOMOptions.CoderOptions;
			lInfo.ExtractInfo();
			if (aKeepReaderState) {
				lInfo.ReaderState = lInfo.Reader.State;
			}
			return lInfo;
		}

		public override CoderOptionsBase CreateOptions() {
			ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM);
			return null;
		}

		/// <summary>
		/// Fills page info through the context's InfoExtractor, raising an error if none is set.
		/// DICOM display settings then get an automatic VOI transform if they lack one, and their
		/// summary LUT is rebuilt for the DIB.
		/// </summary>
		public override void ExtractPageInfo(ImGearRasterPage aPage,
			BaseFormat aDicomStream, IImGearPageExtractorContextInfo aInfo) {
			PageExtractorContextInfo lInfo =
				(PageExtractorContextInfo)aInfo;
			ImGearDIB lDIB = aPage.DIB;
			if (lInfo.InfoExtractor != null) {
				lInfo.InfoExtractor(aPage, lInfo.CoderOptions);
			}
			else {
				ImGearException.ThrowError(
					ImGearErrorCodes.NONINITIALIZED_INFO_EXTRACTOR,
					"Page info extractor is not initialized.");
			}
			ImGearDICOMDisplaySettings lSettings =
				aPage.DICOMDisplaySettings as ImGearDICOMDisplaySettings;
			if (lSettings != null) {
				if (lSettings.VOI == null) {
					lSettings.SetAutoVOITransform(aPage);
				}
				lSettings.UpdateDisplaySummaryLUT(aPage.DIB);
			}
		}

		/// <summary>
		/// The page count is the stored frame count. A file with no frame count but with pixel data
		/// counts as one page, and one with neither counts as zero.
		/// </summary>
		public override int GetPageCount(
			BaseFormat aFile, CoderOptionsBase aOptions) {
			int lPageCount = 0;
			PageExtractorContextInfo lInfo =
				new PageExtractorContextInfo(aFile);
			lInfo.CoderOptions = aOptions as DICOMOptions.CoderOptions;
			lInfo.ExtractInfo();
			lPageCount = (int)lInfo.DataSet.NumberOfFrames;
			if (lPageCount == 0) {
				if (lInfo.DataSet.PixelDataOffset > 0u) {
					lPageCount = 1;
				}
			}
			return lPageCount;
		}
		#endregion

		#region Creating static info
		private void InitializeStaticInfo() {
		}

		private void InitializeFormatInfo() {
			Format = ImGearFormats.DICOM;
			ShortDescription = DICOM_SHORT_DESCRIPTION;
			FullDescription = DICOM_FULL_DESCRIPTION;
			FileTypeMask = DICOM_FILE_MASK;
		}
		#endregion

		#region Conversion methods
		/// <summary>
		/// Counts separator-delimited tokens. Empty text gives 0; otherwise the count is separators
		/// plus one, so "1\2\3" with '\\' gives 3 and "a\" gives 2.
		/// </summary>
		public static int CountTokens(string aText, char aSeparator) {
			int lCount = aText.Length == 0 ? 0 : 1;
			int i = 0;
			while (i < aText.Length) {
				if (aText[i] == aSeparator) {
					lCount++;
				}
				i++;
			}
			return lCount;
		}

		/// <summary>
		/// Returns token aIndex (0-based) between separators, with any character that cannot belong
		/// to a number replaced by a space so the length is kept. For example, "1.5\2.0mm" with
		/// '\\' and index 1 gives "2.0  ". Text with too few separators gives "".
		/// </summary>
		public static string GetNumericToken(string aText, char aSeparator, int aIndex) {
			int lStart = 0;
			int lEnd = aText.Length;
			char[] lChars;
			int i = 0;
			// Each separator uses up one index; when the index reaches 0, the token starts after
			// that separator. Index 0 skips the loop and starts at 0.
			while (i < aText.Length && aIndex > 0) {
				if (aText[i] == aSeparator) {
					aIndex--;
				}
				if (aIndex == 0) {
					lStart = i + 1;
				}
				i++;
			}
			if (aIndex > 0) {
				return "";
			}
			// The token ends at the next separator or at the end of the text.
			for (int j = lStart; j < aText.Length; j++) {
				if (aText[j] == aSeparator) {
					lEnd = j;
					break;
				}
			}
			lChars = new char[lEnd - lStart];
			aText.CopyTo(lStart, lChars, 0, lEnd - lStart);
			// Digits, '.', '+', '-', 'E' and 'e' are kept so exponent notation such as "1.2E-3"
			// survives.
			for (int k = 0; k < lChars.Length; k++) {
				if (!char.IsDigit(lChars[k]) && lChars[k] != '.' &&
					lChars[k] != '+' && lChars[k] != '-' &&
					lChars[k] != 'E' && lChars[k] != 'e') {
					lChars[k] = ' ';
				}
			}
			return new string(lChars, 0, lChars.Length);
		}
		#endregion
	}
}
