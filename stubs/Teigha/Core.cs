// Stand-in for the absent CAD engine (namespace Teigha.Core): engine objects, memory transactions, services,
// modules, geometry, graphics-system devices and views, PDF export; only the members 028_ImageGear calls. It
// draws and exports nothing: a device renders no image, PDF export answers with an error code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Teigha.Core
{
    /// <summary>Result codes of the engine.</summary>
    public enum OdResult
    {
        eOk = 0,
        eNotImplementedYet = 1,
        eNotApplicable = 2,
        eInvalidInput = 3,
        eCantOpenFile = 4,
        eNotEnoughMemory = 5,
        eInvalidLicense = 6,
        eKeyNotFound = 7,
    }

    /// <summary>The engine's exception: a result code and its message.</summary>
    public class OdError : Exception
    {
        private readonly OdResult m_code;

        public OdError(OdResult code, string message) : base(message)
        {
            m_code = code;
        }

        public OdResult code()
        {
            return m_code;
        }
    }

    /// <summary>Base of the engine's objects.</summary>
    public class OdRxObject : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    /// <summary>Scopes of engine allocations; the stand-in allocates nothing it must free.</summary>
    public class MemoryTransaction
    {
    }

    public class MemoryManager
    {
        private static readonly MemoryManager s_instance = new MemoryManager();
        private readonly Stack<MemoryTransaction> m_transactions = new Stack<MemoryTransaction>();

        public static MemoryManager GetMemoryManager()
        {
            return s_instance;
        }

        public MemoryTransaction StartTransaction()
        {
            lock (m_transactions)
            {
                MemoryTransaction transaction = new MemoryTransaction();
                m_transactions.Push(transaction);
                return transaction;
            }
        }

        /// <summary>Ends the transaction and every one started after it.</summary>
        public void StopTransaction(MemoryTransaction transaction)
        {
            lock (m_transactions)
            {
                if (!m_transactions.Contains(transaction))
                    return;
                while (m_transactions.Pop() != transaction)
                {
                }
            }
        }

        public void StopAll()
        {
            lock (m_transactions)
                m_transactions.Clear();
        }
    }

    /// <summary>The system services handed to the engine at initialization.</summary>
    public class RxSystemServicesImpl
    {
    }

    public static class Globals
    {
        private static readonly OdRxDictionary s_services = new OdRxDictionary();
        private static readonly OdRxDynamicLinker s_linker = new OdRxDynamicLinker();

        /// <summary>
        /// Activation of the engine. The stand-in holds no activation data to check against, so it accepts none:
        /// it refuses every activation, and the engine stays unusable.
        /// </summary>
        public static void odActivate(string userInfo, string userSignature)
        {
            throw new OdError(OdResult.eInvalidLicense, "CAD engine stand-in: activation refused");
        }

        public static void odgsInitialize()
        {
        }

        public static OdRxDictionary odrxServiceDictionary()
        {
            return s_services;
        }

        public static OdRxDynamicLinker odrxDynamicLinker()
        {
            return s_linker;
        }
    }

    /// <summary>Loads the engine's modules by name; the graphics module comes back as an OdGsModule.</summary>
    public class OdRxDynamicLinker
    {
        private readonly Dictionary<string, OdRxModule> m_modules = new Dictionary<string, OdRxModule>();

        public OdRxModule loadModule(string name, bool silent)
        {
            lock (m_modules)
            {
                OdRxModule module;
                if (!m_modules.TryGetValue(name, out module))
                {
                    module = new OdGsModule(name);
                    m_modules.Add(name, module);
                }
                return module;
            }
        }
    }

    public class OdRxModule : OdRxObject
    {
        private readonly string m_name;
        private GCHandle m_self;

        internal OdRxModule(string name)
        {
            m_name = name;
        }

        /// <summary>The module's native pointer (here a handle of the managed object).</summary>
        public static HandleRef getCPtr(OdRxModule module)
        {
            if (module == null)
                return new HandleRef(null, IntPtr.Zero);
            if (!module.m_self.IsAllocated)
                module.m_self = GCHandle.Alloc(module);
            return new HandleRef(module, GCHandle.ToIntPtr(module.m_self));
        }
    }

    /// <summary>A graphics-system module: makes devices.</summary>
    public class OdGsModule : OdRxModule
    {
        internal OdGsModule(string name) : base(name)
        {
        }

        public OdGsDevice createDevice() { return new OdGsDevice(); }
        public OdGsDevice createBitmapDevice() { return new OdGsDevice(); }
    }

    /// <summary>A dictionary of named engine objects (the service dictionary, a device's properties).</summary>
    public class OdRxDictionary : OdRxObject
    {
        private readonly Dictionary<string, OdRxObject> m_items = new Dictionary<string, OdRxObject>();

        public bool has(string key)
        {
            return m_items.ContainsKey(key);
        }

        /// <summary>Stores the value under the key and returns the value it replaces (null if none).</summary>
        public OdRxObject putAt(string key, OdRxObject value)
        {
            OdRxObject previous;
            m_items.TryGetValue(key, out previous);
            m_items[key] = value;
            return previous;
        }

        public OdRxObject getAt(string key)
        {
            OdRxObject value;
            m_items.TryGetValue(key, out value);
            return value;
        }
    }

    /// <summary>A boxed value for a dictionary.</summary>
    public class OdRxVariantValue : OdRxObject
    {
        public readonly object Value;

        public OdRxVariantValue(int value) { Value = value; }
        public OdRxVariantValue(bool value) { Value = value; }
        public OdRxVariantValue(double value) { Value = value; }
        public OdRxVariantValue(string value) { Value = value; }
    }

    /// <summary>A growable byte stream held in memory.</summary>
    public class OdMemoryStream : OdRxObject
    {
        private readonly MemoryStream m_data = new MemoryStream();

        public static OdMemoryStream createNew()
        {
            return new OdMemoryStream();
        }

        public void putByte(byte value)
        {
            m_data.WriteByte(value);
        }

        /// <summary>Copies up to count bytes from position into the array; returns how many were copied.</summary>
        public ulong getBytesByNum(OdUInt8Array buffer, ulong position, int count)
        {
            long available = m_data.Length - (long)position;
            int n = (int)Math.Max(0, Math.Min(available, count));
            buffer.Set(m_data.GetBuffer(), (int)position, n);
            return (ulong)n;
        }

        internal byte[] ToArray()
        {
            return m_data.ToArray();
        }
    }

    public class OdUInt8Array
    {
        private byte[] m_items;

        public OdUInt8Array(int physicalLength, bool unused)
        {
            m_items = new byte[0];
        }

        internal void Set(byte[] source, int offset, int count)
        {
            m_items = new byte[count];
            Array.Copy(source, offset, m_items, 0, count);
        }

        public byte[] ToArray()
        {
            return (byte[])m_items.Clone();
        }
    }

    public class OdStringArray
    {
        internal readonly List<string> Items;

        public OdStringArray(string[] items)
        {
            Items = new List<string>(items);
        }
    }

    public class OdGeMatrix3d
    {
        // row-major 4x4
        internal readonly double[,] M = new double[4, 4];

        public OdGeMatrix3d()
        {
            for (int i = 0; i < 4; i++)
                M[i, i] = 1;
        }

        public static OdGeMatrix3d operator *(OdGeMatrix3d a, OdGeMatrix3d b)
        {
            OdGeMatrix3d r = new OdGeMatrix3d();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++)
                        s += a.M[i, k] * b.M[k, j];
                    r.M[i, j] = s;
                }
            return r;
        }

        /// <summary>Inverts the matrix in place (Gauss-Jordan) and returns it; a singular matrix stays as it is.</summary>
        public OdGeMatrix3d invert()
        {
            double[,] a = (double[,])M.Clone();
            double[,] inv = new OdGeMatrix3d().M;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++)
                    if (Math.Abs(a[r, c]) > Math.Abs(a[p, c]))
                        p = r;
                if (Math.Abs(a[p, c]) < 1e-300)
                    return this;
                for (int k = 0; k < 4; k++)
                {
                    double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
                    t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
                }
                double d = a[c, c];
                for (int k = 0; k < 4; k++) { a[c, k] /= d; inv[c, k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r, c];
                    for (int k = 0; k < 4; k++) { a[r, k] -= f * a[c, k]; inv[r, k] -= f * inv[c, k]; }
                }
            }
            Array.Copy(inv, M, 16);
            return this;
        }
    }

    public class OdGePoint3d
    {
        public double x;
        public double y;
        public double z;

        public OdGePoint3d() { }
        public OdGePoint3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public OdGePoint3d(OdGePoint3d source) : this(source.x, source.y, source.z) { }

        public OdGePoint3d set(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
            return this;
        }

        public OdGePoint3d transformBy(OdGeMatrix3d m)
        {
            double nx = m.M[0, 0] * x + m.M[0, 1] * y + m.M[0, 2] * z + m.M[0, 3];
            double ny = m.M[1, 0] * x + m.M[1, 1] * y + m.M[1, 2] * z + m.M[1, 3];
            double nz = m.M[2, 0] * x + m.M[2, 1] * y + m.M[2, 2] * z + m.M[2, 3];
            return set(nx, ny, nz);
        }

        public static OdGeVector3d operator -(OdGePoint3d a, OdGePoint3d b) { return new OdGeVector3d(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static OdGePoint3d operator +(OdGePoint3d a, OdGeVector3d v) { return new OdGePoint3d(a.x + v.x, a.y + v.y, a.z + v.z); }
    }

    public class OdGeVector3d
    {
        public double x;
        public double y;
        public double z;

        public OdGeVector3d() { }
        public OdGeVector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }

        public OdGeVector3d crossProduct(OdGeVector3d v)
        {
            return new OdGeVector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        }

        public OdGeVector3d normal()
        {
            double l = Math.Sqrt(x * x + y * y + z * z);
            return l == 0 ? new OdGeVector3d(x, y, z) : new OdGeVector3d(x / l, y / l, z / l);
        }

        /// <summary>A vector takes the matrix's rotation and scale, not its translation.</summary>
        public OdGeVector3d transformBy(OdGeMatrix3d m)
        {
            double nx = m.M[0, 0] * x + m.M[0, 1] * y + m.M[0, 2] * z;
            double ny = m.M[1, 0] * x + m.M[1, 1] * y + m.M[1, 2] * z;
            double nz = m.M[2, 0] * x + m.M[2, 1] * y + m.M[2, 2] * z;
            x = nx; y = ny; z = nz;
            return this;
        }

        public static OdGeVector3d operator *(OdGeVector3d v, double s) { return new OdGeVector3d(v.x * s, v.y * s, v.z * s); }
    }

    public class OdGeBoundBlock3d
    {
        private readonly OdGePoint3d m_min = new OdGePoint3d();
        private readonly OdGePoint3d m_max = new OdGePoint3d();

        public OdGePoint3d minPoint() { return new OdGePoint3d(m_min); }
        public OdGePoint3d maxPoint() { return new OdGePoint3d(m_max); }
    }

    public class OdGsDCRect
    {
        public readonly int xmin, xmax, ymin, ymax;

        public OdGsDCRect(int xmin, int xmax, int ymin, int ymax)
        {
            this.xmin = xmin; this.xmax = xmax; this.ymin = ymin; this.ymax = ymax;
        }
    }

    /// <summary>A graphics-system device: a set of views and a property dictionary. It renders nothing.</summary>
    public class OdGsDevice : OdRxObject
    {
        private readonly List<OdGsView> m_views = new List<OdGsView>();
        private readonly OdRxDictionary m_properties = new OdRxDictionary();
        private OdGsDCRect m_rect = new OdGsDCRect(0, 0, 0, 0);

        public OdGsDevice()
        {
            m_views.Add(new OdGsView());
        }

        public int numViews() { return m_views.Count; }
        public OdGsView viewAt(int index) { return m_views[index]; }
        public void onSize(OdGsDCRect rect) { m_rect = rect; }
        public OdRxDictionary properties() { return m_properties; }
        public void invalidate() { }
        public void update() { }
    }

    public class OdGsModel : OdRxObject
    {
        public enum InvalidationHint
        {
            kInvalidateIsolines,
            kInvalidateViewportCache,
            kInvalidateAll,
        }

        public void invalidate(InvalidationHint hint) { }
        public void invalidate(OdGsView view) { }
    }

    /// <summary>A view: camera position, target, up vector, field, projection.</summary>
    public class OdGsView : OdRxObject
    {
        public enum Projection { kParallel, kPerspective }

        public enum RenderMode { kBoundingBox = -1, k2DOptimized = 0, kWireframe, kHiddenLine, kFlatShaded, kGouraudShaded }

        private OdGePoint3d m_position = new OdGePoint3d(0, 0, 1);
        private OdGePoint3d m_target = new OdGePoint3d(0, 0, 0);
        private OdGeVector3d m_up = new OdGeVector3d(0, 1, 0);
        private double m_width = 1, m_height = 1;
        private Projection m_projection = Projection.kParallel;
        private bool m_visible = true;

        public OdGePoint3d position() { return new OdGePoint3d(m_position); }
        public OdGePoint3d target() { return new OdGePoint3d(m_target); }
        public OdGeVector3d upVector() { return new OdGeVector3d(m_up.x, m_up.y, m_up.z); }
        public double fieldWidth() { return m_width; }
        public double fieldHeight() { return m_height; }
        public bool isPerspective() { return m_projection == Projection.kPerspective; }
        public RenderMode mode() { return RenderMode.k2DOptimized; }

        public void setView(OdGePoint3d position, OdGePoint3d target, OdGeVector3d upVector, double fieldWidth, double fieldHeight, Projection projection)
        {
            m_position = new OdGePoint3d(position);
            m_target = new OdGePoint3d(target);
            m_up = new OdGeVector3d(upVector.x, upVector.y, upVector.z);
            m_width = fieldWidth;
            m_height = fieldHeight;
            m_projection = projection;
        }

        public void dolly(OdGeVector3d v)
        {
            m_position = m_position + v;
            m_target = m_target + v;
        }

        public void roll(double angle) { }
        public void orbit(double x, double y) { }

        public void zoom(double factor)
        {
            if (factor <= 0)
                return;
            m_width /= factor;
            m_height /= factor;
        }

        public void show() { m_visible = true; }
        public void hide() { m_visible = false; }
        public OdGeMatrix3d projectionMatrix() { return new OdGeMatrix3d(); }
        public OdGeMatrix3d screenMatrix() { return new OdGeMatrix3d(); }
        public OdGeMatrix3d worldToDeviceMatrix() { return new OdGeMatrix3d(); }
    }

    /// <summary>The abstract-view protocol of a view.</summary>
    public class OdAbstractViewPE : OdRxObject
    {
        public static OdAbstractViewPE cast(OdGsView view)
        {
            return new OdAbstractViewPE();
        }

        /// <summary>The stand-in knows no extents: the block stays empty.</summary>
        public bool viewExtents(OdGsView view, OdGeBoundBlock3d extents)
        {
            return false;
        }

        /// <summary>The stand-in knows no extents: nothing to zoom to.</summary>
        public bool zoomExtents(OdGsView view)
        {
            return false;
        }
    }

    /// <summary>Helper owning the views of a layout on a device.</summary>
    public class OdGsLayoutHelper : OdGsDevice
    {
        private readonly OdGsModel m_model = new OdGsModel();

        public OdGsModel gsModel() { return m_model; }
        public void setBackgroundColor(uint color) { }
        public void setLogicalPalette(uint[] palette, int count) { }
        public void setUserGiContext(OdRxObject context) { }
    }

    /// <summary>A raster image a device renders into; the stand-in renders none.</summary>
    public class OdGiRasterImage : OdRxObject
    {
        public byte[] scanLines() { return new byte[0]; }
    }

    public class OdGiDrawable : OdRxObject
    {
        public enum DrawableType
        {
            kGeometry = 0,
            kDistantLight = 1,
            kPointLight = 2,
            kSpotLight = 3,
        }
    }

    public class OdGiLightAttenuation
    {
        public enum AttenuationType { kNone = 0, kInverseLinear = 1, kInverseSquare = 2 }

        private AttenuationType m_type;

        public AttenuationType attenuationType() { return m_type; }
        public void setAttenuationType(AttenuationType type) { m_type = type; }
    }

    public class OdGiShadowParameters
    {
        private bool m_on = true;
        private byte m_softness = 1;

        public OdGiShadowParameters() { }

        public OdGiShadowParameters(OdGiShadowParameters source)
        {
            m_on = source.m_on;
            m_softness = source.m_softness;
        }

        public bool shadowsOn() { return m_on; }
        public void setShadowsOn(bool on) { m_on = on; }
        public byte shadowMapSoftness() { return m_softness; }

        /// <summary>Softness is 1 to 10; another value is refused (false) and not kept.</summary>
        public bool setShadowMapSoftness(byte softness)
        {
            if (softness < 1 || softness > 10)
                return false;
            m_softness = softness;
            return true;
        }
    }

    /// <summary>The engine's standard palettes (256 entries, 0x00BBGGRR).</summary>
    public static class AllPalettes
    {
        public static uint[] getDarkPalette()
        {
            uint[] palette = new uint[256];
            palette[0] = 0x00000000;
            for (int i = 1; i < 256; i++)
                palette[i] = 0x00FFFFFF;
            return palette;
        }
    }

    public class OdGsPageParamsArray
    {
        private int m_count;

        public void resize(uint count) { m_count = (int)count; }
    }

    public class PDFExportParams
    {
        private OdRxObject m_database;
        private OdStringArray m_layouts;
        private OdGsPageParamsArray m_pages = new OdGsPageParamsArray();
        private OdMemoryStream m_output;

        public void setDatabase(OdRxObject database) { m_database = database; }
        public void setLayouts(OdStringArray layouts) { m_layouts = layouts; }
        public OdGsPageParamsArray pageParams() { return m_pages; }
        public void setPageParams(OdGsPageParamsArray pages) { m_pages = pages; }
        public void setOutput(OdMemoryStream output) { m_output = output; }

        // the document and export settings, kept as given
        internal readonly Dictionary<string, object> Settings = new Dictionary<string, object>();

        public void setVersion(int version) { Settings["version"] = version; }
        public void setTitle(string value) { Settings["title"] = value; }
        public void setAuthor(string value) { Settings["author"] = value; }
        public void setSubject(string value) { Settings["subject"] = value; }
        public void setKeywords(string value) { Settings["keywords"] = value; }
        public void setCreator(string value) { Settings["creator"] = value; }
        public void setProducer(string value) { Settings["producer"] = value; }
        public void setHatchDPI(ushort dpi) { Settings["hatchDPI"] = dpi; }
        public void setGeomDPI(ushort dpi) { Settings["geomDPI"] = dpi; }
        public void setPRCMode(int mode) { Settings["prcMode"] = mode; }
        public void setPRCAllInSingleView(bool on) { Settings["prcAllInSingleView"] = on; }
        public void setZoomToExtents(bool on) { Settings["zoomToExtents"] = on; }
        public void setEmbedFonts(bool on) { Settings["embedFonts"] = on; }
        public void setSHXTextAsGeometry(bool on) { Settings["shxTextAsGeometry"] = on; }
        public void setTTFTextAsGeometry(bool on) { Settings["ttfTextAsGeometry"] = on; }
        public void setOptimizeGeometry(bool on) { Settings["optimizeGeometry"] = on; }
        public void setEnableLayers(bool on) { Settings["enableLayers"] = on; }
        public void setIncludeOffLayers(bool on) { Settings["includeOffLayers"] = on; }
        public void setUseHLR(bool on) { Settings["useHLR"] = on; }
        public void setEncoded(bool on) { Settings["encoded"] = on; }
        public void setIncludeHyperlinks(bool on) { Settings["includeHyperlinks"] = on; }
        public void setBackground(uint color) { Settings["background"] = color; }
    }

    /// <summary>PDF export: the stand-in writes no PDF and answers with an error code.</summary>
    public class OdPdfExport : OdRxObject
    {
        public const uint NotAvailable = 1;

        public uint exportPdf(PDFExportParams parameters)
        {
            return NotAvailable;
        }

        public string exportPdfErrorCode(uint code)
        {
            return code == 0 ? "" : "CAD engine stand-in: PDF export is not available";
        }
    }

    public class PdfExportModule
    {
        public PdfExportModule(IntPtr module, bool ownMemory) { }

        public OdPdfExport create() { return new OdPdfExport(); }
    }
}
