/*
 * Maps between image and device coordinates for one page view. K scales by the enlargement ratio,
 * applies the ART page's orientation through N, then calls the view's ConvertCoordinates with
 * IMAGE_TO_DEVICE. L runs the same steps in reverse order with DEVICE_TO_IMAGE and divides by the
 * ratio. K's rectangle and point results are shifted by _LastObjectOrigin, which this class sets
 * only in its constructor. The distance overloads map a segment from the origin and keep its
 * longer side, and M turns font point sizes into device units.
 */
using ImageGear.Display;
using ImageGear.Core;
using System;
using ImageGear.ART;

namespace A
{
	internal class I : G
	{
		/// <summary>
		/// Scale applied to image coordinates before conversion and removed after the reverse
		/// conversion; the constructor keeps it positive.
		/// </summary>
		private double _EnlargementRatio = 1.0;
		private IImGearScrollableView _vw;
		private ImGearPageDisplay _pv;
		private ImGearARTPage _artpage;
		/// <summary>
		/// Set once to a default point here; K subtracts it from device rectangles and points,
		/// while L does not add it back.
		/// </summary>
		private ImGearPoint _LastObjectOrigin;
		private int _markId;
		private int _boxSize;

		public I( IImGearScrollableView in_vw, ImGearPageDisplay in_pv, ImGearARTPage in_APage
            , MBB in_MouseMode, int in_markId, int in_boxsize, double in_enlargementRatio )
			: base( in_MouseMode )
		{
			_vw = in_vw;
			_pv = in_pv;
			_artpage = in_APage;
			_LastObjectOrigin = new ImGearPoint();
			_markId = in_markId;
			_boxSize = in_boxsize;
			// Zero or negative ratios become 1.0, so the divisions in L stay defined and scaling
			// never collapses coordinates to zero.
			if ( in_enlargementRatio <= 0.0 )
				in_enlargementRatio = 1.0;
            _EnlargementRatio = in_enlargementRatio;
		}

        public override IImGearRectangle K(IImGearRectangle in_rcOutput)
		{
			ImGearPoint[] p = new ImGearPoint[2];

            // Each scaled coordinate is clamped to int range before Convert.ToInt32, which throws
            // OverflowException outside that range and rounds halves to even.
            double dbl_left = (double)(in_rcOutput.Left * this._EnlargementRatio);
            if (dbl_left < int.MinValue)
            {
                dbl_left = int.MinValue;
            }
            else if (dbl_left > int.MaxValue)
            {
                dbl_left = int.MaxValue;
            }
            p[0].X = Convert.ToInt32(dbl_left);

            double dbl_top = (double)(in_rcOutput.Top * this._EnlargementRatio);
            if (dbl_top < int.MinValue)
            {
                dbl_top = int.MinValue;
            }
            else if (dbl_top > int.MaxValue)
            {
                dbl_top = int.MaxValue;
            }
            p[0].Y = Convert.ToInt32(dbl_top);

            double dbl_right = (double)(in_rcOutput.Right * this._EnlargementRatio);
            if (dbl_right < int.MinValue)
            {
                dbl_right = int.MinValue;
            }
            else if (dbl_right > int.MaxValue)
            {
                dbl_right = int.MaxValue;
            }
            p[1].X = Convert.ToInt32(dbl_right);

            double dbl_bottom = (double)(in_rcOutput.Bottom * this._EnlargementRatio);
            if (dbl_bottom < int.MinValue)
            {
                dbl_bottom = int.MinValue;
            }
            else if (dbl_bottom > int.MaxValue)
            {
                dbl_bottom = int.MaxValue;
            }
            p[1].Y = Convert.ToInt32(dbl_bottom);
            
			// Orientation is applied before the view's conversion here; L undoes them in the
			// opposite order.
			this.N( _pv.Page, _vw, ImGearCoordConvModes.IMAGE_TO_DEVICE, p );
			_pv.ConvertCoordinates( _vw, _parent.Z(), ImGearCoordConvModes.IMAGE_TO_DEVICE, p );

			// Sorting the corners keeps the rectangle normalised even when an orientation flips or
			// swaps axes.
			int x1 = Math.Min( p[0].X, p[1].X );
			int y1 = Math.Min( p[0].Y, p[1].Y );
			int x2 = Math.Max( p[0].X, p[1].X );
			int y2 = Math.Max( p[0].Y, p[1].Y );
			
            // Width and height are inclusive: corners (10,20) and (30,25) give width 21 and height
            // 6, before the origin offset is subtracted from the left and top.
            return new ImGearRectangle( x1 - _LastObjectOrigin.X, y1 - _LastObjectOrigin.Y, x2 - x1 + 1, y2 - y1 + 1 );
		}

        /// <summary>
        /// Maps both corners through the array overload and rebuilds a normalised, inclusive
        /// rectangle; no origin offset is involved in this direction.
        /// </summary>
        public override IImGearRectangle L(IImGearRectangle in_rcDevice)
		{
			ImGearPoint[] p = new ImGearPoint[2];

			p[0].X = in_rcDevice.Left;
			p[0].Y = in_rcDevice.Top;
			p[1].X = in_rcDevice.Right;
			p[1].Y = in_rcDevice.Bottom;
			this.L( p );
			return new ImGearRectangle( Math.Min( p[0].X, p[1].X ), Math.Min( p[0].Y, p[1].Y ), Math.Abs( p[0].X - p[1].X ) + 1, Math.Abs( p[0].Y - p[1].Y ) + 1 );
		}

        /// <summary>
        /// Modifies the array in place. Only ImGearPoint[] and ImGearDoublePoint[] are scaled, and
        /// scaling is skipped when the ratio is 1.0. Integer points round to nearest, with halves
        /// to even: at ratio 1.5, (3,5) becomes (4,8) because 4.5 rounds to 4 and 7.5 to 8.
        /// </summary>
        public override void K(Array points)
		{
            if (_EnlargementRatio != 1.0)
            {
                if (points is ImGearPoint[])
                {
                    ImGearPoint[] ppi = (points as ImGearPoint[]);
                    for (int i = 0; i < ppi.Length; i++)
                    {
                        double dbl_x = (double)(ppi[i].X * this._EnlargementRatio);
                        if (dbl_x < int.MinValue)
                        {
                            dbl_x = int.MinValue;
                        }
                        else if (dbl_x > int.MaxValue)
                        {
                            dbl_x = int.MaxValue;
                        }
                        ppi[i].X = Convert.ToInt32(dbl_x);

                        double dbl_y = (double)(ppi[i].Y * this._EnlargementRatio);
                        if (dbl_y < int.MinValue)
                        {
                            dbl_y = int.MinValue;
                        }
                        else if (dbl_y > int.MaxValue)
                        {
                            dbl_y = int.MaxValue;
                        }
                        ppi[i].Y = Convert.ToInt32(dbl_y);
                    }
                }
                else if (points is ImGearDoublePoint[])
                {
                    ImGearDoublePoint[] pdi = (points as ImGearDoublePoint[]);
                    for (int i = 0; i < pdi.Length; i++)
                    {
                        pdi[i].X *= this._EnlargementRatio;
                        pdi[i].Y *= this._EnlargementRatio;
                    }
                }
            }

			this.N( _pv.Page, _vw, ImGearCoordConvModes.IMAGE_TO_DEVICE, points );
			// The view's current orientation comes from the parent mouse mode's Z() at each call.
			_pv.ConvertCoordinates( _vw, _parent.Z(), ImGearCoordConvModes.IMAGE_TO_DEVICE, points );
		}

		/// <summary>
		/// Reverses K: view conversion first, then the orientation inverse in N, then division by
		/// the ratio. At ratio 2, a converted point (7,9) becomes (4,4), since 3.5 and 4.5 both
		/// round to 4.
		/// </summary>
		public override void L( Array points )
		{
			_pv.ConvertCoordinates( _vw, _parent.Z(), ImGearCoordConvModes.DEVICE_TO_IMAGE, points );
			this.N( _pv.Page, _vw, ImGearCoordConvModes.DEVICE_TO_IMAGE, points );

            if (_EnlargementRatio != 1.0)
            {
                if (points is ImGearPoint[])
                {
                    ImGearPoint[] ppi = (points as ImGearPoint[]);
                    for (int i = 0; i < ppi.Length; i++)
                    {
                        double dbl_x = (double)(ppi[i].X / this._EnlargementRatio);
                        if (dbl_x < int.MinValue)
                        {
                            dbl_x = int.MinValue;
                        }
                        else if (dbl_x > int.MaxValue)
                        {
                            dbl_x = int.MaxValue;
                        }
                        ppi[i].X = Convert.ToInt32(dbl_x);

                        double dbl_y = (double)(ppi[i].Y / this._EnlargementRatio);
                        if (dbl_y < int.MinValue)
                        {
                            dbl_y = int.MinValue;
                        }
                        else if (dbl_y > int.MaxValue)
                        {
                            dbl_y = int.MaxValue;
                        }
                        ppi[i].Y = Convert.ToInt32(dbl_y);
                    }
                }
                else if (points is ImGearDoublePoint[])
                {
                    ImGearDoublePoint[] pdi = (points as ImGearDoublePoint[]);
                    for (int i = 0; i < pdi.Length; i++)
                    {
                        pdi[i].X /= this._EnlargementRatio;
                        pdi[i].Y /= this._EnlargementRatio;
                    }
                }
            }
		}

        /// <summary>
        /// Single-point version of the rectangle path: scale, clamp, orient, convert, then subtract
        /// the origin offset.
        /// </summary>
        public override IImGearPoint K(IImGearPoint in_ptOutput)
		{
			ImGearPoint[] p = new ImGearPoint[1];

            double dbl_x = (double)(in_ptOutput.X * this._EnlargementRatio);
            if (dbl_x < int.MinValue)
            {
                dbl_x = int.MinValue;
            }
            else if (dbl_x > int.MaxValue)
            {
                dbl_x = int.MaxValue;
            }
            p[0].X = Convert.ToInt32(dbl_x);

            double dbl_y = (double)(in_ptOutput.Y * this._EnlargementRatio);
            if (dbl_y < int.MinValue)
            {
                dbl_y = int.MinValue;
            }
            else if (dbl_y > int.MaxValue)
            {
                dbl_y = int.MaxValue;
            }
            p[0].Y = Convert.ToInt32(dbl_y);

			this.N( _pv.Page, _vw, ImGearCoordConvModes.IMAGE_TO_DEVICE, p );
			_pv.ConvertCoordinates( _vw, _parent.Z(), ImGearCoordConvModes.IMAGE_TO_DEVICE, p );

			int x = p[0].X - _LastObjectOrigin.X;
			int y = p[0].Y - _LastObjectOrigin.Y;

            return new ImGearPoint(x, y);
		}

        /// <summary>
        /// Wraps the point in a one-element array to reuse the array mapping; no origin offset is
        /// applied.
        /// </summary>
        public override IImGearPoint L(IImGearPoint in_ptDevice)
		{
            ImGearPoint[] points = new ImGearPoint[] { new ImGearPoint(in_ptDevice) };
			this.L( points );
			return points[0];
		}

		/// <summary>
		/// Maps a distance by sending (0,0) and (d,d) through the array overload and taking the
		/// larger axis difference, so rotation or flipping cannot make it negative. Magnitudes
		/// under 0.0001 return 0, and anything else returns at least 1. With ratio 2 and identity
		/// view and orientation, 3 maps to 6, and 0.2 maps to 0.4, which is raised to 1.
		/// </summary>
		public override double K( double dbl_units_output )
		{
			dbl_units_output = Math.Abs( dbl_units_output );
			if ( dbl_units_output < 0.0001 )
			{
				return 0.0;
			}

            ImGearDoublePoint[] pointsOutput = new ImGearDoublePoint[] { new ImGearDoublePoint(0.0, 0.0), new ImGearDoublePoint( dbl_units_output, dbl_units_output ) };
			this.K( pointsOutput );
			double xBoth = Math.Abs( pointsOutput[ 1 ].X - pointsOutput[ 0 ].X );
			double yBoth = Math.Abs( pointsOutput[ 1 ].Y - pointsOutput[ 0 ].Y );
			double ret = Math.Max( Math.Max( xBoth, yBoth ), 1.0 );
			return ret;
		}

		/// <summary>
		/// Same construction as the K distance overload, in the device-to-image direction.
		/// </summary>
		public override double L( double dbl_units_device )
		{
			dbl_units_device = Math.Abs( dbl_units_device );
			if ( dbl_units_device < 0.0001 )
			{
				return 0.0;
			}

            ImGearDoublePoint[] pointsOutput = new ImGearDoublePoint[] { new ImGearDoublePoint(0.0, 0.0), new ImGearDoublePoint( dbl_units_device, dbl_units_device ) };
			this.L( pointsOutput );
			double xBoth = Math.Abs( pointsOutput[ 1 ].X - pointsOutput[ 0 ].X );
			double yBoth = Math.Abs( pointsOutput[ 1 ].Y - pointsOutput[ 0 ].Y );
			double ret = Math.Max( Math.Max( xBoth, yBoth ), 1.0 );
			return ret;
		}

        /// <summary>
        /// Wraps the point in a one-element array so the double-point branch of the array mapping
        /// handles it.
        /// </summary>
        public override IImGearDoublePoint K(IImGearDoublePoint in_ptfOutput)
		{
			ImGearDoublePoint[] p = new ImGearDoublePoint[1];
            p[0] = new ImGearDoublePoint(in_ptfOutput);

			this.K( p );
			return p[0];
		}

        public override IImGearDoublePoint L(IImGearDoublePoint in_ptfDevice)
		{
			ImGearDoublePoint[] p = new ImGearDoublePoint[1];
            p[0] = new ImGearDoublePoint(in_ptfDevice);

			this.L( p );
			return p[0];
		}

		/// <summary>
		/// Converts a font size in points to device units. With DisablePPM it returns points × A /
		/// B, so 12 becomes 16 with the defaults. Otherwise it returns page resolution × points /
		/// B, passed through K and divided by screenResolution / A. For a 300-resolution page, 12
		/// points gives 50, which K leaves at 50 with ratio 1 and identity conversion, and a screen
		/// value of 96 divides by 1. A screen value of 0 skips the division.
		/// </summary>
		public override float M( float in_points, float in_screenResolution )
		{
			float part1 = in_points * Convert.ToSingle( _EnlargementRatio );

			if (ImGearART.DisablePPM)
			{
				part1 = in_points * ( G.A / G.B );
			}
			else
			{
				float dotsPerInch = this.R() * in_points / G.B;
				dotsPerInch = (float) this.K((double)dotsPerInch);
				float scroller = (float) in_screenResolution / G.A;
                if (0 != scroller)
                {
                    dotsPerInch /= scroller;
                }

				return dotsPerInch;
			}

			return part1;
		}

		/// <summary>
		/// Returns the value of J() on the page's DIB when it is positive; otherwise, or when there
		/// is no display or page, it returns G.A truncated to int.
		/// </summary>
		internal int R()
		{
			if ( this._pv != null )
				if ( this._pv.Page != null )
				{
					int dpi = this._pv.Page.DIB.J();
					if ( dpi > 0 )
						return dpi;
					return (int) G.A;
				}
			return (int) G.A;
		}

        /// <summary>
        /// Dispatches on element type and direction; any other array type or mode leaves the points
        /// unchanged.
        /// </summary>
        protected override void N(ImGearPage page, IImGearScrollableView pageView, ImGearCoordConvModes modes, Array arr )
		{
			if( arr is ImGearPoint[] )
			{
				ImGearPoint[] points = (ImGearPoint[])arr;
				if ( modes == ImGearCoordConvModes.IMAGE_TO_DEVICE )
					this.S( page, pageView, modes, points );
				else if ( modes == ImGearCoordConvModes.DEVICE_TO_IMAGE )
					this.U( page, pageView, modes, points );
			}
			else if( arr is ImGearDoublePoint[] )
			{
				ImGearDoublePoint[] points = (ImGearDoublePoint[])arr;
				if ( modes == ImGearCoordConvModes.IMAGE_TO_DEVICE )
					this.T( page, pageView, modes, points );
				else if ( modes == ImGearCoordConvModes.DEVICE_TO_IMAGE )
					this.V( page, pageView, modes, points );
			}
		}

        /// <summary>
        /// Reorients integer points within the ART page bounds for IMAGE_TO_DEVICE. TOP_LEFT
        /// returns on the first element, so no point changes, and a mode outside these cases leaves
        /// each point as it is. Example with width 100 and height 50: TOP_RIGHT sends (30,10) to
        /// (70,10), and RIGHT_BOTTOM sends it to (90,20).
        /// </summary>
        internal void S(ImGearPage in_page, IImGearScrollableView in_pageView, ImGearCoordConvModes in_modes, ImGearPoint[] in_points)
		{
			if ( _artpage == null ) return;
			ImGearOrientationModes m = this.O;

			// Bounds are read once per call, so every point in the array is reflected against the
			// same width and height.
			ImGearRectangle rextents = _artpage.GetPageBounds(in_page, in_pageView);
			int width = rextents.Width;
			int height = rextents.Height;

			for( int i = 0; i < in_points.Length; i ++ )
			{
				int x = in_points[ i ].X;
				int y = in_points[ i ].Y;

				switch ( m )
				{
					case ImGearOrientationModes.TOP_LEFT:
						return;
					case ImGearOrientationModes.TOP_RIGHT:
						x = width - x;
						break;
					case ImGearOrientationModes.BOTTOM_RIGHT:
					{
						x = width - x;
						y = height - y;
						break;
					}
					case ImGearOrientationModes.BOTTOM_LEFT:
						y = height - y;
						break;
					case ImGearOrientationModes.RIGHT_BOTTOM:
					{
						int tempx = width - y;
						int tempy = -x + height;
						x = tempx;
						y = tempy;
						break;
					}
					case ImGearOrientationModes.RIGHT_TOP:
						{
						int tempx = -y + width;
						int tempy = x;
						x = tempx;
						y = tempy;
						break;
						}
					case ImGearOrientationModes.LEFT_TOP:
					{
						int tempx = y;
						int tempy = x;
						x = tempx;
						y = tempy;
						break;
					}
					case ImGearOrientationModes.LEFT_BOTTOM:
					{
						int tempx = y;
						int tempy = -x + height;
						x = tempx;
						y = tempy;
						break;
					}
				}
				in_points[ i ].X = x;
				in_points[ i ].Y = y;
			}
		}

        /// <summary>
        /// Double-precision copy of S with the same formulas, so fractional coordinates are
        /// reoriented without rounding.
        /// </summary>
        internal void T(ImGearPage page, IImGearScrollableView pageView, ImGearCoordConvModes modes, ImGearDoublePoint[] points)
		{
			if ( _artpage == null ) return;
			ImGearOrientationModes m = this.O;

			ImGearRectangle rextents = _artpage.GetPageBounds(page, pageView);
			double width = rextents.Width;
			double height = rextents.Height;

			for( int i = 0; i < points.Length; i ++ )
			{
				double x = points[ i ].X;
				double y = points[ i ].Y;
				switch ( m )
				{
					case ImGearOrientationModes.TOP_LEFT:
						return;
					case ImGearOrientationModes.TOP_RIGHT:
						x = width - x;
						break;
					case ImGearOrientationModes.BOTTOM_RIGHT:
					{
						x = width - x;
						y = height - y;
						break;
					}
					case ImGearOrientationModes.BOTTOM_LEFT:
						y = height - y;
						break;
					case ImGearOrientationModes.RIGHT_BOTTOM:
					{
						double temp_x = width - y;
						double temp_y = -x + height;
						x = temp_x;
						y = temp_y;
						break;
					}
					case ImGearOrientationModes.RIGHT_TOP:
					{
						double temp_x = -y + width;
						double temp_y = x;
						x = temp_x;
						y = temp_y;
						break;
					}
					case ImGearOrientationModes.LEFT_TOP:
					{
						double temp_x = y;
						double temp_y = x;
						x = temp_x;
						y = temp_y;
						break;
					}
					case ImGearOrientationModes.LEFT_BOTTOM:
					{
						double temp_x = y;
						double temp_y = -x + height;
						x = temp_x;
						y = temp_y;
						break;
					}
				}
				points[ i ].X = x;
				points[ i ].Y = y;
			}
		}

        /// <summary>
        /// Inverse of S for DEVICE_TO_IMAGE. The rotated cases use height for the new x and width
        /// for the new y, which undoes S's swap. With width 100 and RIGHT_TOP, S sends (30,10) to
        /// (90,30), and this method sends (90,30) back to (30,10).
        /// </summary>
        private void U(ImGearPage page, IImGearScrollableView pageView, ImGearCoordConvModes modes, ImGearPoint[] points)
		{
			if ( _artpage == null ) return;
			ImGearOrientationModes m = this.O;

			ImGearRectangle rextents = _artpage.GetPageBounds(page, pageView);
			int width = rextents.Width;
			int height = rextents.Height;

			for( int i = 0; i < points.Length; i ++ )
			{
				int x = points[ i ].X;
				int y = points[ i ].Y;
				switch ( m )
				{
					case ImGearOrientationModes.TOP_LEFT:
						return;
					case ImGearOrientationModes.TOP_RIGHT:
						x = width - x;
						break;
					case ImGearOrientationModes.BOTTOM_RIGHT:
					{
						x = -x + width;
						y = -y + height;
						break;
					}
					case ImGearOrientationModes.BOTTOM_LEFT:
						y = height - y;
						break;
					case ImGearOrientationModes.RIGHT_BOTTOM:
					{
						int tempx = height - y;
						int tempy = -x + width;
						x = tempx;
						y = tempy;
						break;
					}
					case ImGearOrientationModes.RIGHT_TOP:
					{
						int tempx = y;
						int tempy = -x + width;
						x = tempx;
						y = tempy;
						break;
					}
					case ImGearOrientationModes.LEFT_TOP:
					{
						int tempx = y;
						int tempy = x;
						x = tempx;
						y = tempy;
						break;
					}
					case ImGearOrientationModes.LEFT_BOTTOM:
					{
						int tempx = -y + height;
						int tempy = x;
						x = tempx;
						y = tempy;
						break;
					}
				}
				points[ i ].X = x;
				points[ i ].Y = y;
			}
		}

        /// <summary>
        /// Double-precision copy of U, undoing T case by case.
        /// </summary>
        private void V(ImGearPage page, IImGearScrollableView pageView, ImGearCoordConvModes modes, ImGearDoublePoint[] points)
		{
			if ( _artpage == null ) return;
			ImGearOrientationModes m = this.O;

			ImGearRectangle rextents = _artpage.GetPageBounds(page, pageView);
			double width = rextents.Width;
			double height = rextents.Height;

			for( int i = 0; i < points.Length; i ++ )
			{
				double x = points[ i ].X;
				double y = points[ i ].Y;
				switch ( m )
				{
					case ImGearOrientationModes.TOP_LEFT:
						return;
					case ImGearOrientationModes.TOP_RIGHT:
						x = width - x;
						break;
					case ImGearOrientationModes.BOTTOM_RIGHT:
					{
						x = -x + width;
						y = -y + height;
						break;
					}
					case ImGearOrientationModes.BOTTOM_LEFT:
						y = height - y;
						break;
					case ImGearOrientationModes.RIGHT_BOTTOM:
					{
						double part1 = height - y;
						double part2 = -x + width;
						x = part1;
						y = part2;
						break;
					}
					case ImGearOrientationModes.RIGHT_TOP:
					{
						double part1 = y;
						double part2 = -x + width;
						x = part1;
						y = part2;
						break;
					}
					case ImGearOrientationModes.LEFT_TOP:
					{
						double part1 = y;
						double part2 = x;
						x = part1;
						y = part2;
						break;
					}
					case ImGearOrientationModes.LEFT_BOTTOM:
					{
						double part1 = -y + height;
						double part2 = x;
						x = part1;
						y = part2;
						break;
					}
				}
				points[ i ].X = x;
				points[ i ].Y = y;
			}
		}

		/// <summary>
		/// Orientation used by S, T, U and V: the ART page's orientation combined onto TOP_LEFT, or
		/// TOP_LEFT when there is no ART page.
		/// </summary>
		public override ImGearOrientationModes O
		{
			get
			{
				ImGearOrientation res = new ImGearOrientation( ImGearOrientationModes.TOP_LEFT );
				if ( this._artpage != null )
					res = ImGearOrientation.Combine( res, this._artpage.Orientation );
				return res.Value;
			}
		}

		/// <summary>
		/// Like O, but it also combines in the display's orientation when a display is present.
		/// </summary>
		public override ImGearOrientationModes P
		{
			get
			{
                ImGearOrientation res = new ImGearOrientation(ImGearOrientationModes.TOP_LEFT);
				if ( this._artpage != null )
					res = ImGearOrientation.Combine( res, this._artpage.Orientation );
				if ( this._pv != null )
					res = ImGearOrientation.Combine( res, this._pv.Orientation );
				return res.Value;
			}
		}

		/// <summary>
		/// The page's own orientation, falling back to TOP_LEFT when the display or its page is
		/// missing.
		/// </summary>
		public override ImGearOrientationModes Q
		{
			get
			{
				if ( this._pv != null )
					if ( this._pv.Page != null )
						return this._pv.Page.Orientation.Value;
                return ImGearOrientationModes.TOP_LEFT;
			}
		}
	}
}
