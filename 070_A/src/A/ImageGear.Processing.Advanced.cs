/*
 * Provides geometric distortions and a painterly brush effect for aligned multi-channel images.
 * QuadWarpEffect inverts a bilinear map defined by four corner points and fills a new image by
 * nearest-neighbour sampling, painting pixels outside the quadrilateral with a fill colour.
 * CylinderEffect, SphereEffect and BulgeEffect each build an m_Displacements profile in their
 * constructor and override the distance and source-position hooks of DisplacementFilter (Cylinder
 * and Bulge also override the bounds hook); their static Apply wrappers call its Apply and return
 * the same image object they were given. BrushPainter scatters shuffled, jittered brush strokes,
 * each coloured from the source pixel at its centre and blended through a 12-bit mask, with
 * OffsetGenerator and ShuffledSequence supplying fixed-seed randomness. DisplacementEffect copies
 * each output pixel from coordinates that a subclass's GetSourceRow supplies, for both per-channel
 * buffers and run-length bilevel images.
 */
using ImageGear.Core;
using ImageGear.Processing;
using System;

namespace A
{
    /// <summary>
    /// Maps an arbitrary quadrilateral of the output onto the whole source rectangle by solving the
    /// inverse of a bilinear map for every output pixel.
    /// </summary>
    internal class QuadWarpEffect : ChannelRangeFilterBase
    {
        protected Annotations.Model.AlignedDib source;

        /// <summary>
        /// Corner roles follow from the bilinear formula in Transform: corner1 is source (0,0),
        /// corner2 is (1,0), corner3 is (0,1) and corner4 is (1,1) in normalised u,v coordinates.
        /// </summary>
        protected ImGearPoint corner1, corner2, corner3, corner4;

        /// <summary>
        /// Colour written to every output pixel whose inverse mapping falls outside the unit
        /// square.
        /// </summary>
        protected ImGearPixel fillPixel;

        public QuadWarpEffect(Annotations.Model.AlignedDib dib, ImGearPoint point1, ImGearPoint point2, ImGearPoint point3, ImGearPoint point4, ImGearPixel fill, int startChannel, int channelCount, IImGearRectangle region) : base(dib, startChannel, channelCount, region)
        {
            source = dib;
            corner1 = point1;
            corner2 = point2;
            corner3 = point3;
            corner4 = point4;
            // A null fill leaves K as it is; otherwise K becomes the smaller of K and the fill's
            // channel count.
            if (!(fill == null))
            {
                if (fill.ChannelCount <= K)
                {
                    K = fill.ChannelCount;
                }
            }
            fillPixel = fill;
        }

        /// <summary>
        /// Returns a new image of the same size as the source and only reads from the source. For
        /// each output pixel it solves for v with a quadratic, derives u from v, and copies the
        /// nearest source pixel when both lie in [0,1]; otherwise it writes the fill values.
        /// </summary>
        public Annotations.Model.AlignedDib Transform()
        {
            int width = source.Width, height = source.Height;
            // The result has the source's width, height, colour space and channel depths, so row
            // offsets from both images can be mixed in the copy loops below.
            Annotations.Model.AlignedDib result = new Annotations.Model.AlignedDib(width, height, source.ColorSpace, source.ChannelDepths, true);
            ImGearDIB.N(result, source);
            double u = 0, v = 0;
            int bits = source.BitsPerChannel;
            byte[] dst8 = null, src8 = null;
            short[] dst16 = null, src16 = null;
            int[] dst32 = null, src32 = null;
            // Only 8, 16 and 32 bits per channel get typed arrays; for any other depth all of them
            // stay null.
            switch (bits)
            {
                case 8:
                    src8 = (byte[])source.ImageData;
                    dst8 = (byte[])result.ImageData;
                    break;

                case 16:
                    src16 = (short[])source.ImageData;
                    dst16 = (short[])result.ImageData;
                    break;

                case 32:
                    src32 = (int[])source.ImageData;
                    dst32 = (int[])result.ImageData;
                    break;
            }
            // Edge vectors from corner1 toward corner2 and corner3, written as corner1 minus the
            // other corner, so that P(u,v) = corner1 - u*edge1 - v*edge2 + u*v*cross.
            var edgeX1 = corner1.X - corner2.X;
            var edgeY1 = corner1.Y - corner2.Y;
            var edgeX2 = corner1.X - corner3.X;
            var edgeY2 = corner1.Y - corner3.Y;
            // The cross term is zero when the four corners form a parallelogram, which makes quadA
            // zero and the equation for v linear.
            var crossX = corner1.X - corner2.X - corner3.X + corner4.X;
            var crossY = corner1.Y - corner2.Y - corner3.Y + corner4.Y;
            // quadA and quadC are the parts of the quadratic in v that do not depend on the pixel;
            // b and c are completed per row and per pixel below.
            var quadA = edgeY2 * crossX - edgeX2 * crossY;
            var quadC = edgeY2 * edgeX1 - edgeX2 * edgeY1;
            int channel;
            int[] fillValues = new int[I];
            for (channel = 0; channel < I; ++channel)
            {
                fillValues[channel] = fillPixel[channel];
            }
            for (int row = 0; row < height; ++row)
            {
                var target = result.GetRowOffset(row);
                // dy and the two row terms depend only on the row, so they are hoisted out of the
                // column loop.
                var dy = corner1.Y - row;
                var rowB = dy * crossX + quadC;
                var rowC = dy * edgeX1;
                for (var col = 0; col < width; ++col)
                {
                    var outside = false;
                    var dx = corner1.X - col;
                    // b and c complete the quadratic quadA*v^2 + b*v + c = 0 for this pixel's dx
                    // and dy.
                    var b = -(rowB - dx * crossY);
                    var c = rowC - dx * edgeY1;
                    // With quadA zero the equation is b*v + c = 0, so v = -c / b; a zero b leaves
                    // v undefined and the pixel is treated as outside.
                    if (quadA == 0)
                    {
                        if (b == 0)
                        {
                            outside = true;
                        }
                        else
                        {
                            v = -(double)c / b;
                        }
                    }
                    else
                    {
                        // A negative discriminant means no real v exists, so the pixel cannot lie
                        // inside the quadrilateral.
                        var discriminant = (double)b * b - 4.0 * quadA * c;
                        if (discriminant >= 0)
                        {
                            double root = System.Math.Sqrt(discriminant);
                            // The '+' root is tried first and the '-' root replaces it only when
                            // the first falls outside [0,1]; if both are outside, the range check
                            // below sends the pixel to the fill branch.
                            v = (-b + root) / quadA / 2;
                            if (v < 0 || v > 1)
                            {
                                v = (-b - root) / quadA / 2;
                            }
                        }
                        else
                        {
                            outside = true;
                        }
                    }
                    if (!outside && v >= 0 && v <= 1)
                    {
                        // Rearranging the X part of the bilinear formula gives dx = u*(edgeX1 -
                        // v*crossX) + v*edgeX2, which is solved here for u.
                        u = (dx - v * edgeX2) / (edgeX1 - v * crossX);
                        if (u >= 0 && u <= 1)
                        {
                            // Rounds to the nearest source pixel. For a width of 101, u = 0.5
                            // gives 100*0.5 + 0.5 = 50.5, truncated to column 50, and u = 0.996
                            // gives 100.1, so column 100.
                            var sourceX = (int)((width - 1) * u + 0.5);
                            var sourceY = (int)((height - 1) * v + 0.5);
                            var offset = source.GetRowOffset(sourceY) + sourceX * I;
                            switch (bits)
                            {
                                case 8:
                                    for (channel = 0; channel < I; ++channel)
                                    {
                                        dst8[target++] = src8[offset++];
                                    }
                                    break;

                                case 16:
                                    for (channel = 0; channel < I; ++channel)
                                    {
                                        dst16[target++] = src16[offset++];
                                    }
                                    break;

                                case 32:
                                    for (channel = 0; channel < I; ++channel)
                                    {
                                        dst32[target++] = src32[offset++];
                                    }
                                    break;
                            }
                            // The copy loop has already advanced target past this pixel, so the
                            // fill code must be skipped.
                            continue;
                        }
                        outside = true;
                    }
                    else
                    {
                        outside = true;
                    }
                    // outside is always true when this point is reached, because the copy branch
                    // ends with continue and every other path sets the flag.
                    if (outside)
                    {
                        switch (bits)
                        {
                            case 8:
                                for (channel = 0; channel < I; ++channel)
                                {
                                    dst8[target++] = (byte)fillValues[channel];
                                }
                                break;

                            case 16:
                                for (channel = 0; channel < I; ++channel)
                                {
                                    dst16[target++] = (short)fillValues[channel];
                                }
                                break;

                            case 32:
                                for (channel = 0; channel < I; ++channel)
                                {
                                    dst32[target++] = fillValues[channel];
                                }
                                break;
                        }
                    }
                }
            }
            return result;
        }
    }

    internal class QuadWarp
    {
        public QuadWarp()
        {
        }

        /// <summary>
        /// Casts the input to AlignedDib, which throws InvalidCastException for other image types,
        /// and returns the new image that Transform builds; the input image is only read.
        /// </summary>
        public static ImGearDIB Apply(ImGearDIB dib, ImGearPoint point1, ImGearPoint point2, ImGearPoint point3, ImGearPoint point4, ImGearPixel fill, int startChannel, int channelCount, IImGearRectangle region)
        {
            Annotations.Model.AlignedDib lBB = (Annotations.Model.AlignedDib)dib;
            QuadWarpEffect effect = null;
            effect = new QuadWarpEffect(lBB, point1, point2, point3, point4, fill, startChannel, channelCount, region);
            if (effect != null)
            {
                return effect.Transform();
            }
            return lBB;
        }
    }

    /// <summary>
    /// Bends the image as if wrapped around a cylinder whose axis runs along one image direction,
    /// using a displacement profile that varies with distance from that axis.
    /// </summary>
    internal class CylinderEffect : DisplacementFilter
    {
        /// <summary>
        /// True makes distance and displacement use Y; false uses X.
        /// </summary>
        protected bool isVertical;

        public CylinderEffect(Annotations.Model.AlignedDib dib, int position, int radius, int depth, bool vertical, bool interpolate, ImGearPixel fill, int startChannel, int channelCount, IImGearRectangle region) : base(dib, new ImGearPoint(0, 0), radius, interpolate, fill, startChannel, channelCount, region)
        {
            // Only the coordinate that matches the chosen axis is set from position.
            if (vertical)
            {
                m_Center.Y = position;
            }
            else
            {
                m_Center.X = position;
            }
            isVertical = vertical;
            // Depth is clamped to strictly inside (-m_Radius, m_Radius) so the square root below stays real
            // and extent stays below m_Radius.
            if (depth >= m_Radius)
            {
                depth = m_Radius - 1;
            }
            else if (depth <= -m_Radius)
            {
                depth = -m_Radius + 1;
            }
            int absDepth = ((depth < 0) ? (-depth) : depth);
            // extent is the half-chord of a circle of radius m_Radius at distance absDepth from its
            // edge: sqrt(d*(2R-d)). With m_Radius = 100 and depth 20 this is sqrt(20*180) = 60.
            int extent = (int)System.Math.Sqrt((double)absDepth * (double)(2 * m_Radius - absDepth) + 0.5);
            if (extent > 0)
            {
                double step = 1.0 / (double)m_Radius;
                double ratio = (double)extent / (double)m_Radius;
                m_Displacements = new double[extent];
                // Worked example for depth 20 and radius 100: extent is 60 and ratio 0.6, so scale
                // = 60 / (1 - 0.8) = 300. At i = 1, t = 0.01 gives about 0.015, and at i = 59 the
                // value reaches about 0.98, so the factor rises from near 0 toward 1 at the edge.
                if (depth > 0)
                {
                    m_Displacements[0] = 0.0;
                    // For positive depth m_Displacements[i] is chosen so that m_Displacements[i]*i follows the circle
                    // profile scaled to reach extent at the edge, with m_Displacements[0] = 0 as the centre.
                    double scale = (double)extent / (1.0 - System.Math.Sqrt(1.0 - ratio * ratio));
                    int i = 1;
                    for (double t = step; i < extent; ++i, t += step)
                    {
                        m_Displacements[i] = (1.0 - System.Math.Sqrt(1.0 - t * t)) * scale / (double)i;
                    }
                }
                else
                {
                    // For negative depth the table falls from scale toward 1. With depth -20 and
                    // radius 100, scale = 1 / 0.8 = 1.25, and entries decrease from 1.25 at index
                    // 0 to about 1.0 near index 59, where t approaches ratio.
                    double scale = 1.0 / System.Math.Sqrt(1.0 - ratio * ratio);
                    m_Displacements[0] = scale;
                    int j = 1;
                    for (double t = step; j < extent; ++j, t += step)
                    {
                        m_Displacements[j] = System.Math.Sqrt(1.0 - t * t) * scale;
                    }
                }
            }
            // From here on m_Radius holds the effect extent, not the radius passed in; CH and the base
            // class use this smaller value.
            m_Radius = extent;
        }

        /// <summary>
        /// Returns the absolute offset along the active axis only, so every pixel in a line
        /// parallel to the cylinder axis gets the same distance.
        /// </summary>
        public override double GetDistance(int x, int y)
        {
            int distance = (isVertical ? y : x);
            if (distance < 0)
            {
                distance = -distance;
            }
            return distance;
        }

        /// <summary>
        /// Scales only the coordinate on the active axis by factor and leaves the other coordinate
        /// as it is.
        /// </summary>
        public override void GetSourcePosition(double factor, int x, int y, out double mappedX, out double mappedY)
        {
            if (isVertical)
            {
                mappedY = y * factor;
                mappedX = x;
            }
            else
            {
                mappedY = y;
                mappedX = x * factor;
            }
        }

        /// <summary>
        /// Limits work to a band 2*m_Radius-1 wide around the axis, spanning the whole image along it.
        /// </summary>
        public override void GetBounds(out int minX, out int maxX, out int minY, out int maxY)
        {
            if (isVertical)
            {
                minX = 0;
                maxX = C - 1;
                minY = -m_Radius + 1;
                maxY = m_Radius - 1;
            }
            else
            {
                minX = -m_Radius + 1;
                maxX = m_Radius - 1;
                minY = 0;
                maxY = D - 1;
            }
        }
    }

    internal class Cylinder
    {
        public Cylinder()
        {
        }

        public static ImGearDIB Apply(ImGearDIB dib, int position, int radius, int depth, bool vertical, bool interpolate, ImGearPixel fill, int startChannel, int channelCount, IImGearRectangle region)
        {
            Annotations.Model.AlignedDib lBB = (Annotations.Model.AlignedDib)dib;
            CylinderEffect effect = new CylinderEffect(lBB, position, radius, depth, vertical, interpolate, fill, startChannel, channelCount, region);
            effect.Apply();
            return lBB;
        }
    }

    /// <summary>
    /// Same profile construction as CylinderEffect, but the distance is radial from a centre point
    /// and both coordinates are scaled, giving a spherical bulge or dent.
    /// </summary>
    internal class SphereEffect : DisplacementFilter
    {
        public SphereEffect(Annotations.Model.AlignedDib dib, ImGearPoint center, int radius, int depth, bool interpolate, ImGearPixel fill, int startChannel, int channelCount, IImGearRectangle region) : base(dib, center, radius, interpolate, fill, startChannel, channelCount, region)
        {
            if (depth >= m_Radius)
            {
                depth = m_Radius - 1;
            }
            else if (depth <= -m_Radius)
            {
                depth = -m_Radius + 1;
            }
            int absDepth = ((depth < 0) ? (-depth) : depth);
            // Same half-chord formula as the cylinder: a depth of 20 on radius 100 gives an extent
            // of 60, which later replaces m_Radius.
            int extent = (int)System.Math.Sqrt((double)absDepth * (double)(2 * m_Radius - absDepth) + 0.5);
            if (extent > 0)
            {
                double step = 1.0 / (double)m_Radius;
                double ratio = (double)extent / (double)m_Radius;
                m_Displacements = new double[extent];
                if (depth > 0)
                {
                    m_Displacements[0] = 0.0;
                    double scale = (double)extent / (1.0 - System.Math.Sqrt(1.0 - ratio * ratio));
                    int i = 1;
                    for (double t = step; i < extent; ++i, t += step)
                    {
                        m_Displacements[i] = (1.0 - System.Math.Sqrt(1.0 - t * t)) * scale / (double)i;
                    }
                }
                else
                {
                    double scale = 1.0 / System.Math.Sqrt(1.0 - ratio * ratio);
                    // Unlike the cylinder, the negative-depth table starts at t = 0, so m_Displacements[0] is
                    // the full scale value.
                    int j = 0;
                    for (double t = 0.0; j < extent; ++j, t += step)
                    {
                        m_Displacements[j] = System.Math.Sqrt(1.0 - t * t) * scale;
                    }
                }
            }
            m_Radius = extent;
        }

        /// <summary>
        /// Euclidean distance from the centre. x * x is computed in int arithmetic before the
        /// conversion to double.
        /// </summary>
        public override double GetDistance(int x, int y)
        {
            return System.Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Scales both offsets by the same factor, so the mapping is radial.
        /// </summary>
        public override void GetSourcePosition(double factor, int x, int y, out double mappedX, out double mappedY)
        {
            mappedY = y * factor;
            mappedX = x * factor;
        }
    }

    internal class Sphere
    {
        public Sphere()
        {
        }

        public static ImGearDIB Apply(ImGearDIB dib, ImGearPoint center, int radius, int depth, bool interpolate, ImGearPixel fill, int startChannel, int channelCount, IImGearRectangle region)
        {
            Annotations.Model.AlignedDib lBB = (Annotations.Model.AlignedDib)dib;
            SphereEffect effect = new SphereEffect(lBB, center, radius, depth, interpolate, fill, startChannel, channelCount, region);
            effect.Apply();
            return lBB;
        }
    }

    /// <summary>
    /// Magnifies or shrinks an elliptical area around a centre. The ellipse is turned into a circle
    /// by GetDistance, and the sign of amount chooses between two displacement profiles.
    /// </summary>
    internal class BulgeEffect : DisplacementFilter
    {
        /// <summary>
        /// Horizontal and vertical radii stored as doubles and clamped to be non-negative in the
        /// constructor.
        /// </summary>
        protected double radiusX, radiusY;

        public BulgeEffect(Annotations.Model.AlignedDib dib, ImGearPoint center, float amount, int horizontalRadius, int verticalRadius, bool interpolate, ImGearPixel fill, int startChannel, int channelCount, IImGearRectangle region) : base(dib, center, 0, interpolate, fill, startChannel, channelCount, region)
        {
            radiusX = horizontalRadius;
            radiusY = verticalRadius;
            if (radiusX < 0.0)
            {
                radiusX = 0.0;
            }
            if (radiusY < 0.0)
            {
                radiusY = 0.0;
            }
            // Strength takes the magnitude of amount; its sign only chooses which table is built
            // below.
            float strength = ((amount < 0) ? (0f - amount) : amount);
            // The larger radius becomes m_Radius and the table length, so a bulge of 30 by 10 gets
            // 30 entries.
            m_Radius = ((radiusX > radiusY) ? ((int)radiusX) : ((int)radiusY));
            if (m_Radius > 0)
            {
                double step = 1.0 / (double)m_Radius;
                m_Displacements = new double[m_Radius];
                double scaled = System.Math.Sqrt(strength) / (double)m_Radius;
                // curvature = 4*(sqrt(strength)/m_Radius)^4. For strength 16 and m_Radius 4 this is 4*1 = 4,
                // and norm = 1/sqrt(5).
                double curvature = 4.0 * scaled * scaled * scaled * scaled;
                double norm = 1.0 / System.Math.Sqrt(1.0 + curvature);
                // Positive amount: the table starts at norm (below 1) and grows toward 1. With
                // strength 16 and m_Radius 4 the entries are 0.447, 0.5, 0.632 and 0.806, for t =
                // 0, 0.25, 0.5 and 0.75.
                if (amount > 0f)
                {
                    int i = 0;
                    for (double t = 0.0; i < m_Radius; ++i, t += step)
                    {
                        m_Displacements[i] = norm * System.Math.Sqrt(1.0 + curvature * t * t);
                    }
                }
                else
                {
                    // Zero or negative amount: entries are 2 minus the positive curve and start at
                    // t = step, so they are 1 or above. For amount 0, curvature is 0 and norm is
                    // 1, so every entry is exactly 1.
                    int j = 0;
                    for (double t = step; j < m_Radius; ++j, t += step)
                    {
                        m_Displacements[j] = 2.0 - norm * System.Math.Sqrt(1.0 + curvature * t * t);
                    }
                }
            }
        }

        public override double GetDistance(int x, int y)
        {
            // Scales the shorter axis up to the longer one so the ellipse becomes a circle of
            // radius m_Radius. A zero shorter radius divides by zero and gives infinity here.
            if (radiusX > radiusY)
            {
                double scaledY = (double)y * radiusX / radiusY;
                return System.Math.Sqrt(x * x + scaledY * scaledY);
            }
            double scaledX = (double)x * radiusY / radiusX;
            return System.Math.Sqrt(scaledX * scaledX + y * y);
        }

        public override void GetSourcePosition(double factor, int x, int y, out double mappedX, out double mappedY)
        {
            mappedY = y * factor;
            mappedX = x * factor;
        }

        /// <summary>
        /// Bounding box of the ellipse shrunk by one pixel. A radius of 5 gives offsets from -4 to
        /// 4 on that axis.
        /// </summary>
        public override void GetBounds(out int minX, out int maxX, out int minY, out int maxY)
        {
            minX = (int)(-radiusX + 1.0);
            maxX = (int)(radiusX - 1.0);
            minY = (int)(-radiusY + 1.0);
            maxY = (int)(radiusY - 1.0);
        }
    }

    internal class Bulge
    {
        public Bulge()
        {
        }

        /// <summary>
        /// Casts the input to AlignedDib, runs the filter's Apply, and returns that same object
        /// rather than a new image.
        /// </summary>
        public static ImGearDIB Apply(ImGearDIB dib, ImGearPoint center, float amount, int horizontalRadius, int verticalRadius, bool interpolate, ImGearPixel fill, int startChannel, int channelCount, IImGearRectangle region)
        {
            Annotations.Model.AlignedDib lBB = (Annotations.Model.AlignedDib)dib;
            BulgeEffect effect = new BulgeEffect(lBB, center, amount, horizontalRadius, verticalRadius, interpolate, fill, startChannel, channelCount, region);
            effect.Apply();
            return lBB;
        }
    }

    /// <summary>
    /// Pseudo-random offsets centred on zero, produced by a linear congruential step modulo 2^32
    /// through uint wraparound. The same seed always yields the same sequence, and range must be
    /// positive because the remainder by zero throws.
    /// </summary>
    internal class OffsetGenerator
    {
        private uint state;

        private uint range;

        public OffsetGenerator(int range, uint seed)
        {
            state = seed;
            this.range = (uint)range;
        }

        public uint Next()
        {
            state = 1664525u * state + 1013904223u;
            // The subtraction wraps in uint, and the caller's int cast turns it back into a signed
            // value. With range 10, a remainder of 3 gives 3 - 5, which wraps to 4294967294 and
            // casts to -2, so results lie from -5 to 4.
            return state % range - range / 2;
        }
    }

    /// <summary>
    /// Returns the numbers 0 to count-1 in a scrambled order without repeats, drawing one slot per
    /// call and moving the last live entry into the slot just taken. Next may be called at most
    /// count times.
    /// </summary>
    internal class ShuffledSequence
    {
        private uint[] indices;

        private uint state;

        private int remaining;

        public ShuffledSequence(int count, uint seed)
        {
            indices = new uint[count];
            for (int i = 0; i < count; i++)
            {
                indices[i] = (uint)i;
            }
            state = seed;
            remaining = count;
        }

        public uint Next()
        {
            // The state is reduced modulo the number of entries still left, so it is always a
            // valid index into the live part of the array. With count 3 and seed 1 this gives
            // 1015568748 % 3 = 0, and the full order is 0, 1, 2.
            state = (uint)((1664525u * state + 1013904223u) % remaining);
            uint result = indices[state];
            remaining--;
            // Moves the last live entry into the drawn slot so the first remaining entries stay
            // the undrawn values.
            indices[state] = indices[remaining];
            return result;
        }
    }

    /// <summary>
    /// Paints an image as a mosaic of brush dabs. Each dab takes the colour of the source pixel at
    /// its centre and blends it into a copy of the image, or into a fill-coloured canvas, through a
    /// precomputed brush mask.
    /// </summary>
    internal class BrushPainter
    {
        private int brushSize;

        private ImGearBrushType brushType;

        private ImGearPixel fillPixel;

        private Annotations.Model.AlignedDib source;

        /// <summary>
        /// brushSize by brushSize coverage mask in 12-bit fixed point, where 4096 means full
        /// coverage; BuildMask fills it.
        /// </summary>
        private ushort[,] brushMask;

        /// <summary>
        /// Per-pixel record of the highest mask weight painted so far. It is allocated only for
        /// brush types other than GEAR_BRUSH_CIRCLE and is read when the brush type is the enum's
        /// default value.
        /// </summary>
        private ushort[,] depthMap;

        private int softness;

        public BrushPainter(ImGearDIB dib, int radius, ImGearBrushType type, int softness, ImGearPixel fill)
        {
            source = (Annotations.Model.AlignedDib)dib;
            brushSize = radius * 2;
            brushType = type;
            // Softness is capped at three quarters of the radius, using integer division: a radius
            // of 10 caps it at 30 / 4 = 7.
            if (softness >= radius * 3 / 4)
            {
                softness = radius * 3 / 4;
            }
            if (fill != null)
            {
                // For this colour space the fill becomes a four-channel pixel. The first three
                // fill channels are inverted, and their common minimum is moved into the fourth
                // channel. A fill with fewer than three channels leaves the new pixel at its
                // initial values.
                if (((int)source.ColorSpace.Value & 255) == 9)
                {
                    fillPixel = new ImGearPixel(4, source.BitsPerChannel);
                    if (fill.ChannelCount >= 3)
                    {
                        byte cyan = (byte)(255 - fill[0]);
                        byte magenta = (byte)(255 - fill[1]);
                        byte yellow = (byte)(255 - fill[2]);
                        // black is the smallest of the three inverted values. With inverted values
                        // 200, 150 and 100 the fill becomes 100, 50, 0 and 100.
                        byte black = ((cyan > magenta) ? ((magenta > yellow) ? yellow : magenta) : ((cyan > yellow) ? yellow : cyan));
                        fillPixel[0] = (byte)(cyan - black);
                        fillPixel[1] = (byte)(magenta - black);
                        fillPixel[2] = (byte)(yellow - black);
                        fillPixel[3] = black;
                    }
                }
                else
                {
                    fillPixel = fill;
                }
            }
            brushMask = new ushort[brushSize, brushSize];
            // A circle brush uses softness as the feather width. Other types build the mask with
            // feather equal to the radius, which BuildMask caps at half the size, and limit
            // softness to 0 or 1.
            if (type == ImGearBrushType.GEAR_BRUSH_CIRCLE)
            {
                BuildMask(brushMask, brushSize, softness);
            }
            else
            {
                if (softness > 1)
                {
                    softness = 1;
                }
                BuildMask(brushMask, brushSize, radius);
                depthMap = new ushort[dib.Height, dib.Width];
            }
            this.softness = softness;
        }

        /// <summary>
        /// Fills a size by size mask with an antialiased disc. Exact coverage is computed for one
        /// quadrant's cells, optionally faded over a feather band at the rim, and mirrored into all
        /// four quadrants.
        /// </summary>
        internal static void BuildMask(ushort[,] mask, int size, int feather)
        {
            int half = size / 2;
            if (feather > half)
            {
                feather = half;
            }
            // covered holds, per column, the circle area already given to the rows above, so each
            // cell gets only the part of the column area that falls inside its own unit square.
            double radius = half;
            double[] covered = new double[half];
            Array.Clear(covered, 0, half);
            double y = half - 1;
            for (int row = 0; row < half; row++)
            {
                double x = 0.0;
                // edge is the circle's x extent at the cell's lower boundary y, where the circle
                // is widest within this row of cells; span = edge - x limits the integral to the
                // part of the cell inside the circle.
                double edge = System.Math.Sqrt(half * half - y * y);
                for (int col = 0; col < half; col++)
                {
                    double coverage;
                    double span = edge - x;
                    if (span <= 0.0)
                    {
                        coverage = 0.0;
                    }
                    else
                    {
                        if (span >= 1.0)
                        {
                            span = 1.0;
                        }
                        double right = x + span;
                        // Uses the antiderivative of sqrt(r^2 - x^2), which is (x*sqrt(r^2 - x^2)
                        // + r^2*asin(x/r)) / 2, so halving the difference below gives the circle's
                        // area between x and x + span above the axis.
                        double areaRight = right * System.Math.Sqrt(radius * radius - right * right) + radius * radius * System.Math.Asin(right / radius);
                        double areaLeft = x * System.Math.Sqrt(radius * radius - x * x) + radius * radius * System.Math.Asin(x / radius);
                        // Subtracting y*span removes the area below this cell's row, and
                        // subtracting covered[col] removes the area already given to rows above,
                        // leaving the area inside this unit cell.
                        coverage = (areaRight - areaLeft) / 2.0 - y * span - covered[col];
                        if (coverage < 0.0)
                        {
                            coverage = 0.0;
                        }
                        covered[col] += coverage;
                    }
                    if (coverage > 1.0)
                    {
                        coverage = 1.0;
                    }
                    // (x, y) is the cell corner nearest the centre, so any cell with distance
                    // above half already has zero coverage and the fade factor never makes a
                    // non-zero value negative. Without feather, coverage is rounded to a hard 0 or
                    // 1.
                    if (feather > 0)
                    {
                        double distance = System.Math.Sqrt(y * y + x * x);
                        if (distance > half - feather)
                        {
                            coverage *= (half - distance) / feather;
                        }
                    }
                    else
                    {
                        coverage = ((coverage < 0.5) ? 0 : 1);
                    }
                    // Converts coverage to 12-bit fixed point, so 0.5 becomes 2048, matching the
                    // >> 12 used in the blends in Render.
                    int value = (int)(coverage * 4096.0 + 0.5);
                    // Row 0 and column offset 0 are the quadrant cells next to the centre lines,
                    // so these four writes reflect each cell across both axes.
                    mask[row, half + col] = (ushort)value;
                    mask[row, half - 1 - col] = (ushort)value;
                    mask[size - 1 - row, half + col] = (ushort)value;
                    mask[size - 1 - row, half - 1 - col] = (ushort)value;
                    x++;
                }
                y--;
            }
        }

        /// <summary>
        /// Builds a new canvas, then visits every cell of a spacing-sized grid once in shuffled
        /// order. It places one jittered dab per cell and blends each masked pixel toward the
        /// colour of the source pixel at the dab centre.
        /// </summary>
        private Annotations.Model.AlignedDib Render()
        {
            int x, y, channel, maskRow, maskCol, stroke;
            int width = source.Width;
            int height = source.Height;
            int stride = source.GetRowStride();
            int channels = source.ChannelCount;
            int bits = source.BitsPerChannel;
            bool signed = source.Signed;
            // A non-positive radius leaves brushSize at zero or below, and the source object
            // itself is returned unchanged.
            if (brushSize <= 0)
            {
                return source;
            }
            Annotations.Model.AlignedDib result = new Annotations.Model.AlignedDib(width, height, source.ColorSpace, source.ChannelDepths, true);
            ImGearDIB.N(result, source);
            sbyte[] srcS8 = null;
            byte[] srcU8 = null;
            sbyte[] dstS8 = null;
            byte[] dstU8 = null;
            short[] srcS16 = null;
            ushort[] srcU16 = null;
            short[] dstS16 = null;
            ushort[] dstU16 = null;
            int[] srcS32 = null;
            uint[] srcU32 = null;
            int[] dstS32 = null;
            uint[] dstU32 = null;
            switch (bits)
            {
                case 8:
                    if (signed)
                    {
                        srcS8 = (sbyte[])source.ImageData;
                        dstS8 = (sbyte[])result.ImageData;
                    }
                    else
                    {
                        srcU8 = (byte[])source.ImageData;
                        dstU8 = (byte[])result.ImageData;
                    }
                    break;

                case 16:
                    if (signed)
                    {
                        srcS16 = (short[])source.ImageData;
                        dstS16 = (short[])result.ImageData;
                    }
                    else
                    {
                        srcU16 = (ushort[])source.ImageData;
                        dstU16 = (ushort[])result.ImageData;
                    }
                    break;

                case 32:
                    if (signed)
                    {
                        srcS32 = (int[])source.ImageData;
                        dstS32 = (int[])result.ImageData;
                    }
                    else
                    {
                        srcU32 = (uint[])source.ImageData;
                        dstU32 = (uint[])result.ImageData;
                    }
                    break;
            }
            // With a fill, one fill-coloured row is built once and copied into every row of the
            // canvas; the row length excludes any stride padding, which stays as the new image has
            // it.
            if (fillPixel != null)
            {
                int index = 0;
                Array fillRow = Array.CreateInstance(result.ImageData.GetType().GetElementType(), width * channels);
                for (x = 0; x < width; x++)
                {
                    switch (bits)
                    {
                        case 8:
                            if (signed)
                            {
                                sbyte[] row8s = (sbyte[])fillRow;
                                for (channel = 0; channel < channels; channel++)
                                {
                                    row8s[index] = (sbyte)fillPixel[channel];
                                    index++;
                                }
                            }
                            else
                            {
                                byte[] row8 = (byte[])fillRow;
                                for (channel = 0; channel < channels; channel++)
                                {
                                    row8[index] = (byte)fillPixel[channel];
                                    index++;
                                }
                            }
                            break;

                        case 16:
                            if (signed)
                            {
                                short[] row16s = (short[])fillRow;
                                for (channel = 0; channel < channels; channel++)
                                {
                                    row16s[index] = (short)fillPixel[channel];
                                    index++;
                                }
                            }
                            else
                            {
                                ushort[] row16 = (ushort[])fillRow;
                                for (channel = 0; channel < channels; channel++)
                                {
                                    row16[index] = (ushort)fillPixel[channel];
                                    index++;
                                }
                            }
                            break;

                        case 32:
                            if (signed)
                            {
                                int[] row32s = (int[])fillRow;
                                for (channel = 0; channel < channels; channel++)
                                {
                                    row32s[index] = fillPixel[channel];
                                    index++;
                                }
                            }
                            else
                            {
                                uint[] row32 = (uint[])fillRow;
                                for (channel = 0; channel < channels; channel++)
                                {
                                    row32[index] = (uint)fillPixel[channel];
                                    index++;
                                }
                            }
                            break;
                    }
                }
                for (y = 0; y < height; y++)
                {
                    Array.Copy(fillRow, 0, result.ImageData, y * stride, width * channels);
                }
            }
            else
            {
                // Without a fill the canvas starts as a full copy of the source, including row
                // padding.
                Array.Copy(source.ImageData, 0, result.ImageData, 0, height * stride);
            }
            // Spacing grows sublinearly with the effective brush width. For brushSize 20 and
            // softness 0: 10^0.9 is about 7.94, giving 15 with a fill or 10 without. A minimum of
            // 2 keeps the grid finite.
            int spacing = ((fillPixel != null) ? ((int)(System.Math.Pow((brushSize - softness) / 2, 0.9) * 2.0)) : ((int)(System.Math.Pow((brushSize - softness) / 2, 0.9) * 1.3)));
            if (spacing < 2)
            {
                spacing = 2;
            }
            // Adding 1.9999999 before truncating adds roughly one extra cell beyond the covered
            // width: width 100 with spacing 10 gives 11 columns, so edges still receive dabs after
            // jitter.
            int columns = (int)((double)width / (double)spacing + 1.9999999);
            int rows = (int)((double)height / (double)spacing + 1.9999999);
            int count = columns * rows;
            // Fixed seeds make the dab order and jitter repeat exactly on every call for the same
            // image size and settings.
            ShuffledSequence order = new ShuffledSequence(count, 1u);
            OffsetGenerator jitter = new OffsetGenerator(spacing, 3u);
            for (stroke = 0; stroke < count; stroke++)
            {
                uint cell = order.Next();
                // Each cell index becomes a grid point plus a jitter offset from -spacing/2 up to
                // just under spacing/2; the result is then clamped into the image so the colour
                // sample is always valid.
                x = (int)cell % columns * spacing + (int)jitter.Next();
                y = (int)cell / columns * spacing + (int)jitter.Next();
                if (x < 0)
                {
                    x = 0;
                }
                else if (x >= width)
                {
                    x = width - 1;
                }
                if (y < 0)
                {
                    y = 0;
                }
                else if (y >= height)
                {
                    y = height - 1;
                }
                // Offset of the dab's colour source, taken before x and y move to the dab's
                // top-left corner.
                int sourceOffset = y * stride + x * channels;
                // Moves to the dab's top-left corner so the mask centres on the sampled pixel.
                x -= (brushSize + 1) / 2;
                y -= (brushSize + 1) / 2;
                maskRow = 0;
                maskCol = 0;
                int right = brushSize;
                int bottom = brushSize;
                // Clips the dab at the left and top by skipping mask columns and rows, and at the
                // right and bottom by shortening the loop limits.
                if (x < 0)
                {
                    maskCol = -x;
                    x = 0;
                }
                if (x + brushSize > width)
                {
                    right = width - x;
                }
                if (y < 0)
                {
                    maskRow = -y;
                    y = 0;
                }
                if (y + brushSize > height)
                {
                    bottom = height - y;
                }
                while (maskRow < bottom)
                {
                    int target = y * stride + x * channels;
                    int depthCol = x;
                    for (int col = maskCol; col < right; col++, target += channels, depthCol++)
                    {
                        // Zero weights fall outside the disc and leave the canvas untouched.
                        int weight = brushMask[maskRow, col];
                        if (weight == 0)
                        {
                            continue;
                        }
                        // Every non-default brush type blends each covered pixel. The default type
                        // blends only when softness is non-zero and the weight lies within 32 of
                        // the stored depth.
                        if (brushType != default(ImGearBrushType) || (softness != 0 && weight >= depthMap[y, depthCol] - 32 && weight <= depthMap[y, depthCol] + 32))
                        {
                            if (brushType == default(ImGearBrushType))
                            {
                                // Maps the weight-to-depth difference onto a blend weight: equal
                                // values give 2048, a weight 32 above the depth gives 4096 (full
                                // source), and 32 below gives 0.
                                weight = 2048 - (depthMap[y, depthCol] - weight) * 64;
                            }
                            switch (bits)
                            {
                                case 8:
                                    if (signed)
                                    {
                                        for (channel = 0; channel < channels; channel++)
                                        {
                                            // Fixed-point blend: dst 100, src 200 and weight 2048
                                            // give (100*2048 + 200*2048) >> 12 = 150.
                                            dstS8[target + channel] = (sbyte)((dstS8[target + channel] * (4096 - weight) + srcS8[sourceOffset + channel] * weight) >> 12);
                                        }
                                    }
                                    else
                                    {
                                        for (channel = 0; channel < channels; channel++)
                                        {
                                            dstU8[target + channel] = (byte)((dstU8[target + channel] * (4096 - weight) + srcU8[sourceOffset + channel] * weight) >> 12);
                                        }
                                    }
                                    break;

                                case 16:
                                    if (signed)
                                    {
                                        for (channel = 0; channel < channels; channel++)
                                        {
                                            dstS16[target + channel] = (short)((dstS16[target + channel] * (4096 - weight) + srcS16[sourceOffset + channel] * weight) >> 12);
                                        }
                                    }
                                    else
                                    {
                                        for (channel = 0; channel < channels; channel++)
                                        {
                                            dstU16[target + channel] = (ushort)((dstU16[target + channel] * (4096 - weight) + srcU16[sourceOffset + channel] * weight) >> 12);
                                        }
                                    }
                                    break;

                                case 32:
                                    if (signed)
                                    {
                                        for (channel = 0; channel < channels; channel++)
                                        {
                                            // The products are formed in long because a 32-bit
                                            // sample times a weight up to 4096 can exceed the int
                                            // range.
                                            dstS32[target + channel] = (int)(((long)dstS32[target + channel] * (long)(4096 - weight) + (long)srcS32[sourceOffset + channel] * weight) >> 12);
                                        }
                                    }
                                    else
                                    {
                                        for (channel = 0; channel < channels; channel++)
                                        {
                                            dstU32[target + channel] = (uint)(((long)dstU32[target + channel] * (4096 - weight) + (long)srcU32[sourceOffset + channel] * weight) >> 12);
                                        }
                                    }
                                    break;
                            }
                            continue;
                        }
                        // Default brush type only: a weight clearly above the stored depth copies
                        // the source colour outright and records the new depth, so later, weaker
                        // dabs do not overwrite it.
                        if (brushType == default(ImGearBrushType) && weight > depthMap[y, depthCol])
                        {
                            Array.Copy(source.ImageData, sourceOffset, result.ImageData, target, channels);
                            depthMap[y, depthCol] = (ushort)weight;
                        }
                    }
                    maskRow++;
                    y++;
                }
            }
            return result;
        }

        public static ImGearDIB Apply(ImGearDIB dib, int radius, ImGearBrushType type, int softness, ImGearPixel fill)
        {
            BrushPainter painter = new BrushPainter(dib, radius, type, softness, fill);
            return painter.Render();
        }
    }

    /// <summary>
    /// Second-order recursive smoothing filter that keeps a separate two-sample history for each
    /// index, so one instance can smooth many columns independently.
    /// </summary>
    internal class SmoothingFilter
    {
        private double feedback1;

        private double feedback2;

        private double gain;

        private double strength;

        private double[] history1;

        private double[] history2;

        /// <summary>
        /// Coefficients are chosen so that gain + feedback1 + feedback2 = 1, meaning a constant
        /// input settles to itself. For strength 1: gain is about 0.369, feedback1 about 0.739 and
        /// feedback2 about -0.108.
        /// </summary>
        public SmoothingFilter(double strength, int length)
        {
            this.strength = strength;
            feedback1 = this.strength * this.strength;
            feedback2 = System.Math.Sqrt(2.0) * this.strength / 2.0;
            gain = 1.0 / (1.0 + feedback1 + feedback2);
            feedback2 -= feedback1;
            feedback1 *= 2.0;
            feedback1 *= gain;
            feedback2 *= gain;
            history1 = new double[length];
            history2 = new double[length];
        }

        /// <summary>
        /// Mixes the new value with the previous two outputs stored for this index, then shifts
        /// that history. The index must be below the length given to the constructor.
        /// </summary>
        public double Filter(double value, int index)
        {
            value = value * gain + feedback1 * history1[index] + feedback2 * history2[index];
            history2[index] = history1[index];
            history1[index] = value;
            return value;
        }
    }

    /// <summary>
    /// Base for effects that fill each output pixel from source coordinates that GetSourceRow
    /// computes one row at a time.
    /// </summary>
    internal class DisplacementEffect : RectangleFilterBase
    {
        public ImGearDIB Source;

        public bool UseFill;

        public ImGearPixel FillPixel;

        protected bool Initialized;

        protected SmoothingFilter rowFilterX;

        protected SmoothingFilter columnFilterX;

        protected SmoothingFilter rowFilterY;

        protected SmoothingFilter columnFilterY;

        protected bool Smooth;

        public DisplacementEffect(ImGearDIB dib, ImGearPixel fill, double smoothing, bool useFill, IImGearRectangle region) : base(dib, region)
        {
            Source = dib;
            FillPixel = fill;
            UseFill = useFill;
            // Smoothing filters are created only when the magnitude of smoothing exceeds 0.001.
            // The row filters keep a single history slot, and the column filters keep one slot per
            // image column.
            if (smoothing * smoothing > 1E-06)
            {
                rowFilterX = new SmoothingFilter(smoothing, 1);
                columnFilterX = new SmoothingFilter(smoothing, dib.Width);
                rowFilterY = new SmoothingFilter(smoothing, 1);
                columnFilterY = new SmoothingFilter(smoothing, dib.Width);
                Smooth = true;
            }
            else
            {
                Smooth = false;
            }
        }

        /// <summary>
        /// Fills sourceX and sourceY, both indexed by output column, with source coordinates for
        /// one output row. The base version leaves them untouched.
        /// </summary>
        public virtual void GetSourceRow(int row, int[] sourceX, int[] sourceY)
        {
        }

        /// <summary>
        /// Copies pixels from mapped source coordinates into a new image for rows from B to F and
        /// columns from A to E. Coordinates are reflected at zero and wrapped at the far edge.
        /// </summary>
        public virtual ImGearDIB ProcessPixels()
        {
            int col, row;
            Annotations.Model.AlignedDib sourceDib = (Annotations.Model.AlignedDib)Source;
            Annotations.Model.AlignedDib result;
            int height;
            int width = Source.Width;
            height = Source.Height;
            result = (Annotations.Model.AlignedDib)ImGearDIB.M(width, height, sourceDib.ColorSpace, sourceDib.ChannelDepths, true);
            ImGearDIB.N(result, sourceDib);
            int offset, rowOffset;
            int channels = sourceDib.ChannelCount;
            int stride = sourceDib.GetRowStride();
            byte[] src8;
            short[] src16;
            int[] src32;
            byte[] dst8;
            short[] dst16;
            int[] dst32;
            int bits = sourceDib.BitsPerChannel;
            GetBuffers(bits, sourceDib.ImageData, result.ImageData, out src8, out src16, out src32, out dst8, out dst16, out dst32);
            int[] sourceX = new int[Source.Width];
            int[] sourceY = new int[Source.Width];
            for (row = B; row <= F; row++)
            {
                rowOffset = result.GetRowOffset(row) + A * channels;
                GetSourceRow(row, sourceX, sourceY);
                for (col = A; col <= E; col++, rowOffset += channels)
                {
                    int target = rowOffset;
                    int sx = sourceX[col];
                    int sy = sourceY[col];
                    // A negative coordinate is mirrored, then any value at or beyond the size
                    // wraps: with width 100, -3 becomes 3 and 102 becomes 2.
                    if (sx < 0)
                    {
                        sx = -sx;
                    }
                    if (sx >= width)
                    {
                        sx %= width;
                    }
                    if (sy < 0)
                    {
                        sy = -sy;
                    }
                    if (sy >= height)
                    {
                        sy %= height;
                    }
                    offset = stride * sy + channels * sx;
                    int end = offset + channels;
                    // Any depth other than 8 or 16 falls through to the 32-bit copy.
                    if (bits == 8)
                    {
                        while (offset < end)
                        {
                            dst8[target++] = src8[offset++];
                        }
                    }
                    else if (bits == 16)
                    {
                        while (offset < end)
                        {
                            dst16[target++] = src16[offset++];
                        }
                    }
                    else
                    {
                        while (offset < end)
                        {
                            dst32[target++] = src32[offset++];
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Bilevel version of ProcessPixels for the whole image. It unpacks run-length rows into a
        /// 1-bit buffer, samples a bit per output pixel, and rebuilds each output row as a list of
        /// transition columns.
        /// </summary>
        public virtual ImGearDIB ProcessBilevel()
        {
            int col, row;
            Annotations.Model.DibBitmap sourceDib = (Annotations.Model.DibBitmap)Source;
            Annotations.Model.DibBitmap result;
            int height;
            int width = Source.Width;
            height = Source.Height;
            result = (Annotations.Model.DibBitmap)ImGearDIB.M(width, height, sourceDib.ColorSpace, sourceDib.ChannelDepths, true);
            // Rows are padded to a multiple of 32 bits: a width of 33 rounds to 64 bits, giving 8
            // bytes per row.
            int stride = ((width + 31) & -32) >> 3;
            byte[] packed = new byte[height * stride];
            int offset = 0;
            int[] blankRow = Imaging.RunLengthHelpers.CreateBlankRuns(width);
            for (row = 0; row < height; row++)
            {
                int[] runs = sourceDib.Rows[row];
                // Rows that IsEmpty reports as empty are replaced by a blank row before packing.
                if (Imaging.RunLengthHelpers.IsEmpty(runs))
                {
                    runs = blankRow;
                }
                Imaging.RunLengthHelpers.RunsToPackedBits(runs, packed, offset, -1);
                offset += stride;
            }
            int[] sourceX = new int[width];
            int[] sourceY = new int[width];
            // Slot 0 holds the entry count, followed by at most width transitions and two closing
            // width entries, so width + 5 leaves room.
            int[] transitions = new int[width + 5];
            for (row = 0; row < height; row++)
            {
                // Entries start at index 1 because slot 0 is filled with the count once the row is
                // done.
                int count = 1;
                GetSourceRow(row, sourceX, sourceY);
                bool isSet = false;
                for (col = 0; col < width; col++)
                {
                    int sx = sourceX[col];
                    int sy = sourceY[col];
                    if (sx < 0)
                    {
                        sx = -sx;
                    }
                    if (sx >= width)
                    {
                        sx %= width;
                    }
                    if (sy < 0)
                    {
                        sy = -sy;
                    }
                    if (sy >= height)
                    {
                        sy %= height;
                    }
                    // Tests the source bit, most significant first within each byte. isSet tracks
                    // whether the current run consists of zero bits, and each change records a
                    // transition at this column.
                    if (((packed[stride * sy + (sx >> 3)] & (128 >> (sx & 7))) == 0) != isSet)
                    {
                        transitions[count++] = col;
                        isSet = !isSet;
                    }
                }
                // Two trailing width entries close the row, and count then covers them as well.
                transitions[count++] = width;
                transitions[count++] = width;
                transitions[0] = count;
                result.Rows[row] = Imaging.RunLengthHelpers.TrimRuns(transitions);
            }
            return result;
        }

        /// <summary>
        /// Casts both pixel buffers to the typed array matching the channel depth. For any depth
        /// other than 8, 16 or 32, all six outputs are left null.
        /// </summary>
        protected static void GetBuffers(int bits, Array source, Array target, out byte[] src8, out short[] src16, out int[] src32, out byte[] dst8, out short[] dst16, out int[] dst32)
        {
            src8 = null;
            src16 = null;
            src32 = null;
            dst8 = null;
            dst16 = null;
            dst32 = null;
            switch (bits)
            {
                default:
                    return;

                case 8:
                    src8 = (byte[])source;
                    dst8 = (byte[])target;
                    return;

                case 16:
                    src16 = (short[])source;
                    dst16 = (short[])target;
                    return;

                case 32:
                    src32 = (int[])source;
                    dst32 = (int[])target;
                    return;
            }
        }
    }
}
