/*
 * Prepares a raster page for OCR by keeping the page it was given next to a cloned working copy,
 * and running every cleanup and geometry step on that copy through one PageCleanupProcessor and a
 * PageOrientationDetector built on it. Preprocess applies inversion, deskew and orientation,
 * bitonal reduction and despeckling in that order, each only when its setting asks for it. Each
 * rotation or flip applied to the copy is folded into one recorded flip flag plus one angle, so
 * ExportTransformedOriginal can replay the same geometry on the original page. Size and resolution
 * properties read the working copy, so they follow it after a 90 or 270 degree turn.
 */
namespace A
{
    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.OCR;
    using ImageGear.Processing;
    using ImageGear.Processing.ImageClean;
    using System;

    /// <summary>
    /// ImGearOCRImage implementation that prepares a raster page for recognition
    /// and records the transformations applied to it.
    ///</summary>
    class PreparedOcrImage : ImGearOCRImage
    {
        ImGearOCRPreprocessingSettings _preprocess;
        PageCleanupProcessor m_aCleanupProcessor;
        PageOrientationDetector m_aOrientationDetector;
        /// <summary>
        /// The page passed to the constructor; no method here rotates or cleans it, only
        /// ExportTransformedOriginal clones it and Preprocess reads its bit depth.
        /// </summary>
        ImGearRasterPage _originalImage;
        /// <summary>
        /// Working copy that every cleanup, inversion, rotation and flip acts on.
        /// </summary>
        ImGearRasterPage _processed;
        /// <summary>
        /// Total recorded rotation in degrees, kept with % 360 in the open range -360 to 360,
        /// because the remainder keeps the sign of the dividend.
        /// </summary>
        Double _angle;
        /// <summary>
        /// Whether a horizontal flip must come before the rotation in _angle to reproduce the
        /// working copy's geometry.
        /// </summary>
        Boolean _flip;

        public PreparedOcrImage(ImGearRasterPage iGImage, 
                     ImGearOCRPreprocessingSettings iGOCRPreprocess3,
                     KUD iGTrace)
        {
            PreprocessSettings = iGOCRPreprocess3;
            OriginalImage = iGImage;
            // Later steps act on this clone rather than on iGImage.
            ProcessedImage = (ImGearRasterPage)(iGImage.Clone());
            CleanupProcessor = new PageCleanupProcessor();
            OrientationDetector = new PageOrientationDetector(CleanupProcessor, iGTrace);
            // Start from no recorded rotation and no flip.
            RecordedRotationAngle = 0;
            RecordedHorizontalFlip = false;
        }


        ImGearOCRPreprocessingSettings PreprocessSettings
        {
            get            { return (_preprocess); }
            set            { _preprocess = value; }
        }

        public PageCleanupProcessor CleanupProcessor
        {
            get            { return (m_aCleanupProcessor); }
            private set            { m_aCleanupProcessor = value; }
        }

        public PageOrientationDetector OrientationDetector
        {
            get            { return (m_aOrientationDetector); }
            private set            { m_aOrientationDetector = value; }
        }

        public ImGearRasterPage OriginalImage
        {
            get            { return (_originalImage); }
            private set            { _originalImage = value; }
        }

        public ImGearRasterPage ProcessedImage
        {
            get            { return (_processed); }
            private set            { _processed = value; }
        }

        public Double RecordedRotationAngle
        {
            get            { return (_angle); }
            private set            { _angle = value; }
        }

        public Boolean RecordedHorizontalFlip
        {
            get            { return (_flip); }
            private set            { _flip = value; }
        }


        // methods
        public override int Width
        {
            get             { return (this.ProcessedImage.DIB.Width); }
        }

        public override int Height
        {
            get             { return (this.ProcessedImage.DIB.Height); }
        }

        public override int XRes
        {
            get             { return (this.ProcessedImage.DIB.I()); }
        }

        public override int YRes
        {
            get             { return (this.ProcessedImage.DIB.J()); }
        }

        public override int BitsPerPixel
        {
            get             { return (this.ProcessedImage.DIB.BitDepth); }
        }

        public override int BytesPerLine
        {
            get
            {
                if (this.ProcessedImage.DIB.BitDepth == 1)
                {
                    return (this.ProcessedImage.DIB.Width);
                }

                int bitsPerChannel = this.ProcessedImage.DIB.BitsPerChannel;
                int lineBits = this.ProcessedImage.DIB.Width * bitsPerChannel * this.ProcessedImage.DIB.ChannelCount;
                // Rounds the line's bit count up to a multiple of 32 with (+31) & -32, then
                // divides by bits per channel; a 101-pixel, 8-bit, 3-channel line has 2424 bits,
                // rounded to 2432, giving 304.
                return (((lineBits + 31) & -32) / bitsPerChannel);
                
            }
        }

        /// <summary>
        /// Preprocess the Image if Preprocessing setting is specified
        /// </summary>
        public override void Preprocess()
        {
            // First Invert if asked to
            if (this.PreprocessSettings.InversionMode != ImGearOCRInvertMode.NO)
            {
                // Inversion runs before any bitonal reduction, so AUTO inversion only takes effect
                // on pages that are already 1-bit (see PerformInversion).
                PerformInversion(this.PreprocessSettings.InversionMode);
            }

            ImGearOCROrientationMode orientationMode = this.PreprocessSettings.OrientationMode;
            ImGearOCRDeskewMode deskewMode = this.PreprocessSettings.DeskewMode;

            // Next Deskew and/or Orient if asked to
            if (orientationMode != ImGearOCROrientationMode.NO ||
                deskewMode != ImGearOCRDeskewMode.NO)
            {
                PerformOrientAndDeskew(orientationMode, deskewMode,
                    this.PreprocessSettings.SkewAmount);
            }

            // Next convert to Bitonal
            if (this.OriginalImage.DIB.BitDepth != 1)
            {
                // The bit-depth check reads OriginalImage, not the working copy; NO must be
                // filtered here because ReduceToBitonal throws on any mode it does not handle.
                if (this.PreprocessSettings.ReductionMode != ImGearOCRReductionMode.NO)
                {
                    ReduceToBitonal(this.PreprocessSettings.ReductionMode,
                        this.PreprocessSettings.ReductionBrightness,
                        this.PreprocessSettings.ReductionThreshold);
                }
            }

            // Finally Despeckle
            if (this.PreprocessSettings.DespeckleMode)
            {
                // Despeckling runs last, after reduction.
                Despeckle();
            }
        }

        /// <summary>
        /// Applies the recorded geometry to a clone of the original page: flip first, then the
        /// recorded angle through the detector's F, the same call Deskew uses.
        /// </summary>
        internal ImGearRasterPage ExportTransformedOriginal()               // export transformed image
        {
            ImGearRasterPage aTransformed = (ImGearRasterPage)this.OriginalImage.Clone();

            // Flip comes before rotation because the recorded pair means flip, then rotate;
            // RecordFlip keeps that meaning.
            if (this.RecordedHorizontalFlip)
            {
                ImGearProcessing.Flip(aTransformed, ImGearFlipModes.HORIZONTAL);
            }
            // Angles within 0.001 degrees of zero skip the rotation call, such as the 0 left after
            // two 180 degree turns (360 % 360).
            if (Math.Abs(this.RecordedRotationAngle) > 0.001)
            {
                OrientationDetector.F(aTransformed, this.RecordedRotationAngle);
            }

            return (aTransformed);

        }


        private void PerformOrientAndDeskew(ImGearOCROrientationMode orientationMode,
                            ImGearOCRDeskewMode iSkewMode, Int32 iSkewAmount)
        {
            if (iSkewMode == ImGearOCRDeskewMode.AUTO)
            {
                // AUTO deskew measures the working copy's angle and converts it to a slope per
                // 1000; only slopes beyond ±17, about 0.97 degrees, are corrected, so 0.5 degrees
                // (slope 9) is left alone and 2 degrees (slope 35) is deskewed.
                Double angle = OrientationDetector.C(this.ProcessedImage);

                Int32 slope = AngleToSlope(angle);

                if ((slope > 17)
                    || slope < -17)
                {
                    // Passing the rounded slope means the rotation applied is SlopeToAngle(slope):
                    // 2 degrees becomes 35, then about 2.0045 degrees, not the measured angle
                    // exactly.
                    Deskew(slope);
                }
            }
            else if (iSkewMode != ImGearOCRDeskewMode.NO)
            {
                // Any other non-NO deskew mode uses SkewAmount directly as a slope per 1000, with
                // no measurement.
                Deskew(iSkewAmount);
            }

            // Orientation runs after deskew, so auto-detection sees the straightened page.
            if (orientationMode == ImGearOCROrientationMode.AUTO)
            {
                PerformAutoOrient();
            }
            else if (orientationMode != ImGearOCROrientationMode.NO)
            {
                Orient(orientationMode);
            }
        }

        private void PerformAutoOrient()
        {
            // Auto Orient...Orient the image in one of four directions....
            ImGearOCROrientationMode theOrientationMode = OrientationDetector.E(this.ProcessedImage);
            // A NO result from the detector leaves the page and the record unchanged.
            Orient(theOrientationMode);
        }


        private void PerformInversion(ImGearOCRInvertMode m)
        {
            if (m == ImGearOCRInvertMode.YES)
            {
                Invert();
            }
            else if (m == ImGearOCRInvertMode.AUTO)
            {
                // AUTO inversion only acts on 1-bit pages; other bit depths pass through
                // untouched.
                if (this.ProcessedImage.DIB.BitDepth == 1)
                {
                    CleanupProcessor.U(this.ProcessedImage);
                }
            }
        }

        public override void DetectSkew(out Int32 slope,
                out ImGearOCROrientationMode orientation)
        {
            // Detect skew and orientation
            ImGearOCROrientationMode m = OrientationDetector.E(this.ProcessedImage);
            Double angle = OrientationDetector.C(this.ProcessedImage);

            slope = AngleToSlope(angle);
            orientation = m;
        }

        /// <summary>
        /// Convert an angle in degrees to slope.
        /// </summary>
        private Int32 AngleToSlope(Double iGAngle)
        {
            // slope = round(tan(angle) * 1000); 45 degrees gives 1000 and -2 degrees gives -35.
            Double iDouble = System.Math.Tan(iGAngle * System.Math.PI / 180.0) * 1000.0;

            return ((Int32)System.Math.Round(iDouble));
        }

        /// <summary>
        /// Convert a slope to angle in degrees.
        /// </summary>
        private Double SlopeToAngle(Int32 iGSlope)
        {
            // Inverse of AngleToSlope up to rounding; with 1000 as the x argument the result stays
            // between -90 and 90 degrees, and slope 1000 gives 45.
            Double iAngle = System.Math.Atan2(iGSlope, 1000.0f) * 180.0f / System.Math.PI;
            return (iAngle);
        }


        public override void Deskew(Int32 slope)
        {
            Double angle = SlopeToAngle(slope);
            // Rotates the working copy and adds the angle to the recorded total, so the export
            // replays the deskew too.
            OrientationDetector.F(this.ProcessedImage, angle);
            // Record the applied rotation
            RecordRotationAngle(angle);                     
        }


        public override void ReduceToBitonal(ImGearOCRReductionMode reductionMode, Int32 brightness, Int32 threshold)
        {
            // AUTO uses brightness, GLOBAL uses neither value, SET uses threshold; any other mode,
            // NO included, throws.
            switch (reductionMode)
            {
                case ImGearOCRReductionMode.AUTO:
                    CleanupProcessor.A(this.ProcessedImage, brightness);
                    break;
                case ImGearOCRReductionMode.GLOBAL:
                    CleanupProcessor.R(this.ProcessedImage);
                    break;
                case ImGearOCRReductionMode.SET:
                    CleanupProcessor.S(this.ProcessedImage, threshold);
                    break;
                default:
                    throw new ImGearOCRException(BVD.B(5728) + reductionMode + BVD.B(5759));
            }
        }

        public override void Invert(ImGearRectangle rect)
        {
            // Only the given rectangle of the working copy is inverted; geometry is unchanged, so
            // nothing is recorded.
            CleanupProcessor.BB(this.ProcessedImage, rect);
        }

        public override void Invert()
        {
            // Convert Image to Black and white with 
            ImGearRectangle aRect = new ImGearRectangle(0, 0, this.Width, this.Height);
            // The rectangle spans the working copy's current size, which can differ from the
            // original's after a 90 or 270 degree turn.
            Invert(aRect);
        }


        public override ImGearRasterPage Export()
        {
            return(this.ProcessedImage.Clone() as ImGearRasterPage);
        }


        public override void Despeckle()
        {
            CleanupProcessor.Q(this.ProcessedImage);
        }

        public override bool DetectBlankPage()
        {
            // The default check uses 12 as the largest noise object size and does not remove punch
            // holes before counting.
            return (DetectBlankPage(12, false));
        }


        public override bool DetectBlankPage(int maximumNoiseObjectSize, bool ignoreHolePunches)
        {
            // Every cleanup step below acts on this clone rather than on ProcessedImage.
            ImGearRasterPage blankPageTestPage = (ImGearRasterPage)ProcessedImage.Clone();
            if (blankPageTestPage.DIB.BitDepth != 1)
            {
                // Non-1-bit clones are reduced with the same call ReduceToBitonal uses for GLOBAL.
                CleanupProcessor.R(blankPageTestPage);
            }

            ImGearIC.InvertBlackImage(blankPageTestPage, 90);
            ImGearIC.CleanBorders(blankPageTestPage, null);
            // Border widths are 5% of the width and 4% of the height, capped at 25 and 20; a 2550
            // by 3300 page gives 127 and 132, so 25 and 20 are used, while a 300-wide page uses
            // 15.
            Int32 leftRightBorderSize = (Int32)System.Math.Floor(.05 * blankPageTestPage.DIB.Width);
            Int32 topBottomBorderSize = (Int32)System.Math.Floor(.04 * blankPageTestPage.DIB.Height);
            int maxLeftRightClean = 25, maxTopBottomClean = 20;

            int lrBorder = (leftRightBorderSize < maxLeftRightClean) ? leftRightBorderSize : maxLeftRightClean;
            int tbBorder = (topBottomBorderSize < maxTopBottomClean) ? topBottomBorderSize : maxTopBottomClean;

            ImGearICBorderOptions borderOptions = new ImGearICBorderOptions();
            borderOptions.nTopBorderSize = tbBorder;
            borderOptions.nBottomBorderSize = tbBorder;
            borderOptions.nLeftBorderSize = lrBorder;
            borderOptions.nRightBorderSize = lrBorder;
            ImGearIC.CleanBorders(blankPageTestPage, borderOptions);
            if (ignoreHolePunches)
            {
                ImGearIC.RemovePunchHoles(blankPageTestPage, new ImGearICPunchHoleOptions());
            }
            int numNoisey = ImGearIC.CheckForNoise(blankPageTestPage, maximumNoiseObjectSize);

            // The page counts as blank only when no noise objects are found; one or more means not
            // blank.
            if (numNoisey == 0)
            {
                return true; 
            }
            return false; // not blank
        }


        public override void Clear(ImGearRectangle rect)
        {
            CleanupProcessor.P(this.ProcessedImage, rect);
        }

        public override void Orient(ImGearOCROrientationMode orientation)
        {
            ImGearRasterPage processedImage = ProcessedImage;

            switch (orientation)
            {
                // NO, and any value with no case below, leave the page and the record untouched.
                case ImGearOCROrientationMode.NO:
                    {
                        break;
                    }

                // AUTO detects the orientation and calls back into this method with the detected
                // mode.
                case ImGearOCROrientationMode.AUTO:
                    {
                        PerformAutoOrient();
                        break;
                    }
                case ImGearOCROrientationMode.RIGHT:
                    {
                        ImGearProcessing.Rotate(processedImage, ImGearRotationValues.VALUE_90);
                        RecordRotationAngle(90);
                        break;
                    }
                case ImGearOCROrientationMode.LEFT:
                    {
                        ImGearProcessing.Rotate(processedImage, ImGearRotationValues.VALUE_270);
                        RecordRotationAngle(270);
                        break;
                    }
                case ImGearOCROrientationMode.DOWN:
                    {
                        ImGearProcessing.Rotate(processedImage, ImGearRotationValues.VALUE_180);
                        RecordRotationAngle(180);
                        break;
                    }
                case ImGearOCROrientationMode.FLIPPED:
                    {
                        ImGearProcessing.Flip(processedImage, ImGearFlipModes.HORIZONTAL);
                        RecordFlip();
                        break;
                    }
                // Flipped cases flip first, then rotate, and record in that same order so the pair
                // stays flip-then-rotate; LEFT_FLIPPED on a fresh page leaves flip true and angle
                // 270.
                case ImGearOCROrientationMode.LEFT_FLIPPED:
                    {
                        ImGearProcessing.Flip(processedImage, ImGearFlipModes.HORIZONTAL);
                        ImGearProcessing.Rotate(processedImage, ImGearRotationValues.VALUE_270);
                        RecordFlip();
                        RecordRotationAngle(270);
                        break;
                    }
                case ImGearOCROrientationMode.RIGHT_FLIPPED:
                    {
                        ImGearProcessing.Flip(processedImage, ImGearFlipModes.HORIZONTAL);

                        ImGearProcessing.Rotate(processedImage, ImGearRotationValues.VALUE_90);
                        RecordFlip();
                        RecordRotationAngle(90);

                        break;
                    }
                case ImGearOCROrientationMode.DOWN_FLIPPED:
                    {
                        // A vertical flip equals a horizontal flip followed by a 180 degree turn,
                        // so it is recorded that way through RecordFlipAndRotate180.
                        ImGearProcessing.Flip(processedImage, ImGearFlipModes.VERTICAL);
                        RecordFlipAndRotate180();

                        break;
                    }
            }
        }

        private void RecordFlipAndRotate180()
        {
            // This is order sensitive - at this point, the order of operations was Horizontal Flip, then Rotate
            // So while we could Record a Rotation then a Flip, we need to take this into account and
            // do the ops recorded in reverse
            // Record a Flip and a Roatate

            this.RecordRotationAngle(90);
            RecordFlip();
            // The net record equals a flip followed by +180 modulo 360: from a fresh page it
            // leaves flip true and angle -180, which turns the same way as 180.
            this.RecordRotationAngle(-90);
        }

        private void RecordFlip()
        {
            // Toggling rather than setting lets two flips cancel out.
            this.RecordedHorizontalFlip = !this.RecordedHorizontalFlip;

            // A flip after a turn by a equals a turn by -a after a flip, so negating keeps the
            // flip first; angle 90 followed by RecordFlip gives flip true and -90.
            this.RecordedRotationAngle = -this.RecordedRotationAngle;
            // Keep the rotation amount within one turn
            this.RecordedRotationAngle = this.RecordedRotationAngle % 360;
        }
        
        /// <summary>
        /// Records the rotation.
        /// -- No normalizing to non-relative coordinates, implementation is dependent on sequence.
        ///</summary>
        /// <param name="angle">
        /// Angle.
        ///</param>
        private void RecordRotationAngle(Double angle)
        {
            // Add the current value of the RecordedRotationAngle to the new angle
            this.RecordedRotationAngle = this.RecordedRotationAngle + angle;

            // Keep the rotation amount within one turn
            this.RecordedRotationAngle = this.RecordedRotationAngle % 360;
        }

    }
}
