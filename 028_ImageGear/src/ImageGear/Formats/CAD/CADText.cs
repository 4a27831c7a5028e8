/*
 * Holds the position and string of a text entity. The getter hands out the live position array.
 * The setter copies the first three values into it, so a shorter array makes Array.Copy throw.
 */
using System;

namespace ImageGear.Formats.CAD
{
    public abstract class CADText : CADEntity
    {
        protected internal abstract override void CustomUpdate(Teigha.TD.OdDbEntity entity);

        protected internal double[] position = new double[3];
        protected internal string text = "";

        internal CADText(Teigha.TD.OdDbEntity entity) : base(entity)
        {
            
        }

        public double[] Position
        {
            get
            {
                return position;
            }
            set
            {
                Array.Copy(value, position, position.Length);
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
    }
}
