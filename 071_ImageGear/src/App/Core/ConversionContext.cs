/*
 * Carries the state of one conversion: target colour space and depths, profile and palette data,
 * callbacks, array references and an optional ColorTransform that the context owns. Dispose and
 * the finalizer both release that transform. SaveSettings turns save options into the arguments
 * that CreateWriter passes to ConversionMatcher.BuildSaveResult.
 */
using Conversion;
using ImageGear.Core;
using ImageGear.Formats;
using System;
using System.Collections;

namespace App.Core
{
    internal class ConversionContext : IDisposable
    {
        public ConversionContext.ColorProfileData Profile;
        public int[] Depths;
        public bool IsDisposed;
        public bool IsFinalized;
        public ColorTransform Stream;
        public object Tag;
        public ConversionFlag Transparency;
        public MultiChannelTable Lut;
        public SampleRef Samples;
        public ProcessCallback Layout;
        public RenderCallback Mapper;
        public ImGearArrayRef Source;
        public ImGearArrayRef Destination;

        ~ConversionContext()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Stream is nulled after disposal, so a second call releases nothing; only the explicit
        /// Dispose suppresses finalization, since on the finalizer path finalization is already
        /// under way.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (Stream != null)
            {
                Stream.Dispose();
                Stream = null;
            }
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        public ImGearColorSpace Space = new ImGearColorSpace(ImGearColorSpaceIDs.NONE);

        public ConversionContext()
        {
        }

        public struct SaveSettings
        {
            public bool UseColorMatch;
            public ImGearRasterConversionModes ConversionMode;
            public ArrayList Conversions;
            public bool SkipProfile;
            public ImGearColorSpaceIDs ForcedSpace;
            public int Index;
            public bool ForceRaster;

            public SaveSettings(ImGearSaveOptions options)
            {
                // A null options argument falls back to ImGearSaveOptions.defaultOptions before
                // any field is read.
                options = options != null ? options : ImGearSaveOptions.defaultOptions;
                // These fields start cleared; CreateWriter sets UseColorMatch and Conversions
                // after construction.
                UseColorMatch = false;
                Conversions = null;
                Index = 0;
                ForceRaster = false;
                // The profile is skipped exactly when the options do not ask to embed it.
                SkipProfile = !options.EmbedColorProfile;
                ForcedSpace = options.ForceColorspace;
                ConversionMode = options.ConversionMode;
            }
        }

        public struct ColorProfileData
        {
            public ImGearColorProfile ColorProfile;
            public ImGearRGBQuad[] Palette;
            // the white point chromaticities (x, y) of the page's colour, when known; without them the
            // TIFF writer drops its white point and primary tags
            public double[] WhitePoint;

            /// <summary>The palette, under the short name the format parts use.</summary>
            internal ImGearRGBQuad[] B { get { return Palette; } }
        }
    }
}
