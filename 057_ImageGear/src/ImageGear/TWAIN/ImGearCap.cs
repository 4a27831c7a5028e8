/*
 * Holds one TWAIN capability record: a capability code, a container type and an unmanaged block
 * from Marshal.AllocHGlobal. The block is locked with GlobalLock, and the subclasses define its
 * layout. The ID setter maps the code to an item type with GetCorValueType and passes it to the
 * subclass Reset, which prepares the block. ReadValFromPtr and WriteValIntoPtr convert between
 * .NET values and raw item bytes, at addresses GetMemberPtr builds from struct field offsets.
 * CommonActions adopts a block filled elsewhere, and Dispose or the finalizer frees whatever block
 * is held.
 */
using System;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.TWAIN
{
    public abstract class ImGearCap : IDisposable
    {
        /// <summary>
        /// Turns the container handle into an address usable by Marshal reads and writes; callers
        /// here treat IntPtr.Zero as out of memory.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern System.IntPtr GlobalLock(System.IntPtr hMem);

        /// <summary>
        /// Each free or reallocation of the handle below is preceded by this unlock.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern bool GlobalUnlock(System.IntPtr hMem);

        /// <summary>
        /// ConType stays 0xFFFF until a subclass's ResetInternal assigns its container kind;
        /// CommonActions calls ResetInternal before comparing, so 0xFFFF never reaches that check.
        /// </summary>
        public ImGearCap()
        {
            mTwCapability.Cap = 0;
            mTwCapability.ConType = 0xFFFF;
            mTwCapability.hContainer = IntPtr.Zero;
        }

        /// <summary>
        /// Runs only when Dispose was not called; it still frees the block, because the block is
        /// unmanaged memory the GC does not reclaim.
        /// </summary>
        ~ImGearCap()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag changes nothing, since the block is the only resource. mDisposed
        /// makes repeated calls do nothing, and hContainer is zeroed after freeing, so the handle
        /// is not released twice.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (mTwCapability.hContainer != IntPtr.Zero)
                {
                    GlobalUnlock(mTwCapability.hContainer);
                    Marshal.FreeHGlobal(mTwCapability.hContainer);
                    mTwCapability.hContainer = IntPtr.Zero;
                }
            }
            mDisposed = true;
        }


        #region public

        /// <summary>
        /// Setting the ID rebuilds the container for the item type mapped from the code. For
        /// example, ICAP_XRESOLUTION gives Fix32.
        /// </summary>
        public ImGearCapabilities ID 
        {
            set
            {
                mTwCapability.Cap = (ushort)value;

                // Reset sizes slots through GetValSize, which reads ContainerType, so a subclass
                // must run ResetInternal before assigning ID.
                Reset(ImGearCap.GetCorValueType(value));
            }      
            get { return (ImGearCapabilities)mTwCapability.Cap; }
        }

        public ImGearContainerType ContainerType
        {
            get { return (ImGearContainerType)mTwCapability.ConType; }
        }
        #endregion

        #region internal
        /// <summary>
        /// Native capability record; its hContainer is the block handle this object frees on
        /// dispose.
        /// </summary>
        internal TW_CAPABILITY mTwCapability;
        /// <summary>
        /// Locked address of hContainer; all field access goes through it, and it is relocked after
        /// every reallocation because the block may move.
        /// </summary>
        internal IntPtr mHContainerPtr = IntPtr.Zero;
        private bool mDisposed;

        /// <summary>
        /// Item type kept in the container's ItemType field, at the offset of each subclass's own
        /// struct.
        /// </summary>
        abstract internal TwDefValType ValueType{ set; get; }

        abstract internal void ResetInternal();

        /// <summary>
        /// Prepares the block for an item type; the ID setter and ImGearCapArray.Clear call it.
        /// </summary>
        abstract internal void Reset(TwDefValType type);

        /// <summary>
        /// Adopts a record whose block was filled elsewhere. ResetInternal first sets the expected
        /// ConType, so a record of another container kind is reported as InvalidArgument. The
        /// record and its handle then replace the current ones and are locked, and from then on
        /// Dispose frees that handle.
        /// </summary>
        internal void CommonActions(TW_CAPABILITY twCap)
        {
            ResetInternal();

            if (mTwCapability.ConType != twCap.ConType)
            {
                ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, TW_USERINTERFACE_DEF_CS.cInvalidProgramming_2);
            }

            mTwCapability = twCap;
            mHContainerPtr = GlobalLock(mTwCapability.hContainer);

            if (mHContainerPtr == System.IntPtr.Zero)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TwainOutOfMemory, TW_USERINTERFACE_DEF_CS.cNotEnoughMemory);
            }
        }

        /// <summary>
        /// Byte size of one item slot. In ONEVALUE and RANGE containers, types narrower than 32
        /// bits take a UInt32 slot: Uint16 is 4 bytes there but 2 in an array or enumeration.
        /// Int32, Uint32, Fix32, Frame and the string types have one size everywhere.
        /// </summary>
        internal int GetValSize(TwDefValType type)
        {
            int size = 0;

            switch (type)
            {
                case TwDefValType.Byte:
                    if (ContainerType == ImGearContainerType.ONEVALUE
                        || ContainerType == ImGearContainerType.RANGE)
                    {
                        size = Marshal.SizeOf(typeof(UInt32));
                    }
                    else
                    {
                        size = Marshal.SizeOf(typeof(byte));
                    }
                    break;
                case TwDefValType.Int16:
                    if (ContainerType == ImGearContainerType.ONEVALUE
                        || ContainerType == ImGearContainerType.RANGE)
                    {
                        size = Marshal.SizeOf(typeof(UInt32));
                    }
                    else
                    {
                        size = Marshal.SizeOf(typeof(Int16));
                    }
                    break;
                case TwDefValType.Int32:
                    size = Marshal.SizeOf(typeof(Int32));
                    break;
                case TwDefValType.Uint8:
                    if (ContainerType == ImGearContainerType.ONEVALUE
                        || ContainerType == ImGearContainerType.RANGE)
                    {
                        size = Marshal.SizeOf(typeof(UInt32));
                    }
                    else
                    {
                        size = Marshal.SizeOf(typeof(byte));
                    }
                    break;
                case TwDefValType.Uint16:
                    if (ContainerType == ImGearContainerType.ONEVALUE
                        || ContainerType == ImGearContainerType.RANGE)
                    {
                        size = Marshal.SizeOf(typeof(UInt32));
                    }
                    else
                    {
                        size = Marshal.SizeOf(typeof(UInt16));
                    }
                    break;
                case TwDefValType.Uint32:
                    size = Marshal.SizeOf(typeof(UInt32));
                    break;
                case TwDefValType.Bool:
                    if (ContainerType == ImGearContainerType.ONEVALUE
                        || ContainerType == ImGearContainerType.RANGE)
                    {
                        size = Marshal.SizeOf(typeof(UInt32));
                    }
                    else
                    {
                        size = Marshal.SizeOf(typeof(UInt16));
                    }
                    break;
                case TwDefValType.Fix32:
                    size = Marshal.SizeOf(typeof(TW_FIX32));
                    break;
                case TwDefValType.Frame:
                    size = Marshal.SizeOf(typeof(TW_FRAME));
                    break;
                // String types use fixed buffer sizes, and WriteValIntoPtr keeps the last byte for
                // a zero, so a Str32 slot of 34 holds at most 33 bytes of text.
                case TwDefValType.Str32:
                    size = 34;
                    break;
                case TwDefValType.Str64:
                    size = 66;
                    break;
                case TwDefValType.Str128:
                    size = 130;
                    break;
                case TwDefValType.Str255:
                    size = 256;
                    break;
                case TwDefValType.Str1024:
                    size = 1026;
                    break;
                case TwDefValType.UnigeCode512:
                    size = 1026;
                    break;
                // Unknown item types are reported through ThrowError as InvalidArgument.
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, TW_USERINTERFACE_DEF_CS.cinvalidCXType);
                    break;
            }
            return size;
        }

        /// <summary>
        /// Decodes the item at mem by the current ValueType. Every integer type is boxed as long,
        /// Fix32 as double, Frame as ImGearDoubleRectangle, Bool as bool and strings as string, so
        /// a value read here can go straight back into WriteValIntoPtr.
        /// </summary>
        internal object ReadValFromPtr(IntPtr mem)
        {
            object ret = null;
            switch (this.ValueType)
            {
                case TwDefValType.Byte:
                    ret = (long)Marshal.ReadByte(mem);
                    break;
                case TwDefValType.Int16:
                    ret = (long)Marshal.ReadInt16(mem);
                    break;
                case TwDefValType.Int32:
                    ret = (long)Marshal.ReadInt32(mem);
                    break;
                case TwDefValType.Uint8:
                    ret = (long)Marshal.ReadByte(mem);
                    break;
                case TwDefValType.Uint16:
                    // Unsigned types are read signed and recast: bytes FF FF read as Int16 -1,
                    // become UInt16 65535, then long 65535.
                    ret = (long)(UInt16)(Marshal.ReadInt16(mem));
                    break;
                case TwDefValType.Uint32:
                    ret = (long)(UInt32)(Marshal.ReadInt32(mem));
                    break;
                case TwDefValType.Bool:
                    // Any nonzero 16-bit value gives true; only the first two bytes are read, even
                    // in a 4-byte ONEVALUE or RANGE slot.
                    ret = Convert.ToBoolean(Marshal.ReadInt16(mem));
                    break;
                case TwDefValType.Fix32:
                    ret = ((TW_FIX32)Marshal.PtrToStructure(mem, typeof(TW_FIX32))).ToDouble();
                    break;
                case TwDefValType.Frame:
                    {
                        ImGearDoubleRectangle rect = new ImGearDoubleRectangle();
                        TW_FRAME twFrame = (TW_FRAME)Marshal.PtrToStructure(mem, typeof(TW_FRAME));
                        rect.Left = twFrame.Left.ToDouble();
                        rect.Top = twFrame.Top.ToDouble();
                        rect.Right = twFrame.Right.ToDouble();
                        rect.Bottom = twFrame.Bottom.ToDouble();
                        ret = rect;
                        break;
                    }

                case TwDefValType.Str32:
                case TwDefValType.Str64:
                case TwDefValType.Str128:
                case TwDefValType.Str255:
                case TwDefValType.Str1024:
                case TwDefValType.UnigeCode512:
                    // All string types are read as ANSI text up to the first zero byte; the buffer
                    // size plays no part here.
                    ret = Marshal.PtrToStringAnsi(mem);
                    break;

                default:
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, TW_USERINTERFACE_DEF_CS.cinvalidCXType);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Encodes val into the item at mem by ValueType through Convert, so any IConvertible input
        /// is accepted. Out-of-range input makes Convert throw OverflowException, for example 300
        /// for Byte.
        /// </summary>
        internal void WriteValIntoPtr(IntPtr mem, object val)
        {
            switch (this.ValueType)
            {
                case TwDefValType.Byte:
                    Marshal.WriteByte(mem, Convert.ToByte(val));
                    break;
                case TwDefValType.Int16:
                    Marshal.WriteInt16(mem, Convert.ToInt16(val));
                    break;
                case TwDefValType.Int32:
                    Marshal.WriteInt32(mem, Convert.ToInt32(val));
                    break;
                case TwDefValType.Uint8:
                    Marshal.WriteByte(mem, Convert.ToByte(val));
                    break;
                case TwDefValType.Uint16:
                    // Converting as unsigned first and then reinterpreting stores 65535 as the bit
                    // pattern of short -1, rather than overflowing.
                    Marshal.WriteInt16(mem, unchecked((short)Convert.ToUInt16(val)));
                    break;
                case TwDefValType.Uint32:
                    // Uint32 goes through Convert.ToUInt32, so the full unsigned range is kept.
                    Marshal.WriteInt32(mem, unchecked((int)Convert.ToUInt32(val)));
                    break;
                case TwDefValType.Bool:
                    // true is written as 1 and false as 0, in 16 bits.
                    Marshal.WriteInt16(mem, Convert.ToInt16(val));
                    break;
                case TwDefValType.Fix32:
                    {
                        TW_FIX32 tmp = new TW_FIX32();
                        tmp.FromDouble(Convert.ToDouble(val));
                        Marshal.StructureToPtr(tmp, mem, true);
                        break;
                    }
                case TwDefValType.Frame:
                    {
                        TW_FRAME tmp = new TW_FRAME();
                        // val must be a boxed ImGearDoubleRectangle, or the unboxing cast fails;
                        // each edge is converted to fixed point on its own.
                        ImGearDoubleRectangle rect = (ImGearDoubleRectangle)val;
                        tmp.Left.FromDouble(rect.Left);
                        tmp.Top.FromDouble(rect.Top);
                        tmp.Right.FromDouble(rect.Right);
                        tmp.Bottom.FromDouble(rect.Bottom);
                        Marshal.StructureToPtr(tmp, mem, true);
                        break;
                    }

                case TwDefValType.Str32:
                case TwDefValType.Str64:
                case TwDefValType.Str128:
                case TwDefValType.Str255:
                case TwDefValType.Str1024:
                case TwDefValType.UnigeCode512:
                    {
                        // Text is encoded with Encoding.Default, cut to the slot size minus one,
                        // and followed by a zero byte. For example, 40 bytes into Str32 copies 33
                        // bytes and writes the zero at offset 33.
                        byte[] aChar = System.Text.Encoding.Default.GetBytes(Convert.ToString(val));
                        int len = Math.Min(aChar.Length, GetValSize(this.ValueType) - 1);
                        Marshal.Copy(aChar, 0, mem, len);
                        Marshal.WriteByte(mem, len, 0);
                        break;
                    }

                default:
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, TW_USERINTERFACE_DEF_CS.cinvalidCXType);
                    break;
            }            
        }

        /// <summary>
        /// Fixed lookup from capability code to item type; the result does not depend on container
        /// kind.
        /// </summary>
        internal static TwDefValType GetCorValueType(ImGearCapabilities capabilityId)
        {
            TwDefValType type = TwDefValType.Byte;

            switch (capabilityId)
            {
                case ImGearCapabilities.CAP_XFERCOUNT:
                case ImGearCapabilities.CAP_BATTERYPERCENTAGE:
                case ImGearCapabilities.ICAP_ZOOMFACTOR:
                case ImGearCapabilities.ICAP_JPEGQUALITY:
                    type = TwDefValType.Int16;
                    break;
                
                case ImGearCapabilities.CAP_BATTERYMINUTES:
                case ImGearCapabilities.CAP_ALARMVOLUME:
                case ImGearCapabilities.CAP_AUTOMATICCAPTURE:
                case ImGearCapabilities.CAP_TIMEBEFOREFIRSTCAPTURE:
                case ImGearCapabilities.CAP_TIMEBETWEENCAPTURES:
                    type = TwDefValType.Int32;
                    break;

                case ImGearCapabilities.ICAP_COMPRESSION:
                case ImGearCapabilities.ICAP_PIXELTYPE:
                case ImGearCapabilities.ICAP_UNITS:
                case ImGearCapabilities.ICAP_XFERMECH:
                case ImGearCapabilities.CAP_SUPPORTEDCAPS:
                case ImGearCapabilities.CAP_EXTENDEDCAPS:
                case ImGearCapabilities.CAP_DUPLEX:
                case ImGearCapabilities.CAP_JOBCONTROL:
                case ImGearCapabilities.CAP_ALARMS:
                case ImGearCapabilities.CAP_CLEARBUFFERS:
                case ImGearCapabilities.CAP_POWERSUPPLY:
                case ImGearCapabilities.CAP_DEVICEEVENT:
                case ImGearCapabilities.CAP_PRINTER:
                case ImGearCapabilities.CAP_PRINTERMODE:
                case ImGearCapabilities.CAP_LANGUAGE:
                case ImGearCapabilities.CAP_FEEDERALIGNMENT:
                case ImGearCapabilities.CAP_FEEDERORDER:
                case ImGearCapabilities.ICAP_FILTER:
                case ImGearCapabilities.ICAP_IMAGEFILEFORMAT:
                case ImGearCapabilities.ICAP_LIGHTSOURCE:
                case ImGearCapabilities.ICAP_ORIENTATION:
                case ImGearCapabilities.ICAP_MAXFRAMES:
                case ImGearCapabilities.ICAP_BITORDER:
                case ImGearCapabilities.ICAP_CCITTKFACTOR:
                case ImGearCapabilities.ICAP_LIGHTPATH:
                case ImGearCapabilities.ICAP_PIXELFLAVOR:
                case ImGearCapabilities.ICAP_PLANARCHUNKY:
                case ImGearCapabilities.ICAP_SUPPORTEDSIZES:
                case ImGearCapabilities.ICAP_BITORDERCODES:
                case ImGearCapabilities.ICAP_PIXELFLAVORCODES:
                case ImGearCapabilities.ICAP_JPEGPIXELTYPE:
                case ImGearCapabilities.ICAP_TIMEFILL:
                case ImGearCapabilities.ICAP_BITDEPTH:
                case ImGearCapabilities.ICAP_BITDEPTHREDUCTION:
                case ImGearCapabilities.ICAP_FLIPROTATION:
                case ImGearCapabilities.ICAP_SUPPORTEDBARCODETYPES:
                case ImGearCapabilities.ICAP_BARCODESEARCHPRIORITIES:
                case ImGearCapabilities.ICAP_BARCODESEARCHMODE:
                case ImGearCapabilities.ICAP_SUPPORTEDPATCHCODETYPES:
                case ImGearCapabilities.ICAP_PATCHCODESEARCHPRIORITIES:
                case ImGearCapabilities.ICAP_PATCHCODESEARCHMODE:
                case ImGearCapabilities.ICAP_FLASHUSED2:
                case ImGearCapabilities.ICAP_IMAGEFILTER:
                case ImGearCapabilities.ICAP_NOISEFILTER:
                case ImGearCapabilities.ICAP_OVERSCAN:
                case ImGearCapabilities.ACAP_AUDIOFILEFORMAT:
                case ImGearCapabilities.ACAP_XFERMECH:
                    type = TwDefValType.Uint16;
                    break;
                
                case ImGearCapabilities.CAP_FEEDERENABLED:
                case ImGearCapabilities.CAP_FEEDERLOADED:
                case ImGearCapabilities.CAP_AUTOFEED:
                case ImGearCapabilities.CAP_CLEARPAGE:
                case ImGearCapabilities.CAP_FEEDPAGE:
                case ImGearCapabilities.CAP_REWINDPAGE:
                case ImGearCapabilities.CAP_INDICATORS:
                case ImGearCapabilities.CAP_PAPERDETECTABLE:
                case ImGearCapabilities.CAP_UICONTROLLABLE:
                case ImGearCapabilities.CAP_DEVICEONLINE:
                case ImGearCapabilities.CAP_AUTOSCAN:
                case ImGearCapabilities.CAP_THUMBNAILSENABLED:
                case ImGearCapabilities.CAP_DUPLEXENABLED:
                case ImGearCapabilities.CAP_ENABLEDSUIONLY:
                case ImGearCapabilities.CAP_CUSTOMDSDATA:
                case ImGearCapabilities.CAP_CAMERAPREVIEWUI:
                case ImGearCapabilities.CAP_PRINTERENABLED:
                case ImGearCapabilities.ICAP_AUTOBRIGHT:
                case ImGearCapabilities.ICAP_FLASHUSED:
                case ImGearCapabilities.ICAP_LAMPSTATE:
                case ImGearCapabilities.ICAP_TILES:
                case ImGearCapabilities.ICAP_UNDEFINEDIMAGESIZE:
                case ImGearCapabilities.ICAP_EXTIMAGEINFO:
                case ImGearCapabilities.ICAP_BARCODEDETECTIONENABLED:
                case ImGearCapabilities.ICAP_PATCHCODEDETECTIONENABLED:
                case ImGearCapabilities.ICAP_AUTOMATICBORDERDETECTION:
                case ImGearCapabilities.ICAP_AUTOMATICDESKEW:
                case ImGearCapabilities.ICAP_AUTOMATICROTATE:
                    type = TwDefValType.Bool;
                    break;

                case ImGearCapabilities.ICAP_IMAGEDATASET:
                case ImGearCapabilities.ICAP_BARCODEMAXSEARCHPRIORITIES:
                case ImGearCapabilities.ICAP_BARCODEMAXRETRIES:
                case ImGearCapabilities.ICAP_BARCODETIMEOUT:
                case ImGearCapabilities.ICAP_PATCHCODEMAXSEARCHPRIORITIES:
                case ImGearCapabilities.ICAP_PATCHCODEMAXRETRIES:
                case ImGearCapabilities.ICAP_PATCHCODETIMEOUT:
                case ImGearCapabilities.CAP_ENDORSER:
                case ImGearCapabilities.CAP_MAXBATCHBUFFERS:
                case ImGearCapabilities.CAP_PRINTERINDEX:
                    type = TwDefValType.Uint32;
                    break;

                case ImGearCapabilities.CAP_AUTHOR:
                    type = TwDefValType.Str128;
                    break;

                case ImGearCapabilities.CAP_CAPTION:
                case ImGearCapabilities.CAP_SERIALNUMBER:
                case ImGearCapabilities.CAP_PRINTERSTRING:
                case ImGearCapabilities.CAP_PRINTERSUFFIX:
                    type = TwDefValType.Str255;
                    break;

                case ImGearCapabilities.CAP_TIMEDATE:
                case ImGearCapabilities.CAP_DEVICETIMEDATE:
                case ImGearCapabilities.ICAP_HALFTONES:
                    type = TwDefValType.Str32;
                    break;

                // These two codes are mapped to Byte, the same type unlisted codes get.
                case ImGearCapabilities.CAP_SUPPORTEDCAPSEXT:
                case ImGearCapabilities.CAP_REACQUIREALLOWED:
                    type = TwDefValType.Byte;
                    break;
                
                case ImGearCapabilities.ICAP_BRIGHTNESS:
                case ImGearCapabilities.ICAP_CONTRAST:
                case ImGearCapabilities.ICAP_XRESOLUTION:
                case ImGearCapabilities.ICAP_YRESOLUTION:
                case ImGearCapabilities.ICAP_EXPOSURETIME:
                case ImGearCapabilities.ICAP_GAMMA:
                case ImGearCapabilities.ICAP_HIGHLIGHT:
                case ImGearCapabilities.ICAP_SHADOW:
                case ImGearCapabilities.ICAP_THRESHOLD:
                case ImGearCapabilities.ICAP_ROTATION:
                case ImGearCapabilities.ICAP_PHYSICALWIDTH:
                case ImGearCapabilities.ICAP_PHYSICALHEIGHT:
                case ImGearCapabilities.ICAP_MINIMUMHEIGHT:
                case ImGearCapabilities.ICAP_MINIMUMWIDTH:
                case ImGearCapabilities.ICAP_XNATIVERESOLUTION:
                case ImGearCapabilities.ICAP_YNATIVERESOLUTION:
                case ImGearCapabilities.ICAP_XSCALING:
                case ImGearCapabilities.ICAP_YSCALING:
                    type = TwDefValType.Fix32;
                    break;

                // ICAP_FRAMES is the only Frame-typed code, exchanged as ImGearDoubleRectangle.
                case ImGearCapabilities.ICAP_FRAMES:
                    type = TwDefValType.Frame;
                    break;

                // ICAP_CUSTHALFTONE is the only Uint8 code, so its array items take one byte each.
                case ImGearCapabilities.ICAP_CUSTHALFTONE:
                    type = TwDefValType.Uint8;
                    break;

                default:
                    //unknown capability .. return "Byte" type
                    break;
            }
            return type;
        }
        
        /// <summary>
        /// Adds Marshal.OffsetOf(type, memberName) to the locked address, in 64-bit arithmetic. It
        /// needs a locked block, and a name that is not a field of type makes OffsetOf throw
        /// ArgumentException.
        /// </summary>
        internal IntPtr GetMemberPtr(Type type, string memberName)
        {	
            return new IntPtr(this.mHContainerPtr.ToInt64() + Marshal.OffsetOf(type, memberName).ToInt64());
        }
        #endregion
    }

}
