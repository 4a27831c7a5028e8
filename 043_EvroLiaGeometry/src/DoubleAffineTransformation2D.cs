/*
 * Represents a 2D affine map x -> Lx + t as a linear matrix plus a translation vector, both fixed
 * after construction. The constructor can build either the map itself or its inverse, and
 * GetInverse relies on that. Compose and the * operators chain maps and apply them to double or
 * integer vectors; integer vectors are converted to double and back around the calculation.
 */
using EvroLia.Messaging;

namespace EvroLia.Geometry
{
    public struct DoubleAffineTransformation2D
    {
        private readonly DoubleMatrix2D _linearTransformation;
        private readonly DoubleVector2D _translation;

        public DoubleAffineTransformation2D(DoubleMatrix2D linearPart, DoubleVector2D translationPart, bool inverse)
        {
            // When inverse is set, the stored map is x -> L⁻¹x - L⁻¹t, which undoes y = Lx + t;
            // otherwise both parts are stored as given.
            if (!inverse)
            {
                _linearTransformation = new DoubleMatrix2D(linearPart);
                _translation = new DoubleVector2D(translationPart);
            }
            else
            {
                // Rejects determinants within 1e-11 of zero before inverting. This is a looser
                // test than the exact zero check inside DoubleMatrix2D.Inverse, so nearly singular
                // matrices also throw the Hint.
                if (Constants.IsEqualWithTolerance(linearPart.Determinant(), 0))
                {
                    throw new Hint(HintType.TrafoMatrixNotInvertible);
                }
                _linearTransformation = ~linearPart;
                _translation = -1 * (_linearTransformation * translationPart);
            }
        }

        public DoubleMatrix2D LinearTransformation
        {
            get { return _linearTransformation; }
        }

        public DoubleVector2D Translation
        {
            get { return _translation; }
        }

        public bool IsIdentity()
        {
            if (_linearTransformation.IsIdentity())
            {
                if (_translation.IsNullVector())
                {
                    return true;
                }
            }
            return false;
        }

        public DoubleAffineTransformation2D GetInverse()
        {
            return new DoubleAffineTransformation2D(_linearTransformation, _translation, true);
        }

        /// <summary>
        /// Argument order matters: trafo1 is applied first, giving x -&gt; L2(L1x + t1) + t2 =
        /// (L2L1)x + (L2t1 + t2). So trafo2 * trafo1 means trafo1 then trafo2.
        /// </summary>
        public static DoubleAffineTransformation2D Compose(DoubleAffineTransformation2D trafo2,
                                                           DoubleAffineTransformation2D trafo1)
        {
            return new DoubleAffineTransformation2D(trafo2.LinearTransformation*trafo1.LinearTransformation,
                                                    (trafo2.LinearTransformation*trafo1.Translation) +
                                                    trafo2.Translation, false);
        }

        public static DoubleVector2D Apply(DoubleAffineTransformation2D A, DoubleVector2D v)
        {
            return (A._linearTransformation*v + A._translation);
        }

        public static IntVector2D Apply(DoubleAffineTransformation2D A, IntVector2D v)
        {
            var d = (DoubleVector2D) v;
            return (IntVector2D) (A._linearTransformation*d + A._translation);
        }

        public static DoubleAffineTransformation2D operator *(DoubleAffineTransformation2D trafo2,
                                                              DoubleAffineTransformation2D trafo1)
        {
            return Compose(trafo2, trafo1);
        }

        public static DoubleVector2D operator *(DoubleAffineTransformation2D A, DoubleVector2D v)
        {
            return Apply(A, v);
        }

        public static IntVector2D operator *(DoubleAffineTransformation2D A, IntVector2D v)
        {
            return Apply(A, v);
        }

        /// <summary>
        /// Identity matrix with zero translation, for which IsIdentity returns true.
        /// </summary>
        public static DoubleAffineTransformation2D Identity()
        {
            var lt = new DoubleMatrix2D(1, 0, 0, 1);
            var t = new DoubleVector2D(0, 0);

            return new DoubleAffineTransformation2D(lt, t, false);
        }
    }
}
