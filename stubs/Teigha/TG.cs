// Stand-in for the absent CAD engine (namespace Teigha.TG): the DGN database; only the members 028_ImageGear
// calls. It reads and writes no DGN: readFile and writeFile refuse with the engine's error (OdError).
using System;
using System.Collections.Generic;
using Teigha.Core;

namespace Teigha.TG
{
    public class OdDgElement : OdRxObject
    {
    }

    public class OdDgElementId : IDisposable
    {
        private readonly OdDgElement m_target;

        internal OdDgElementId(OdDgElement target) { m_target = target; }

        public OdDgElement safeOpenObject()
        {
            if (m_target == null)
                throw new OdError(OdResult.eNotApplicable, "CAD engine stand-in: null element id");
            return m_target;
        }

        public void Dispose() { }
    }

    public class OdDgElementIterator
    {
        private readonly List<OdDgElement> m_items;
        private int m_index;

        internal OdDgElementIterator(List<OdDgElement> items) { m_items = new List<OdDgElement>(items); }

        public bool done() { return m_index >= m_items.Count; }
        public OdDgElementId item() { return new OdDgElementId(m_items[m_index]); }
        public void step() { m_index++; }
    }

    public class OdDgModel : OdDgElement
    {
        private readonly string m_name;
        internal OdDgModel(string name) { m_name = name; }

        public string getName() { return m_name; }
        public uint getBackground() { return 0; }
    }

    public class OdDgView : OdDgElement
    {
        private readonly string m_name;
        private readonly int m_index;
        internal OdDgView(string name, int index) { m_name = name; m_index = index; }

        public string getName() { return m_name; }
        public int getIndex() { return m_index; }
    }

    public class OdDgViewGroup : OdDgElement
    {
        private readonly string m_name;
        internal readonly List<OdDgElement> Views = new List<OdDgElement>();
        internal OdDgViewGroup(string name) { m_name = name; }

        public string getName() { return m_name; }
        public OdDgElementIterator createIterator() { return new OdDgElementIterator(Views); }
    }

    public class OdDgModelTable : OdDgElement
    {
        internal readonly List<OdDgElement> Items = new List<OdDgElement>();
        public OdDgElementIterator createIterator() { return new OdDgElementIterator(Items); }
    }

    public class OdDgViewGroupTable : OdDgElement
    {
        internal readonly List<OdDgElement> Items = new List<OdDgElement>();
        public OdDgElementIterator createIterator() { return new OdDgElementIterator(Items); }
    }

    /// <summary>A DGN drawing; the stand-in never holds one (readFile refuses).</summary>
    public class OdDgDatabase : OdRxObject
    {
        private readonly OdDgModelTable m_models = new OdDgModelTable();
        private readonly OdDgViewGroupTable m_groups = new OdDgViewGroupTable();

        internal OdDgDatabase() { }

        public OdDgModelTable getModelTable() { return m_models; }
        public OdDgViewGroupTable getViewGroupTable() { return m_groups; }
        public OdDgElementId getDefaultModelId() { return new OdDgElementId(null); }
        public OdDgElementId recommendActiveViewGroupId() { return new OdDgElementId(null); }
        public void setActiveModelId(OdDgElementId id) { }

        public void writeFile(string path)
        {
            throw new OdError(OdResult.eNotImplementedYet, "CAD engine stand-in: DGN writing is not available");
        }
    }

    public class OdDgHostAppServices : OdRxObject
    {
        /// <summary>The stand-in reads no drawing: it refuses with the engine's error.</summary>
        public OdDgDatabase readFile(string path)
        {
            throw new OdError(OdResult.eCantOpenFile, "CAD engine stand-in: DGN reading is not available");
        }
    }

    public class OdExDgnHostAppServices : OdDgHostAppServices
    {
        private bool m_progressDisabled;

        public void disableProgressMeterOutput(bool disable) { m_progressDisabled = disable; }
    }

    public static class OdDgColorTable
    {
        public static uint[] currentPalette(OdDgDatabase database) { return AllPalettes.getDarkPalette(); }
        public static void correctPaletteForWhiteBackground(uint[] palette) { }
    }

    public class OdGiContextForDgDatabase : OdRxObject
    {
        private OdDgDatabase m_database;
        private bool m_plotGeneration, m_gsModel;
        private int m_paletteBackground;

        public static OdGiContextForDgDatabase createObject(OdDgDatabase database, OdDgView view)
        {
            OdGiContextForDgDatabase context = new OdGiContextForDgDatabase();
            context.m_database = database;
            return context;
        }

        public void setDatabase(OdDgDatabase database) { m_database = database; }
        public void setPlotGeneration(bool on) { m_plotGeneration = on; }
        public void enableGsModel(bool on) { m_gsModel = on; }
        public bool useGsModel() { return m_gsModel; }
        public void setPaletteBackground(int color) { m_paletteBackground = color; }
    }

    public class OdGsDeviceForDgModel : OdGsDevice
    {
        public static OdGsDeviceForDgModel setupModelView(OdDgElementId modelId, OdDgElementId viewId, OdGsDevice device, OdGiContextForDgDatabase context)
        {
            return new OdGsDeviceForDgModel();
        }

        public void setBackgroundColor(uint color) { }
        public void setLogicalPalette(uint[] palette, int count) { }
    }
}
