/*
 * Describes a text line by baseline start, baseline direction, capital height and point size, all
 * fixed at construction. It turns these into a double parallelogram and picks between a
 * parallelogram derived from the line system and a final one, depending on how far apart their
 * corners are.
 */
using System;
using EvroLia.Geometry;
using EvroLia.Messaging;

namespace EvroLia.DocumentObjects
{
    public class LineSystem
    {
        #region variables

        protected DoubleVector2D _baseLineStart;
        protected DoubleVector2D _baseLineDirection;
        protected double _capitalHeight;
        protected double _pointSize;

        #endregion

        #region constructors

        public LineSystem(DoubleVector2D baseLineStart, DoubleVector2D baseLineDirection, double capHeight, double pointSize)
        {
            _baseLineStart = baseLineStart;
            _baseLineDirection = baseLineDirection;
            _capitalHeight = capHeight;
            _pointSize = pointSize;
        }

        #endregion

        #region public properties

        public DoubleVector2D BaseLineStart
        {
            get
            {
                return _baseLineStart;
            }
        }

        public DoubleVector2D BaseLineDirection
        {
            get
            {
                return _baseLineDirection;
            }
        }

        public double CapitalHeight
        {
            get
            {
                return _capitalHeight;
            }
        }

        public double PointSize
        {
            get
            {
                return _pointSize;
            }
        }

        #endregion

        #region public methods

        public DoubleParallelogram GetLineSystemBasedGeometry()
        {
            DoubleVector2D perpendicular = DoubleVector2D.Perpendicular(_baseLineDirection);
            // The perpendicular is rescaled to length _capitalHeight: with a perpendicular norm of
            // 10 and a capital height of 5 the factor is 0.5.
            DoubleVector2D normedPerpendicular = (_capitalHeight / perpendicular.Norm()) * perpendicular;

            // The three points are the start minus that offset, that point plus the full direction
            // vector, and the start itself, passed to DoubleParallelogram in this order.
            DoubleVector2D leftBottom = _baseLineStart - normedPerpendicular;
            DoubleVector2D leftUp = leftBottom + _baseLineDirection;
            DoubleVector2D rightBottom = _baseLineStart;
            return new DoubleParallelogram(leftBottom, leftUp, rightBottom);
        }

        /// <summary>
        /// Returns final when each of the points P0, P1 and P2 differs from lineSystemBased by at
        /// most 1 in both X and Y, and lineSystemBased otherwise. Example: if only P0 differs,
        /// (11,20) against (10,20), final is returned; a difference of 2 in any coordinate returns
        /// lineSystemBased.
        /// </summary>
        public IntParallelogram SmoothRoundingErrors(IntParallelogram lineSystemBased, IntParallelogram final)      //rounding errors can occur 
        {
            if(Math.Abs(lineSystemBased.P0.X - final.P0.X) <= 1 &&
               Math.Abs(lineSystemBased.P0.Y - final.P0.Y) <= 1 &&
               Math.Abs(lineSystemBased.P1.X - final.P1.X) <= 1 &&
               Math.Abs(lineSystemBased.P1.Y - final.P1.Y) <= 1 &&
               Math.Abs(lineSystemBased.P2.X - final.P2.X) <= 1 &&
               Math.Abs(lineSystemBased.P2.Y - final.P2.Y) <= 1)
            {
                return final;
            }
            return lineSystemBased;
        }

        #endregion 
    }
}
