using System;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.TWAIN
{
    /// <summary>
    /// Acquires images from a TWAIN data source. It talks to the TWAIN data source manager through
    /// its DSM_Entry function (TWAINDSM for version 2.0, twain_32 for version 1.9): it opens the
    /// manager, selects and opens a source, sets its capabilities and takes its pages over by
    /// native transfer.
    /// </summary>
    public class ImGearTWAIN : IDisposable
    {
        /// <summary>
        /// The version of the data source manager to load.
        /// </summary>
        public enum DSMVersion
        {
            /// <summary>
            /// The TWAIN 1.9 manager (twain_32).
            /// </summary>
            DSM_1_9,
            /// <summary>
            /// The TWAIN 2.0 manager (TWAINDSM).
            /// </summary>
            DSM_2_0
        }

        #region TWAIN constants (TWAIN specification)
        private const uint DG_CONTROL = 0x0001;
        private const uint DG_IMAGE = 0x0002;
        private const uint DF_APP2 = 0x20000000;
        private const uint DF_DSM2 = 0x10000000;

        private const ushort DAT_CAPABILITY = 0x0001;
        private const ushort DAT_EVENT = 0x0002;
        private const ushort DAT_IDENTITY = 0x0003;
        private const ushort DAT_PARENT = 0x0004;
        private const ushort DAT_PENDINGXFERS = 0x0005;
        private const ushort DAT_STATUS = 0x0008;
        private const ushort DAT_USERINTERFACE = 0x0009;
        private const ushort DAT_IMAGENATIVEXFER = 0x0104;

        private const ushort MSG_GET = 0x0001;
        private const ushort MSG_GETFIRST = 0x0004;
        private const ushort MSG_GETNEXT = 0x0005;
        private const ushort MSG_SET = 0x0006;
        private const ushort MSG_XFERREADY = 0x0101;
        private const ushort MSG_CLOSEDSREQ = 0x0102;
        private const ushort MSG_CLOSEDSOK = 0x0103;
        private const ushort MSG_OPENDSM = 0x0301;
        private const ushort MSG_CLOSEDSM = 0x0302;
        private const ushort MSG_OPENDS = 0x0401;
        private const ushort MSG_CLOSEDS = 0x0402;
        private const ushort MSG_USERSELECT = 0x0403;
        private const ushort MSG_DISABLEDS = 0x0501;
        private const ushort MSG_ENABLEDS = 0x0502;
        private const ushort MSG_PROCESSEVENT = 0x0601;
        private const ushort MSG_ENDXFER = 0x0701;
        private const ushort MSG_RESET = 0x0007;

        private const ushort TWRC_SUCCESS = 0;
        private const ushort TWRC_CANCEL = 3;
        private const ushort TWRC_DSEVENT = 4;
        private const ushort TWRC_XFERDONE = 6;
        private const ushort TWRC_ENDOFLIST = 7;

        private const ushort TWCC_LOWMEMORY = 2;
        private const ushort TWON_DONTCARE16 = 0xFFFF;
        #endregion

        [DllImport("TWAINDSM.dll", EntryPoint = "DSM_Entry")]
        private static extern ushort DSM_Entry20(IntPtr origin, IntPtr dest, uint dg, ushort dat, ushort msg, IntPtr data);

        [DllImport("twain_32.dll", EntryPoint = "DSM_Entry")]
        private static extern ushort DSM_Entry19(IntPtr origin, IntPtr dest, uint dg, ushort dat, ushort msg, IntPtr data);

        // GlobalLock and GlobalUnlock are ImGearCap's
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalFree(IntPtr hMem);

        private IntPtr windowHandle = IntPtr.Zero;
        private bool useUI;
        private DSMVersion dataSourceManagerVersion = DSMVersion.DSM_2_0;
        // the version of the manager that is open (the requested one may change meanwhile)
        private DSMVersion openVersion;
        // this application's and the open source's TW_IDENTITY, kept in unmanaged memory
        private IntPtr appIdentity = IntPtr.Zero;
        private IntPtr sourceIdentity = IntPtr.Zero;
        private IntPtr parentHandle = IntPtr.Zero;
        private bool dataSourceManagerOpen;
        private bool dataSourceOpen;
        private int driverVersionMajor;
        private int driverVersionMinor;
        private bool disposed;

        public ImGearTWAIN()
        {
        }

        /// <summary>
        /// The window that owns the manager's and the source's dialogs.
        /// </summary>
        public IntPtr WindowHandle
        {
            get { return windowHandle; }
            set { windowHandle = value; }
        }

        /// <summary>
        /// Whether the source shows its own user interface while acquiring.
        /// </summary>
        public bool UseUI
        {
            get { return useUI; }
            set { useUI = value; }
        }

        /// <summary>
        /// The version of the manager OpenSourceManager loads.
        /// </summary>
        public DSMVersion DataSourceManagerVersion
        {
            get { return dataSourceManagerVersion; }
            set { dataSourceManagerVersion = value; }
        }

        public bool DataSourceManagerOpen
        {
            get { return dataSourceManagerOpen; }
        }

        public bool DataSourceOpen
        {
            get { return dataSourceOpen; }
        }

        /// <summary>
        /// The major version of the open manager: 2 when it answers as a TWAIN 2 manager, else 1.
        /// </summary>
        public int DriverVersionMajor
        {
            get { return driverVersionMajor; }
        }

        /// <summary>
        /// The minor version of the open manager (0 for TWAIN 2.0, 9 for 1.9).
        /// </summary>
        public int DriverVersionMinor
        {
            get { return driverVersionMinor; }
        }

        /// <summary>
        /// Opens the data source manager of DataSourceManagerVersion. An open manager (and its
        /// source) is closed first.
        /// </summary>
        public void OpenSourceManager()
        {
            if (dataSourceManagerOpen)
            {
                CloseSourceManager();
            }

            openVersion = dataSourceManagerVersion;
            TW_IDENTITY identity = new TW_IDENTITY();
            identity.Version.MajorNum = 1;
            identity.Version.Info = string.Empty;
            identity.ProtocolMajor = (ushort)(openVersion == DSMVersion.DSM_2_0 ? 2 : 1);
            identity.ProtocolMinor = (ushort)(openVersion == DSMVersion.DSM_2_0 ? 0 : 9);
            identity.SupportedGroups = DG_CONTROL | DG_IMAGE | (openVersion == DSMVersion.DSM_2_0 ? DF_APP2 : 0);
            identity.Manufacturer = string.Empty;
            identity.ProductFamily = string.Empty;
            System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly();
            identity.ProductName = entry != null ? entry.GetName().Name : string.Empty;
            if (appIdentity == IntPtr.Zero)
            {
                appIdentity = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TW_IDENTITY)));
            }
            Marshal.StructureToPtr(identity, appIdentity, false);

            if (parentHandle == IntPtr.Zero)
            {
                parentHandle = Marshal.AllocHGlobal(IntPtr.Size);
            }
            Marshal.WriteIntPtr(parentHandle, windowHandle);

            ushort rc;
            try
            {
                rc = Entry(IntPtr.Zero, DG_CONTROL, DAT_PARENT, MSG_OPENDSM, parentHandle);
            }
            catch (DllNotFoundException e)
            {
                ImGearException.ThrowErrorWithInner(ImGearErrorCodes.TWAIN_FAILURE, e.Message, e);
                return;
            }
            if (rc != TWRC_SUCCESS)
            {
                ThrowStatus(IntPtr.Zero);
            }
            dataSourceManagerOpen = true;

            identity = (TW_IDENTITY)Marshal.PtrToStructure(appIdentity, typeof(TW_IDENTITY));
            if ((identity.SupportedGroups & DF_DSM2) != 0)
            {
                driverVersionMajor = 2;
                driverVersionMinor = 0;
            }
            else
            {
                driverVersionMajor = 1;
                driverVersionMinor = 9;
            }
        }

        /// <summary>
        /// Opens the source of the given product name, or, for an empty name, the one the user
        /// selects in the manager's dialog. The manager is opened first when it is not open.
        /// </summary>
        public void OpenSource(string sourceName)
        {
            if (!dataSourceManagerOpen)
            {
                OpenSourceManager();
            }
            if (dataSourceOpen)
            {
                CloseSource();
            }
            if (sourceIdentity == IntPtr.Zero)
            {
                sourceIdentity = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TW_IDENTITY)));
            }
            Marshal.StructureToPtr(new TW_IDENTITY(), sourceIdentity, false);

            ushort rc;
            if (string.IsNullOrEmpty(sourceName))
            {
                rc = Entry(IntPtr.Zero, DG_CONTROL, DAT_IDENTITY, MSG_USERSELECT, sourceIdentity);
            }
            else
            {
                rc = Entry(IntPtr.Zero, DG_CONTROL, DAT_IDENTITY, MSG_GETFIRST, sourceIdentity);
                while (rc == TWRC_SUCCESS
                    && ((TW_IDENTITY)Marshal.PtrToStructure(sourceIdentity, typeof(TW_IDENTITY))).ProductName != sourceName)
                {
                    rc = Entry(IntPtr.Zero, DG_CONTROL, DAT_IDENTITY, MSG_GETNEXT, sourceIdentity);
                }
                if (rc == TWRC_ENDOFLIST)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.TWAIN_FAILURE);
                }
            }
            if (rc == TWRC_CANCEL)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TWAIN_OPERATION_CANCELED);
            }
            if (rc != TWRC_SUCCESS)
            {
                ThrowStatus(IntPtr.Zero);
            }

            rc = Entry(IntPtr.Zero, DG_CONTROL, DAT_IDENTITY, MSG_OPENDS, sourceIdentity);
            if (rc != TWRC_SUCCESS)
            {
                ThrowStatus(IntPtr.Zero);
            }
            dataSourceOpen = true;
        }

        /// <summary>
        /// Closes the open source; does nothing when none is open.
        /// </summary>
        public void CloseSource()
        {
            if (!dataSourceOpen)
            {
                return;
            }
            Entry(IntPtr.Zero, DG_CONTROL, DAT_IDENTITY, MSG_CLOSEDS, sourceIdentity);
            dataSourceOpen = false;
        }

        /// <summary>
        /// Asks the open source for a capability: its values (GET), current value (GETCURRENT),
        /// default value (GETDEFAULT), or resets it and answers the value it now has (RESET). The
        /// container comes back in the class of its kind.
        /// </summary>
        public ImGearCap GetCapability(ImGearCapabilities capabilityId, ImGearMessages message)
        {
            CheckSourceOpen();
            TW_CAPABILITY twCap = new TW_CAPABILITY();
            twCap.Cap = (ushort)capabilityId;
            twCap.ConType = TWON_DONTCARE16;
            twCap.hContainer = IntPtr.Zero;
            if (Call(sourceIdentity, DG_CONTROL, DAT_CAPABILITY, (ushort)message, ref twCap) != TWRC_SUCCESS)
            {
                ThrowStatus(sourceIdentity);
            }
            switch ((ImGearContainerType)twCap.ConType)
            {
                case ImGearContainerType.ONEVALUE:
                    return new ImGearCapOneValue(twCap);
                case ImGearContainerType.ENUMERATION:
                    return new ImGearCapEnumeration(twCap);
                case ImGearContainerType.ARRAY:
                    return new ImGearCapArray(twCap);
                case ImGearContainerType.RANGE:
                    return new ImGearCapRange(twCap);
            }
            if (twCap.hContainer != IntPtr.Zero)
            {
                GlobalFree(twCap.hContainer);
            }
            ImGearException.ThrowError(ImGearErrorCodes.TWAIN_FAILURE, TW_USERINTERFACE_DEF_CS.cinvalidCXType);
            return null;
        }

        /// <summary>
        /// Sets a capability of the open source to the values of the container.
        /// </summary>
        public void SetCapability(ImGearCap capability)
        {
            CheckSourceOpen();
            TW_CAPABILITY twCap = capability.mTwCapability;
            if (Call(sourceIdentity, DG_CONTROL, DAT_CAPABILITY, MSG_SET, ref twCap) != TWRC_SUCCESS)
            {
                ThrowStatus(sourceIdentity);
            }
        }

        /// <summary>
        /// Acquires pages from the open source into a new document: up to pageCount pages, or all
        /// the source has for -1. The source shows its user interface when UseUI is set. Throws
        /// TWAIN_OPERATION_CANCELED when no page comes.
        /// </summary>
        public ImGearDocument AcquireToDoc(int pageCount)
        {
            CheckSourceOpen();

            ImGearCapOneValue xferCount = new ImGearCapOneValue(ImGearCapabilities.CAP_XFERCOUNT);
            try
            {
                xferCount.Value = (long)pageCount;
                SetCapability(xferCount);
            }
            finally
            {
                xferCount.Dispose();
            }

            TW_USERINTERFACE ui = new TW_USERINTERFACE();
            ui.ShowUI = (ushort)(useUI ? 1 : 0);
            ui.ModalUI = 1;
            ui.hParent = windowHandle;
            ushort rc = Call(sourceIdentity, DG_CONTROL, DAT_USERINTERFACE, MSG_ENABLEDS, ref ui);
            if (rc == TWRC_CANCEL)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TWAIN_OPERATION_CANCELED);
            }
            if (rc != TWRC_SUCCESS)
            {
                ThrowStatus(sourceIdentity);
            }

            ImGearDocument document = new ImGearDocument();
            try
            {
                // the source tells through events when its pages are ready or when it is done
                TW_EVENT twEvent = new TW_EVENT();
                bool ready = false;
                while (!ready)
                {
                    twEvent.pEvent = IntPtr.Zero;
                    twEvent.TWMessage = 0;
                    rc = Call(sourceIdentity, DG_CONTROL, DAT_EVENT, MSG_PROCESSEVENT, ref twEvent);
                    if (rc == TWRC_DSEVENT && twEvent.TWMessage == MSG_XFERREADY)
                    {
                        ready = true;
                    }
                    else if (rc == TWRC_DSEVENT && (twEvent.TWMessage == MSG_CLOSEDSREQ || twEvent.TWMessage == MSG_CLOSEDSOK))
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                }

                TW_PENDINGXFERS pending = new TW_PENDINGXFERS();
                pending.Count = ready ? (ushort)1 : (ushort)0;
                while (pending.Count != 0)
                {
                    IntPtr hDib = IntPtr.Zero;
                    rc = CallHandle(sourceIdentity, DG_IMAGE, DAT_IMAGENATIVEXFER, MSG_GET, ref hDib);
                    if (rc == TWRC_XFERDONE)
                    {
                        try
                        {
                            document.Pages.Add(PageFromDIB(hDib));
                        }
                        finally
                        {
                            GlobalFree(hDib);
                        }
                    }
                    else if (rc != TWRC_CANCEL)
                    {
                        ThrowStatus(sourceIdentity);
                    }

                    pending = new TW_PENDINGXFERS();
                    Call(sourceIdentity, DG_CONTROL, DAT_PENDINGXFERS, MSG_ENDXFER, ref pending);
                    if (pending.Count != 0 && pageCount > 0 && document.Pages.Count >= pageCount)
                    {
                        pending = new TW_PENDINGXFERS();
                        Call(sourceIdentity, DG_CONTROL, DAT_PENDINGXFERS, MSG_RESET, ref pending);
                    }
                }
            }
            catch
            {
                // pages left in the source are dropped before it is disabled
                TW_PENDINGXFERS reset = new TW_PENDINGXFERS();
                Call(sourceIdentity, DG_CONTROL, DAT_PENDINGXFERS, MSG_RESET, ref reset);
                document.Dispose();
                throw;
            }
            finally
            {
                ui = new TW_USERINTERFACE();
                Call(sourceIdentity, DG_CONTROL, DAT_USERINTERFACE, MSG_DISABLEDS, ref ui);
            }

            if (document.Pages.Count == 0)
            {
                document.Dispose();
                ImGearException.ThrowError(ImGearErrorCodes.TWAIN_OPERATION_CANCELED);
            }
            return document;
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            if (dataSourceManagerOpen)
            {
                CloseSourceManager();
            }
            if (appIdentity != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(appIdentity);
                appIdentity = IntPtr.Zero;
            }
            if (sourceIdentity != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(sourceIdentity);
                sourceIdentity = IntPtr.Zero;
            }
            if (parentHandle != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(parentHandle);
                parentHandle = IntPtr.Zero;
            }
            disposed = true;
        }

        private void CloseSourceManager()
        {
            CloseSource();
            Entry(IntPtr.Zero, DG_CONTROL, DAT_PARENT, MSG_CLOSEDSM, parentHandle);
            dataSourceManagerOpen = false;
        }

        private void CheckSourceOpen()
        {
            if (!dataSourceOpen)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TWAIN_FAILURE, TW_USERINTERFACE_DEF_CS.cwrongSeqInit_wMsg);
            }
        }

        private ushort Entry(IntPtr dest, uint dg, ushort dat, ushort msg, IntPtr data)
        {
            if (openVersion == DSMVersion.DSM_2_0)
            {
                return DSM_Entry20(appIdentity, dest, dg, dat, msg, data);
            }
            return DSM_Entry19(appIdentity, dest, dg, dat, msg, data);
        }

        private ushort Call<T>(IntPtr dest, uint dg, ushort dat, ushort msg, ref T data) where T : struct
        {
            IntPtr mem = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            try
            {
                Marshal.StructureToPtr(data, mem, false);
                ushort rc = Entry(dest, dg, dat, msg, mem);
                data = (T)Marshal.PtrToStructure(mem, typeof(T));
                return rc;
            }
            finally
            {
                Marshal.FreeHGlobal(mem);
            }
        }

        private ushort CallHandle(IntPtr dest, uint dg, ushort dat, ushort msg, ref IntPtr handle)
        {
            IntPtr mem = Marshal.AllocHGlobal(IntPtr.Size);
            try
            {
                Marshal.WriteIntPtr(mem, handle);
                ushort rc = Entry(dest, dg, dat, msg, mem);
                handle = Marshal.ReadIntPtr(mem);
                return rc;
            }
            finally
            {
                Marshal.FreeHGlobal(mem);
            }
        }

        /// <summary>
        /// Throws the error the manager or the source (dest) reports for the last operation.
        /// </summary>
        private void ThrowStatus(IntPtr dest)
        {
            TW_STATUS status = new TW_STATUS();
            Call(dest, DG_CONTROL, DAT_STATUS, MSG_GET, ref status);
            if (status.ConditionCode == TWCC_LOWMEMORY)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TwainOutOfMemory, TW_USERINTERFACE_DEF_CS.cNotEnoughMemory);
            }
            ImGearException.ThrowError(ImGearErrorCodes.TWAIN_FAILURE);
        }

        /// <summary>
        /// A page holding the pixels of a device-independent bitmap handed over by native
        /// transfer: 8-bit (grey, or indexed colours taken as RGB) or 24-bit, with its resolution.
        /// </summary>
        private static ImGearPage PageFromDIB(IntPtr hDib)
        {
            IntPtr header = ImGearCap.GlobalLock(hDib);
            if (header == IntPtr.Zero)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TwainOutOfMemory, TW_USERINTERFACE_DEF_CS.cNotEnoughMemory);
            }
            try
            {
                int headerSize = Marshal.ReadInt32(header, 0);
                int width = Marshal.ReadInt32(header, 4);
                int height = Marshal.ReadInt32(header, 8);
                int bitCount = Marshal.ReadInt16(header, 14);
                int xPelsPerMeter = Marshal.ReadInt32(header, 24);
                int yPelsPerMeter = Marshal.ReadInt32(header, 28);
                int colorsUsed = Marshal.ReadInt32(header, 32);
                bool bottomUp = height > 0;
                height = Math.Abs(height);
                if (bitCount != 8 && bitCount != 24)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.TWAIN_FAILURE, TW_USERINTERFACE_DEF_CS.cinvalidCXType);
                }

                int colors = bitCount == 8 ? (colorsUsed != 0 ? colorsUsed : 256) : 0;
                byte[] palette = new byte[colors * 4];
                Marshal.Copy(new IntPtr(header.ToInt64() + headerSize), palette, 0, palette.Length);
                bool gray = true;
                for (int i = 0; i < colors; i++)
                {
                    gray &= palette[i * 4] == palette[i * 4 + 1] && palette[i * 4 + 1] == palette[i * 4 + 2];
                }
                IntPtr bits = new IntPtr(header.ToInt64() + headerSize + palette.Length);
                int stride = ((width * bitCount + 31) / 32) * 4;

                bool oneChannel = bitCount == 8 && gray;
                ImGearRasterPage page = oneChannel
                    ? new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new int[] { 8 }, true)
                    : new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new int[] { 8, 8, 8 }, true);
                byte[] line = new byte[stride];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(new IntPtr(bits.ToInt64() + (long)(bottomUp ? height - 1 - y : y) * stride), line, 0, stride);
                    ImGearArrayRef raster = page.DIB.GetRaster(y);
                    byte[] samples = (byte[])raster.Content;
                    int offset = raster.Offset;
                    for (int x = 0; x < width; x++)
                    {
                        if (bitCount == 24)
                        {
                            samples[offset++] = line[x * 3 + 2];
                            samples[offset++] = line[x * 3 + 1];
                            samples[offset++] = line[x * 3];
                        }
                        else if (oneChannel)
                        {
                            samples[offset++] = palette[line[x] * 4];
                        }
                        else
                        {
                            samples[offset++] = palette[line[x] * 4 + 2];
                            samples[offset++] = palette[line[x] * 4 + 1];
                            samples[offset++] = palette[line[x] * 4];
                        }
                    }
                }
                page.DIB.ImageResolution = new ImGearResolution(
                    (int)Math.Round(xPelsPerMeter * 0.0254), 1, (int)Math.Round(yPelsPerMeter * 0.0254), 1, ImGearResolutionUnits.INCHES);
                return page;
            }
            finally
            {
                ImGearCap.GlobalUnlock(hDib);
            }
        }
    }
}
