/*
 * Mutable point with three double coordinates, each set by the constructor and freely changeable
 * afterwards through its property. It is a reference type, so instances passed around are shared.
 */
namespace DicomInternals
{
    class Point3D
    {
        private double _x;
        private double _y;
        private double _z;
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public double X
        {
            get
            {
                return this._x;
            }
            set
            {
                this._x = value;
            }
        }
        public double Y
        {
            get
            {
                return this._y;
            }
            set
            {
                this._y = value;
            }
        }
        public double Z
        {
            get
            {
                return this._z;
            }
            set
            {
                this._z = value;
            }
        }
    }
}
