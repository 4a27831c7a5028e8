/*
 * Wraps a DICOM reader and a waveform reader behind one format object, and hands most loading,
 * saving and metadata work to the DICOM reader. The constructor registers ten named control
 * parameters, and PP later reads them back by the same names, so registration must come first.
 * When a DICOM page has no raster image but holds a waveform sequence, loading and page counting
 * switch to waveform pages. Saving only adds a bit-depth warning for one JPEG transfer syntax
 * before passing the call on.
 */
using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;

namespace A
{

	internal class NFC : HY
	{
		/// <summary>
		/// Snapshot of the control parameters that PP builds for one load or save call. DD and ED
		/// have no control parameter and PP always sets them to false.
		/// </summary>
		public class MFC : BY
		{
			public ImGearDICOMTransferSyntaxes WC;

			public bool XC;

			public bool YC;

			public ImGearDICOMTransferSyntaxes ZC;

			public bool AD;

			public bool BD;

			public ImGearDICOMPlanarConfigurations CD;

			public bool DD;

			public bool ED;

			public bool FD;

			public bool GD;

			public bool HD;

			/// <summary>
			/// Maps WC onto LGC. UNKNOWN, AUTODETECT and every transfer syntax not listed here give
			/// LGC.A. For example, EXPLICIT_VR_BE gives LGC.D.
			/// </summary>
			public LGC VF
			{
				get
				{
					LGC result;
					switch (WC)
					{
					case ImGearDICOMTransferSyntaxes.UNKNOWN:
					case ImGearDICOMTransferSyntaxes.AUTODETECT:
						result = LGC.A;
						break;
					case ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE:
						result = LGC.B;
						break;
					case ImGearDICOMTransferSyntaxes.EXPLICIT_VR_LE:
						result = LGC.E;
						break;
					case ImGearDICOMTransferSyntaxes.EXPLICIT_VR_BE:
						result = LGC.D;
						break;
					case ImGearDICOMTransferSyntaxes.PART_10:
						result = LGC.C;
						break;
					default:
						result = LGC.A;
						break;
					}
					return result;
				}
			}
		}

		/// <summary>
		/// The casts to GHC and FGC further down depend on the concrete types assigned in the
		/// constructor.
		/// </summary>
		private FY waveformFormat;
		private LY dicomFormat;

		protected const int VN = 128;
		protected const int WN = 4;

		internal NFC()
			: base()
		{
			// Must run before any call to PP, because PP looks up each of these parameters by
			// name.
			InitializeControlParameters();
			InitializeFormatInfo();
			waveformFormat = new GHC();
			dicomFormat = new FGC();
		}

		/// <summary>
		/// Factory that creates a new instance and returns it through the IImGearFormat interface.
		/// </summary>
		internal static IImGearFormat KOB()
		{
			return new NFC();
		}

		private void InitializeControlParameters()
		{
			// These are the defaults PP reads back, in order: WC is AUTODETECT, XC and YC are
			// false, ZC is DEFAULT, AD and BD are true, CD is PIXEL_BY_PIXEL, FD is true, and GD
			// and HD are false.
			G.B(new ImGearControlParameter(THC.B(195081), (object)ImGearDICOMTransferSyntaxes.AUTODETECT));
			G.B(new ImGearControlParameter(THC.B(195102), (object)false));
			G.B(new ImGearControlParameter(THC.B(195141), (object)false));
			G.B(new ImGearControlParameter(THC.B(195192), (object)ImGearDICOMTransferSyntaxes.DEFAULT));
			G.B(new ImGearControlParameter(THC.B(195213), (object)true));
			G.B(new ImGearControlParameter(THC.B(195244), (object)true));
			G.B(new ImGearControlParameter(THC.B(195269), (object)ImGearDICOMPlanarConfigurations.PIXEL_BY_PIXEL));
			G.B(new ImGearControlParameter(THC.B(195302), (object)true));
			G.B(new ImGearControlParameter(THC.B(195341), (object)false));
			G.B(new ImGearControlParameter(THC.B(195378), (object)false));
		}

		public virtual JY ZP(YDB stream, int pageIndex, bool loadFlag, BY formatParameters)
		{
			return null;
		}

		public virtual void AQ(ImGearRasterPage page, YDB stream, JY header)
		{
		}

		public virtual ImGearRasterPage BQ(JY header)
		{
			return null;
		}

		/// <summary>
		/// Reads each control parameter's current value and casts it back to the type it was
		/// registered with. A parameter set to a value of another type makes its cast fail here.
		/// </summary>
		public override BY PP()
		{
			MFC parameters = new MFC();
			parameters.WC = (ImGearDICOMTransferSyntaxes)G.GetByName(THC.B(195081)).Value;
			parameters.XC = (bool)G.GetByName(THC.B(195102)).Value;
			parameters.YC = (bool)G.GetByName(THC.B(195141)).Value;
			parameters.ZC = (ImGearDICOMTransferSyntaxes)G.GetByName(THC.B(195192)).Value;
			parameters.AD = (bool)G.GetByName(THC.B(195213)).Value;
			parameters.BD = (bool)G.GetByName(THC.B(195244)).Value;
			parameters.CD = (ImGearDICOMPlanarConfigurations)G.GetByName(THC.B(195269)).Value;
			parameters.DD = false;
			parameters.ED = false;
			parameters.FD = (bool)G.GetByName(THC.B(195302)).Value;
			parameters.GD = (bool)G.GetByName(THC.B(195341)).Value;
			parameters.HD = (bool)G.GetByName(THC.B(195378)).Value;
			return parameters;
		}

		public override int WO(YDB stream, BY formatParameters)
		{
			// Loads page 0 through the DICOM reader with load flag 1 only to get its metadata
			// tree. The page itself is not used.
			ImGearMetadataNode child = ((HY)dicomFormat).KP(stream, 0, (MY)1, formatParameters).Metadata.Child;
			ImGearMetadataTree tree = child as ImGearMetadataTree;
			ImGearMetadataNode waveforms = tree.Children.LookUp(new Enum[2]
			{
				ImGearDICOMTagsIDs.DataSet,
				ImGearDICOMTagsIDs.WaveformSequence
			});
			// If the data set has a waveform sequence, each of its children counts as one page.
			// Otherwise the DICOM reader's own page count is returned.
			if (waveforms != null)
			{
				ImGearMetadataTree waveformTree = waveforms as ImGearMetadataTree;
				return waveformTree.Children.Count;
			}
			return ((HY)dicomFormat).WO(stream, formatParameters);
		}

		public override ImGearPage KP(YDB stream, int pageIndex, MY loadFlags, BY formatParameters)
		{
			ImGearPage page = ((HY)dicomFormat).KP(stream, pageIndex, loadFlags, formatParameters);
			// A bit depth of zero means the DICOM page has no raster image. Only then is the
			// waveform sequence checked.
			if (page.DIB.BitDepth == 0)
			{
				ImGearMetadataNode child = page.Metadata.Child;
				ImGearMetadataTree tree = child as ImGearMetadataTree;
				ImGearMetadataNode waveforms = tree.Children.LookUp(new Enum[2]
				{
					ImGearDICOMTagsIDs.DataSet,
					ImGearDICOMTagsIDs.WaveformSequence
				});
				if (waveforms != null)
				{
					(waveformFormat as GHC).NPB(page);
					try
					{
						// The waveform reader gets fresh default control parameters, not the
						// caller's formatParameters.
						return waveformFormat.XO(stream, pageIndex, loadFlags, new CY(), (ImGearLoadOptions)null);
					}
					catch (FileNotFoundException fileException)
					{
						// A missing file only raises a warning, and the DICOM page without raster
						// data is returned instead.
						ImGearWarning.D(ImGearErrorCodes.CANT_LOAD_LIBRARY, THC.B(195419) + fileException.FileName + THC.B(195534));
						return page;
					}
					catch (DllNotFoundException dllException)
					{
						ImGearException.ThrowError(ImGearErrorCodes.CANT_LOAD_LIBRARY, dllException.Message);
						return page;
					}
				}
			}
			return page;
		}

		public override ImGearRasterPage LP(YDB stream, int pageIndex, MY loadFlags, BY formatParameters)
		{
			// Bit 1 of loadFlags is passed to ZP as its load flag. Bit 2 makes this method set the
			// palette, allocate pixel storage and read the pixels with AQ. Without bit 2, only an
			// empty page built from the header is returned.
			JY header = ZP(stream, pageIndex, ((int)loadFlags & 1) != 0, formatParameters);
			if (header == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.THUMBNAIL_NOT_PRESENT);
			}
			ImGearRasterPage rasterPage = BQ(header);
			if (((int)loadFlags & 2) != 0)
			{
				((ImGearPage)rasterPage).DIB.Palette = ((IY)header).CL;
				((ImGearPage)rasterPage).DIB.AllocateImage();
				AQ(rasterPage, stream, header);
			}
			return rasterPage;
		}

		public override ImGearDocument MP(YDB stream, int firstPage, int pageCount, MY loadFlags, BY formatParameters)
		{
			return ((HY)dicomFormat).MP(stream, firstPage, pageCount, loadFlags, formatParameters);
		}

		public override bool CP(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions saveOptions)
		{
			// Pages that are not raster pages report false without asking the DICOM reader.
			bool result = false;
			if (page is ImGearRasterPage)
			{
				BY sourceObject = PP();
				// True when the DICOM reader can build a save header for this page with the
				// current parameters. The header is disposed right after the check.
				using (XY header = dicomFormat.GQ((ImGearRasterPage)page, sourceObject, compression, saveOptions, false))
				{
					result = (header != null);
				}
			}
			return result;
		}

		/// <summary>
		/// Warns only when the target transfer syntax is JPEG_BASELINE_PR_1 and the pixel depth is
		/// too high for it: above 24 bits for RGB, or above 8 bits for Gy. For example, a 48-bit
		/// RGB page warns and returns true, while a 16-bit RGB page does not. Color spaces other
		/// than RGB and Gy never warn.
		/// </summary>
		private bool WarnUnsupportedBitDepth(ImGearPage page, BY formatParameters)
		{
			bool result = false;
			MFC parameters = formatParameters as MFC;
			if (parameters != null && parameters.ZC == ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1)
			{
				if (page.DIB != null)
				{
					ImGearDIB dib = page.DIB;
					if (dib.ColorSpace.Value == ImGearColorSpaceIDs.RGB)
					{
						if (dib.BitDepth > 24)
						{
							ImGearWarning.D(ImGearErrorCodes.INVALID_BITCOUNT_FOR_FORMAT, THC.B(195615) + dib.BitDepth + THC.B(195694));
							result = true;
						}
					}
					else if (dib.ColorSpace.Value == ImGearColorSpaceIDs.Gy && dib.BitDepth > 8)
					{
						ImGearWarning.D(ImGearErrorCodes.INVALID_BITCOUNT_FOR_FORMAT, THC.B(195775) + dib.BitDepth + THC.B(195852));
						result = true;
					}
				}
			}
			return result;
		}

		public override void NP(ImGearPage page, YDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY formatParameters)
		{
			// The check only runs when the compression value is 0. It does not stop the save.
			if ((int)compression == 0)
			{
				WarnUnsupportedBitDepth(page, formatParameters);
			}
			((HY)dicomFormat).NP(page, stream, pageIndex, compression, savingMode, saveOptions, formatParameters);
		}

		public override void OP(ImGearDocument document, YDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY formatParameters)
		{
			if ((int)compression == 0)
			{
				int i = 0;
				// The loop stops at the first page that warns, so a document gets at most one such
				// warning.
				while (i < document.Pages.Count && !WarnUnsupportedBitDepth(document.Pages[i], formatParameters))
				{
					i++;
				}
			}
			((HY)dicomFormat).OP(document, stream, pageIndex, compression, savingMode, saveOptions, formatParameters);
		}

		private void InitializeFormatInfo()
		{
			this.A = (ImGearFormats)48;
			B = THC.B(4465);
			C = THC.B(4465);
			D = THC.B(195929);
		}

		public override bool JP(YDB stream)
		{
			ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
			return false;
		}

		public override bool JP(YDB stream, ref CY controlParameters, BY formatParameters, ImGearLoadOptions loadOptions)
		{
			bool result = false;
			// Detection is tried only when stream.KB(132) returns true. The stream position is
			// saved first and restored afterwards, so the caller's next read starts where it left
			// off.
			if (stream.KB(132L))
			{
				DBB position = stream.BC;
				FGC.TFC detector = new FGC.TFC();
				result = FGC.SOB(stream, detector, formatParameters as MFC);
				stream.BC = position;
			}
			return result;
		}

		public override void EP(YDB source, YDB destination, ImGearMetadataHead metadata)
		{
			// Rewinds the source so the header is read from its start.
			source.OB(0L, (UDB)0);
			MFC parameters = (MFC)PP();
			FGC.XFC header = (FGC.XFC)dicomFormat.RP(source, 0, false, parameters);
			// Both CR.J and CR.K must be greater than zero. Otherwise no data is copied and
			// PAGE_NOT_PRESENT is raised.
			if (header.CR.J > 0u && header.CR.K > 0u)
			{
				((FGC)dicomFormat).TOB(source, destination, metadata, header);
				return;
			}
			ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT, THC.B(195970));
		}

		public override void HP(YDB source, YDB destination, ImGearMetadataHead metadata)
		{
			// Always uses page index 0.
			IP(source, destination, metadata, 0);
		}

		public override void IP(YDB source, YDB destination, ImGearMetadataHead metadata, int pageIndex)
		{
			source.OB(0L, (UDB)0);
			MFC parameters = (MFC)PP();
			FGC.XFC header = (FGC.XFC)dicomFormat.RP(source, 0, false, parameters);
			if (header.CR.J > 0u && header.CR.K > 0u)
			{
				try
				{
					((FGC)dicomFormat).TOB(source, destination, metadata, header);
				}
				catch (Exception)
				{
					// Any failure while copying is reported as CANT_SAVE_FORMAT, and the original
					// exception is dropped.
					ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, THC.B(196055));
				}
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT, THC.B(195970));
			}
		}

		public override ImGearMetadataHead FP(YDB stream, ImGearLoadOptions loadOptions)
		{
			return GP(stream, 0, loadOptions);
		}

		public override ImGearMetadataHead GP(YDB stream, int pageIndex, ImGearLoadOptions loadOptions)
		{
			ImGearMetadataHead result = null;
			// The true flag asks for the header's metadata. The parameters are a fresh snapshot
			// from PP, not any caller-supplied set.
			IY header = dicomFormat.RP(stream, pageIndex, true, PP());
			if (header != null)
			{
				FGC.XFC dicomHeader = (FGC.XFC)header;
				// The metadata node AL becomes the child of a new head whose format is taken from
				// that node. If there is no header or no AL node, a warning is raised and null is
				// returned.
				if (((IY)dicomHeader).AL != null)
				{
					result = new ImGearMetadataHead(((ImGearMetadataNode)((IY)dicomHeader).AL).Format);
					result.Child = (ImGearMetadataNode)((IY)dicomHeader).AL;
				}
				else
				{
					ImGearWarning.D(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, THC.B(196100));
				}
			}
			else
			{
				ImGearWarning.D(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, THC.B(196165));
			}
			return result;
		}
	}

}
