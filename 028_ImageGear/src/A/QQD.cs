/*
 * Implements the HPGL format handler. It registers two integer control parameters and snapshots
 * them into HPGLFormatParameters, which every read path casts its options to. It detects HPGL
 * through HPGLReader and counts pages with a handle-less reader pass. Each page is loaded as a
 * vector page backed by a native handle obtained from LPD. Raster loading and all saving are
 * rejected as not supported.
 */
using MY = App.Core.PageMode;
namespace A {
    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.Vector;
    using System;
    using System.Security.Permissions;

    internal class QQD : HY {
        internal QQD() {
            InitializeControlParameters();
            InitializeFormatInfo();
        }

        /// <summary>
        /// Defaults are 512 and 0. PP reads the values back by the same keys, so the names must
        /// stay in step.
        /// </summary>
        private void InitializeControlParameters() {
            G.B(new ImGearControlParameter(KSD.B(32226), 512));
            G.B(new ImGearControlParameter(KSD.B(36792), 0));
        }

        private void InitializeFormatInfo() {
            A = ImGearFormats.HPGL;
            B = KSD.B(37759);
            C = KSD.B(37768);
            D = KSD.B(37849);
        }

        /// <summary>
        /// Copies the current control values at call time; later changes to the parameters do not
        /// reach an object already returned.
        /// </summary>
        public override BY PP() {
            return new HPGLFormatParameters() {
                RC = (int)G.GetByName(KSD.B(32226)).Value,
                TC = (int)G.GetByName(KSD.B(36792)).Value,
            };
        }

        [PermissionSet(SecurityAction.Assert, Name="FullTrust")]
        public override int WO(VDB stream, BY options) {
            return CountPages(stream, options);
        }

        [PermissionSet(SecurityAction.Assert, Name="FullTrust")]
        public override bool JP(VDB stream) {
            return HPGLReader.XC(stream);
        }

        [PermissionSet(SecurityAction.Assert, Name="FullTrust")]
        public override ImGearPage KP(VDB stream, int pageIndex, MY context, BY options) {
            return LoadPage(stream, pageIndex, context, options);
        }

        public override ImGearRasterPage LP(VDB stream, int pageIndex, MY context, BY options) {
            ImGearException.ThrowError(ImGearErrorCodes.ImGearError_NotSupported);
            return null;
        }

        [PermissionSet(SecurityAction.Assert, Name="FullTrust")]
        public override ImGearDocument MP(VDB stream, int firstPage, int lastPage, MY context, BY options) {
            return LoadDocument(stream, firstPage, lastPage, context, options);
        }

        /// <summary>
        /// Returns false for every page and compression, reporting that nothing can be saved.
        /// </summary>
        public override bool CP(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions saveOptions) {
            return false;
        }

        public override void NP(ImGearPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options) {
            ImGearException.ThrowError(ImGearErrorCodes.ImGearError_NotSupported);
        }

        public override void OP(ImGearDocument document, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options) {
            ImGearException.ThrowError(ImGearErrorCodes.ImGearError_NotSupported);
        }

        /// <summary>
        /// A negative lastPage becomes 65535, and the bound is exclusive: first 0, last -1 tries
        /// pages 0 through 65534. The first failing page ends the loop silently and keeps the pages
        /// already loaded. Null pages are skipped.
        /// </summary>
        private ImGearDocument LoadDocument(VDB stream, int firstPage, int lastPage, MY context, BY options) {
            ImGearDocument document;
            ImGearPage page;
            int index;
            document = new ImGearDocument();
            if (lastPage < 0) {
                lastPage = ushort.MaxValue;
            }
            for (int pageIndex = firstPage; pageIndex < lastPage; pageIndex++) {
                try {
                    page = LoadPage(stream, pageIndex, context, options);
                    if (page != null) {
                        index = document.Pages.Add(page);
                    }
                } catch (Exception) {
                    break;
                }
            }
            return document;
        }

        /// <summary>
        /// Returns null when LPD.D yields no handle. options must be HPGLFormatParameters, or the
        /// cast throws.
        /// </summary>
        private ImGearPage LoadPage(VDB stream, int pageIndex, MY context, BY options) {
            int channel;
            ImGearVectPage page;
            IntPtr handle;
            int result;
            HPGLFormatParameters parameters;
            HPGLReader reader;
            int[] bitsPerChannel;
            page = null;
            handle = IntPtr.Zero;
            result = LPD.D(ref handle);
            if (handle != IntPtr.Zero) {
                parameters = (HPGLFormatParameters)options;
                reader = new HPGLReader(handle, parameters.RC);
                try {
                    reader.YC(stream, pageIndex, parameters);
                } catch (Exception exception) {
                    // Frees the native handle before rethrowing. ImageGear errors pass through as
                    // they are; any other error becomes SVGInvalidForm.
                    LPD.F(handle);
                    if (exception is ImGearException) {
                        throw exception;
                    }
                    ImGearException.ThrowError(ImGearErrorCodes.ImGearError_SVGInvalidForm, KSD.B(32260));
                }
                // An RGB reader gets three 8-bit channels; any other colour space gets one 8-bit
                // channel.
                if (reader.G == ImGearColorSpaceIDs.ICS_RGB) {
                    bitsPerChannel = new int[3];
                } else {
                    bitsPerChannel = new int[1];
                }
                channel = 0;
                while (channel < bitsPerChannel.Length) {
                    bitsPerChannel[channel++] = 8;
                }
                page = new ImGearVectPage(reader.E, reader.F, new ImGearColorSpace(reader.G), bitsPerChannel);
                // After a successful read, the page keeps the native handle.
                page.HB.A = handle;
                // Palette pages get their own copy of the reader's palette entries.
                if (reader.G == ImGearColorSpaceIDs.ICS_Palette) {
                    page.DIB.Palette = new ImGearRGBQuad[reader.N.Length];
                    Array.Copy(reader.N, page.DIB.Palette, reader.N.Length);
                }
            }
            return page;
        }

        private int CountPages(VDB stream, BY options) {
            HPGLFormatParameters parameters;
            HPGLReader reader;
            parameters = (HPGLFormatParameters)options;
            reader = new HPGLReader(IntPtr.Zero, parameters.RC);
            reader.YC(stream, 65535, parameters);
            return reader.I + 1;
        }
    }
}
