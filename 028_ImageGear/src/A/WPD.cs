using Teigha.Core;

namespace A
{
    /// <summary>
    /// The service the CAD services register in the engine's service dictionary: L makes it, K hands it out,
    /// M drops it when the engine is shut down.
    /// </summary>
    internal static class WPD
    {
        private static OdRxObject service;

        internal static void L()
        {
            service = new OdRxObject();
        }

        internal static OdRxObject K()
        {
            return service;
        }

        internal static void M()
        {
            if (service != null)
                service.Dispose();
            service = null;
        }
    }

    /// <summary>The vector module of the 2D drawings (DWG, DXF): one page, no tags.</summary>
    internal class ZPD : VectorModule
    {
        internal ZPD() : base(null) { }
        public override bool IsCorrupted() { return false; }
        public override bool SupportsMultipage() { return false; }
        public override bool SupportsTags() { return false; }
    }

    /// <summary>The vector module of the 3D drawings: as the 2D one.</summary>
    internal class XPD : ZPD { }

    /// <summary>The vector module of the 4D drawings: as the 2D one.</summary>
    internal class YPD : ZPD { }

    /// <summary>The vector module of the design (DGN) drawings: as the 2D one.</summary>
    internal class AQD : ZPD { }
}
