using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// The ImGearPDEColorSpace class represents the PDF Color space.
    /// </summary>

    public sealed class ImGearPDEColorSpace : ImGearPDEObject
    {
        #region C Imports
        [DllImport("igpdfnu")]
        private static extern int CPDEColorSpace_GetBaseColorComponents(IntPtr colorSpace);
        /// <summary>
        /// The number of components in a color defined in a non-indexed color 
        /// space that is the base of current color space.
        /// If the color space is not an indexed one then 
        /// this property returns error.
        /// </summary>
        public int BaseColorComponents
        {
            get
            {
                int baseComponents = 0;

                try
                {
                    baseComponents = CPDEColorSpace_GetBaseColorComponents(NativeHandle);
                    // Each property read calls the native engine again, and the result is not
                    // cached.
                    CheckNativeError(false);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return baseComponents;
            }
        }


        [DllImport("igpdfnu")]
        private static extern int CPDEColorSpace_GetHiVal(IntPtr colorSpace);
        /// <summary>
        /// The maximum index value that is valid for this indexed 
        /// color space. If the color space is not an indexed 
        /// then this property returns error.
        /// </summary>
        public int HiVal
        {
            get
            {
                int hiVal = 0;
                try
                {
                    hiVal = CPDEColorSpace_GetHiVal(NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return hiVal;
            }
        }


        [DllImport("igpdfnu")]
        private static extern int CPDEColorSpace_GetColorComponents(IntPtr colorSpace);
        /// <summary>
        /// The number of components in a color defined in this color space.
        /// </summary>
        public int ColorComponents
        {
            get
            {
                int Components = 0;
                try
                {
                    Components = CPDEColorSpace_GetColorComponents(NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return Components;
            }
        }


        [DllImport("igpdfnu")]
        private static extern IntPtr CPDEColorSpace_GetBaseName(IntPtr colorSpace);
        /// <summary>
        /// The base color space name.
        /// If the color space is not an indexed one then 
        /// this property returns error.
        /// </summary>
        public ImGearPDFAtom BaseName
        {
            get
            {
                ImGearPDFAtom atom = null;
                try
                {
                    IntPtr nativeAtomObj = CPDEColorSpace_GetBaseName(NativeHandle);
                    CheckNativeError(false);
                    // The atom wraps whatever handle the native call returned, and it is built
                    // only after the error check passes.
                    atom = new ImGearPDFAtom(nativeAtomObj);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return atom;
            }
        }


        [DllImport("igpdfnu")]
        private static extern IntPtr CPDEColorSpace_GetName(IntPtr colorSpace);
        /// <summary>
        /// The object containing the name of  the ImGearPDEColorSpace object.
        /// </summary>
        public ImGearPDFAtom Name
        {
            get
            {
                ImGearPDFAtom atom = null;
                try
                {
                    IntPtr nativeAtomObj = CPDEColorSpace_GetName(NativeHandle);
                    CheckNativeError(false);
                    // As with BaseName, the atom is built only after CheckNativeError passes.
                    atom = new ImGearPDFAtom(nativeAtomObj);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return atom;
            }
        }
        #endregion

        #region Internal and private methods
        internal ImGearPDEColorSpace(IntPtr nativeObj)
        {
            // The instance takes the existing native handle without creating a new one.
            // ReleaseNative later deletes that handle.
            NativeHandle = nativeObj;
        }

        [DllImport("igpdfnu")]
        private static extern IntPtr CPDEColorSpace_CreateFromName(IntPtr name);
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearPDEColorSpace"/> class with 
        /// default properties to represent built in color spaces,  
        /// or their alternates. This method does not create an instance of a color 
        /// space - just an instance of this class.
        /// </summary>
        /// <param name="name">
        /// The name of a built-in color space.
        /// </param> 
        public ImGearPDEColorSpace(ImGearPDFAtom name)
        {
            try
            {
                // The handle comes from the native engine. If the lookup fails, ThrowNativeError
                // reports it, so no half-built instance is returned.
                NativeHandle = CPDEColorSpace_CreateFromName(name.NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception e) { ThrowNativeError(e); }
        }


        [DllImport("igpdfnu")]
        private static extern IntPtr CPDEColorSpace_CreateFromParam(IntPtr name, [MarshalAs(UnmanagedType.LPStruct)] Core.N_IGPDFCOLORDATA colorData);
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearPDEColorSpace"/> class from a name and a color space specific parameter array. 
        /// This method does not create an instance of a color space - just an instance of this class.
        /// <param name="name">
        /// The name of the color space.
        /// </param> 
        /// <param name="colorData">
        /// The array containing color specific parameter.
        /// </param> 
        /// </summary>
        public ImGearPDEColorSpace(ImGearPDFAtom name, ImGearPDEColorData colorData)
        {
            try
            {
                Core.N_IGPDFCOLORDATA nGD = colorData.CreateN_IGPDFCOLORDATA();
                NativeHandle = CPDEColorSpace_CreateFromParam(name.NativeHandle, nGD);
                CheckNativeError(false);
                // This keeps the marshalled parameter struct reachable until the native call and
                // its error check have finished. Moving it earlier would let the collector reclaim
                // nGD while native code may still be using it.
                GC.KeepAlive(nGD);
            }
            catch (Exception e) { ThrowNativeError(e); }
        }


        [DllImport("igpdfnu")]
        private static extern void CPDEColorSpace_Delete(IntPtr colorSpace);
        internal override void ReleaseNative()
        {
            // This deletes the native color space this instance owns.
            CPDEColorSpace_Delete(NativeHandle);
        }


        [DllImport("igpdfnu")]
        private static extern void CPDEColorSpace_GetCTable(IntPtr colorSpace, [MarshalAs(UnmanagedType.LPArray)] byte[] table);
        /// <summary>
        /// Returns an array that represents the color table for an indexed color space. 
        /// If the color space is not an indexed type this method returns error.
        /// </summary>
        public byte[] GetCTable()
        {
            byte[] table = null;
            try
            {
                // The buffer holds one byte per component for each index from 0 to HiVal. For
                // example, 3 base components with HiVal 255 give 3 * 256 = 768 bytes. The native
                // call writes into this buffer without being told its length, so both factors must
                // be read before the call.
                table = new byte[BaseColorComponents * (HiVal + 1)];
                CPDEColorSpace_GetCTable(NativeHandle, table);
                CheckNativeError(false);
            }
            catch (Exception e) { ThrowNativeError(e); }
            return table;
        }


        [DllImport("igpdfnu")]
        private static extern IntPtr CPDEColorSpace_GetCosObj(IntPtr colorSpace);
        internal ImGearPDFBasArray GetCosObjectArray()
        {
            ImGearPDFBasArray arr = null;
            try
            {
                IntPtr nativeBasArrayObj = CPDEColorSpace_GetCosObj(NativeHandle);
                CheckNativeError(false);
                // The returned array object wraps the native object behind this color space.
                arr = new ImGearPDFBasArray(nativeBasArrayObj);
            }
            catch (Exception e) { ThrowNativeError(e); }
            return arr;
        }


        [DllImport("igpdfnu")]
        private static extern IntPtr CPDEColorSpace_GetAlternateSpace(IntPtr colorSpace);
        /// <summary>
        /// Returns the alternate color space used, if the color space is not PatternCS.
        /// </summary>
        internal ImGearPDEColorSpace GetAlternateSpace()
        {
            ImGearPDEColorSpace alternateColorSpace = null;
            try
            {
                IntPtr nativeAltColorSpace = CPDEColorSpace_GetAlternateSpace(NativeHandle);
                CheckNativeError(false);
                // The native alternate space is wrapped without checking for a zero handle.
                alternateColorSpace = new ImGearPDEColorSpace(nativeAltColorSpace);
            }
            catch (Exception e) { ThrowNativeError(e); }
            return alternateColorSpace;
        }
        #endregion
    }

    /// <summary>
    /// The ImGearPDEGraphicFont class represents the PDF graphic font
    /// which can be created or searched.
    /// </summary>
    public sealed class ImGearPDEGraphicFont : ImGearPDEElement
    {
        #region Internal and private methods
        internal ImGearPDEGraphicFont(IntPtr nativeObj)
        {
            NativeHandle = nativeObj;
        }
        #endregion
    }
    /// <summary>
    /// The ImGearPDFSysFont represents the PDF system font.
    /// </summary>
    public sealed class ImGearPDFSysFont : ImGearPDEObject
    {

        /// <summary>
        /// Delegate type representing enumeration callbacks.
        /// </summary>
        public delegate bool ImGearPDFSysFontEnumerate(ImGearPDFSysFont systemFont,
            Object userData);

        /// <summary>
        /// The user callback and its data live in static fields, not in the native userData
        /// pointer. As a result, only one enumeration can run at a time. A nested or concurrent
        /// Enumerate call overwrites what a running enumeration reads.
        /// </summary>
        private static ImGearPDFSysFontEnumerate splg;
        private static object userDataEnumerate;

        [DllImport("igpdfnu")]
        private static extern IntPtr CPDFSysFont_GetName(IntPtr sysFont);
        /// <summary>
        /// The name of the font.
        /// </summary>
        public ImGearPDFAtom Name
        {
            get
            {
                ImGearPDFAtom name = null;
                try
                {
                    IntPtr nativeAtomObj = CPDFSysFont_GetName(NativeHandle);
                    CheckNativeError(false);
                    name = new ImGearPDFAtom(nativeAtomObj);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return name;
            }
        }


        [DllImport("igpdfnu")]
        private static extern void CPDFSysFont_GetCIDSystemInfo(IntPtr sysFont, ref IntPtr registry, IntPtr ordering, IntPtr supplement);
        /// <summary>
        /// The Registry name of this font.
        /// </summary>
        public ImGearPDFAtom CIDRegistry
        {
            get
            {
                ImGearPDFAtom registry = null;
                try
                {
                    registry = new ImGearPDFAtom();
                    // The shared native entry point returns one of three outputs by reference. The
                    // outputs that are not wanted are passed as IntPtr.Zero, so each property
                    // fetches a single field. The registry atom's handle is filled in place.
                    CPDFSysFont_GetCIDSystemInfo(NativeHandle, ref registry.NativeHandle, IntPtr.Zero, IntPtr.Zero);
                    CheckNativeError(false);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return registry;
            }
        }


        [DllImport("igpdfnu")]
        private static extern void CPDFSysFont_GetCIDSystemInfo(IntPtr sysFont, IntPtr registry, ref IntPtr ordering, IntPtr supplement);
        /// <summary>
        /// The ordering name of the collection within the registry.
        /// </summary>
        public ImGearPDFAtom CIDOrdering
        {
            get
            {
                ImGearPDFAtom ordering = null;
                try
                {
                    ordering = new ImGearPDFAtom();
                    // Same call as CIDRegistry, but only the ordering slot is requested.
                    CPDFSysFont_GetCIDSystemInfo(NativeHandle, IntPtr.Zero, ref ordering.NativeHandle, IntPtr.Zero);
                    CheckNativeError(false);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return ordering;
            }
        }


        [DllImport("igpdfnu")]
        private static extern void CPDFSysFont_GetCIDSystemInfo(IntPtr sysFont, IntPtr registry, IntPtr ordering, ref Int32 supplement);
        /// <summary>
        /// The value indicating which version of the character 
        /// collection is being used.
        /// </summary>
        public Int32 CIDSupplement
        {
            get
            {
                Int32 supplement = 0;
                try
                {
                    // Only the supplement slot is requested. If the native call writes nothing,
                    // the result stays 0.
                    CPDFSysFont_GetCIDSystemInfo(NativeHandle, IntPtr.Zero, IntPtr.Zero, ref supplement);
                    CheckNativeError(false);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return supplement;
            }
        }
        #region Internal and private methods

        internal ImGearPDFSysFont(IntPtr nativeObj)
        {
            NativeHandle = nativeObj;
        }

        [DllImport("igpdfnu")]
        private static extern void CPDFSysFont_Delete(IntPtr sysFont);
        /// <summary>
        /// Free all memory allocated by the system font.
        /// </summary>		
        internal override void ReleaseNative()
        {
            // This frees the native system font owned by this wrapper.
            CPDFSysFont_Delete(NativeHandle);
        }

        private delegate UInt16 FontEnumerateProc(IntPtr sysFont, IntPtr userData);
        /// <summary>
        /// This is a static delegate instance, so the function pointer handed to native code stays
        /// valid for the whole process. A delegate created per call could be collected while the
        /// native side still holds its pointer.
        /// </summary>
        private static FontEnumerateProc cbEnumeration = new FontEnumerateProc(SystemFontEnumerationCallback);

        /// <summary>
        /// The native engine calls this once per installed font. Each font is wrapped in a new
        /// managed object, and the user's bool result is converted to the native word. A false
        /// result is passed back to the native enumerator as its word value.
        /// </summary>
        private static UInt16 SystemFontEnumerationCallback(IntPtr sysFont, IntPtr userData)
        {
            // A new wrapper is created for each callback invocation.
            ImGearPDFSysFont systemFont = new ImGearPDFSysFont(sysFont);
            return ImGearPDF.BoolToWord(splg(systemFont, userDataEnumerate));
        }

        [DllImport("igpdfnu")]
        private static extern void CPDFSysFont_EnumerateSysFont([MarshalAs(UnmanagedType.FunctionPtr)] FontEnumerateProc callback, IntPtr userData);
        /// <summary>
        /// Enumerate all font of the system.
        /// </summary>		
        /// <param name="fontEnumerationCallback">
        /// Callback for enumeration, executed once per each system 
        /// font available.
        /// </param>
        /// <param name="userData">
        /// Data to be passed as is to the callback.
        /// Application specific.
        /// </param>
        public static void Enumerate(ImGearPDFSysFontEnumerate fontEnumerationCallback, Object userData)
        {
            try
            {
                splg = fontEnumerationCallback;

                userDataEnumerate = userData;
                // IntPtr.Zero is passed as native user data because the managed userData travels
                // through the static field instead. Any exception from native code or the callback
                // is swallowed, so Enumerate never throws.
                CPDFSysFont_EnumerateSysFont(cbEnumeration, IntPtr.Zero);
                // The statics are cleared so the callback and the user data are not held after
                // enumeration ends.
                splg = null;
                userDataEnumerate = null;
            }
            catch (Exception) { }
        }

        [DllImport("igpdfnu")]
        private static extern IntPtr CPDFSysFont_FindSysFont([In] ImGearPDEFontAttrs attributes, ImGearPDESysFontMatchFlags options);
        /// <summary>
        /// Find the best matching font for the given font attributes.
        /// </summary>
        /// <param name="attributes">
        /// Attributes describing the ideal font.
        /// </param>
        /// <param name="options">
        /// Options influencing the matching method.
        /// </param>
        /// <returns>
        /// Best matching system font.
        /// </returns>
        public static ImGearPDFSysFont FindSysFont(ImGearPDEFontAttrs attributes, ImGearPDESysFontMatchFlags options)
        {
            ImGearPDFSysFont val = null;
            try
            {
                IntPtr sysFont = CPDFSysFont_FindSysFont(attributes, options);
                // A zero handle means no match was found, and the method returns null instead of
                // wrapping it.
                if (sysFont == IntPtr.Zero)
                    return null;
                // The handle is wrapped only if the native object reports the SYSFONT type. Any
                // other type leaves val null, and callers must handle null as "not found".
                if (ImGearPDEObject.CPDEObject_GetType(sysFont) == ImGearPDEType.SYSFONT)
                {
                    val = new ImGearPDFSysFont(sysFont);
                }
            }
            catch (Exception) { }
            return val;
        }

        [DllImport("igpdfnu")]
        private static extern IntPtr CPDFSysFont_FindSysFontForPDEFont(IntPtr pdeFont, ImGearPDESysFontMatchFlags options);
        /// <summary>
        /// Find the best matching font for the given font.
        /// </summary>
        /// <param name="font">
        /// Descriptor font.
        /// </param>
        /// <param name="options">
        /// Options influencing the matching method.
        /// </param>
        /// <returns>
        /// Best matching system font.
        /// </returns>
        public static ImGearPDFSysFont FindSysFont(ImGearPDEFont font, ImGearPDESysFontMatchFlags options)
        {
            ImGearPDFSysFont val = null;
            try
            {
                IntPtr sysFont = CPDFSysFont_FindSysFontForPDEFont(font.NativeHandle, options);
                // Same rules as the attribute overload: a zero handle or a non-SYSFONT object
                // yields null.
                if (sysFont == IntPtr.Zero)
                    return null;
                if (ImGearPDEObject.CPDEObject_GetType(sysFont) == ImGearPDEType.SYSFONT)
                {
                    val = new ImGearPDFSysFont(sysFont);
                }
            }
            catch (Exception) { }
            return val;
        }

        [DllImport("igpdfnu")]
        private static extern void CPDFSysFont_GetAttrs(IntPtr sysFont, [In, Out] ImGearPDEFontAttrs attributes);
        /// <summary>
        /// Get font attributes.
        /// </summary>
        /// <returns>
        /// Attributes of the system font.
        /// </returns>
        public ImGearPDEFontAttrs GetAttributes()
        {
            // The attribute object is allocated here and filled by the native call through In/Out
            // marshalling.
            ImGearPDEFontAttrs val = new ImGearPDEFontAttrs();
            try
            {
                CPDFSysFont_GetAttrs(NativeHandle, val);
                CheckNativeError(false);
            }
            catch (Exception e) { ThrowNativeError(e); }
            return val;
        }

        [DllImport("igpdfnu")]
        private static extern void CPDFSysFont_GetInfo(IntPtr sysFont, [In, Out] ImGearPDEFontInfo fontInfo);
        /// <summary>
        /// Get font information.
        /// </summary>
        /// <returns>
        /// Font information.
        /// </returns>
        public ImGearPDEFontInfo GetInfo()
        {
            // The info object is allocated here and filled in place by the native call, just like
            // GetAttributes.
            ImGearPDEFontInfo val = new ImGearPDEFontInfo();
            try
            {
                CPDFSysFont_GetInfo(NativeHandle, val);
                CheckNativeError(false);
            }
            catch (Exception e) { ThrowNativeError(e); }
            return val;
        }

        [DllImport("igpdfnu")]
        private static extern ImGearPDEFontCreateFlags CPDFSysFont_GetCreateFlags(IntPtr sysFont, IntPtr sysEncoding);
        /// <summary>
        /// Verify a given font can represent the character consisting 
        /// of given character set and encoding with a particular
        /// writing mode.
        /// </summary>
        /// <param name="systemEncoding">
        /// A character set and encoding for the character.
        /// </param>
        /// <returns>
        /// Way the given font could represent the given character.
        /// </returns>
        public ImGearPDEFontCreateFlags GetCreateFlags(ImGearPDFSysEncoding systemEncoding)
        {
            // This default is returned only if the native call throws before assigning a value and
            // ThrowNativeError does not rethrow.
            ImGearPDEFontCreateFlags bQ = ImGearPDEFontCreateFlags.CREATE_NOT_ALLOWED;
            try
            {
                bQ = CPDFSysFont_GetCreateFlags(NativeHandle, systemEncoding.NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception e) { ThrowNativeError(e); }
            return bQ;
        }


        [DllImport("igpdfnu")]
        private static extern void CPDFSysFont_GetWidths(IntPtr sysFont, [MarshalAs(UnmanagedType.LPArray)] Int16[] advance);
        [DllImport("igpdfnu")]
        private static extern void CPDFSysFont_GetWidthsEx(IntPtr sysFont, [MarshalAs(UnmanagedType.LPArray)] Int16[] advance, [MarshalAs(UnmanagedType.LPArray)] Int32[] designVector);
        /// <summary>
        /// Retrieve the font glyph advances.
        /// </summary>
        /// <param name="designVector">
        /// Multiple master design vector.
        /// </param>
        /// <returns>
        /// Font glyph advances.
        /// The array size is 256.
        /// The width of each character in the font is
        /// expressed in text space.
        /// </returns>

        public Int16[] GetWidths(Int32[] designVector)
        {
            // The result always has 256 entries, one advance for each single-byte character code.
            // The native side writes into this fixed-size array.
            Int16[] val = new Int16[256];
            try
            {
                // A null design vector selects the plain width call. A non-null vector goes
                // through the multiple-master variant.
                if (designVector == null)
                    CPDFSysFont_GetWidths(NativeHandle, val);
                else
                    CPDFSysFont_GetWidthsEx(NativeHandle, val, designVector);
                CheckNativeError(false);
            }
            catch (Exception e) { ThrowNativeError(e); }
            return val;
        }
        #endregion
    }
    /// <summary>
    /// The ImGearPDFSysEncoding represents the PDF system encoding.
    /// </summary>
    public sealed class ImGearPDFSysEncoding : ImGearPDEObject
    {
        [DllImport("igpdfnu")]
        private static extern Int16 CPDFSysEncoding_GetWMode(IntPtr sysEncoding);
        /// <summary>
        /// The writing mode (0 = horizontal; 1 = vertical).
        /// </summary>
        public Int16 WritingMode
        {
            get
            {
                Int16 writingMode = 0;
                try
                {
                    // The native value is returned as-is: 0 for horizontal, 1 for vertical.
                    writingMode = CPDFSysEncoding_GetWMode(NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return writingMode;
            }
        }


        [DllImport("igpdfnu")]
        private static extern bool CPDFSysEncoding_IsIdentity(IntPtr sysEncoding);
        /// <summary>
        /// Whether the encoding is 'Identity-H' or 'Identity-V' CMap.
        /// </summary>
        public bool IsIdentity
        {
            get
            {
                bool isIdentity = false;
                try
                {
                    isIdentity = CPDFSysEncoding_IsIdentity(NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return isIdentity;
            }
        }


        [DllImport("igpdfnu")]
        private static extern bool CPDFSysEncoding_IsMultiByte(IntPtr sysEncoding);
        /// <summary>
        /// Whether the encoding is multi-byte or single-byte.
        /// </summary>
        public bool IsMultiByte
        {
            get
            {
                bool isMultiByte = false;
                try
                {
                    isMultiByte = CPDFSysEncoding_IsMultiByte(NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception e) { ThrowNativeError(e); }
                return isMultiByte;
            }
        }
        #region Internal and private methods
        internal ImGearPDFSysEncoding(System.IntPtr nativeObj)
        {
            NativeHandle = nativeObj;
        }

        [DllImport("igpdfnu")]
        private static extern IntPtr CPDFSysEncoding_CreateSysEncodingFromBaseName(IntPtr encodingName, [MarshalAs(UnmanagedType.LPArray)] string[] encodingDifference);
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearPDFSysEncoding"/> class with a
        /// base encoding object and an optional encoding difference array.
        /// </summary>
        /// <param name="baseEncodingName">
        /// A base encoding that was obtained from simple font
        /// using ImGearPDESimpleFont.GetBaseEncodingName().
        /// </param>
        /// <param name="encodingDifference">
        /// An array of encoding differences.
        /// Format "GGG1 GGG2 GGG3 ..."
        /// </param>
        public ImGearPDFSysEncoding(ImGearPDFAtom baseEncodingName, string[] encodingDifference)
        {
            try
            {
                // Failures in this constructor are swallowed. If the native call throws,
                // NativeHandle is left unset instead of surfacing an error.
                NativeHandle = CPDFSysEncoding_CreateSysEncodingFromBaseName(
                    baseEncodingName.NativeHandle, encodingDifference);
                CheckNativeError(false);
            }
            catch (Exception) { }
        }

        [DllImport("igpdfnu")]
        private static extern IntPtr CPDFSysEncoding_CreateSysEncodingFromCMapName(IntPtr encodingName);
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearPDFSysEncoding"/> class with 
        /// an encoding that is a general CMap.
        /// </summary>
        /// <param name="encodingName">
        /// An encoding name.
        /// </param>
        public ImGearPDFSysEncoding(ImGearPDFAtom encodingName)
        {
            try
            {
                // Like the base-name constructor, a failure here is swallowed rather than thrown.
                NativeHandle = CPDFSysEncoding_CreateSysEncodingFromCMapName(encodingName.NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception) { }
        }

        [DllImport("igpdfnu")]
        private static extern IntPtr CPDFSysEncoding_CreateSysEncodingFromCodePage(ImGearPDFCodePages codePage, Int16 writeMode);
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearPDFSysEncoding"/> class with 
        /// an encoding that uses a Windows code page.
        /// </summary>
        /// <param name="codePage">
        /// Code page identifier.
        /// </param>
        /// <param name="writeMode">
        /// 0 = horizontal writing mode.
        /// 1 = vertical writing mode.
        /// </param>
        public ImGearPDFSysEncoding(ImGearPDFCodePages codePage, Int16 writeMode)
        {
            try
            {
                // The code page and writing mode are passed straight through. Errors are
                // swallowed, as in the other encoding constructors.
                NativeHandle = CPDFSysEncoding_CreateSysEncodingFromCodePage(codePage, writeMode);
                CheckNativeError(false);
            }
            catch (Exception) { }
        }


        [DllImport("igpdfnu")]
        private static extern void CPDFSysEncoding_Delete(IntPtr sysEncoding);
        /// <summary>
        /// Frees the native system encoding.
        /// </summary>		
        internal override void ReleaseNative()
        {
            // This frees the native encoding owned by this wrapper.
            CPDFSysEncoding_Delete(NativeHandle);
        }
        #endregion
    }
}
