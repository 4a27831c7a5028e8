using System;
using ImageGear.Core;
using Teigha.Core;

namespace ImageGear.Formats.CAD
{
    /// <summary>
    /// An entity of a DWG page's database. Its properties are edited here and reach the database when the page's
    /// UpdateEntity (Save) runs; EraseEntity (Erase) removes it.
    /// </summary>
    public abstract class CADEntity
    {
        private readonly Teigha.TD.OdDbEntity m_entity;
        private byte[] m_color = new byte[3];
        private LineWeight m_lineWeight = LineWeight.lineWeight000;
        private string m_layer;

        internal CADEntity(Teigha.TD.OdDbEntity entity)
        {
            m_entity = entity;
            m_layer = entity.layer();
            Teigha.TD.OdCmColor color = entity.color();
            m_color[0] = color.red();
            m_color[1] = color.green();
            m_color[2] = color.blue();
            m_lineWeight = (LineWeight)entity.lineWeight();
        }

        /// <summary>The colour as red, green, blue.</summary>
        public byte[] Color
        {
            get { return m_color; }
            set { Array.Copy(value, m_color, m_color.Length); }
        }

        public LineWeight LineWeight
        {
            get { return m_lineWeight; }
            set { m_lineWeight = value; }
        }

        /// <summary>The name of the layer the entity is on.</summary>
        public string Layer
        {
            get { return m_layer; }
            set { m_layer = value; }
        }

        /// <summary>Writes the shape's own properties to the database entity.</summary>
        protected internal abstract void CustomUpdate(Teigha.TD.OdDbEntity entity);

        /// <summary>Writes the entity's properties to its database entity.</summary>
        internal void Save(Teigha.TD.OdDbDatabase database)
        {
            lock (global::A.CADSettings.A)
            {
                MemoryTransaction mt = MemoryManager.GetMemoryManager().StartTransaction();
                try
                {
                    Teigha.TD.OdCmColor color = new Teigha.TD.OdCmColor();
                    color.setRGB(m_color[0], m_color[1], m_color[2]);
                    m_entity.setColor(color);
                    m_entity.setLineWeight((int)m_lineWeight);
                    m_entity.setLayer(m_layer);
                    CustomUpdate(m_entity);
                }
                finally
                {
                    MemoryManager.GetMemoryManager().StopTransaction(mt);
                }
            }
        }

        /// <summary>Removes the entity from its database.</summary>
        internal void Erase(Teigha.TD.OdDbDatabase database)
        {
            lock (global::A.CADSettings.A)
            {
                m_entity.erase();
            }
        }

        internal static double[] ToArray(OdGePoint3d point)
        {
            return new double[] { point.x, point.y, point.z };
        }

        internal static OdGePoint3d ToPoint(double[] point)
        {
            return new OdGePoint3d(point[0], point[1], point[2]);
        }
    }

    /// <summary>A line from Point0 to Point1.</summary>
    public class CADLine : CADEntity
    {
        private double[] point0 = new double[3];
        private double[] point1 = new double[3];

        internal CADLine(Teigha.TD.OdDbLine entity) : base(entity)
        {
            point0 = ToArray(entity.startPoint());
            point1 = ToArray(entity.endPoint());
        }

        public double[] Point0
        {
            get { return point0; }
            set { Array.Copy(value, point0, point0.Length); }
        }

        public double[] Point1
        {
            get { return point1; }
            set { Array.Copy(value, point1, point1.Length); }
        }

        protected internal override void CustomUpdate(Teigha.TD.OdDbEntity entity)
        {
            Teigha.TD.OdDbLine line = (Teigha.TD.OdDbLine)entity;
            line.setStartPoint(ToPoint(point0));
            line.setEndPoint(ToPoint(point1));
        }
    }

    /// <summary>A circle around Center.</summary>
    public class CADCircle : CADEntity
    {
        private double[] center = new double[3];
        private double radius;

        internal CADCircle(Teigha.TD.OdDbCircle entity) : base(entity)
        {
            center = ToArray(entity.center());
            radius = entity.radius();
        }

        public double[] Center
        {
            get { return center; }
            set { Array.Copy(value, center, center.Length); }
        }

        public double Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        protected internal override void CustomUpdate(Teigha.TD.OdDbEntity entity)
        {
            Teigha.TD.OdDbCircle circle = (Teigha.TD.OdDbCircle)entity;
            circle.setCenter(ToPoint(center));
            circle.setRadius(radius);
        }
    }

    /// <summary>A face (a filled quadrilateral) with corners Point0 to Point3.</summary>
    public class CADFace : CADEntity
    {
        private double[][] points = { new double[3], new double[3], new double[3], new double[3] };

        internal CADFace(Teigha.TD.OdDbFace entity) : base(entity)
        {
            for (ushort i = 0; i < 4; i++)
                points[i] = ToArray(entity.getVertexAt(i));
        }

        public double[] Point0 { get { return points[0]; } set { Array.Copy(value, points[0], 3); } }
        public double[] Point1 { get { return points[1]; } set { Array.Copy(value, points[1], 3); } }
        public double[] Point2 { get { return points[2]; } set { Array.Copy(value, points[2], 3); } }
        public double[] Point3 { get { return points[3]; } set { Array.Copy(value, points[3], 3); } }

        protected internal override void CustomUpdate(Teigha.TD.OdDbEntity entity)
        {
            Teigha.TD.OdDbFace face = (Teigha.TD.OdDbFace)entity;
            for (ushort i = 0; i < 4; i++)
                face.setVertexAt(i, ToPoint(points[i]));
        }
    }

    /// <summary>
    /// An axis-aligned rectangle with its corner at Position, Length along x and Width along y; the database holds it
    /// as a face.
    /// </summary>
    public class CADRectangle : CADEntity
    {
        private double[] position = new double[3];
        private double length;
        private double width;

        internal CADRectangle(Teigha.TD.OdDbFace entity) : base(entity)
        {
            OdGePoint3d corner = entity.getVertexAt(0);
            OdGePoint3d opposite = entity.getVertexAt(2);
            position = ToArray(corner);
            length = opposite.x - corner.x;
            width = opposite.y - corner.y;
        }

        public double[] Position
        {
            get { return position; }
            set { Array.Copy(value, position, position.Length); }
        }

        public double Length
        {
            get { return length; }
            set { length = value; }
        }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        protected internal override void CustomUpdate(Teigha.TD.OdDbEntity entity)
        {
            Teigha.TD.OdDbFace face = (Teigha.TD.OdDbFace)entity;
            double x = position[0], y = position[1], z = position[2];
            face.setVertexAt(0, new OdGePoint3d(x, y, z));
            face.setVertexAt(1, new OdGePoint3d(x + length, y, z));
            face.setVertexAt(2, new OdGePoint3d(x + length, y + width, z));
            face.setVertexAt(3, new OdGePoint3d(x, y + width, z));
        }
    }

    /// <summary>A single line of text at Position, HeightFactor high.</summary>
    public class CADSingleLineText : CADText
    {
        private double heightFactor;

        internal CADSingleLineText(Teigha.TD.OdDbText entity) : base(entity)
        {
            position = ToArray(entity.position());
            text = entity.textString();
            heightFactor = entity.height();
        }

        public double HeightFactor
        {
            get { return heightFactor; }
            set { heightFactor = value; }
        }

        protected internal override void CustomUpdate(Teigha.TD.OdDbEntity entity)
        {
            Teigha.TD.OdDbText dbText = (Teigha.TD.OdDbText)entity;
            dbText.setPosition(ToPoint(position));
            dbText.setTextString(text);
            dbText.setHeight(heightFactor);
        }
    }

    /// <summary>A block of text (several lines) at Position.</summary>
    public class CADMultiLineText : CADText
    {
        internal CADMultiLineText(Teigha.TD.OdDbMText entity) : base(entity)
        {
            position = ToArray(entity.location());
            text = entity.contents();
        }

        protected internal override void CustomUpdate(Teigha.TD.OdDbEntity entity)
        {
            Teigha.TD.OdDbMText mText = (Teigha.TD.OdDbMText)entity;
            mText.setLocation(ToPoint(position));
            mText.setContents(text);
        }
    }
}
