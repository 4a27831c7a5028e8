using MY = App.Core.PageMode;
namespace ImageGear.Formats.Vector.Internal {
    using A;
    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.Vector;
    using System;
    using System.Security.Permissions;

    /// <summary>
    /// CGM format on the format base the other vector formats use (as the HPGL format QQD): reads pages and
    /// documents through the CGM reader WRD and writes single pages through the CGM writer ZRD. The logic is that of
    /// the readable twin in ImGearCGMFormat.cs (left out: it is written against a format framework this code base
    /// does not hold).
    /// </summary>
    internal class ImGearCGMFormat : HY {
        internal ImGearCGMFormat() {
            InitializeFormat();
            InitializeParameters();
        }

        private void InitializeFormat() {
            A = ImGearFormats.CGM;
            B = KSD.B(38693);
            C = "CGM";
            D = KSD.B(38704);
        }

        private void InitializeParameters() {
            // Registered once per format instance; PP reads it back by the same resource name.
            G.B(new ImGearControlParameter(KSD.B(32226), 512));
        }

        /// <summary>
        /// The page size comes from the control parameter registered with a default of 512.
        /// </summary>
        public override BY PP() {
            return new WQD() {
                RC = (int)G.GetByName(KSD.B(32226)).Value,
            };
        }

        /// <summary>
        /// Counting pages needs no vector document, so a zero handle and zero size are passed.
        /// </summary>
        [PermissionSet(SecurityAction.Assert, Name="FullTrust")]
        public override int WO(VDB stream, BY options) {
            WRD reader = new WRD(IntPtr.Zero, 0);
            reader.IC();
            return reader.UC(stream);
        }

        [PermissionSet(SecurityAction.Assert, Name="FullTrust")]
        public override bool JP(VDB stream) {
            return WRD.TC(stream);
        }

        [PermissionSet(SecurityAction.Assert, Name="FullTrust")]
        public override ImGearPage KP(VDB stream, int pageIndex, MY context, BY options) {
            return ReadPage(stream, pageIndex, options);
        }

        public override ImGearRasterPage LP(VDB stream, int pageIndex, MY context, BY options) {
            // Raster loading is not offered by this format and always throws.
            ImGearException.ThrowError(ImGearErrorCodes.customError);
            return null;
        }

        [PermissionSet(SecurityAction.Assert, Name="FullTrust")]
        public override ImGearDocument MP(VDB stream, int firstPage, int lastPage, MY context, BY options) {
            return ReadDocument(stream, firstPage, lastPage, options);
        }

        public override bool CP(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions saveOptions) {
            return true;
        }

        [PermissionSet(SecurityAction.Assert, Name="FullTrust")]
        public override void NP(ImGearPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options) {
            WritePage(page, stream, pageIndex, options);
        }

        public override void OP(ImGearDocument document, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options) {
            // Saving a whole document always throws; only single pages can be written.
            ImGearException.ThrowError(ImGearErrorCodes.customError);
        }

        private ImGearPage ReadPage(VDB stream, int pageIndex, BY options) {
            ImGearVectPage page = null;
            IntPtr handle = IntPtr.Zero;
            LPD.D(ref handle);
            // If the vector document could not be created, no page is built and null is returned
            // without an error.
            if (handle != IntPtr.Zero) {
                WQD parameters = (WQD)options;
                WRD reader = new WRD(handle, parameters.RC);
                try {
                    reader.IC();
                    reader.VC(stream, pageIndex, parameters);
                } catch (Exception exception) {
                    // The document is freed here because no page has taken it over yet; library
                    // errors pass through and all others become an invalid option error.
                    LPD.F(handle);
                    if (exception is ImGearException) {
                        throw exception;
                    }
                    ImGearException.ThrowError(ImGearErrorCodes.invalidOption, KSD.B(32260));
                }

                // RGB pages get three 8-bit samples; every other colour space gets one.
                int[] bitsPerChannel = reader.E == ImGearColorSpaceIDs.ICS_RGB ? new int[3] : new int[1];
                for (int channel = 0; channel < bitsPerChannel.Length; channel++) {
                    bitsPerChannel[channel] = 8;
                }

                page = new ImGearVectPage(reader.C, reader.D, new ImGearColorSpace(reader.E), bitsPerChannel);
                // The page takes over the document here.
                page.HB.A = handle;
                // Only indexed pages carry a palette, copied from the reader's 256-entry table.
                if (reader.E == ImGearColorSpaceIDs.ICS_Palette) {
                    page.DIB.Palette = new ImGearRGBQuad[256];
                    Array.Copy(reader.BB, page.DIB.Palette, reader.BB.Length);
                }
            }
            return page;
        }

        private ImGearDocument ReadDocument(VDB stream, int firstPage, int lastPage, BY options) {
            ImGearDocument document = new ImGearDocument();
            // A negative last page means read to the last page, counted from the stream.
            if (lastPage < 0) {
                lastPage = WO(stream, options);
            }
            // Every page read starts from the position the stream had on entry; the last page is
            // excluded, and the first page that fails ends the loop, keeping the pages read.
            long start = stream.GB;
            for (int pageIndex = firstPage; pageIndex < lastPage; pageIndex++) {
                try {
                    stream.OB(start, RDB.Begin);
                    ImGearPage page = ReadPage(stream, pageIndex, options);
                    if (page != null) {
                        document.Pages.Add(page);
                    }
                } catch (Exception) {
                    break;
                }
            }
            return document;
        }

        private void WritePage(ImGearPage page, VDB stream, int pageIndex, BY options) {
            ImGearLicense.ValidateLicense(true);

            // A vector page without a document is skipped and nothing is written, without an error.
            if (page is ImGearVectPage) {
                IntPtr handle = ((ImGearVectPage)page).HB.A;
                if (handle != IntPtr.Zero) {
                    // The page DIB width is passed as the writer's size.
                    ZRD writer = new ZRD(handle, page.DIB.Width);
                    writer.IC();
                    writer.ZG(stream, pageIndex, (WQD)options);
                }
            } else {
                ImGearException.ThrowError(ImGearErrorCodes.notSupportedFormat, KSD.B(38723));
            }
        }
    }
}
