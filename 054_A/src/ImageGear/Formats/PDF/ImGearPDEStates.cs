using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// Colour of a graphic state: its colour space and the values in it.
    /// </summary>
    public class ImGearPDEColorSpec : IDisposable
    {
        public ImGearPDEColorSpace Space { get; set; }

        public ImGearPDEColorValue Value { get; set; } = new ImGearPDEColorValue();

        /// <summary>Holds no native resources: the colour space belongs to its caller.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Colour values in the engine's fixed-point form, one per component of the colour space.
    /// </summary>
    public class ImGearPDEColorValue
    {
        private readonly global::Core.ImGearPDEImageCreateInfo value;

        public ImGearPDEColorValue()
        {
            value = new global::Core.ImGearPDEImageCreateInfo();
        }

        internal ImGearPDEColorValue(global::Core.ImGearPDEImageCreateInfo value)
        {
            this.value = value;
        }

        /// <summary>The component values; setting an element sets that component.</summary>
        public int[] Color
        {
            get { return value.A; }
            set { Array.Copy(value, this.value.A, Math.Min(value.Length, this.value.A.Length)); }
        }

        /// <summary>The pattern of a Pattern colour, or null.</summary>
        internal ImGearPDEElement ColorObj
        {
            get { return value.ColorObj == IntPtr.Zero ? null : ImGearPDEElement.FromHandle(value.ColorObj); }
        }

        /// <summary>The component values of a DeviceN colour, or null.</summary>
        internal ImGearPDEElement ColorObj2
        {
            get { return value.ColorObj2 == IntPtr.Zero ? null : ImGearPDEElement.FromHandle(value.ColorObj2); }
        }

        internal global::Core.ImGearPDEImageCreateInfo GetValue()
        {
            return value;
        }
    }

    /// <summary>
    /// Graphic state of a PDE element: fill and stroke colours, line width, miter limit and flatness.
    /// </summary>
    public class ImGearPDEGraphicState : IDisposable
    {
        public ImGearPDEGraphicState()
        {
        }

        internal ImGearPDEGraphicState(global::Core.NativeGraphicState state)
        {
            FillColorSpec = state.FillSpace == IntPtr.Zero ? new ImGearPDEColorSpec()
                : new ImGearPDEColorSpec { Space = new ImGearPDEColorSpace(state.FillSpace), Value = new ImGearPDEColorValue(new global::Core.ImGearPDEImageCreateInfo { A = state.FillValue, ColorObj = state.FillObj, ColorObj2 = state.FillObj2 }) };
            StrokeColorSpec = state.StrokeSpace == IntPtr.Zero ? new ImGearPDEColorSpec()
                : new ImGearPDEColorSpec { Space = new ImGearPDEColorSpace(state.StrokeSpace), Value = new ImGearPDEColorValue(new global::Core.ImGearPDEImageCreateInfo { A = state.StrokeValue, ColorObj = state.StrokeObj, ColorObj2 = state.StrokeObj2 }) };
            LineWidth = state.LineWidth;
            MiterLimit = state.MiterLimit;
            Flatness = state.Flatness;
        }

        public ImGearPDEColorSpec FillColorSpec { get; set; } = new ImGearPDEColorSpec();

        public ImGearPDEColorSpec StrokeColorSpec { get; set; } = new ImGearPDEColorSpec();

        /// <summary>Line width, 16.16 fixed point.</summary>
        public int LineWidth { get; set; }

        /// <summary>Miter limit, 16.16 fixed point.</summary>
        public int MiterLimit { get; set; }

        /// <summary>Flatness, 16.16 fixed point.</summary>
        public int Flatness { get; set; }

        /// <summary>The state as the engine reads it.</summary>
        internal global::Core.NativeGraphicState GetID()
        {
            global::Core.NativeGraphicState state = new global::Core.NativeGraphicState();
            if (FillColorSpec != null && FillColorSpec.Space != null)
            {
                state.FillSpace = FillColorSpec.Space.NativeHandle;
                Array.Copy(FillColorSpec.Value.Color, state.FillValue, state.FillValue.Length);
                state.FillObj = FillColorSpec.Value.GetValue().ColorObj;
                state.FillObj2 = FillColorSpec.Value.GetValue().ColorObj2;
            }
            if (StrokeColorSpec != null && StrokeColorSpec.Space != null)
            {
                state.StrokeSpace = StrokeColorSpec.Space.NativeHandle;
                Array.Copy(StrokeColorSpec.Value.Color, state.StrokeValue, state.StrokeValue.Length);
                state.StrokeObj = StrokeColorSpec.Value.GetValue().ColorObj;
                state.StrokeObj2 = StrokeColorSpec.Value.GetValue().ColorObj2;
            }
            state.LineWidth = LineWidth;
            state.MiterLimit = MiterLimit;
            state.Flatness = Flatness;
            return state;
        }

        /// <summary>Holds no native resources: the colour spaces belong to their callers.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Text state of a text run: character and word spacing, horizontal scale, leading, rise and render mode.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDETextState
    {
        public int CharSpacing;
        public int WordSpacing;
        /// <summary>Horizontal scale in percent, 16.16 fixed point.</summary>
        public int Scale;
        public int Leading;
        public int Rise;
        public int RenderMode;
    }

    /// <summary>
    /// Attributes of a PDE image: size, bits per component, flags and decode array.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDEImageAttrs
    {
        public ImGearPDEImageAttrFlags Flags;
        public int Width;
        public int Height;
        public int BitsPerComponent;
        /// <summary>Decode array, 16.16 fixed point, two values per colour component.</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public int[] Decode = new int[32];
    }

    /// <summary>
    /// One filter of a PDE image or stream: its name and its encode and decode parameter dictionaries.
    /// </summary>
    public class ImGearPDEFilterSpec
    {
        public ImGearPDFAtom Name { get; set; }

        public ImGearPDFBasDict DecodeParams { get; set; }

        public ImGearPDFBasDict EncodeParams { get; set; }

        /// <summary>The spec as the engine's filter array takes it: name, decode and encode dictionaries.</summary>
        internal global::Core.NativeFilterSpec a()
        {
            return new global::Core.NativeFilterSpec
            {
                Name = Name == null ? IntPtr.Zero : Name.NativeHandle,
                DecodeParams = DecodeParams == null ? IntPtr.Zero : DecodeParams.NativeHandle,
                EncodeParams = EncodeParams == null ? IntPtr.Zero : EncodeParams.NativeHandle
            };
        }
    }

    /// <summary>
    /// Filters applied in order to a PDE image or stream.
    /// </summary>
    public class ImGearPDEFilterArray : ImGearPDFObject
    {
        [DllImport("igpdfnu", EntryPoint = "CPDEFilterArray_Create")]
        private static extern IntPtr CPDEFilterArray_Create();
        [DllImport("igpdfnu", EntryPoint = "CPDEFilterArray_AddSpec")]
        private static extern void CPDEFilterArray_AddSpec(IntPtr array, [In] global::Core.NativeFilterSpec spec);
        [DllImport("igpdfnu", EntryPoint = "CPDEFilterArray_GetCount")]
        private static extern int CPDEFilterArray_GetCount(IntPtr array);
        [DllImport("igpdfnu", EntryPoint = "CPDEFilterArray_GetSpec")]
        private static extern void CPDEFilterArray_GetSpec(IntPtr array, int index, [In, Out] global::Core.NativeFilterSpec spec);
        [DllImport("igpdfnu", EntryPoint = "CPDEFilterArray_Delete")]
        private static extern void CPDEFilterArray_Delete(IntPtr array);

        public ImGearPDEFilterArray()
        {
            try
            {
                NativeHandle = CPDEFilterArray_Create();
                CheckNativeError();
            }
            catch (Exception e) { ThrowNativeError(e); }
        }

        /// <summary>An empty array for the engine to fill with <paramref name="count"/> filters.</summary>
        internal ImGearPDEFilterArray(int count) : this()
        {
        }

        internal IntPtr nativeObject
        {
            get { return NativeHandle; }
        }

        internal override void ReleaseNative()
        {
            CPDEFilterArray_Delete(NativeHandle);
        }

        public int Count
        {
            get
            {
                int count = 0;
                try
                {
                    count = CPDEFilterArray_GetCount(NativeHandle);
                    CheckNativeError();
                }
                catch (Exception e) { ThrowNativeError(e); }
                return count;
            }
        }

        public void AddSpec(ImGearPDEFilterSpec spec)
        {
            try
            {
                CPDEFilterArray_AddSpec(NativeHandle, spec.a());
                CheckNativeError();
            }
            catch (Exception e) { ThrowNativeError(e); }
        }

        public ImGearPDEFilterSpec GetSpec(int index)
        {
            global::Core.NativeFilterSpec spec = new global::Core.NativeFilterSpec();
            try
            {
                CPDEFilterArray_GetSpec(NativeHandle, index, spec);
                CheckNativeError();
            }
            catch (Exception e) { ThrowNativeError(e); }
            return new ImGearPDEFilterSpec
            {
                Name = new ImGearPDFAtom(spec.Name),
                DecodeParams = spec.DecodeParams == IntPtr.Zero ? null : new ImGearPDFBasDict(spec.DecodeParams),
                EncodeParams = spec.EncodeParams == IntPtr.Zero ? null : new ImGearPDFBasDict(spec.EncodeParams)
            };
        }
    }

    /// <summary>
    /// Attributes of a PDE font: name, type, encoding and bounding box (glyph units, 1000 per em).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDEFontAttrs
    {
        private IntPtr name;
        private IntPtr type;
        private IntPtr encoding;
        private ImGearPDFFixedRectValue bbox;

        public ImGearPDFAtom Name
        {
            get { return new ImGearPDFAtom(name); }
            set { name = value == null ? IntPtr.Zero : value.NativeHandle; }
        }

        public ImGearPDFAtom Type
        {
            get { return new ImGearPDFAtom(type); }
            set { type = value == null ? IntPtr.Zero : value.NativeHandle; }
        }

        public ImGearPDFAtom Encoding
        {
            get { return new ImGearPDFAtom(encoding); }
            set { encoding = value == null ? IntPtr.Zero : value.NativeHandle; }
        }

        public ImGearPDFFixedRect BBox
        {
            get { return new ImGearPDFFixedRect(bbox.Left, bbox.Top, bbox.Right, bbox.Bottom); }
            set { bbox = new ImGearPDFFixedRectValue { Left = value.Left, Top = value.Top, Right = value.Right, Bottom = value.Bottom }; }
        }

        /// <summary>The rectangle kept inline in the attributes the engine reads.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ImGearPDFFixedRectValue
        {
            public int Left, Top, Right, Bottom;
        }
    }
}

namespace Core
{
    /// <summary>Graphic state as the engine reads and writes it.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class NativeGraphicState
    {
        public IntPtr FillSpace;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public int[] FillValue = new int[16];
        public IntPtr FillObj;
        public IntPtr FillObj2;
        public IntPtr StrokeSpace;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public int[] StrokeValue = new int[16];
        public IntPtr StrokeObj;
        public IntPtr StrokeObj2;
        public int LineWidth;
        public int MiterLimit;
        public int Flatness;
    }

    /// <summary>
    /// A colour value as the engine reads it: A holds one value per component; ColorObj and ColorObj2 the
    /// pattern or DeviceN objects of colours in those spaces.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class ImGearPDEImageCreateInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public int[] A = new int[16];
        public IntPtr ColorObj;
        public IntPtr ColorObj2;
    }

    /// <summary>Filter spec as the engine reads it: atoms and dictionary handles.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class NativeFilterSpec
    {
        public IntPtr Name;
        public IntPtr DecodeParams;
        public IntPtr EncodeParams;
    }

    /// <summary>
    /// A colour as the engine reads and writes it: its kind (gray, RGB, CMYK) and up to four components.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class NativeColor
    {
        public Priority Kind;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] Components = new int[4];

        internal Priority vo { get { return Kind; } set { Kind = value; } }
        internal int[] vp { get { return Components; } set { Components = value; } }
        internal Priority colorspace { get { return Kind; } set { Kind = value; } }
        internal int[] color { get { return Components; } }

        /// <summary>
        /// The colour as red, green, blue, reserved: gray is spread over the three channels, CMYK is taken
        /// away from white.
        /// </summary>
        internal NativeColor ToArgb()
        {
            int[] c = Components ?? new int[4];
            switch (Kind)
            {
                case Priority.Low:
                    return new NativeColor { Kind = Priority.Normal, Components = new int[] { c[0], c[0], c[0], 0 } };
                case Priority.High:
                    return new NativeColor
                    {
                        Kind = Priority.Normal,
                        Components = new int[] { Math.Max(0, 255 - c[0] - c[3]), Math.Max(0, 255 - c[1] - c[3]), Math.Max(0, 255 - c[2] - c[3]), 0 }
                    };
                default:
                    return new NativeColor { Kind = Priority.Normal, Components = new int[] { c[0], c[1], c[2], c[3] } };
            }
        }

        internal NativeColor a()
        {
            return ToArgb();
        }
    }
}

namespace ImageGear.Formats.PDF
{
    /// <summary>Attributes of a PostScript XObject element, as the engine reads and fills them.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDEPSAttrs
    {
    }

    /// <summary>Information on a system font, as the engine fills it.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDEFontInfo
    {
    }

    /// <summary>Attributes of a PDE content, as the engine fills them.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDEContentAttrs
    {
    }

    /// <summary>Parameters of a font made from a system font.</summary>
    public class ImGearPDEFontCreateFromSysFontParams
    {
        private readonly global::Core.ImGearLowerLevelFontParamsInternal parameters = new global::Core.ImGearLowerLevelFontParamsInternal();

        internal global::Core.ImGearLowerLevelFontParamsInternal GetInternalStructure()
        {
            return parameters;
        }
    }
}

namespace Core
{
    /// <summary>Parameters of a font made from a system font, as the engine reads them.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class ImGearLowerLevelFontParamsInternal
    {
    }
}
