namespace A {
    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.Formats.TIF;
    using ImageGear.Processing;
    using System;
    
    internal class DngFormat: LY {
        private static readonly string RawProcessingParameterName = BUB.B(153);
        private static readonly string ColorConversionParameterName = BUB.B(200);
        private static readonly string ToneCurveParameterName = BUB.B(251);
        private static readonly string AsShotNeutralParameterName = BUB.B(2799);
        
        public DngFormat() : base() {
            this.SetFormatInfo();
            this.AddControlParameters();
        }
        
        internal static ImGearMetadataNode JY(ImGearMetadataTree tree, int tag) {
            return tree.Children.LookUp(tag);
        }
        
        private void AddControlParameters() {
            this.G.B(new ImGearControlParameter(DngFormat.RawProcessingParameterName, true));
            this.G.B(new ImGearControlParameter(DngFormat.ColorConversionParameterName, true));
            this.G.B(new ImGearControlParameter(DngFormat.ToneCurveParameterName, true));
            this.G.B(new ImGearControlParameter(DngFormat.AsShotNeutralParameterName, true));
        }
        
        public override BY PP() {
            DngFormat.DngLoadOptions options = new DngFormat.DngLoadOptions();
            options.J = (bool)base.G.GetByName(DngFormat.RawProcessingParameterName).Value;
            options.K = (bool)base.G.GetByName(DngFormat.ColorConversionParameterName).Value;
            options.L = (bool)base.G.GetByName(DngFormat.ToneCurveParameterName).Value;
            options.M = (bool)base.G.GetByName(DngFormat.AsShotNeutralParameterName).Value;
            return options;
        }
        
        private void SetFormatInfo() {
            this.A = ImGearFormats.DNG;
            this.B = BUB.B(2474);
            this.C = BUB.B(2481);
            this.D = BUB.B(2498);
        }
        
        public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options) {
            ImGearException.ThrowError(ImGearErrorCodes.XFOperationCanceled, BUB.B(1));
            return new DngFormat.DngImageInfo(stream);
        }
        
        public override bool JP(VDB stream) {
            ImGearException.ThrowError(ImGearErrorCodes.XFOperationCanceled, BUB.B(1));
            return false;
        }
        
        public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options, CY detection, ImGearLoadOptions loadOptions) {
            DngFormat.DngImageInfo raw = new DngFormat.DngImageInfo(stream);
            raw.OF = ((SCC)(ImGearFileFormats.Filters.Get(ImGearFormats.TIF)));
            ImGearMetadataTree metadata = ((ImGearMetadataTree)(detection.A.Child));
            if ((metadata == null)) {
                metadata = raw.OF.KMB(stream, 0);
                if ((metadata == null)) {
                    ImGearException.ThrowError(ImGearErrorCodes.XFMetadataHeaderIsMissing, BUB.B(2317));
                }
            }
            if (loadMetadata) {
                raw.MM(((ImGearMetadataTree)(metadata.Clone())));
            }
            SCC.FormatOptions tiffOptions = ((SCC.FormatOptions)(new SCC().PP()));
            tiffOptions.QC = true;
            raw.NF = ((SCC.TagWriter)(raw.OF.RP(stream, pageIndex, loadMetadata, tiffOptions, detection, loadOptions)));
            raw.LM(metadata, options);
            DngFormat.DngLoadOptions rawOptions = ((DngFormat.DngLoadOptions)(options));
            raw.PF = new DngFormat.DngLoadOptions();
            raw.UE = rawOptions.J;
            raw.VE = rawOptions.K;
            raw.WE = rawOptions.L;
            raw.BG = rawOptions.M;
            return raw;
        }
        
        private static ImGearMetadataTree FindRawImageTree(ImGearMetadataTree tree) {
            ImGearMetadataTree result = null;
            foreach (ImGearMetadataNode node in tree.Children) {
                if (((node.Tag == 330) 
                            && (node is ImGearMetadataTree))) {
                    return ((ImGearMetadataTree)(node));
                }
            }
            return result;
        }
        
        public override ImGearRasterPage UP(IY loadState) {
            DngFormat.DngImageInfo raw = ((DngFormat.DngImageInfo)(loadState));
            ImGearRasterPage page = null;
            if (raw.GN) {
                if (((raw.AG == 2) 
                            && (raw.NF.JE[0] == 16))) {
                    page = new ImGearRasterPage(raw.UF, raw.TF, new ImGearColorSpace(ImGearColorSpaceIDs.CFA), new int[] {
                                16}, false);
                }
                else {
                    page = new ImGearRasterPage(raw.NF.E, raw.NF.F, new ImGearColorSpace(ImGearColorSpaceIDs.CFA), raw.NF.JE, false);
                }
            }
            else {
                page = raw.OF.UP(raw.NF);
            }
            page.Metadata.Child = raw.AL;
            page.DIB.ImageResolution = raw.NF.OD;
            return page;
        }
        
        private bool IsDngMetadata(ImGearMetadataTree tree) {
            bool result = false;
            if ((DngFormat.JY(tree, 50706) != null)) {
                if ((DngFormat.JY(tree, 330) != null)) {
                    if ((DngFormat.JY(tree, 273) != null)) {
                        result = true;
                    }
                    else {
                        result = (DngFormat.JY(tree, 324) != null);
                    }
                }
            }
            return result;
        }
        
        public static ImGearMetadataTree MY(VDB stream, ref CY detection) {
            SCC tiffFilter = ((SCC)(ImGearFileFormats.Filters.Get(ImGearFormats.TIF)));
            if (tiffFilter.JP(stream, ref detection)) {
                long offset = 0;
                ImGearMetadataTree tree = tiffFilter.KMB(stream, offset);
                if ((tree != null)) {
                    if ((tree.Children.Count > 0)) {
                        ImGearMetadataHead head = new ImGearMetadataHead(ImGearMetadataFormats.TIF);
                        head.Child = tree;
                        detection.A = head;
                        CameraRawFormatBase.LY(stream, detection, offset);
                        return tree;
                    }
                }
            }
            return null;
        }
        
        public override bool JP(VDB stream, ref CY detection) {
            if ((detection.A != null)) {
                if ((detection.A.Format == ImGearMetadataFormats.TIF)) {
                    return this.IsDngMetadata(((ImGearMetadataTree)(detection.A.Child)));
                }
            }
            ImGearMetadataTree tree = DngFormat.MY(stream, ref detection);
            if ((tree != null)) {
                return this.IsDngMetadata(tree);
            }
            return false;
        }
        
        public override JY ZP(VDB stream, int pageIndex, bool loadMetadata, BY options) {
            return new DngFormat.DngThumbnailInfo(stream);
        }
        
        public override ImGearRasterPage BQ(JY loadState) {
            DngFormat.DngThumbnailInfo state = ((DngFormat.DngThumbnailInfo)(loadState));
            return state.GF.UP(state.FF);
        }
        
        public override void AQ(ImGearRasterPage page, VDB stream, JY loadState) {
            DngFormat.DngThumbnailInfo state = ((DngFormat.DngThumbnailInfo)(loadState));
            state.GF.TP(page, stream, state.FF);
        }
        
        public override int WO(VDB stream, BY options) {
            return 1;
        }
        
        public override bool WP(IY loadState) {
            return false;
        }
        
        private void StoreStaggeredSample(int row, int column, short[] samples, ref int sampleIndex, short[] target, DngFormat.DngImageInfo raw, int stride) {
            int rowOffset = raw.HE;
            int columnOffset = raw.IE;
            row = (row - rowOffset);
            column = (column - columnOffset);
            int targetRow = row;
            int targetColumn = column;
            if ((raw.QF > 0)) {
                targetRow = (((row + raw.QF) 
                            - 1) 
                            - (column >> 1));
                targetColumn = (row + ((column + 1) >> 1));
            }
            if (((targetRow < raw.TF) 
                        && (targetColumn < raw.UF))) {
                target[((targetRow * stride) 
                        + targetColumn)] = samples[sampleIndex];
            }
            sampleIndex = (sampleIndex + 2);
        }
        
        private void ReadStaggeredImage(LBB image, VDB stream, DngFormat.DngImageInfo raw) {
            if ((raw.NF.JE[0] < 9)) {
                ImGearException.ThrowError(ImGearErrorCodes.XFUnsupportedBPP, BUB.B(2509));
            }
            if ((raw.NF.XG.Length > 1)) {
                ImGearException.ThrowError(ImGearErrorCodes.ImageGearDataError, BUB.B(2600));
            }
            int stride = image.GetRowStride();
            int rowSize = ((raw.NF.E * raw.NF.AJ) 
                        * 2);
            byte[] rowBuffer = new byte[rowSize];
            long position = stream.OB(raw.NF.XG[0], default(RDB));
            short[] target = ((short[])(image.GetRaster(0).Content));
            for (int row = 0; (row < raw.FE); row++) {
                if ((raw.NF.JE[0] == 16)) {
                    stream.MB(rowBuffer, 0, rowSize);
                    short[] samples = RAB.C((raw.NF.E * raw.NF.AJ), rowBuffer, 0, stream.BC);
                    int sampleIndex = 0;
                    for (int column = 0; (column < raw.GE); column++) {
                        this.StoreStaggeredSample(row, column, samples, ref sampleIndex, target, raw, stride);
                    }
                }
                else {
                    ImGearException.ThrowError(ImGearErrorCodes.ImageGearDataError, BUB.B(2693));
                }
            }
        }
        
        private void ReadFirstChannel(LBB image, VDB stream, DngFormat.DngImageInfo raw) {
            if ((raw.NF.JE[0] < 9)) {
                ImGearException.ThrowError(ImGearErrorCodes.XFUnsupportedBPP, BUB.B(2509));
            }
            if ((raw.NF.XG.Length > 1)) {
                ImGearException.ThrowError(ImGearErrorCodes.ImageGearDataError, BUB.B(2600));
            }
            int rowSize = ((raw.NF.E * raw.NF.AJ) 
                        * 2);
            byte[] rowBuffer = new byte[rowSize];
            stream.OB(raw.NF.XG[0], default(RDB));
            for (int row = 0; (row < raw.NF.F); row++) {
                stream.MB(rowBuffer, 0, rowSize);
                short[] samples = RAB.C((raw.NF.E * raw.NF.AJ), rowBuffer, 0, stream.BC);
                ImGearArrayRef raster = image.GetRaster(row);
                short[] target = ((short[])(raster.Content));
                for (int column = 0; (column < raw.NF.E); column++) {
                    target[(raster.Offset + column)] = samples[(raw.NF.AJ * column)];
                }
            }
        }
        
        public override void TP(ImGearRasterPage page, VDB stream, IY loadState) {
            DngFormat.DngImageInfo raw = ((DngFormat.DngImageInfo)(loadState));
            ImGearDIB dib = page.DIB;
            ImGearRectangle cropRect;
            ImGearTIFFCompression compression = raw.NF.RG;
            if ((compression == ImGearTIFFCompression.ImageGearTIFFNone)) {
                if ((raw.NF.AJ == 2)) {
                    if ((raw.AG == 2)) {
                        this.ReadStaggeredImage(((LBB)(page.DIB)), stream, raw);
                    }
                    else {
                        this.ReadFirstChannel(((LBB)(page.DIB)), stream, raw);
                    }
                }
                else {
                    raw.OF.TP(page, stream, raw.NF);
                }
            }
            else {
                WZB tileFilter = ImGearCommonFormats.B();
                for (int tile = 0; (tile < raw.NF.XG.GetLength(0)); tile++) {
                    stream.OB(raw.NF.XG[tile], default(RDB));
                    byte[] tileData;
                    if (((tile + 1) 
                                < raw.NF.XG.GetLength(0))) {
                        tileData = stream.LC((raw.NF.XG[(tile + 1)] - raw.NF.XG[tile]));
                    }
                    else {
                        tileData = stream.LC((((int)(stream.JB)) - raw.NF.XG[tile]));
                    }
                    VDB tileStream = VDB.YB(tileData);
                    ImGearRasterPage tilePage = ((ImGearRasterPage)(tileFilter.KP(tileStream, 0, App.Core.PageMode.None, new WZB.JpegOptions())));
                    if ((raw.NF.XG.GetLength(0) > 1)) {
                        int bitsPerChannel = tilePage.DIB.BitsPerChannel;
                        if (((bitsPerChannel == 16) 
                                    && (((int)(raw.NF.BJ)) == -30644) 
                                    && (raw.NF.AJ > 1))) {
                            bitsPerChannel = 8;
                        }
                        switch (bitsPerChannel) {
                            case 8:
                                {
                                    int tilesAcross = ((page.DIB.Width / raw.NF.JJ) 
                                                + (((page.DIB.Width % raw.NF.JJ) 
                                                > 0) 
                                                ? 1 : 0));
                                    int tileColumn = (tile % tilesAcross);
                                    int tileRow = (tile / tilesAcross);
                                    int left = (raw.NF.JJ * tileColumn);
                                    int top = (raw.NF.KJ * tileRow);
                                    ImGearRasterProcessing.Merge(page, tilePage, left, top, ImGearMergeModes.ImageGearMergePasteOr);
                                    break;
                                }
                            case 16:
                                {
                                    ImGearArrayRef targetRaster = page.DIB.GetRaster(0);
                                    short[] target = ((short[])(targetRaster.Content));
                                    ImGearArrayRef sourceRaster = tilePage.DIB.GetRaster(0);
                                    short[] source = ((short[])(sourceRaster.Content));
                                    int channels = tilePage.DIB.ChannelCount;
                                    if ((channels != 3)) {
                                        channels = 1;
                                    }
                                    int rowLength = (page.DIB.Width * channels);
                                    int tileRowLength = (raw.NF.JJ * channels);
                                    int tilesAcross = ((rowLength / tileRowLength) 
                                                + (((rowLength % tileRowLength) 
                                                > 0) 
                                                ? 1 : 0));
                                    int tileStart = (((tile / tilesAcross) 
                                                * (raw.NF.KJ 
                                                * rowLength)) 
                                                + (tileRowLength 
                                                * (tile % tilesAcross)));
                                    for (int sample = 0; (sample < source.GetLength(0)); sample = (sample + raw.NF.AJ)) {
                                        int pixel = (sample / raw.NF.AJ);
                                        int pixelOffset = (((pixel / tileRowLength) 
                                                    * rowLength) 
                                                    + (pixel % tileRowLength));
                                        int targetIndex = (pixelOffset + tileStart);
                                        if ((((tileRowLength * (tile % tilesAcross)) 
                                                    + (pixel % tileRowLength)) 
                                                    < rowLength)) {
                                            if (((target.GetLength(0) <= targetIndex) 
                                                        || (source.GetLength(0) <= sample))) {
                                                break;
                                            }
                                            target[targetIndex] = source[sample];
                                        }
                                    }
                                    break;
                                }
                            default:
                                ImGearException.ThrowError(ImGearErrorCodes.ImageGearDataError, BUB.B(2724));
                                break;
                        }
                    }
                    else {
                        if ((tilePage.DIB.ChannelCount == 1)) {
                            if ((tilePage.DIB.Width 
                                        == (page.DIB.Width * 2))) {
                                if ((tilePage.DIB.Height 
                                            == (page.DIB.Height / 2))) {
                                    if ((tilePage.DIB.BitsPerChannel == page.DIB.BitsPerChannel)) {
                                        System.Array source = ((short[])(tilePage.DIB.GetRaster(0).Content));
                                        ImGearArrayRef targetRaster = page.DIB.GetRaster(0);
                                        System.Array target = ((short[])(targetRaster.Content));
                                        if ((target.Length == source.Length)) {
                                            System.Array.Copy(source, target, source.Length);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (((raw.NF.AJ == 2) 
                        && (raw.AG > 1))) {
                raw.LG.A = (raw.LG.A - (System.Math.Log(System.Math.Pow(2, raw.LG.A)) / System.Math.Log(2)));
            }
            cropRect = new ImGearRectangle(((raw.GE - raw.EE) 
                            / 2), ((raw.FE - raw.DE) 
                            / 2), raw.EE, raw.DE);
            if ((raw.ZF != null)) {
                cropRect.Left = System.Math.Max(cropRect.Left, raw.ZF[0]);
                cropRect.Top = System.Math.Max(cropRect.Top, raw.ZF[1]);
            }
            if ((raw.YF != null)) {
                cropRect.Right = (cropRect.Left + System.Math.Min(cropRect.Width, raw.YF[0]));
                cropRect.Bottom = (cropRect.Top + System.Math.Min(cropRect.Height, raw.YF[1]));
            }
            if (raw.UE) {
                short[] linearization = raw.MG;
                if ((((page.DIB.BitsPerChannel == 16) 
                            || ((linearization != null) 
                            && ((ushort)(linearization[(linearization.Length - 1)]) > 255)))
                            && (page.DIB.ChannelDepths[0] < 16))) {
                    int[] depths = new int[page.DIB.ChannelCount];
                    for (int channel = 0; (channel < page.DIB.ChannelCount); channel++) {
                        depths[channel] = 16;
                    }
                    ImGearRasterProcessing.ChangeChannelDepths(page, depths, true);
                }
                dib = page.DIB;
                if ((linearization != null)) {
                    short[] samples = ((short[])(dib.GetRaster(0).Content));
                    for (int index = 0; (index < samples.GetLength(0)); index++) {
                        int value = (ushort)samples[index];
                        if ((value < linearization.Length)) {
                            samples[index] = linearization[value];
                        }
                        else {
                            samples[index] = linearization[(linearization.Length - 1)];
                        }
                    }
                }
                CameraRawBlackLevels blackLevels = raw.GG;
                int[] activeArea = raw.IG;
                ImGearRectangle area;
                if (((activeArea != null) 
                            && (raw.GN == false))) {
                    area = new ImGearRectangle(activeArea[1], activeArea[0], (activeArea[3] - activeArea[1]), (activeArea[2] - activeArea[0]));
                }
                else {
                    area = new ImGearRectangle(page.DIB.Width, page.DIB.Height);
                }
                ImGearCameraRawProcessing.C(page, blackLevels, area);
                uint whiteLevel = raw.HG;
                if (((page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.CFA) 
                            && (page.DIB.ChannelDepths[0] > 16))) {
                    ImGearRasterProcessing.ChangeChannelDepths(page, new int[] {
                                16}, true);
                }
                int blackLevel = 0;
                if ((blackLevels.A == null)) {
                    blackLevel = 0;
                }
                else {
                    for (int row = 0; (row < blackLevels.A.GetLength(0)); row++) {
                        for (int column = 0; (column < blackLevels.A.GetLength(1)); column++) {
                            blackLevel = (blackLevel + blackLevels.A[row, column]);
                        }
                    }
                }
                if ((blackLevel > 0)) {
                    blackLevel = (blackLevel / (blackLevels.A.GetLength(0) * blackLevels.A.GetLength(1)));
                }
                double deltaH = 0;
                double deltaV = 0;
                if ((blackLevels.B != null)) {
                    for (int index = 0; (index < blackLevels.B.GetLength(0)); index++) {
                        deltaH = (deltaH + blackLevels.B[index]);
                    }
                    deltaH = (deltaH / blackLevels.B.GetLength(0));
                }
                if ((blackLevels.C != null)) {
                    for (int index = 0; (index < blackLevels.C.GetLength(0)); index++) {
                        deltaV = (deltaV + blackLevels.C[index]);
                    }
                    deltaV = (deltaV / blackLevels.C.GetLength(0));
                }
                blackLevel = (blackLevel + ((int)((deltaH + deltaV))));
                double contrast = (65535d / (((long)(whiteLevel)) 
                            - blackLevel));
                ImGearRasterProcessing.AdjustContrast(page, contrast, 0, 1);
                if (((page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.CFA) 
                            && (raw.FG != null))) {
                    ImGearRasterProcessing.Demosaic(page, area, raw.FG, raw.JG, new Imaging.ProcessorBase());
                }
                if (raw.GN) {
                    ImGearProcessing.Rotate(page, 45, ImGearRotationModes.ImageGearRotateCrop, null);
                    int width = ((int)((raw.QF / System.Math.Sqrt(0.5))));
                    int height = ((int)(((raw.TF - raw.QF) 
                                    / System.Math.Sqrt(0.5))));
                    cropRect.Left = ((page.DIB.Width - width) 
                                / 2);
                    cropRect.Top = ((page.DIB.Height - height) 
                                / 2);
                    cropRect.Right = (cropRect.Left + width);
                    cropRect.Bottom = (cropRect.Top + height);
                }
#if FILTERS_WITHOUT_CODE
                // a step between demosaic and crop that the repository has no code for (README)
                CameraRawFormatBase.QY(page);
#endif
                ImGearProcessing.Crop(page, cropRect.Left, cropRect.Top, cropRect.Width, cropRect.Height);
                if (((raw.GN == false) 
                            && (raw.XF != null) 
                            && (raw.XF[1] != 1))) {
                    ImGearProcessing.Resize(page, page.DIB.Width, ((int)((page.DIB.Height * (raw.XF[1] / raw.XF[0])))), new ImGearInterpolationOptions(ImGearInterpolations.ImGearBSplineInterpolation, default(KX)));
                    cropRect.Right = (cropRect.Left + page.DIB.Width);
                    cropRect.Bottom = (cropRect.Top + page.DIB.Height);
                }
            }
            if (raw.VE) {
                if ((page.DIB.ChannelCount > 1)) {
                    DngFormat.DngColorCalibration color = raw.KG;
                    if ((color == null)) {
                        return;
                    }
                    ImGearDoublePoint whitePoint = color.I;
                    if (((color.H == null) 
                                && ((whitePoint.X == 0) 
                                && (whitePoint.Y == 0)))) {
                        whitePoint = new ImGearWhiteBalance(ImGearWhiteBalancePreset.ImageGearCameraWB).GetWhiteXY();
                    }
                    IGDoubleMatrix analogBalance = null;
                    if ((color.A != null)) {
                        analogBalance = new IGDoubleMatrix(color.A.Length, color.A.Length);
                        for (int index = 0; (index < color.A.Length); index++) {
                            analogBalance.SetElem(index, index, color.A[index]);
                        }
                    }
                    IGDoubleMatrix calibration1 = null;
                    if ((color.B != null)) {
                        calibration1 = new IGDoubleMatrix(color.B);
                    }
                    IGDoubleMatrix calibration2 = null;
                    if ((color.E != null)) {
                        calibration2 = new IGDoubleMatrix(color.E);
                    }
                    IGDoubleMatrix colorMatrix1 = new IGDoubleMatrix(color.C);
                    IGDoubleMatrix colorMatrix2 = ((color.F == null) 
                                ? null : new IGDoubleMatrix(color.F));
                    IGDoubleMatrix cameraMatrix1 = colorMatrix1;
                    if (((calibration1 != null) 
                                && (0 < (calibration1.GetRowCount() * calibration1.GetColCount())))) {
                        cameraMatrix1 = (calibration1 * cameraMatrix1);
                    }
                    IGDoubleMatrix cameraMatrix2 = colorMatrix2;
                    if (((calibration2 != null) 
                                && (0 
                                < (calibration2.GetRowCount() * calibration2.GetColCount())))) {
                        cameraMatrix2 = (calibration2 * cameraMatrix2);
                    }
                    if ((analogBalance != null)) {
                        cameraMatrix1 = (analogBalance * cameraMatrix1);
                        if ((cameraMatrix2 != null)) {
                            cameraMatrix2 = (analogBalance * cameraMatrix2);
                        }
                    }
                    if ((raw.BG == false)) {
                        IGDoubleMatrix neutralSource = ((colorMatrix2 == null) 
                                    ? colorMatrix1 : colorMatrix2);
                        if ((neutralSource != null)) {
                            color.H = new double[neutralSource.GetRowCount()];
                            for (int row = 0; (row < color.H.Length); row++) {
                                double sum = 0;
                                for (int column = 0; (column < neutralSource.GetColCount()); column++) {
                                    sum = (sum + neutralSource.GetElem(row, column));
                                }
                                color.H[row] = sum;
                            }
                        }
                    }
                    if ((color.H != null)) {
                        whitePoint = ImGearCameraRawProcessing.CalculateWhitePoint(cameraMatrix1, color.D, cameraMatrix2, color.G, color.H);
                    }
                    double[,] cameraToRgb = ImGearCameraRawProcessing.CalculateCameraToRGBMatrix(cameraMatrix1, color.D, cameraMatrix2, color.G, whitePoint);
                    ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), cameraToRgb);
                }
            }
            if (raw.WE) {
                if ((page.DIB.ChannelCount > 1)) {
                    DngFormat.DngExposure exposure = raw.LG;
                    ImGearLUT tone = ImGearCameraRawProcessing.BuildToneLUT(16, (exposure.B * exposure.C), exposure.A);
                    ImGearLUT sRGB = ImGearCameraRawProcessing.BuildSRGBGammaLUT(16);
                    ImGearLUT combined = tone.Concatenate(sRGB);
                    ImGearMultichannelLUT channelLuts = new ImGearMultichannelLUT(3);
                    for (int channel = 0; (channel < 3); channel++) {
                        channelLuts[channel] = combined;
                    }
                    ImGearRasterProcessing.TransformWithLUT(page, channelLuts);
                }
            }
            page.Orientation.Value = raw.NF.XE;
        }
        
        public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool multiPage) {
            return null;
        }
        
        public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options) {
        }
        
        public class DngLoadOptions: BY {
            
            public bool J;
            
            public bool K;
            
            public bool L;
            
            public bool M;
            
            public DngLoadOptions() : base() {
            }
        }
        
        internal class DngColorCalibration {
            public double[] A;
            public double[,] B;
            public double[,] C;
            public ImGearIlluminant D;
            public double[,] E;
            public double[,] F;
            public ImGearIlluminant G;
            public double[] H;
            public ImGearDoublePoint I;
            public bool J;
            public DngColorCalibration() {
            }
        }
        internal class DngExposure {
            public double A;
            public double B;
            public double C;
            public DngExposure() {
                this.SetDefaults();
            }
            public DngExposure(ImGearMetadataTree tree) {
                this.SetDefaults();
                ImGearMetadataNode node = tree.Children.L(ImGearTIFTagIDs.BaselineExposure);
                if ((node != null)) {
                    object data = ((ImGearMetadataLeaf)(node)).Data;
                    this.A = ((ImGearRationalInt)(data)).ToDouble();
                }
                node = tree.Children.L(ImGearTIFTagIDs.ShadowScale);
                if ((node != null)) {
                    object data = ((ImGearMetadataLeaf)(node)).Data;
                    this.C = (this.C * ((ImGearRationalInt)(data)).ToDouble());
                }
            }
            private void SetDefaults() {
                this.A = -0.5;
                this.B = 5;
                this.C = 1;
            }
        }
        
        internal class DngImageInfo: IY {
            
            public SCC.TagWriter NF;
            
            public SCC OF;
            
            public DngFormat.DngLoadOptions PF;
            
            public string ME;
            
            public string NE;
            
            public string OE;
            
            public ImGearRectangle RE;
            
            public int QF;
            
            public int RF;
            
            public int SF;
            
            public int TF;
            
            public int UF;
            
            public double[] XF;
            
            public int[] YF;
            
            public int[] ZF;
            
            public int DE;
            
            public int EE;
            
            public int FE;
            
            public int GE;
            
            public int HE;
            
            public int IE;
            
            public double[] PE;
            
            public int[] QE;
            
            public uint SE;
            
            public int AG;
            
            public bool UE;
            
            public bool VE;
            
            public bool WE;
            
            public bool BG;
            
            public VDB CG;
            
            public ImGearMetadataTree EG;
            
            public ImGearCFAColor[,] FG;
            
            public CameraRawBlackLevels GG;
            
            public uint HG;
            
            public int[] IG;
            
            public int JG;
            
            public DngFormat.DngColorCalibration KG;
            
            public DngFormat.DngExposure LG;
            
            public short[] MG;
            
            private int loadStatus;
            
            public DngImageInfo(VDB stream) : base() {
                this.ME = string.Empty;
                this.NE = string.Empty;
                this.OE = string.Empty;
                this.RE = new ImGearRectangle(0, 0, 0, 0);
                this.loadStatus = -1;
                this.CG = stream;
            }
            
            public bool EN {
                get {
                    return (this.loadStatus == 1);
                }
            }
            
            public bool FN {
                get {
                    return true;
                }
            }
            
            public bool GN {
                get {
                    if ((((this.NF.RG == ImGearTIFFCompression.ImageGearTIFFNone) 
                                && (this.AG == 2)) 
                                && (this.NF.AJ == 2))) {
                        return true;
                    }
                    return false;
                }
            }
            
            private CameraRawBlackLevels ReadBlackLevels(ImGearMetadataTree tree) {
                CameraRawBlackLevels levels;
                levels = default(CameraRawBlackLevels);
                ImGearMetadataNode repeatNode = tree.Children.L(ImGearTIFTagIDs.BlackLevelRepeatDim);
                ImGearMetadataNode levelNode = tree.Children.L(ImGearTIFTagIDs.BlackLevel);
                if (((repeatNode != null) 
                            || (levelNode != null))) {
                    short[] repeat = ((repeatNode != null) 
                                ? ((short[])(((ImGearMetadataLeaf)(repeatNode)).Data)) : new short[] {
                                1,
                                1});
                    if ((repeat.Length < 2)) {
                        ImGearException.ThrowError(ImGearErrorCodes.XFTIFTagFrmameNotFound);
                    }
                    ImGearRationalInt[] values;
                    if ((((ImGearMetadataLeaf)(levelNode)).Data is ImGearRationalInt)) {
                        values = new ImGearRationalInt[1];
                        values[0] = ((ImGearRationalInt)(((ImGearMetadataLeaf)(levelNode)).Data));
                    }
                    else {
                        if ((((ImGearMetadataLeaf)(levelNode)).Data is short[])) {
                            short[] shortValues = ((short[])(((ImGearMetadataLeaf)(levelNode)).Data));
                            values = new ImGearRationalInt[shortValues.Length];
                            for (int index = 0; (index < shortValues.Length); index++) {
                                values[index].Numerator = shortValues[index];
                                values[index].Denominator = 1;
                            }
                        }
                        else {
                            if ((((ImGearMetadataLeaf)(levelNode)).Data is int[])) {
                                int[] intValues = ((int[])(((ImGearMetadataLeaf)(levelNode)).Data));
                                values = new ImGearRationalInt[intValues.Length];
                                for (int index = 0; (index < intValues.Length); index++) {
                                    values[index].Numerator = intValues[index];
                                    values[index].Denominator = 1;
                                }
                            }
                            else {
                                values = ((ImGearRationalInt[])(((ImGearMetadataLeaf)(levelNode)).Data));
                            }
                        }
                    }
                    if ((((repeat[0] < 0) 
                                || (repeat[1] < 0)) 
                                || ((repeat[0] * repeat[1]) > values.Length))) {
                        ImGearException.ThrowError(ImGearErrorCodes.ImageGearDataError);
                    }
                    levels.A = new int[repeat[0], repeat[1]];
                    for (int row = 0; (row < repeat[0]); row++) {
                        for (int column = 0; (column < repeat[1]); column++) {
                            levels.A[row, column] = ((int)(values[((row * repeat[1]) + column)].ToDouble()));
                        }
                    }
                }
                repeatNode = tree.Children.L(ImGearTIFTagIDs.BlackLevelDeltaH);
                if ((repeatNode != null)) {
                    ImGearRationalInt[] deltas = ((ImGearRationalInt[])(((ImGearMetadataLeaf)(repeatNode)).Data));
                    levels.B = new int[deltas.GetLength(0)];
                    for (int index = 0; (index < deltas.GetLength(0)); index++) {
                        levels.B[index] = ((int)(deltas[index].ToDouble()));
                    }
                }
                repeatNode = tree.Children.L(ImGearTIFTagIDs.BlackLevelDeltaV);
                if ((repeatNode != null)) {
                    ImGearRationalInt[] deltas = ((ImGearRationalInt[])(((ImGearMetadataLeaf)(repeatNode)).Data));
                    levels.C = new int[deltas.GetLength(0)];
                    for (int index = 0; (index < deltas.GetLength(0)); index++) {
                        levels.C[index] = ((int)(deltas[index].ToDouble()));
                    }
                }
                return levels;
            }
            
            private uint ReadWhiteLevel(ImGearMetadataTree tree) {
                ImGearMetadataNode node = tree.Children.L(ImGearTIFTagIDs.WhiteLevel);
                if ((node == null)) {
                    return 65535;
                }
                object data = ((ImGearMetadataLeaf)(node)).Data;
                if ((data is short[])) {
                    return ((ushort)(SCC.GMB(data)[0]));
                }
                return ((ushort)(SCC.WEB(data)));
            }
            
            private ImGearCFAColor[,] ReadCfaPattern(ImGearMetadataTree tree) {
                ImGearMetadataNode node = tree.Children.L(ImGearTIFTagIDs.CFARepeatPatternDim);
                if ((node == null)) {
                    return null;
                }
                short[] dimensions = ((short[])(((ImGearMetadataLeaf)(node)).Data));
                if ((dimensions.Length < 2)) {
                    ImGearException.ThrowError(ImGearErrorCodes.ImageGearDataError);
                }
                int rows = dimensions[0];
                int columns = dimensions[1];
                node = tree.Children.L(ImGearTIFTagIDs.CFAPattern);
                byte[] colors = ((byte[])(((ImGearMetadataLeaf)(node)).Data));
                if (((((rows < 0) 
                            || (columns < 0)) 
                            || (colors == null)) 
                            || ((rows * columns) > colors.Length))) {
                    ImGearException.ThrowError(ImGearErrorCodes.ImageGearDataError);
                }
                ImGearCFAColor[,] pattern = new ImGearCFAColor[rows, columns];
                for (int row = 0; (row < rows); row++) {
                    for (int column = 0; (column < columns); column++) {
                        pattern[row, column] = ((ImGearCFAColor)(colors[((row * columns) + column)]));
                    }
                }
                return pattern;
            }
            
            private DngFormat.DngColorCalibration ReadColorCalibration(ImGearMetadataTree tree) {
                DngFormat.DngColorCalibration color = new DngFormat.DngColorCalibration();
                ImGearMetadataLeaf leaf;
                ImGearRationalInt[] values;
                short illuminant;
                int rows = 3;
                int colorPlanes = 0;
                leaf = tree.Children.L(ImGearTIFTagIDs.CameraCalibration1);
                if ((leaf != null)) {
                    values = ((ImGearRationalInt[])(leaf.Data));
                    rows = (values.Length / 3);
                    color.B = new double[rows, 3];
                    for (int row = 0; (row < rows); row++) {
                        for (int column = 0; (column < 3); column++) {
                            color.B[row, column] = values[((row * 3) + column)].ToDouble();
                        }
                    }
                }
                leaf = tree.Children.L(ImGearTIFTagIDs.CameraCalibration2);
                if ((leaf != null)) {
                    values = ((ImGearRationalInt[])(leaf.Data));
                    rows = (values.Length / 3);
                    color.E = new double[rows, 3];
                    for (int row = 0; (row < rows); row++) {
                        for (int column = 0; (column < 3); column++) {
                            color.E[row, column] = values[((row * 3) + column)].ToDouble();
                        }
                    }
                }
                leaf = tree.Children.L(ImGearTIFTagIDs.ColorMatrix1);
                if ((leaf != null)) {
                    values = ((ImGearRationalInt[])(leaf.Data));
                    colorPlanes = rows = (values.Length / 3);
                    color.C = new double[rows, 3];
                    for (int row = 0; (row < rows); row++) {
                        for (int column = 0; (column < 3); column++) {
                            color.C[row, column] = values[((row * 3) + column)].ToDouble();
                        }
                    }
                }
                leaf = tree.Children.L(ImGearTIFTagIDs.CalibrationIlluminant1);
                if ((leaf != null)) {
                    illuminant = ((short)(leaf.Data));
                    color.D = ((ImGearIlluminant)(illuminant));
                }
                else {
                    color.D = ImGearIlluminant.StandardLampA;
                }
                leaf = tree.Children.L(ImGearTIFTagIDs.ColorMatrix2);
                if ((leaf != null)) {
                    values = ((ImGearRationalInt[])(leaf.Data));
                    rows = (values.Length / 3);
                    if ((colorPlanes > 0)) {
                        if ((rows > colorPlanes)) {
                            rows = colorPlanes;
                        }
                        else {
                            if ((rows < colorPlanes)) {
                                rows = 0;
                            }
                        }
                    }
                    else {
                        colorPlanes = rows;
                    }
                    if ((rows > 0)) {
                        color.F = new double[rows, 3];
                        for (int row = 0; (row < rows); row++) {
                            for (int column = 0; (column < 3); column++) {
                                color.F[row, column] = values[((row * 3) + column)].ToDouble();
                            }
                        }
                    }
                }
                leaf = tree.Children.L(ImGearTIFTagIDs.CalibrationIlluminant2);
                if ((leaf != null)) {
                    illuminant = ((short)(leaf.Data));
                    color.G = ((ImGearIlluminant)(illuminant));
                }
                else {
                    color.G = ImGearIlluminant.DeviceD65;
                }
                leaf = tree.Children.L(ImGearTIFTagIDs.AnalogBalance);
                if ((leaf != null)) {
                    values = ((ImGearRationalInt[])(leaf.Data));
                    int count = ((colorPlanes > 0) 
                                ? colorPlanes : values.Length);
                    int available = System.Math.Min(count, values.Length);
                    color.A = new double[count];
                    for (int index = 0; (index < available); index++) {
                        color.A[index] = values[index].ToDouble();
                    }
                    if ((count > values.Length)) {
                        for (int index = values.Length; (index < count); index++) {
                            color.A[index] = 1;
                        }
                    }
                }
                leaf = tree.Children.L(ImGearTIFTagIDs.AsShotNeutral);
                if ((leaf != null)) {
                    values = ((ImGearRationalInt[])(leaf.Data));
                    int count = ((colorPlanes > 0) 
                                ? colorPlanes : values.Length);
                    int available = System.Math.Min(count, values.Length);
                    color.H = new double[count];
                    for (int index = 0; (index < available); index++) {
                        color.H[index] = values[index].ToDouble();
                    }
                    if ((count > values.Length)) {
                        for (int index = values.Length; (index < count); index++) {
                            color.H[index] = 1;
                        }
                    }
                }
                leaf = tree.Children.L(ImGearTIFTagIDs.AsShotWhiteXY);
                if ((leaf != null)) {
                    values = ((ImGearRationalInt[])(leaf.Data));
                    color.I = new ImGearDoublePoint(values[0].ToDouble(), values[1].ToDouble());
                }
                color.J = false;
                return color;
            }
            
            private int ReadBayerGreenSplit(ImGearMetadataTree tree) {
                ImGearMetadataNode node = tree.Children.L(ImGearTIFTagIDs.BayerGreenSplit);
                if ((node == null)) {
                    return 0;
                }
                object data = ((ImGearMetadataLeaf)(node)).Data;
                if ((!(data is int))) {
                    return 0;
                }
                return ((int)(data));
            }
            
            public void LM(ImGearMetadataTree metadata, BY options) {
                ImGearMetadataTree rawTree = DngFormat.FindRawImageTree(metadata);
                if ((rawTree == null)) {
                    rawTree = metadata;
                    this.KG = null;
                    this.LG = new DngFormat.DngExposure();
                }
                else {
                    this.KG = this.ReadColorCalibration(metadata);
                    this.LG = new DngFormat.DngExposure(metadata);
                }
                if ((rawTree != null)) {
                    this.NF.AL = new ImGearMetadataTree(ImGearMetadataFormats.TIF, 20);
                    foreach (ImGearMetadataNode node in rawTree.Children) {
                        this.NF.AL.Children.Add(node.Clone());
                    }
                    this.NF.DP(new SCC.FormatOptions(), this.CG);
                    this.EG = rawTree;
                    this.FE = this.NF.F;
                    this.GE = this.NF.E;
                    ImGearMetadataLeaf leaf = rawTree.Children.L(ImGearTIFTagIDs.DefaultScale);
                    if ((leaf != null)) {
                        ImGearRationalInt[] scale = ((ImGearRationalInt[])(leaf.Data));
                        this.XF = new double[2] {
                                scale[0].ToDouble(),
                                scale[1].ToDouble()};
                    }
                    leaf = rawTree.Children.L(ImGearTIFTagIDs.DefaultCropOrigin);
                    if ((leaf != null)) {
                        this.ZF = SCC.FMB(leaf.Data, null);
                    }
                    leaf = rawTree.Children.L(ImGearTIFTagIDs.DefaultCropSize);
                    if ((leaf != null)) {
                        this.YF = SCC.FMB(leaf.Data, null);
                    }
                    leaf = metadata.Children.L(ImGearTIFTagIDs.Orientation);
                    if ((leaf != null)) {
                        this.NF.XE = ((ImGearOrientationModes)(SCC.WEB(leaf.Data)));
                    }
                    leaf = rawTree.Children.L(ImGearTIFTagIDs.LinearizationTable);
                    if ((leaf != null)) {
                        this.MG = SCC.GMB(leaf.Data);
                    }
                    else {
                        this.MG = null;
                    }
                    leaf = rawTree.Children.L(ImGearTIFTagIDs.ActiveArea);
                    if ((leaf != null)) {
                        this.IG = SCC.FMB(leaf.Data, null);
                    }
                    else {
                        this.IG = null;
                    }
                    leaf = rawTree.Children.L(ImGearTIFTagIDs.CFALayout);
                    if ((leaf != null)) {
                        this.AG = SCC.WEB(leaf.Data);
                    }
                    if ((((this.AG == 2) 
                                && (this.NF.RG == ImGearTIFFCompression.ImageGearTIFFNone)) 
                                && (this.NF.AJ == 2))) {
                        this.QF = ((this.GE + 1) 
                                    / 2);
                        this.UF = (this.FE + this.QF);
                        this.TF = (this.UF - 1);
                        this.RF = 0;
                        this.SF = 0;
                        this.FG = new ImGearCFAColor[2, 2];
                        this.FG[0, 0] = ImGearCFAColor.Green;
                        this.FG[0, 1] = ImGearCFAColor.Blue;
                        this.FG[1, 0] = ImGearCFAColor.Red;
                        this.FG[1, 1] = ImGearCFAColor.Green;
                    }
                    else {
                        this.FG = this.ReadCfaPattern(rawTree);
                    }
                    this.GG = this.ReadBlackLevels(rawTree);
                    this.HG = this.ReadWhiteLevel(rawTree);
                    this.EE = this.GE;
                    this.DE = this.FE;
                    this.JG = this.ReadBayerGreenSplit(rawTree);
                }
            }
            
            public override ImGearCompressions ZK {
                get {
                    return this.NF.ZK;
                }
            }
            
            public void MM(ImGearMetadataTree metadata) {
                this.B = metadata;
            }
        }
        
        internal class DngThumbnailInfo: JY {
            
            public SCC.TagWriter FF;
            
            public SCC GF;
            
            public DngThumbnailInfo(VDB stream) : base() {
                stream.OB(0, default(RDB));
                this.GF = ((SCC)(ImGearFileFormats.Filters.Get(ImGearFormats.TIF)));
                this.FF = (SCC.TagWriter)this.GF.RP(stream, 0, true, this.GF.PP(), new CY(), new ImGearLoadOptions());
            }
            
            public override ImGearCompressions ZK {
                get {
                    return this.FF.ZK;
                }
            }
        }
    }
}
