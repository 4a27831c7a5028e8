using ImageGear.Formats.CAD;
using Teigha.Core;
using Teigha.TD;
using Teigha.TG;

namespace A
{
    /// <summary>
    /// The settings a CAD format hands to every page it reads (the page layer also calls it CADManager and
    /// ImGearPageProperties): the lock every engine call runs under, the host services the drawings are read
    /// with, the render device modules and the export modules. The engine is started on first use, through
    /// TeighaServices (which activates it).
    /// </summary>
    internal class CADSettings
    {
        /// <summary>The engine's lock (the services' own).</summary>
        internal static object A { get { return TeighaServices.mSync; } }

        internal static object SyncRoot { get { return A; } }

        internal static object CadLock { get { return A; } }

        internal static CADSettings P()
        {
            return new CADSettings();
        }

        private static TeighaServices Services { get { return TeighaServices.Instance(); } }

        /// <summary>Host services of the design (DGN) drawings.</summary>
        internal OdExDgnHostAppServices R { get { return Services.rootDGnServices; } }

        /// <summary>Host services of the DWG and DXF drawings.</summary>
        internal ExHostAppServices HostAppServices { get { return Services.rootServices; } }

        internal CADDeviceModule OpenGL { get { return new CADDeviceModule(Services.gsModule, ImGearCADPage.CADRenderer.OPENGL); } }

        internal CADDeviceModule WinGDI { get { return new CADDeviceModule(Services.gsModule, ImGearCADPage.CADRenderer.WINGDI); } }

        internal CADDeviceModule Direct2D { get { return new CADDeviceModule(Services.gsModule, ImGearCADPage.CADRenderer.DIRECTX); } }

        internal CADDeviceModule Bitmap { get { return new CADDeviceModule(Services.gsModule, ImGearCADPage.CADRenderer.BITMAP); } }

        /// <summary>The module that makes the SVG export device: the services' graphics module.</summary>
        internal OdGsModule SvgExport { get { return Services.gsModule; } }

        internal PdfExportModule PdfExport { get { return Services.pdfExportModule; } }
    }
}
