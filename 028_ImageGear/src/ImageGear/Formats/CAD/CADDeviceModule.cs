using Teigha.Core;

namespace ImageGear.Formats.CAD
{
    /// <summary>
    /// A render device of the CAD pages: the graphics module its devices come from, and the kind of device it
    /// is (drawing into a bitmap, into a window, or through OpenGL).
    /// </summary>
    internal class CADDeviceModule
    {
        private readonly ImGearCADPage.CADRenderer kind;

        internal readonly OdGsModule gsBitmapDevice;

        internal CADDeviceModule(OdGsModule module, ImGearCADPage.CADRenderer kind)
        {
            this.gsBitmapDevice = module;
            this.kind = kind;
        }

        internal bool enableBitmap()
        {
            return kind == ImGearCADPage.CADRenderer.BITMAP;
        }

        internal bool enableWindows()
        {
            return kind == ImGearCADPage.CADRenderer.WINGDI || kind == ImGearCADPage.CADRenderer.DIRECTX;
        }

        internal bool enableOpenGL()
        {
            return kind == ImGearCADPage.CADRenderer.OPENGL;
        }
    }
}
