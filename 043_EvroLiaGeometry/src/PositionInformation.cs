/*
 * Holds per-corner results of comparing two shapes, called this and other, and provides a small
 * quadratic-equation solver. PositionInformation sizes four flag arrays from the two corner counts
 * and clears them through Reset. A caller fills the flags, then asks whether all corners of one
 * shape are enclosed by, or lie on the boundary of, the other. QuadraticEquation stores three
 * coefficients and returns both roots as real and imaginary parts.
 */
using System;

namespace EvroLia.Geometry
{
    #region Classes PositionInformation

    /// <summary>
    /// Sets up and provides access to relative positioning parameters.
    /// E.g. which corners are enclosed, touching...
    /// </summary>
    public class PositionInformation
    {
        /// <summary>
        /// These counts bound the loops in Reset and in the combined checks, even after a setter
        /// swaps an array.
        /// </summary>
        private readonly int _numberOfCornersThis;
        private readonly int _numberOfCornersOther;

        /// <summary>
        /// Indexed by corners of this. Its matching boundary flags are in
        /// _thisCornerOnBoundaryOfOther.
        /// </summary>
        private bool[] _otherEnclosesThisCorner;
        /// <summary>
        /// Indexed by corners of other, paired with _otherCornerOnBoundaryOfThis.
        /// </summary>
        private bool[] _thisEnclosesOtherCorner;
        private bool[] _otherCornerOnBoundaryOfThis;
        private bool[] _thisCornerOnBoundaryOfOther;
        private DoubleVector2D _distance;

        public PositionInformation(int numberOfCornersThis, int numberOfCornersOther)
        {
            _numberOfCornersThis = numberOfCornersThis;
            _numberOfCornersOther = numberOfCornersOther;

            _otherEnclosesThisCorner = new bool[_numberOfCornersThis];
            _thisEnclosesOtherCorner = new bool[_numberOfCornersOther];
            _otherCornerOnBoundaryOfThis = new bool[_numberOfCornersOther];
            _thisCornerOnBoundaryOfOther = new bool[_numberOfCornersThis];

            Reset();
        }

        #region Properties

        public int NumberOfCornersThis
        {
            get { return _numberOfCornersThis; }
        }

        public int NumberOfCornersOther
        {
            get { return _numberOfCornersOther; }
        }

        /// <summary>
        /// A replacement array needs at least NumberOfCornersThis entries, since Reset and the
        /// combined check index it up to that count.
        /// </summary>
        public bool[] OtherEnclosesThisCorner
        {
            get { return _otherEnclosesThisCorner; }
            set { _otherEnclosesThisCorner = value; }
        }

        /// <summary>
        /// A replacement array needs at least NumberOfCornersOther entries, for the same reason.
        /// </summary>
        public bool[] ThisEnclosesOtherCorner
        {
            get { return _thisEnclosesOtherCorner; }
            set { _thisEnclosesOtherCorner = value; }
        }

        public bool[] OtherCornerOnBoundaryOfThis
        {
            get { return _otherCornerOnBoundaryOfThis; }
            set { _otherCornerOnBoundaryOfThis = value; }
        }

        public bool[] ThisCornerOnBoundaryOfOther
        {
            get { return _thisCornerOnBoundaryOfOther; }
            set { _thisCornerOnBoundaryOfOther = value; }
        }

        public DoubleVector2D Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        #endregion

        /// <summary>
        /// True only when every flag is set. With zero corners the loop never runs, so it returns
        /// true. Boundary flags are ignored here.
        /// </summary>
        public bool OtherEnclosesThis()
        {
            bool encloses = true;
            foreach (bool enclosed in _otherEnclosesThisCorner)
            {
                if (enclosed == false)
                {
                    encloses = false;
                    break;
                }
            }
            return encloses;
        }

        public bool ThisEnclosesOther()
        {
            bool encloses = true;
            foreach (bool enclosed in _thisEnclosesOtherCorner)
            {
                if (enclosed == false)
                {
                    encloses = false;
                    break;
                }
            }
            return encloses;
        }

        /// <summary>
        /// A corner of this passes if it is enclosed or lies on the boundary of other, and the
        /// first failing corner ends the loop with false. Example: four corners, three enclosed and
        /// one only on the boundary, give true here, while OtherEnclosesThis gives false.
        /// </summary>
        public bool OtherEnclosesThis_Or_ThisAtBoundaryOfOther()
        {
            bool encloses = true;
            for (int i = 0; i < _numberOfCornersThis; i++)
            {
                if ((_otherEnclosesThisCorner[i] == false) && (_thisCornerOnBoundaryOfOther[i] == false))
                {
                    encloses = false;
                    break;
                }
            }
            return encloses;
        }

        /// <summary>
        /// Same test from the other side, looping over the corners of other.
        /// </summary>
        public bool ThisEnclosesOther_Or_OtherAtBoundaryThis()
        {
            bool encloses = true;
            for (int i = 0; i < _numberOfCornersOther; i++)
            {
                if ((_thisEnclosesOtherCorner[i] == false) && (_otherCornerOnBoundaryOfThis[i] == false))
                {
                    encloses = false;
                    break;
                }
            }
            return encloses;
        }


        /// <summary>
        /// reset all entries
        /// </summary>
        public void Reset()
        {
            for (int iCorner = 0; iCorner < _numberOfCornersThis; iCorner++)
            {
                _otherEnclosesThisCorner[iCorner] = false;
                _thisCornerOnBoundaryOfOther[iCorner] = false;
            }

            for (int jCorner = 0; jCorner < _numberOfCornersOther; jCorner++)
            {
                _thisEnclosesOtherCorner[jCorner] = false;
                _otherCornerOnBoundaryOfThis[jCorner] = false;
            }

            // The constructor also runs Reset, so a new instance starts with all flags false and
            // this distance.
            _distance = new DoubleVector2D(-10000.0, -10000.0);
        }
    }

    #endregion

    #region Struct QuadraticEquation

    /// <summary>
    /// Relatively basic structure to solve quadratic equations of the
    /// form a*x^2 + b*x + c =0.
    /// </summary>
    public struct QuadraticEquation
    {
        private double _a;
        private double _b;
        private double _c;

        public QuadraticEquation(double a, double b, double c)
        {
            _a = a;
            _b = b;
            _c = c;
        }

        public void Solve(out double Re_x1, out double Im_x1, out double Re_x2, out double Im_x2)
        {
            // D is the discriminant. Its sign, judged through the tolerance helpers, chooses
            // between two real roots, a complex pair or one repeated root.
            double D = (_b * _b - 4 * _a * _c);

            if (Constants.IsGreaterWithTolerance(D, 0.0))
            {
                // Example: a = 1, b = -3, c = 2 gives D = 1, so x1 = (3 + 1) / 2 = 2 and x2 = (3 -
                // 1) / 2 = 1. The value a must be non-zero, because with a = 0 these divisions
                // yield infinity or NaN.
                Re_x1 = 1 / (2.0 * _a) * (-_b + Math.Sqrt(D));
                Re_x2 = 1 / (2.0 * _a) * (-_b - Math.Sqrt(D));
                Im_x1 = Im_x2 = 0.0;
            }
            else if (Constants.IsLessWithTolerance(D, 0.0))
            {
                // Example: a = 1, b = 2, c = 5 gives D = -16, so both roots have real part -1,
                // with imaginary parts 2 and -2.
                Re_x1 = Re_x2 = -_b / (2.0 * _a);

                Im_x1 = 1 / (2.0 * _a) * Math.Sqrt(-D);
                Im_x2 = -(1 / (2.0 * _a)) * Math.Sqrt(-D);
            }
            else
            {
                // Reached when neither helper returns true for D, in which case both roots are
                // -b/(2a).
                Re_x1 = Re_x2 = -_b / (2.0 * _a);
                Im_x1 = Im_x2 = 0.0;
            }
        }
    }

    #endregion
}
