// Stand-in for the absent CAD engine (namespace Teigha.TD): the drawing database and its entities; only the
// members 028_ImageGear calls. It reads and writes no DWG or DXF: readFile and writeFile refuse with the engine's
// error (OdError). A database made with createDatabase holds model space, paper space, layer "0" and the two
// layouts, and keeps the entities appended to it in memory.
using System;
using System.Collections.Generic;
using Teigha.Core;

namespace Teigha.TD
{
    public enum OpenMode { kNotOpen = -1, kForRead = 0, kForWrite = 1, kForNotify = 2 }

    public enum SaveType { kDwg = 0, kDxf = 1, kDxb = 2 }

    public enum DwgVersion { vAC12 = 16, vAC14 = 21, vAC15 = 23, vAC18 = 25, vAC21 = 27, vAC24 = 29, vAC27 = 31, vAC32 = 33 }

    /// <summary>Refers to an object of a database; two ids are equal when they refer to the same object.</summary>
    public class OdDbObjectId
    {
        private readonly OdDbObject m_target;

        internal OdDbObjectId(OdDbObject target)
        {
            m_target = target;
        }

        public OdDbObject safeOpenObject()
        {
            return safeOpenObject(OpenMode.kForRead);
        }

        public OdDbObject safeOpenObject(OpenMode mode)
        {
            if (m_target == null)
                throw new OdError(OdResult.eNotApplicable, "CAD engine stand-in: null object id");
            return m_target;
        }

        public static bool operator ==(OdDbObjectId a, OdDbObjectId b)
        {
            object ta = ReferenceEquals(a, null) ? null : a.m_target;
            object tb = ReferenceEquals(b, null) ? null : b.m_target;
            return ReferenceEquals(ta, tb);
        }

        public static bool operator !=(OdDbObjectId a, OdDbObjectId b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is OdDbObjectId && this == (OdDbObjectId)obj;
        }

        public override int GetHashCode()
        {
            return m_target == null ? 0 : m_target.GetHashCode();
        }
    }

    public class OdDbObject : OdRxObject
    {
        internal OdDbDatabase Database;

        public OdDbObjectId objectId()
        {
            return new OdDbObjectId(this);
        }
    }

    public class OdDbEntity : OdDbObject
    {
        private string m_layer = "0";

        public void setDatabaseDefaults(OdDbDatabase database)
        {
            Database = database;
        }

        public string layer() { return m_layer; }
        public void setLayer(string layer) { m_layer = layer; }

        private OdCmColor m_color = new OdCmColor();
        private int m_lineWeight;

        public OdCmColor color() { return m_color; }
        public void setColor(OdCmColor color) { m_color = color; }
        public int lineWeight() { return m_lineWeight; }
        public void setLineWeight(int lineWeight) { m_lineWeight = lineWeight; }

        /// <summary>Removes the entity from the block that holds it.</summary>
        public void erase()
        {
            if (Owner != null)
                Owner.Remove(this);
        }

        internal OdDbBlockTableRecord Owner;
    }

    public class OdCmColor
    {
        private byte m_red, m_green, m_blue;

        public void setRGB(byte red, byte green, byte blue) { m_red = red; m_green = green; m_blue = blue; }
        public byte red() { return m_red; }
        public byte green() { return m_green; }
        public byte blue() { return m_blue; }
    }

    public class OdDbLine : OdDbEntity
    {
        public static OdDbLine createObject() { return new OdDbLine(); }

        private OdGePoint3d m_start = new OdGePoint3d(), m_end = new OdGePoint3d();

        public OdGePoint3d startPoint() { return new OdGePoint3d(m_start); }
        public OdGePoint3d endPoint() { return new OdGePoint3d(m_end); }
        public void setStartPoint(OdGePoint3d p) { m_start = new OdGePoint3d(p); }
        public void setEndPoint(OdGePoint3d p) { m_end = new OdGePoint3d(p); }
    }

    public class OdDbCircle : OdDbEntity
    {
        public static OdDbCircle createObject() { return new OdDbCircle(); }

        private OdGePoint3d m_center = new OdGePoint3d();
        private double m_radius;

        public OdGePoint3d center() { return new OdGePoint3d(m_center); }
        public double radius() { return m_radius; }
        public void setCenter(OdGePoint3d p) { m_center = new OdGePoint3d(p); }
        public void setRadius(double r) { m_radius = r; }
    }

    public class OdDbFace : OdDbEntity
    {
        public static OdDbFace createObject() { return new OdDbFace(); }

        private readonly OdGePoint3d[] m_vertices = { new OdGePoint3d(), new OdGePoint3d(), new OdGePoint3d(), new OdGePoint3d() };

        public OdGePoint3d getVertexAt(ushort index) { return new OdGePoint3d(m_vertices[index]); }
        public void setVertexAt(ushort index, OdGePoint3d p) { m_vertices[index] = new OdGePoint3d(p); }
    }

    public class OdDbText : OdDbEntity
    {
        public static OdDbText createObject() { return new OdDbText(); }

        private OdGePoint3d m_position = new OdGePoint3d();
        private string m_text = "";
        private double m_height = 1;

        public OdGePoint3d position() { return new OdGePoint3d(m_position); }
        public string textString() { return m_text; }
        public double height() { return m_height; }
        public void setPosition(OdGePoint3d p) { m_position = new OdGePoint3d(p); }
        public void setTextString(string text) { m_text = text; }
        public void setHeight(double height) { m_height = height; }
    }

    public class OdDbMText : OdDbEntity
    {
        public static OdDbMText createObject() { return new OdDbMText(); }

        private OdGePoint3d m_location = new OdGePoint3d();
        private string m_contents = "";

        public OdGePoint3d location() { return new OdGePoint3d(m_location); }
        public string contents() { return m_contents; }
        public void setLocation(OdGePoint3d p) { m_location = new OdGePoint3d(p); }
        public void setContents(string contents) { m_contents = contents; }
    }

    public class OdDbAttribute : OdDbText
    {
        private bool m_invisible;
        private OdDbMText m_mtext;

        public bool isInvisible() { return m_invisible; }
        public bool isMTextAttribute() { return m_mtext != null; }
        public OdDbMText getMTextAttribute() { return m_mtext; }
    }

    public class OdDbBlockReference : OdDbEntity
    {
        private readonly List<OdDbObject> m_attributes = new List<OdDbObject>();

        public OdDbObjectIterator attributeIterator() { return new OdDbObjectIterator(m_attributes); }
    }

    public class OdDbAlignedDimension : OdDbEntity
    {
        private OdGePoint3d m_x1 = new OdGePoint3d(), m_x2 = new OdGePoint3d(), m_dimLine = new OdGePoint3d();
        private double m_dimscale = 1, m_dimasz = 0.18, m_dimtsz;

        public static OdDbAlignedDimension createObject() { return new OdDbAlignedDimension(); }

        public OdGePoint3d xLine1Point() { return new OdGePoint3d(m_x1); }
        public OdGePoint3d xLine2Point() { return new OdGePoint3d(m_x2); }
        public OdGePoint3d dimLinePoint() { return new OdGePoint3d(m_dimLine); }
        public void setXLine1Point(OdGePoint3d p) { m_x1 = new OdGePoint3d(p); }
        public void setXLine2Point(OdGePoint3d p) { m_x2 = new OdGePoint3d(p); }
        public void setDimLinePoint(OdGePoint3d p) { m_dimLine = new OdGePoint3d(p); }
        public double dimscale() { return m_dimscale; }
        public double dimasz() { return m_dimasz; }
        public double dimtsz() { return m_dimtsz; }
        public void setDimscale(double v) { m_dimscale = v; }
        public void setDimasz(double v) { m_dimasz = v; }
        public void setDimtsz(double v) { m_dimtsz = v; }
        public void useDefaultTextPosition() { }
        public void recomputeDimBlock() { }
    }

    public class OdDbLight : OdDbEntity
    {
        private string m_name = "";
        private bool m_on = true;
        private OdGiLightAttenuation m_attenuation = new OdGiLightAttenuation();
        private OdGiDrawable.DrawableType m_type = OdGiDrawable.DrawableType.kPointLight;
        private double m_intensity = 1, m_hotspot = 0.785398, m_falloff = 0.872665;
        private OdGiShadowParameters m_shadow = new OdGiShadowParameters();
        private OdCmColor m_color = new OdCmColor();
        private OdGePoint3d m_position = new OdGePoint3d();
        private OdGeVector3d m_direction = new OdGeVector3d(0, 0, -1);

        public static OdDbLight createObject() { return new OdDbLight(); }

        public string name() { return m_name; }
        public void setName(string name) { m_name = name; }
        public bool isOn() { return m_on; }
        public void setOn(bool on) { m_on = on; }
        public OdGiLightAttenuation lightAttenuation() { return m_attenuation; }
        public void setLightAttenuation(OdGiLightAttenuation attenuation) { m_attenuation = attenuation; }
        public OdGiDrawable.DrawableType lightType() { return m_type; }
        public void setLightType(OdGiDrawable.DrawableType type) { m_type = type; }
        public double intensity() { return m_intensity; }
        public void setIntensity(double intensity) { m_intensity = intensity; }
        public double hotspotAngle() { return m_hotspot; }
        public double falloffAngle() { return m_falloff; }
        public void setHotspotAndFalloff(double hotspot, double falloff) { m_hotspot = hotspot; m_falloff = falloff; }
        public OdGiShadowParameters shadowParameters() { return m_shadow; }
        public void setShadowParameters(OdGiShadowParameters parameters) { m_shadow = parameters; }
        public OdCmColor lightColor() { return m_color; }
        public void setLightColor(OdCmColor color) { m_color = color; }
        public OdGePoint3d position() { return new OdGePoint3d(m_position); }
        public void setPosition(OdGePoint3d position) { m_position = new OdGePoint3d(position); }
        public OdGeVector3d lightDirection() { return new OdGeVector3d(m_direction.x, m_direction.y, m_direction.z); }
        public void setLightDirection(OdGeVector3d direction) { m_direction = new OdGeVector3d(direction.x, direction.y, direction.z); }
    }

    public class OdDbObjectIterator
    {
        private readonly List<OdDbObject> m_items;
        private int m_index;

        internal OdDbObjectIterator(List<OdDbObject> items)
        {
            m_items = new List<OdDbObject>(items);
        }

        public bool done() { return m_index >= m_items.Count; }
        public OdDbObjectId objectId() { return new OdDbObjectId(m_items[m_index]); }
        public void step() { m_index++; }
    }

    /// <summary>A block (model space, paper space): the entities appended to it, in order.</summary>
    public class OdDbBlockTableRecord : OdDbObject
    {
        private readonly List<OdDbObject> m_entities = new List<OdDbObject>();
        internal OdDbLayout Layout;

        public OdDbObjectId appendOdDbEntity(OdDbEntity entity)
        {
            entity.Database = Database;
            entity.Owner = this;
            m_entities.Add(entity);
            return new OdDbObjectId(entity);
        }

        public OdDbObjectIterator newIterator() { return new OdDbObjectIterator(m_entities); }

        /// <summary>Holds an entity of another database too (its owner stays that database's block).</summary>
        internal void Share(OdDbEntity entity) { m_entities.Add(entity); }

        internal void Remove(OdDbEntity entity) { m_entities.Remove(entity); entity.Owner = null; }
        public OdDbObjectId getLayoutId() { return new OdDbObjectId(Layout); }
    }

    public class OdDbLayout : OdDbObject
    {
        private readonly string m_name;
        private readonly OdDbBlockTableRecord m_block;

        internal OdDbLayout(string name, OdDbBlockTableRecord block)
        {
            m_name = name;
            m_block = block;
            block.Layout = this;
        }

        public string getLayoutName() { return m_name; }
        public OdDbObjectId getBlockTableRecordId() { return new OdDbObjectId(m_block); }
    }

    public class OdDbLayerTableRecord : OdDbObject
    {
        private readonly string m_name;
        private bool m_off;

        internal OdDbLayerTableRecord(string name) { m_name = name; }

        public string getName() { return m_name; }
        public bool isOff() { return m_off; }
        public void setIsOff(bool off) { m_off = off; }
    }

    public class OdDbSymbolTable : OdDbObject
    {
        internal readonly List<OdDbObject> Records = new List<OdDbObject>();

        public OdDbSymbolTableIterator newIterator() { return new OdDbSymbolTableIterator(Records); }
    }

    public class OdDbLayerTable : OdDbSymbolTable
    {
        public bool has(string name) { return Find(name) != null; }

        public OdDbObjectId getAt(string name) { return new OdDbObjectId(Find(name)); }

        private OdDbLayerTableRecord Find(string name)
        {
            foreach (OdDbLayerTableRecord record in Records)
                if (string.Equals(record.getName(), name, StringComparison.OrdinalIgnoreCase))
                    return record;
            return null;
        }
    }

    public class OdDbSymbolTableIterator
    {
        private readonly List<OdDbObject> m_items;
        private int m_index;

        internal OdDbSymbolTableIterator(List<OdDbObject> items) { m_items = new List<OdDbObject>(items); }

        public void start() { m_index = 0; }
        public bool done() { return m_index >= m_items.Count; }
        public OdDbObjectId getRecordId() { return new OdDbObjectId(m_items[m_index]); }
        public void step() { m_index++; }
    }

    public class OdDbDictionary : OdDbObject
    {
        internal readonly List<KeyValuePair<string, OdDbObject>> Items = new List<KeyValuePair<string, OdDbObject>>();

        public OdDbDictionaryIterator newIterator() { return new OdDbDictionaryIterator(Items); }
    }

    public class OdDbDictionaryIterator
    {
        private readonly List<KeyValuePair<string, OdDbObject>> m_items;
        private int m_index;

        internal OdDbDictionaryIterator(List<KeyValuePair<string, OdDbObject>> items) { m_items = new List<KeyValuePair<string, OdDbObject>>(items); }

        public bool done() { return m_index >= m_items.Count; }
        public string name() { return m_items[m_index].Key; }
        public OdDbObjectId objectId() { return new OdDbObjectId(m_items[m_index].Value); }
        public void next() { m_index++; }
    }

    /// <summary>A drawing held in memory.</summary>
    public class OdDbDatabase : OdRxObject
    {
        private readonly OdDbBlockTableRecord m_modelSpace = new OdDbBlockTableRecord();
        private readonly OdDbBlockTableRecord m_paperSpace = new OdDbBlockTableRecord();
        private readonly OdDbLayerTable m_layers = new OdDbLayerTable();
        private readonly OdDbDictionary m_layouts = new OdDbDictionary();
        private OdDbBlockTableRecord m_active;

        internal OdDbDatabase()
        {
            m_modelSpace.Database = m_paperSpace.Database = m_layers.Database = m_layouts.Database = this;
            m_layers.Records.Add(new OdDbLayerTableRecord("0"));
            m_layouts.Items.Add(new KeyValuePair<string, OdDbObject>("Model", new OdDbLayout("Model", m_modelSpace)));
            m_layouts.Items.Add(new KeyValuePair<string, OdDbObject>("Layout1", new OdDbLayout("Layout1", m_paperSpace)));
            m_active = m_modelSpace;
        }

        public OdDbObjectId getModelSpaceId() { return new OdDbObjectId(m_modelSpace); }
        public OdDbObjectId getPaperSpaceId() { return new OdDbObjectId(m_paperSpace); }
        public OdDbObjectId getActiveLayoutBTRId() { return new OdDbObjectId(m_active); }
        public OdDbObjectId getLayerTableId() { return new OdDbObjectId(m_layers); }
        public OdDbObjectId getLayoutDictionaryId() { return new OdDbObjectId(m_layouts); }

        public void setCurrentLayout(string name)
        {
            foreach (KeyValuePair<string, OdDbObject> item in m_layouts.Items)
                if (item.Key == name)
                {
                    m_active = (OdDbBlockTableRecord)((OdDbLayout)item.Value).getBlockTableRecordId().safeOpenObject();
                    return;
                }
            throw new OdError(OdResult.eKeyNotFound, "CAD engine stand-in: no layout " + name);
        }

        /// <summary>A copy of the drawing: a new database holding the same entities.</summary>
        public OdDbDatabase wblock()
        {
            OdDbDatabase copy = new OdDbDatabase();
            OdDbObjectIterator it = m_modelSpace.newIterator();
            for (; !it.done(); it.step())
                copy.m_modelSpace.Share((OdDbEntity)it.objectId().safeOpenObject());
            return copy;
        }

        /// <summary>The stand-in writes no DWG or DXF.</summary>
        public void writeFile(OdMemoryStream stream, SaveType type, DwgVersion version)
        {
            throw new OdError(OdResult.eNotImplementedYet, "CAD engine stand-in: DWG and DXF writing are not available");
        }
    }

    public class OdDbHostAppServices : OdRxObject
    {
        private int m_mtMode;

        public OdDbDatabase createDatabase(bool defaults)
        {
            return new OdDbDatabase();
        }

        public void setMtMode(int mode) { m_mtMode = mode; }
    }

    public class ExHostAppServices : OdDbHostAppServices
    {
        private bool m_outputDisabled;

        public void disableOutput(bool disable) { m_outputDisabled = disable; }

        /// <summary>The stand-in reads no drawing: it refuses with the engine's error.</summary>
        public OdDbDatabase readFile(OdMemoryStream stream, bool allowCPConversion, bool partialLoad, string password)
        {
            throw new OdError(OdResult.eCantOpenFile, "CAD engine stand-in: DWG and DXF reading are not available");
        }
    }

    public class OdGiContextForDbDatabase : OdRxObject
    {
        private OdDbDatabase m_database;
        private bool m_plotGeneration, m_gsModel;

        public static OdGiContextForDbDatabase createObject() { return new OdGiContextForDbDatabase(); }

        public void setDatabase(OdDbDatabase database) { m_database = database; }
        public void setPlotGeneration(bool on) { m_plotGeneration = on; }
        public void enableGsModel(bool on) { m_gsModel = on; }
        public bool useGsModel() { return m_gsModel; }
    }

    public static class TD_Db
    {
        /// <summary>Initialization of the database layer: the stand-in needs nothing.</summary>
        public static void odInitialize(RxSystemServicesImpl services)
        {
        }

        public static OdGsLayoutHelper setupActiveLayoutViews(OdGsDevice device, OdGiContextForDbDatabase context)
        {
            return new OdGsLayoutHelper();
        }
    }
}
