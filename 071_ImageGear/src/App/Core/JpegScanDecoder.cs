using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using Palettes;

namespace App.Core
{
    /// <summary>
    /// The JPEG entropy core: markers and their segments (tables, frame, scan, restart interval,
    /// application data), Huffman decoding of baseline, extended and progressive scans into
    /// coefficient blocks, the inverse DCT, upsampling and colour conversion into a page's rows;
    /// and the baseline encoder (colour conversion, downsampling, forward DCT, quantisation and
    /// Huffman coding with the standard tables). Arithmetic coding, lossless and 12-bit samples
    /// are not handled.
    /// The TIFF codec builds a state from its tags (old-style JPEG) or from a JPEG stream in a
    /// strip; the JPEG format goes through JpegCodec, whose frame is the same state.
    /// </summary>
    internal class JpegScanDecoder
    {
        /// <summary>
        /// The colour conversion between the coded components and the page.
        /// </summary>
        internal enum ColorTransform
        {
            None = 0,
            YCbCr = 1,
            Rgb = 2,
            Cmyk = 3,
        }

        /// <summary>
        /// The Adobe (APP14) transform flag: Unknown without one, Plain for untransformed
        /// components, YCbCr for YCbCr, Ycck for YCCK.
        /// </summary>
        internal enum JpegColorSpace
        {
            Unknown = 0,
            Plain = 1,
            YCbCr = 2,
            Ycck = 3,
        }

        internal struct JpegMarker
        {
            public KeyCode Code;
            public int Length;
        }

        internal class JpegFrameHeader
        {
            internal struct Component
            {
                public byte Id;
                public byte Sampling;
                public byte QuantTableIndex;

                public static byte PackSampling(int horizontal, int vertical)
                {
                    return (byte)((horizontal << 4) | (vertical & 15));
                }

                internal int H { get { return Math.Max(Sampling >> 4, 1); } }

                internal int V { get { return Math.Max(Sampling & 15, 1); } }
            }

            public KeyCode Code;
            public int Length;
            public byte Precision;
            public ushort Height;
            public ushort Width;
            public Component[] Components;
            public ColorTransform Transform;

            public JpegFrameHeader(KeyCode code, int length, byte precision, ushort height, ushort width, Component[] components)
            {
                Code = code;
                Length = length;
                Precision = precision;
                Height = height;
                Width = width;
                Components = components;
            }

            internal bool Progressive
            {
                get { return Code == KeyCode.SOF2 || Code == KeyCode.SOF6 || Code == KeyCode.SOF10 || Code == KeyCode.SOF14; }
            }

            internal int MaxH
            {
                get { int m = 1; foreach (Component c in Components) m = Math.Max(m, c.H); return m; }
            }

            internal int MaxV
            {
                get { int m = 1; foreach (Component c in Components) m = Math.Max(m, c.V); return m; }
            }
        }

        /// <summary>
        /// Up to four quantisation tables, each 64 values in zigzag order.
        /// </summary>
        internal class JpegQuantTables
        {
            internal int[][] Tables = new int[4][];

            internal JpegQuantTables()
            {
            }

            public JpegQuantTables(int[][] tables)
            {
                for (int i = 0; i < tables.Length && i < 4; i++)
                {
                    Tables[i] = tables[i];
                }
            }
        }

        internal class JpegHuffmanTables
        {
            /// <summary>
            /// One table: the number of codes of each length 1 to 16 and the symbols in code order.
            /// </summary>
            internal class Table
            {
                public byte Class;
                public byte Index;
                public byte[] Counts = new byte[16];
                public byte[] Symbols = new byte[0];
                private int[] maxCode;
                private int[] valuePointer;
                private int[] minCode;
                private int[] codes;
                private int[] sizes;

                internal int Decode(BitReader reader)
                {
                    if (maxCode == null)
                    {
                        Build();
                    }
                    int code = reader.ReadBit();
                    for (int length = 1; length <= 16; length++)
                    {
                        if (code <= maxCode[length])
                        {
                            return Symbols[valuePointer[length] + code - minCode[length]];
                        }
                        code = (code << 1) | reader.ReadBit();
                    }
                    return 0;
                }

                internal void Encode(BitWriter writer, int symbol)
                {
                    if (codes == null)
                    {
                        Build();
                    }
                    writer.Write(codes[symbol], sizes[symbol]);
                }

                private void Build()
                {
                    maxCode = new int[18];
                    valuePointer = new int[17];
                    minCode = new int[17];
                    codes = new int[256];
                    sizes = new int[256];
                    int code = 0;
                    int k = 0;
                    for (int length = 1; length <= 16; length++)
                    {
                        valuePointer[length] = k;
                        minCode[length] = code;
                        int count = Counts[length - 1];
                        for (int i = 0; i < count && k < Symbols.Length; i++, k++)
                        {
                            codes[Symbols[k]] = code;
                            sizes[Symbols[k]] = length;
                            code++;
                        }
                        maxCode[length] = count > 0 ? code - 1 : -1;
                        code <<= 1;
                    }
                    maxCode[17] = int.MaxValue;
                }
            }

            internal Table[] DC = new Table[4];
            internal Table[] AC = new Table[4];

            internal JpegHuffmanTables()
            {
            }

            public JpegHuffmanTables(Table[] dcTables, Table[] acTables)
            {
                for (int i = 0; dcTables != null && i < dcTables.Length && i < 4; i++)
                {
                    DC[i] = dcTables[i];
                }
                for (int i = 0; acTables != null && i < acTables.Length && i < 4; i++)
                {
                    AC[i] = acTables[i];
                }
            }

            /// <summary>
            /// Reads the 16 code counts and then the symbols, as the TIFF JPEG table tags hold them.
            /// </summary>
            public static Table ReadTable(BinaryStream stream, byte tableClass, int index)
            {
                Table table = new Table();
                table.Class = tableClass;
                table.Index = (byte)index;
                int total = 0;
                for (int i = 0; i < 16; i++)
                {
                    table.Counts[i] = stream.ReadByte();
                    total += table.Counts[i];
                }
                table.Symbols = stream.ReadBytes(total);
                return table;
            }

            internal static Table Create(byte tableClass, byte index, byte[] counts, byte[] symbols)
            {
                Table table = new Table();
                table.Class = tableClass;
                table.Index = index;
                table.Counts = counts;
                table.Symbols = symbols;
                return table;
            }
        }

        internal class JpegRestartInterval
        {
            public KeyCode Code;
            public int Length;
            public ushort Interval;

            public JpegRestartInterval(KeyCode code, int length, ushort interval)
            {
                Code = code;
                Length = length;
                Interval = interval;
            }
        }

        internal class JpegScanHeader
        {
            internal class Component
            {
                public byte Selector;
                public byte TableSelectors;

                public static byte PackTableSelectors(int dcTable, int acTable)
                {
                    return (byte)((dcTable << 4) | (acTable & 15));
                }
            }

            public Component[] Components;
            public int SpectralStart;
            public int SpectralEnd;
            public int Approximation;
            /// <summary>Stream position of the entropy-coded data that follows the header.</summary>
            public long DataOffset;

            public JpegScanHeader(Component[] components, int spectralStart, int spectralEnd, int approximation)
            {
                Components = components;
                SpectralStart = spectralStart;
                SpectralEnd = spectralEnd;
                Approximation = approximation;
            }
        }

        /// <summary>
        /// What the encoder takes from the JPEG format's options.
        /// </summary>
        internal class JpegEncoderSettings
        {
            public int Quality = 75;
            public ImageGear.Formats.JPG.ImGearDecimationTypes DecimationType = ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_2x2_1x1_1x1;
            public bool ColorTransform = true;
            public bool WriteJfifMarker = true;
            public bool WriteAdobeMarker = true;
            public int RestartInterval;

            internal JpegEncoderSettings()
            {
            }

            public JpegEncoderSettings(PngCodec.JpegFormat.JpegOptions options)
            {
                if (options != null)
                {
                    Quality = options.Quality;
                    DecimationType = options.DecimationType;
                    ColorTransform = options.ColorTransform;
                    WriteJfifMarker = options.WriteJfif;
                    RestartInterval = options.RestartInterval;
                }
            }

            internal JpegEncoderSettings(JpegCodec.JpegEncodeOptions options)
            {
                if (options != null)
                {
                    Quality = options.Quality;
                    DecimationType = options.DecimationType;
                    ColorTransform = options.ColorTransform;
                    WriteJfifMarker = options.WriteJfif;
                    RestartInterval = options.RestartInterval;
                }
            }
        }

        /// <summary>
        /// The tables, frame and scan read so far from a JPEG stream (or made for writing one),
        /// with the application data met on the way.
        /// </summary>
        internal class JpegDecoderState : JpegCodec.JpegFrame
        {
            public JpegFrameHeader Frame;
            public JpegScanHeader Scan;
            public JpegQuantTables QuantTables = new JpegQuantTables();
            public JpegHuffmanTables HuffmanTables = new JpegHuffmanTables();
            public JpegRestartInterval RestartInterval;
            /// <summary>The Adobe (APP14) segment, when there is one.</summary>
            public byte[] AppData;
            public JpegColorSpace ColorSpace;
            internal JpegEncoderSettings Settings;
            internal short[][][] Coefficients;
            internal int[] BlocksPerLine;
            internal int[] BlocksPerColumn;
            internal int EndOfBandRun;

            /// <summary>
            /// Reads the start-of-image marker.
            /// </summary>
            public void ReadStart(BinaryStream stream)
            {
                int first = stream.ReadByte();
                int second = stream.ReadByte();
                if (first != 0xFF || second != 0xD8)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT);
                }
            }

            /// <summary>
            /// Reads the next marker and its segment, taking in what it defines. The stream is left
            /// after the segment; after SOS that is the start of the entropy-coded data.
            /// </summary>
            public JpegMarker ReadMarker(BinaryStream stream)
            {
                JpegMarker marker = new JpegMarker();
                int value;
                do
                {
                    value = stream.ReadByte();
                } while (value != 0xFF);
                do
                {
                    value = stream.ReadByte();
                } while (value == 0xFF);
                marker.Code = (KeyCode)(0xFF00 | value);
                if (marker.Code == KeyCode.SOI || marker.Code == KeyCode.EOI || marker.Code == KeyCode.TEM || (value >= 0xD0 && value <= 0xD7))
                {
                    return marker;
                }
                marker.Length = (stream.ReadByte() << 8) | stream.ReadByte();
                byte[] data = stream.ReadBytes(Math.Max(marker.Length - 2, 0));
                TakeSegment(marker, data, stream);
                return marker;
            }

            private void TakeSegment(JpegMarker marker, byte[] data, BinaryStream stream)
            {
                int value = (int)marker.Code & 0xFF;
                switch (marker.Code)
                {
                    case KeyCode.DQT:
                        for (int at = 0; at < data.Length;)
                        {
                            int precision = data[at] >> 4;
                            int index = data[at] & 3;
                            at++;
                            int[] table = new int[64];
                            for (int i = 0; i < 64 && at < data.Length; i++)
                            {
                                table[i] = precision == 0 ? data[at++] : (data[at++] << 8) | data[at++];
                            }
                            QuantTables.Tables[index] = table;
                        }
                        return;
                    case KeyCode.DHT:
                        for (int at = 0; at + 17 <= data.Length;)
                        {
                            byte tableClass = (byte)(data[at] >> 4);
                            byte index = (byte)(data[at] & 3);
                            at++;
                            byte[] counts = new byte[16];
                            int total = 0;
                            for (int i = 0; i < 16; i++)
                            {
                                counts[i] = data[at++];
                                total += counts[i];
                            }
                            byte[] symbols = new byte[Math.Min(total, data.Length - at)];
                            Array.Copy(data, at, symbols, 0, symbols.Length);
                            at += symbols.Length;
                            JpegHuffmanTables.Table table = JpegHuffmanTables.Create(tableClass, index, counts, symbols);
                            if (tableClass == 0)
                            {
                                HuffmanTables.DC[index] = table;
                            }
                            else
                            {
                                HuffmanTables.AC[index] = table;
                            }
                        }
                        return;
                    case KeyCode.DRI:
                        RestartInterval = new JpegRestartInterval(marker.Code, marker.Length, (ushort)((data[0] << 8) | data[1]));
                        return;
                    case KeyCode.SOS:
                        {
                            int count = data[0];
                            JpegScanHeader.Component[] components = new JpegScanHeader.Component[count];
                            for (int i = 0; i < count; i++)
                            {
                                components[i] = new JpegScanHeader.Component();
                                components[i].Selector = data[1 + i * 2];
                                components[i].TableSelectors = data[2 + i * 2];
                            }
                            int at = 1 + count * 2;
                            Scan = new JpegScanHeader(components, data[at], data[at + 1], data[at + 2]);
                            Scan.DataOffset = stream.Position();
                            return;
                        }
                }
                if (value >= 0xC0 && value <= 0xCF && value != 0xC4 && value != 0xC8 && value != 0xCC)
                {
                    int count = data[5];
                    JpegFrameHeader.Component[] components = new JpegFrameHeader.Component[count];
                    for (int i = 0; i < count; i++)
                    {
                        components[i].Id = data[6 + i * 3];
                        components[i].Sampling = data[7 + i * 3];
                        components[i].QuantTableIndex = data[8 + i * 3];
                    }
                    ColorTransform transform = Frame != null ? Frame.Transform : ColorTransform.None;
                    Frame = new JpegFrameHeader(marker.Code, marker.Length, data[0], (ushort)((data[1] << 8) | data[2]), (ushort)((data[3] << 8) | data[4]), components);
                    Frame.Transform = transform != ColorTransform.None ? transform : DefaultTransform(components);
                    return;
                }
                if (marker.Code == KeyCode.APP14 && data.Length >= 12 && data[0] == 'A' && data[1] == 'd' && data[2] == 'o' && data[3] == 'b' && data[4] == 'e')
                {
                    AppData = data;
                    ColorSpace = data[11] == 0 ? JpegColorSpace.Plain : data[11] == 1 ? JpegColorSpace.YCbCr : JpegColorSpace.Ycck;
                    if (Frame != null)
                    {
                        Frame.Transform = DefaultTransform(Frame.Components);
                    }
                }
                JpegCodec.AddSegment(this, marker, data);
            }

            internal ColorTransform DefaultTransform(JpegFrameHeader.Component[] components)
            {
                if (components.Length == 3)
                {
                    if (ColorSpace == JpegColorSpace.Plain)
                    {
                        return ColorTransform.Rgb;
                    }
                    if (ColorSpace == JpegColorSpace.Unknown && components[0].Id == 'R' && components[1].Id == 'G' && components[2].Id == 'B')
                    {
                        return ColorTransform.Rgb;
                    }
                    return ColorTransform.YCbCr;
                }
                return components.Length == 4 ? ColorTransform.Cmyk : ColorTransform.None;
            }

            /// <summary>
            /// Sets the state up to write page: its size, the components of the conversion's
            /// colour space, the sampling of settings' decimation, and the tables for its quality.
            /// </summary>
            public void Initialize(ImGearRasterPage page, ConversionContext context, JpegEncoderSettings settings)
            {
                Settings = settings;
                int components = context.Depths != null ? context.Depths.Length : 3;
                Initialize(page.DIB.Width, page.DIB.Height, components, settings);
            }

            internal void Initialize(int width, int height, int componentCount, JpegEncoderSettings settings)
            {
                Settings = settings;
                bool transform = componentCount == 3 && settings.ColorTransform;
                int[,] sampling = transform ? ParseDecimation(settings.DecimationType) : null;
                JpegFrameHeader.Component[] components = new JpegFrameHeader.Component[componentCount];
                for (int i = 0; i < componentCount; i++)
                {
                    components[i].Id = (byte)(i + 1);
                    components[i].Sampling = sampling != null ? JpegFrameHeader.Component.PackSampling(sampling[i, 0], sampling[i, 1]) : (byte)0x11;
                    components[i].QuantTableIndex = (byte)(transform && i > 0 ? 1 : 0);
                }
                Frame = new JpegFrameHeader(KeyCode.SOF0, 8 + componentCount * 3, 8, (ushort)height, (ushort)width, components);
                Frame.Transform = transform ? ColorTransform.YCbCr : componentCount == 4 ? ColorTransform.Cmyk : ColorTransform.None;
                QuantTables = new JpegQuantTables();
                QuantTables.Tables[0] = ScaleTable(StandardLuminance, settings.Quality);
                QuantTables.Tables[1] = ScaleTable(StandardChrominance, settings.Quality);
                HuffmanTables = new JpegHuffmanTables();
                HuffmanTables.DC[0] = JpegHuffmanTables.Create(0, 0, DcLuminanceCounts, DcSymbols);
                HuffmanTables.AC[0] = JpegHuffmanTables.Create(1, 0, AcLuminanceCounts, AcLuminanceSymbols);
                HuffmanTables.DC[1] = JpegHuffmanTables.Create(0, 1, DcChrominanceCounts, DcSymbols);
                HuffmanTables.AC[1] = JpegHuffmanTables.Create(1, 1, AcChrominanceCounts, AcChrominanceSymbols);
                JpegScanHeader.Component[] scan = new JpegScanHeader.Component[componentCount];
                for (int i = 0; i < componentCount; i++)
                {
                    scan[i] = new JpegScanHeader.Component();
                    scan[i].Selector = (byte)(i + 1);
                    int table = transform && i > 0 ? 1 : 0;
                    scan[i].TableSelectors = JpegScanHeader.Component.PackTableSelectors(table, table);
                }
                Scan = new JpegScanHeader(scan, 0, 63, 0);
                RestartInterval = settings.RestartInterval > 0 ? new JpegRestartInterval(KeyCode.DRI, 4, (ushort)settings.RestartInterval) : null;
                ColorSpace = transform ? JpegColorSpace.YCbCr : JpegColorSpace.Plain;
                AppData = settings.WriteAdobeMarker && componentCount >= 3 ? AdobeSegment(transform) : null;
                Header = new JpegCodec.JpegComponentInfo();
                Header.Initialize(this);
                qtables = new JpegCodec.QuantTableInfo(components);
                htables = new JpegCodec.HuffmanTableInfo(scan);
                samples = new JpegCodec.SamplingInfo(Frame.MaxH, Frame.MaxV);
            }
        }

        /// <summary>
        /// Decodes, from the stream position, the scan whose header the state holds, and every
        /// further scan up to the end of the image, into dib's rows (as many as dib has).
        /// </summary>
        public static void Decode(global::Annotations.Model.AlignedDib dib, BinaryStream stream, JpegDecoderState state)
        {
            DecodeImage(dib, stream, state, true);
        }

        /// <summary>
        /// Decodes the one scan at the stream position (the tables and headers come from the
        /// state, as old-style TIFF JPEG keeps them in tags) into dib's rows.
        /// </summary>
        public static void DecodeScan(global::Annotations.Model.AlignedDib dib, BinaryStream stream, JpegDecoderState state)
        {
            DecodeImage(dib, stream, state, false);
        }

        internal static void DecodeImage(global::Annotations.Model.AlignedDib dib, BinaryStream stream, JpegDecoderState state, bool followScans)
        {
            int rows = state.Frame.Height > 0 ? Math.Min(state.Frame.Height, dib.Height) : dib.Height;
            DecodeCoefficients(stream, state, rows, followScans);
            int channels = dib.ChannelDepths != null ? dib.ChannelDepths.Length : state.Frame.Components.Length;
            WriteRows(state, rows, channels, delegate (int row, out byte[] data, out int offset)
            {
                ImGearArrayRef raster = dib.GetRaster(row);
                data = (byte[])raster.Content;
                offset = raster.Offset;
            });
        }

        internal delegate void RowAccess(int row, out byte[] data, out int offset);

        /// <summary>
        /// Decodes the coefficients of rows lines of the frame: the current scan, and when
        /// followScans is set the scans after it up to EOI.
        /// </summary>
        internal static void DecodeCoefficients(BinaryStream stream, JpegDecoderState state, int rows, bool followScans)
        {
            JpegFrameHeader frame = state.Frame;
            if (frame == null || state.Scan == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT);
            }
            if (frame.Precision != 8 || (frame.Code != KeyCode.SOF0 && frame.Code != KeyCode.SOF1 && frame.Code != KeyCode.SOF2))
            {
                ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET);
            }
            int maxH = frame.MaxH;
            int maxV = frame.MaxV;
            int mcusX = (frame.Width + 8 * maxH - 1) / (8 * maxH);
            int mcusY = (rows + 8 * maxV - 1) / (8 * maxV);
            int count = frame.Components.Length;
            state.Coefficients = new short[count][][];
            state.BlocksPerLine = new int[count];
            state.BlocksPerColumn = new int[count];
            for (int c = 0; c < count; c++)
            {
                int perLine = mcusX * frame.Components[c].H;
                int perColumn = mcusY * frame.Components[c].V;
                state.BlocksPerLine[c] = perLine;
                state.BlocksPerColumn[c] = perColumn;
                short[][] blocks = new short[perLine * perColumn][];
                for (int b = 0; b < blocks.Length; b++)
                {
                    blocks[b] = new short[64];
                }
                state.Coefficients[c] = blocks;
            }
            while (true)
            {
                DecodeOneScan(stream, state, mcusX, mcusY, rows);
                if (!followScans || !(frame.Progressive || state.Scan.Components.Length < count))
                {
                    break;
                }
                JpegMarker marker;
                try
                {
                    do
                    {
                        marker = state.ReadMarker(stream);
                    } while (marker.Code != KeyCode.SOS && marker.Code != KeyCode.EOI);
                }
                catch (EndOfStreamException)
                {
                    break;
                }
                if (marker.Code == KeyCode.EOI)
                {
                    break;
                }
            }
        }

        private static void DecodeOneScan(BinaryStream stream, JpegDecoderState state, int mcusX, int mcusY, int rows)
        {
            JpegFrameHeader frame = state.Frame;
            JpegScanHeader scan = state.Scan;
            int scanCount = scan.Components.Length;
            int[] index = new int[scanCount];
            for (int i = 0; i < scanCount; i++)
            {
                index[i] = -1;
                for (int c = 0; c < frame.Components.Length; c++)
                {
                    if (frame.Components[c].Id == scan.Components[i].Selector)
                    {
                        index[i] = c;
                    }
                }
                if (index[i] < 0)
                {
                    index[i] = Math.Min(i, frame.Components.Length - 1);
                }
            }
            BitReader reader = new BitReader(stream);
            int[] predictors = new int[frame.Components.Length];
            state.EndOfBandRun = 0;
            int interval = state.RestartInterval != null ? state.RestartInterval.Interval : 0;
            bool progressive = frame.Progressive;
            int total;
            int unitsX;
            if (scanCount == 1)
            {
                int c = index[0];
                JpegFrameHeader.Component component = frame.Components[c];
                unitsX = (int)Math.Ceiling(Math.Ceiling(frame.Width * component.H / (double)frame.MaxH) / 8);
                int unitsY = (int)Math.Ceiling(Math.Ceiling(rows * component.V / (double)frame.MaxV) / 8);
                unitsX = Math.Min(unitsX, state.BlocksPerLine[c]);
                unitsY = Math.Min(unitsY, state.BlocksPerColumn[c]);
                total = unitsX * unitsY;
            }
            else
            {
                unitsX = mcusX;
                total = mcusX * mcusY;
            }
            for (int unit = 0; unit < total; unit++)
            {
                if (interval > 0 && unit > 0 && unit % interval == 0)
                {
                    reader.Restart();
                    Array.Clear(predictors, 0, predictors.Length);
                    state.EndOfBandRun = 0;
                }
                if (reader.EndOfData)
                {
                    break;
                }
                if (scanCount == 1)
                {
                    int c = index[0];
                    short[] block = state.Coefficients[c][(unit / unitsX) * state.BlocksPerLine[c] + unit % unitsX];
                    DecodeBlock(reader, state, scan, scan.Components[0], c, block, predictors, progressive);
                }
                else
                {
                    int mcuX = unit % mcusX;
                    int mcuY = unit / mcusX;
                    for (int i = 0; i < scanCount; i++)
                    {
                        int c = index[i];
                        JpegFrameHeader.Component component = frame.Components[c];
                        for (int v = 0; v < component.V; v++)
                        {
                            for (int h = 0; h < component.H; h++)
                            {
                                int blockRow = mcuY * component.V + v;
                                int blockColumn = mcuX * component.H + h;
                                short[] block = state.Coefficients[c][blockRow * state.BlocksPerLine[c] + blockColumn];
                                DecodeBlock(reader, state, scan, scan.Components[i], c, block, predictors, progressive);
                            }
                        }
                    }
                }
            }
            reader.Finish();
        }

        private static void DecodeBlock(BitReader reader, JpegDecoderState state, JpegScanHeader scan, JpegScanHeader.Component scanComponent, int c, short[] block, int[] predictors, bool progressive)
        {
            JpegHuffmanTables.Table dcTable = state.HuffmanTables.DC[(scanComponent.TableSelectors >> 4) & 3];
            JpegHuffmanTables.Table acTable = state.HuffmanTables.AC[scanComponent.TableSelectors & 3];
            int start = scan.SpectralStart;
            int end = progressive ? scan.SpectralEnd : 63;
            int high = progressive ? scan.Approximation >> 4 : 0;
            int low = progressive ? scan.Approximation & 15 : 0;
            if (!progressive)
            {
                int size = dcTable.Decode(reader);
                predictors[c] += size == 0 ? 0 : Extend(reader.ReadBits(size), size);
                block[0] = (short)predictors[c];
                for (int k = 1; k < 64;)
                {
                    int symbol = acTable.Decode(reader);
                    int run = symbol >> 4;
                    int bits = symbol & 15;
                    if (bits == 0)
                    {
                        if (run != 15)
                        {
                            break;
                        }
                        k += 16;
                        continue;
                    }
                    k += run;
                    if (k > 63)
                    {
                        break;
                    }
                    block[ZigZag[k]] = (short)Extend(reader.ReadBits(bits), bits);
                    k++;
                }
                return;
            }
            if (start == 0)
            {
                if (high == 0)
                {
                    int size = dcTable.Decode(reader);
                    predictors[c] += size == 0 ? 0 : Extend(reader.ReadBits(size), size);
                    block[0] = (short)(predictors[c] << low);
                }
                else if (reader.ReadBit() != 0)
                {
                    block[0] |= (short)(1 << low);
                }
                return;
            }
            if (high == 0)
            {
                if (state.EndOfBandRun > 0)
                {
                    state.EndOfBandRun--;
                    return;
                }
                for (int k = start; k <= end;)
                {
                    int symbol = acTable.Decode(reader);
                    int run = symbol >> 4;
                    int bits = symbol & 15;
                    if (bits == 0)
                    {
                        if (run < 15)
                        {
                            state.EndOfBandRun = (1 << run) - 1;
                            if (run > 0)
                            {
                                state.EndOfBandRun += reader.ReadBits(run);
                            }
                            break;
                        }
                        k += 16;
                        continue;
                    }
                    k += run;
                    if (k > 63)
                    {
                        break;
                    }
                    block[ZigZag[k]] = (short)(Extend(reader.ReadBits(bits), bits) * (1 << low));
                    k++;
                }
                return;
            }
            // AC refinement.
            int positive = 1 << low;
            int negative = -1 << low;
            int position = start;
            if (state.EndOfBandRun <= 0)
            {
                for (; position <= end;)
                {
                    int symbol = acTable.Decode(reader);
                    int run = symbol >> 4;
                    int bits = symbol & 15;
                    int value = 0;
                    if (bits == 0)
                    {
                        if (run < 15)
                        {
                            state.EndOfBandRun = 1 << run;
                            if (run > 0)
                            {
                                state.EndOfBandRun += reader.ReadBits(run);
                            }
                            break;
                        }
                    }
                    else
                    {
                        value = reader.ReadBit() != 0 ? positive : negative;
                    }
                    while (position <= end)
                    {
                        int z = ZigZag[position];
                        if (block[z] != 0)
                        {
                            RefineBit(reader, block, z, positive);
                        }
                        else
                        {
                            if (run == 0)
                            {
                                if (value != 0)
                                {
                                    block[z] = (short)value;
                                }
                                position++;
                                break;
                            }
                            run--;
                        }
                        position++;
                    }
                }
            }
            if (state.EndOfBandRun > 0)
            {
                for (; position <= end; position++)
                {
                    int z = ZigZag[position];
                    if (block[z] != 0)
                    {
                        RefineBit(reader, block, z, positive);
                    }
                }
                state.EndOfBandRun--;
            }
        }

        private static void RefineBit(BitReader reader, short[] block, int z, int positive)
        {
            if (reader.ReadBit() != 0 && (block[z] & positive) == 0)
            {
                block[z] = (short)(block[z] >= 0 ? block[z] + positive : block[z] - positive);
            }
        }

        private static int Extend(int value, int bits)
        {
            return value < (1 << (bits - 1)) ? value - (1 << bits) + 1 : value;
        }

        /// <summary>
        /// Dequantises and transforms the decoded blocks, upsamples the components and writes
        /// rows lines of channels samples each through access, colour converted.
        /// </summary>
        internal static void WriteRows(JpegDecoderState state, int rows, int channels, RowAccess access)
        {
            JpegFrameHeader frame = state.Frame;
            int count = frame.Components.Length;
            int maxH = frame.MaxH;
            int maxV = frame.MaxV;
            byte[][] planes = new byte[count][];
            int[] planeWidth = new int[count];
            float[] workspace = new float[64];
            byte[] pixels = new byte[64];
            for (int c = 0; c < count; c++)
            {
                int perLine = state.BlocksPerLine[c];
                int perColumn = state.BlocksPerColumn[c];
                planeWidth[c] = perLine * 8;
                byte[] plane = new byte[planeWidth[c] * perColumn * 8];
                int[] table = state.QuantTables.Tables[frame.Components[c].QuantTableIndex & 3] ?? Flat;
                for (int by = 0; by < perColumn; by++)
                {
                    for (int bx = 0; bx < perLine; bx++)
                    {
                        InverseDct(state.Coefficients[c][by * perLine + bx], table, workspace, pixels);
                        for (int y = 0; y < 8; y++)
                        {
                            Buffer.BlockCopy(pixels, y * 8, plane, (by * 8 + y) * planeWidth[c] + bx * 8, 8);
                        }
                    }
                }
                planes[c] = plane;
            }
            int width = frame.Width;
            int[] sample = new int[count];
            for (int row = 0; row < rows; row++)
            {
                byte[] data;
                int offset;
                access(row, out data, out offset);
                if (data == null)
                {
                    continue;
                }
                int limit = Math.Min(width, (data.Length - offset) / Math.Max(channels, 1));
                for (int x = 0; x < limit; x++)
                {
                    for (int c = 0; c < count; c++)
                    {
                        JpegFrameHeader.Component component = frame.Components[c];
                        int sx = x * component.H / maxH;
                        int sy = row * component.V / maxV;
                        sample[c] = planes[c][sy * planeWidth[c] + sx];
                    }
                    ConvertPixel(state, sample, data, offset + x * channels, channels);
                }
            }
        }

        private static void ConvertPixel(JpegDecoderState state, int[] sample, byte[] data, int at, int channels)
        {
            ColorTransform transform = state.Frame.Transform;
            int count = sample.Length;
            if (count >= 3 && (transform == ColorTransform.YCbCr || (count == 4 && state.ColorSpace == JpegColorSpace.Ycck)))
            {
                double y = sample[0];
                double cb = sample[1] - 128;
                double cr = sample[2] - 128;
                int r = Clamp(y + 1.402 * cr);
                int g = Clamp(y - 0.344136 * cb - 0.714136 * cr);
                int b = Clamp(y + 1.772 * cb);
                if (count == 4)
                {
                    // YCCK: the YCC part holds the inverted CMY.
                    sample[0] = 255 - r;
                    sample[1] = 255 - g;
                    sample[2] = 255 - b;
                }
                else
                {
                    sample[0] = r;
                    sample[1] = g;
                    sample[2] = b;
                }
            }
            if (count == 4 && state.AppData != null)
            {
                // Adobe CMYK is stored inverted.
                for (int c = 0; c < 4; c++)
                {
                    sample[c] = 255 - sample[c];
                }
            }
            if (channels == 1 && count >= 3)
            {
                data[at] = (byte)Clamp(0.299 * sample[0] + 0.587 * sample[1] + 0.114 * sample[2]);
                return;
            }
            for (int c = 0; c < channels; c++)
            {
                data[at + c] = (byte)sample[Math.Min(c, count - 1)];
            }
        }

        private static int Clamp(double value)
        {
            return value < 0 ? 0 : value > 255 ? 255 : (int)(value + 0.5);
        }

        private static float[,] cosines;

        private static float[,] Cosines
        {
            get
            {
                if (cosines == null)
                {
                    float[,] table = new float[8, 8];
                    for (int x = 0; x < 8; x++)
                    {
                        for (int u = 0; u < 8; u++)
                        {
                            double scale = u == 0 ? Math.Sqrt(0.5) : 1.0;
                            table[x, u] = (float)(scale * Math.Cos((2 * x + 1) * u * Math.PI / 16) / 2);
                        }
                    }
                    cosines = table;
                }
                return cosines;
            }
        }

        private static void InverseDct(short[] block, int[] table, float[] workspace, byte[] pixels)
        {
            float[,] cos = Cosines;
            float[] input = new float[64];
            for (int k = 0; k < 64; k++)
            {
                int z = ZigZag[k];
                input[z] = block[z] * table[k];
            }
            for (int v = 0; v < 8; v++)
            {
                for (int x = 0; x < 8; x++)
                {
                    float sum = 0;
                    for (int u = 0; u < 8; u++)
                    {
                        sum += cos[x, u] * input[v * 8 + u];
                    }
                    workspace[v * 8 + x] = sum;
                }
            }
            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    float sum = 0;
                    for (int v = 0; v < 8; v++)
                    {
                        sum += cos[y, v] * workspace[v * 8 + x];
                    }
                    pixels[y * 8 + x] = (byte)Clamp(sum + 128);
                }
            }
        }

        /// <summary>
        /// Writes DQT, SOF0, DHT, DRI (with a restart interval) and SOS for the state, after a
        /// JFIF and an Adobe segment when the settings ask for them (SOI is the caller's).
        /// </summary>
        public static void WriteHeaders(JpegDecoderState state, BinaryStream stream, ImGearMetadataTree metadata)
        {
            JpegEncoderSettings settings = state.Settings ?? new JpegEncoderSettings();
            MemoryStream output = new MemoryStream();
            if (settings.WriteJfifMarker)
            {
                WriteSegment(output, 0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            }
            if (settings.WriteAdobeMarker && state.AppData != null)
            {
                WriteSegment(output, 0xEE, state.AppData);
            }
            JpegCodec.WriteMetadataSegments(output, metadata);
            MemoryStream tables = new MemoryStream();
            for (int i = 0; i < 4; i++)
            {
                int[] table = state.QuantTables.Tables[i];
                if (table == null)
                {
                    continue;
                }
                tables.WriteByte((byte)i);
                foreach (int value in table)
                {
                    tables.WriteByte((byte)Math.Min(Math.Max(value, 1), 255));
                }
            }
            WriteSegment(output, 0xDB, tables.ToArray());
            JpegFrameHeader frame = state.Frame;
            MemoryStream sof = new MemoryStream();
            sof.WriteByte(8);
            sof.WriteByte((byte)(frame.Height >> 8));
            sof.WriteByte((byte)frame.Height);
            sof.WriteByte((byte)(frame.Width >> 8));
            sof.WriteByte((byte)frame.Width);
            sof.WriteByte((byte)frame.Components.Length);
            foreach (JpegFrameHeader.Component component in frame.Components)
            {
                sof.WriteByte(component.Id);
                sof.WriteByte(component.Sampling);
                sof.WriteByte(component.QuantTableIndex);
            }
            WriteSegment(output, 0xC0, sof.ToArray());
            MemoryStream huffman = new MemoryStream();
            for (int tableClass = 0; tableClass < 2; tableClass++)
            {
                JpegHuffmanTables.Table[] list = tableClass == 0 ? state.HuffmanTables.DC : state.HuffmanTables.AC;
                for (int i = 0; i < 4; i++)
                {
                    if (list[i] == null)
                    {
                        continue;
                    }
                    huffman.WriteByte((byte)((tableClass << 4) | i));
                    huffman.Write(list[i].Counts, 0, 16);
                    huffman.Write(list[i].Symbols, 0, list[i].Symbols.Length);
                }
            }
            WriteSegment(output, 0xC4, huffman.ToArray());
            if (state.RestartInterval != null && state.RestartInterval.Interval > 0)
            {
                WriteSegment(output, 0xDD, new byte[] { (byte)(state.RestartInterval.Interval >> 8), (byte)state.RestartInterval.Interval });
            }
            MemoryStream sos = new MemoryStream();
            sos.WriteByte((byte)state.Scan.Components.Length);
            foreach (JpegScanHeader.Component component in state.Scan.Components)
            {
                sos.WriteByte(component.Selector);
                sos.WriteByte(component.TableSelectors);
            }
            sos.WriteByte(0);
            sos.WriteByte(63);
            sos.WriteByte(0);
            WriteSegment(output, 0xDA, sos.ToArray());
            stream.Write(output.GetBuffer(), 0, (int)output.Length);
        }

        private static byte[] AdobeSegment(bool transformed)
        {
            return new byte[] { (byte)'A', (byte)'d', (byte)'o', (byte)'b', (byte)'e', 0, 100, 0, 0, 0, 0, (byte)(transformed ? 1 : 0) };
        }

        internal static void WriteSegment(Stream output, int marker, byte[] data)
        {
            output.WriteByte(0xFF);
            output.WriteByte((byte)marker);
            int length = data.Length + 2;
            output.WriteByte((byte)(length >> 8));
            output.WriteByte((byte)length);
            output.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Encodes source's rows (samples of the state's components, interleaved) as the scan.
        /// </summary>
        public static void WriteScan(JpegDecoderState state, BinaryStream stream, global::Annotations.Model.AlignedDib source)
        {
            EncodeScan(state, stream, Math.Min(source.Height, state.Frame.Height > 0 ? (int)state.Frame.Height : source.Height), delegate (int row, out byte[] data, out int offset)
            {
                ImGearArrayRef raster = source.GetRaster(row);
                data = (byte[])raster.Content;
                offset = raster.Offset;
            });
        }

        /// <summary>
        /// The conversion a page needs to be encoded: 8-bit grey, RGB or CMYK.
        /// </summary>
        public static ConversionContext CreateContext(ImGearRasterPage page, JpegEncoderSettings settings, bool useColorMatch, ImGearSaveOptions options)
        {
            System.Collections.ArrayList candidates = new System.Collections.ArrayList(3);
            candidates.Add(new ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null));
            candidates.Add(new ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
            candidates.Add(new ChannelSpec(ImGearColorSpaceIDs.CMYK, 8, 0, null));
            return ConversionMatcher.PrepareSave(page, candidates, options, useColorMatch);
        }

        /// <summary>
        /// Baseline encoding of rows lines read through access, with the state's tables.
        /// </summary>
        internal static void EncodeScan(JpegDecoderState state, BinaryStream stream, int rows, RowAccess access)
        {
            JpegFrameHeader frame = state.Frame;
            int count = frame.Components.Length;
            int width = frame.Width;
            int maxH = frame.MaxH;
            int maxV = frame.MaxV;
            int mcuWidth = 8 * maxH;
            int mcuHeight = 8 * maxV;
            int mcusX = (width + mcuWidth - 1) / mcuWidth;
            int mcusY = (rows + mcuHeight - 1) / mcuHeight;
            bool transform = frame.Transform == ColorTransform.YCbCr && count == 3;
            bool invert = count == 4 && state.AppData != null;
            float[][] band = new float[count][];
            for (int c = 0; c < count; c++)
            {
                band[c] = new float[mcusX * mcuWidth * mcuHeight];
            }
            BitWriter writer = new BitWriter();
            int[] predictors = new int[count];
            int interval = state.RestartInterval != null ? state.RestartInterval.Interval : 0;
            int mcu = 0;
            int restart = 0;
            float[] block = new float[64];
            int[] coefficients = new int[64];
            for (int mcuY = 0; mcuY < mcusY; mcuY++)
            {
                int bandWidth = mcusX * mcuWidth;
                for (int y = 0; y < mcuHeight; y++)
                {
                    int row = Math.Min(mcuY * mcuHeight + y, rows - 1);
                    byte[] data;
                    int offset;
                    access(row, out data, out offset);
                    for (int x = 0; x < bandWidth; x++)
                    {
                        int sx = Math.Min(x, width - 1);
                        int at = offset + sx * count;
                        if (transform)
                        {
                            float r = data[at];
                            float g = data[at + 1];
                            float b = data[at + 2];
                            band[0][y * bandWidth + x] = 0.299f * r + 0.587f * g + 0.114f * b;
                            band[1][y * bandWidth + x] = -0.168736f * r - 0.331264f * g + 0.5f * b + 128;
                            band[2][y * bandWidth + x] = 0.5f * r - 0.418688f * g - 0.081312f * b + 128;
                        }
                        else
                        {
                            for (int c = 0; c < count; c++)
                            {
                                band[c][y * bandWidth + x] = invert ? 255 - data[at + c] : data[at + c];
                            }
                        }
                    }
                }
                for (int mcuX = 0; mcuX < mcusX; mcuX++)
                {
                    if (interval > 0 && mcu > 0 && mcu % interval == 0)
                    {
                        writer.Flush();
                        writer.WriteMarker(0xD0 + (restart++ & 7));
                        Array.Clear(predictors, 0, predictors.Length);
                    }
                    for (int c = 0; c < count; c++)
                    {
                        JpegFrameHeader.Component component = frame.Components[c];
                        int stepX = maxH / component.H;
                        int stepY = maxV / component.V;
                        int[] table = state.QuantTables.Tables[component.QuantTableIndex & 3] ?? Flat;
                        JpegScanHeader.Component scanComponent = state.Scan.Components[Math.Min(c, state.Scan.Components.Length - 1)];
                        JpegHuffmanTables.Table dcTable = state.HuffmanTables.DC[(scanComponent.TableSelectors >> 4) & 3];
                        JpegHuffmanTables.Table acTable = state.HuffmanTables.AC[scanComponent.TableSelectors & 3];
                        for (int v = 0; v < component.V; v++)
                        {
                            for (int h = 0; h < component.H; h++)
                            {
                                for (int y = 0; y < 8; y++)
                                {
                                    for (int x = 0; x < 8; x++)
                                    {
                                        float sum = 0;
                                        int baseX = mcuX * mcuWidth + (h * 8 + x) * stepX;
                                        int baseY = (v * 8 + y) * stepY;
                                        for (int dy = 0; dy < stepY; dy++)
                                        {
                                            for (int dx = 0; dx < stepX; dx++)
                                            {
                                                sum += band[c][(baseY + dy) * bandWidth + baseX + dx];
                                            }
                                        }
                                        block[y * 8 + x] = sum / (stepX * stepY) - 128;
                                    }
                                }
                                ForwardDct(block, table, coefficients);
                                EncodeBlock(writer, coefficients, ref predictors[c], dcTable, acTable);
                            }
                        }
                    }
                    mcu++;
                }
            }
            writer.Flush();
            byte[] bytes = writer.ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void ForwardDct(float[] block, int[] table, int[] output)
        {
            float[,] cos = Cosines;
            float[] temp = new float[64];
            for (int y = 0; y < 8; y++)
            {
                for (int u = 0; u < 8; u++)
                {
                    float sum = 0;
                    for (int x = 0; x < 8; x++)
                    {
                        sum += cos[x, u] * block[y * 8 + x];
                    }
                    temp[y * 8 + u] = sum;
                }
            }
            for (int v = 0; v < 8; v++)
            {
                for (int u = 0; u < 8; u++)
                {
                    float sum = 0;
                    for (int y = 0; y < 8; y++)
                    {
                        sum += cos[y, v] * temp[y * 8 + u];
                    }
                    int z = v * 8 + u;
                    output[z] = (int)Math.Round(sum / table[NaturalToZigZag[z]]);
                }
            }
        }

        private static void EncodeBlock(BitWriter writer, int[] coefficients, ref int predictor, JpegHuffmanTables.Table dcTable, JpegHuffmanTables.Table acTable)
        {
            int difference = coefficients[0] - predictor;
            predictor = coefficients[0];
            int size = BitCount(difference);
            dcTable.Encode(writer, size);
            if (size > 0)
            {
                writer.Write(difference < 0 ? difference + (1 << size) - 1 : difference, size);
            }
            int run = 0;
            for (int k = 1; k < 64; k++)
            {
                int value = coefficients[ZigZag[k]];
                if (value == 0)
                {
                    run++;
                    continue;
                }
                while (run > 15)
                {
                    acTable.Encode(writer, 0xF0);
                    run -= 16;
                }
                size = BitCount(value);
                acTable.Encode(writer, (run << 4) | size);
                writer.Write(value < 0 ? value + (1 << size) - 1 : value, size);
                run = 0;
            }
            if (run > 0)
            {
                acTable.Encode(writer, 0);
            }
        }

        private static int BitCount(int value)
        {
            value = Math.Abs(value);
            int bits = 0;
            while (value > 0)
            {
                bits++;
                value >>= 1;
            }
            return bits;
        }

        /// <summary>
        /// Reads the entropy-coded bits of a scan, taking out the stuffed zero after 0xFF and
        /// stopping at a marker.
        /// </summary>
        internal class BitReader
        {
            private readonly BinaryStream stream;
            private int buffer;
            private int count;
            private bool markerSeen;
            private int marker;
            private bool endOfStream;

            public BitReader(BinaryStream stream)
            {
                this.stream = stream;
            }

            public bool EndOfData
            {
                get { return markerSeen && count == 0 && !(marker >= 0xD0 && marker <= 0xD7); }
            }

            public int ReadBit()
            {
                if (count == 0)
                {
                    Fill();
                }
                count--;
                return (buffer >> count) & 1;
            }

            public int ReadBits(int bits)
            {
                int value = 0;
                for (int i = 0; i < bits; i++)
                {
                    value = (value << 1) | ReadBit();
                }
                return value;
            }

            private void Fill()
            {
                count = 8;
                buffer = 0;
                if (markerSeen)
                {
                    return;
                }
                int value;
                try
                {
                    value = stream.ReadByte();
                    if (value == 0xFF)
                    {
                        int next = stream.ReadByte();
                        while (next == 0xFF)
                        {
                            next = stream.ReadByte();
                        }
                        if (next != 0)
                        {
                            markerSeen = true;
                            marker = next;
                            return;
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    markerSeen = true;
                    endOfStream = true;
                    marker = 0xD9;
                    return;
                }
                buffer = value;
            }

            /// <summary>
            /// Skips to the data after the next restart marker.
            /// </summary>
            public void Restart()
            {
                count = 0;
                if (markerSeen && marker >= 0xD0 && marker <= 0xD7)
                {
                    markerSeen = false;
                    return;
                }
                if (markerSeen)
                {
                    return;
                }
                try
                {
                    while (true)
                    {
                        int value = stream.ReadByte();
                        if (value != 0xFF)
                        {
                            continue;
                        }
                        int next = stream.ReadByte();
                        if (next >= 0xD0 && next <= 0xD7)
                        {
                            return;
                        }
                        if (next != 0 && next != 0xFF)
                        {
                            markerSeen = true;
                            marker = next;
                            return;
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    markerSeen = true;
                    endOfStream = true;
                    marker = 0xD9;
                }
            }

            /// <summary>
            /// Leaves the stream at the marker that ended the data, so that ReadMarker finds it.
            /// </summary>
            public void Finish()
            {
                if (markerSeen && !endOfStream)
                {
                    stream.Seek(-2L, Compression.Current);
                }
            }
        }

        /// <summary>
        /// Collects Huffman-coded bits, stuffing a zero after each 0xFF byte.
        /// </summary>
        internal class BitWriter
        {
            private readonly MemoryStream output = new MemoryStream();
            private int buffer;
            private int count;

            public void Write(int value, int bits)
            {
                for (int i = bits - 1; i >= 0; i--)
                {
                    buffer = (buffer << 1) | ((value >> i) & 1);
                    count++;
                    if (count == 8)
                    {
                        Emit((byte)buffer);
                        buffer = 0;
                        count = 0;
                    }
                }
            }

            private void Emit(byte value)
            {
                output.WriteByte(value);
                if (value == 0xFF)
                {
                    output.WriteByte(0);
                }
            }

            /// <summary>
            /// Pads the last byte with one bits.
            /// </summary>
            public void Flush()
            {
                if (count > 0)
                {
                    Write((1 << (8 - count)) - 1, 8 - count);
                }
            }

            public void WriteMarker(int code)
            {
                output.WriteByte(0xFF);
                output.WriteByte((byte)code);
            }

            public byte[] ToArray()
            {
                return output.ToArray();
            }
        }

        /// <summary>
        /// The luminance, chrominance and sampling factors named by a decimation type
        /// (Decim_HxV_HxV_HxV, e.g. Decim_2x2_1x1_1x1 for 4:2:0).
        /// </summary>
        internal static int[,] ParseDecimation(ImageGear.Formats.JPG.ImGearDecimationTypes decimation)
        {
            int[,] result = new int[3, 2] { { 1, 1 }, { 1, 1 }, { 1, 1 } };
            string[] parts = decimation.ToString().Split('_');
            for (int i = 1; i < parts.Length && i <= 3; i++)
            {
                string[] factors = parts[i].Split('x');
                int h;
                int v;
                if (factors.Length == 2 && int.TryParse(factors[0], out h) && int.TryParse(factors[1], out v) && h > 0 && v > 0)
                {
                    result[i - 1, 0] = h;
                    result[i - 1, 1] = v;
                }
            }
            // Common factors are taken out (4x4_2x2_2x2 codes as 2x2_1x1_1x1), which keeps an MCU
            // within the ten blocks JPEG allows.
            for (int axis = 0; axis < 2; axis++)
            {
                int divisor = Gcd(Gcd(result[0, axis], result[1, axis]), result[2, axis]);
                for (int i = 0; i < 3; i++)
                {
                    result[i, axis] /= divisor;
                }
            }
            return result;
        }

        private static int Gcd(int a, int b)
        {
            while (b != 0)
            {
                int t = a % b;
                a = b;
                b = t;
            }
            return Math.Max(a, 1);
        }

        /// <summary>
        /// A standard table (zigzag order) scaled for quality 1 to 100 as the IJG encoder does.
        /// </summary>
        internal static int[] ScaleTable(int[] natural, int quality)
        {
            quality = Math.Max(1, Math.Min(100, quality));
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            int[] result = new int[64];
            for (int k = 0; k < 64; k++)
            {
                int value = (natural[ZigZag[k]] * scale + 50) / 100;
                result[k] = Math.Max(1, Math.Min(255, value));
            }
            return result;
        }

        private static readonly int[] Flat = CreateFlat();

        private static int[] CreateFlat()
        {
            int[] table = new int[64];
            for (int i = 0; i < 64; i++)
            {
                table[i] = 1;
            }
            return table;
        }

        /// <summary>Position in the block (row-major) of each zigzag index.</summary>
        internal static readonly int[] ZigZag =
        {
             0,  1,  8, 16,  9,  2,  3, 10,
            17, 24, 32, 25, 18, 11,  4,  5,
            12, 19, 26, 33, 40, 48, 41, 34,
            27, 20, 13,  6,  7, 14, 21, 28,
            35, 42, 49, 56, 57, 50, 43, 36,
            29, 22, 15, 23, 30, 37, 44, 51,
            58, 59, 52, 45, 38, 31, 39, 46,
            53, 60, 61, 54, 47, 55, 62, 63,
        };

        private static readonly int[] NaturalToZigZag = CreateInverse();

        private static int[] CreateInverse()
        {
            int[] inverse = new int[64];
            for (int k = 0; k < 64; k++)
            {
                inverse[ZigZag[k]] = k;
            }
            return inverse;
        }

        private static readonly int[] StandardLuminance =
        {
            16, 11, 10, 16, 24, 40, 51, 61,
            12, 12, 14, 19, 26, 58, 60, 55,
            14, 13, 16, 24, 40, 57, 69, 56,
            14, 17, 22, 29, 51, 87, 80, 62,
            18, 22, 37, 56, 68, 109, 103, 77,
            24, 35, 55, 64, 81, 104, 113, 92,
            49, 64, 78, 87, 103, 121, 120, 101,
            72, 92, 95, 98, 112, 100, 103, 99,
        };

        private static readonly int[] StandardChrominance =
        {
            17, 18, 24, 47, 99, 99, 99, 99,
            18, 21, 26, 66, 99, 99, 99, 99,
            24, 26, 56, 99, 99, 99, 99, 99,
            47, 66, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99,
        };

        private static readonly byte[] DcLuminanceCounts = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] DcChrominanceCounts = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
        private static readonly byte[] DcSymbols = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        private static readonly byte[] AcLuminanceCounts = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
        private static readonly byte[] AcLuminanceSymbols =
        {
            0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
            0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
            0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
            0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
            0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
            0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
            0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
            0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
            0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
            0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
            0xf9, 0xfa,
        };
        private static readonly byte[] AcChrominanceCounts = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
        private static readonly byte[] AcChrominanceSymbols =
        {
            0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
            0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
            0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
            0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
            0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
            0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
            0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
            0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
            0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
            0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
            0xf9, 0xfa,
        };
    }
}
