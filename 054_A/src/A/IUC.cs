/*
 * Wraps three PDF objects as named pairs, labelled colour space, component transfer and plugin
 * names, and disposes all three, in reverse order of creation.
 */
using System;
using ImageGear.Formats.PDF;

namespace A
{
    internal class IUC : IDisposable
    {
        internal HUC A;

        internal HUC B;

        internal HUC C;

        public IUC(ImGearPDFBasObj colorSpace, ImGearPDFBasObj componentTransfer, ImGearPDFBasObj pluginNames)
        {
            this.A = new HUC("COLORSPACE", colorSpace);
            this.B = new HUC("COMPONENTTRANSFER", componentTransfer);
            this.C = new HUC("PLUGINNAMES", pluginNames);
        }

        public void Dispose()
        {
            C.Dispose();
            B.Dispose();
            this.A.Dispose();
        }
    }
}
