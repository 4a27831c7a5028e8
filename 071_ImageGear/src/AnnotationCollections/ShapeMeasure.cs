/*
 * Measures one annotation mark in a chosen unit at a given image resolution, and raises
 * PropertyChanged as the mark changes. The constructor stores the mark and subscribes to its
 * events. It then sets the Unspecified unit, which gives a 1:1 pixel scale. SetUnit and
 * SetResolution both rebuild the per-axis scale fractions in ParamsChangedHandler, which ConvertX,
 * ConvertY and UnitConvert apply to every computed value. The event handlers compare the mark's
 * current bounds size with the last recorded one to decide which measure names to announce.
 */
using System;

using System.Collections.ObjectModel;

using ImageGear.Core;

using Palettes;

using HistoryActions;

using AnnotationModels;

using Annotations;

using AnnotationMarks;

using Resources;

namespace AnnotationCollections

{

	internal class ShapeMeasure

		: System.ComponentModel.INotifyPropertyChanged

	{

		#region Event handling

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



		private void OnPropertyChanged(String propertyName)	

		{

			if (PropertyChanged != null)

				PropertyChanged( this, new System.ComponentModel.PropertyChangedEventArgs( propertyName ) );									

		}



		#endregion



		public void SetUnit(MeasureUnit Params)

		{

			m_Params = Params;

			ParamsChangedHandler();



			// An empty property name tells INotifyPropertyChanged listeners that every property
			// may have changed.
			OnPropertyChanged(string.Empty);

		}



		public MeasureUnit GetUnit()

		{

			return m_Params;

		}



		/// <summary>
		/// Copies the resolution and normalises it to meters before recomputing the scale. When
		/// both numerators are 0 it falls back to 300/1 per inch.
		/// </summary>
		public void SetResolution(IImGearResolution im)

		{		

			m_Res.Units = im.Units;

			m_Res.XNumerator = im.XNumerator;

			m_Res.XDenominator = im.XDenominator;

			m_Res.YNumerator = im.YNumerator;

			m_Res.YDenominator = im.YDenominator;



			// If resolution is undefined, suggest a default value.

			if ((m_Res.XNumerator == 0) && (m_Res.YNumerator == 0))

			{

				m_Res.XNumerator = 300;

				m_Res.YNumerator = 300;

				m_Res.XDenominator = m_Res.YDenominator = 1;



				m_Res.Units = ImGearResolutionUnits.INCHES;

			}



			// Keeps the aspect ratio but anchors Y at 300000000/1000000 = 300 per inch and scales
			// X by X/Y. Example: X 2/1 and Y 1/1 give XNumerator 600000000, so X = 600 and Y =
			// 300.
			if (m_Res.Units == ImGearResolutionUnits.ASPECT_RATIO)

			{				

				m_Res.XNumerator = (int) (300000000.0 * 

											( (double)m_Res.XNumerator / (double)m_Res.XDenominator) / 

											 ((double)m_Res.YNumerator / (double)m_Res.YDenominator)	);					



				m_Res.XDenominator = 1000000;

				m_Res.YNumerator  =  300000000;

				m_Res.YDenominator = 1000000;



				m_Res.Units = ImGearResolutionUnits.INCHES;

			}



			m_Res.ConvertUnits(ImGearResolutionUnits.METERS);

			ParamsChangedHandler();



			OnPropertyChanged(string.Empty);

		}



		public IImGearResolution GetResolution()

		{

			return m_Res;	

		}



		/// <summary>
		/// Bounding-box area, scaled on both axes because it is two-dimensional.
		/// </summary>
		public virtual double GetArea()

		{

			return UnitConvert( (double)(GetItem().GetBounds().Width * GetItem().GetBounds().Height) );			

		}



		/// <summary>
		/// Bounding-box perimeter: 2 × (scaled width + scaled height), each side scaled on its own
		/// axis.
		/// </summary>
		public virtual double GetPerimeter()

		{

			double size=0;

			

			size += ConvertX(GetItem().GetBounds().Width);

			size += ConvertY(GetItem().GetBounds().Height);



			return 2.0 * size;

		}



		/// <summary>
		/// Returns an area for each kind. Ellipses use the two values read from the mark as width
		/// and height. Polygons use the vertex formula in Area. Freehand and Polyline count only
		/// when IsClosed or TryUndo returns true, and give 0 otherwise. Box-shaped kinds use the
		/// bounding box, and any other kind gives 0.
		/// </summary>
		public virtual double GetOpenLength()

		{

			switch (GetItem().GetKind())

			{

				case ConversionCode.HollowEllipse:

					return GetEllipseArea( (double)(GetItem() as BoundedRectangleData).GetValueText(), (double)(GetItem() as BoundedRectangleData).HasHistory());

				case ConversionCode.FilledEllipse:

					return GetEllipseArea( (double)(GetItem() as DelegatingAnnotation).GetValueText(), (double)(GetItem() as DelegatingAnnotation).HasHistory());

				case ConversionCode.TranslucentEllipse:

					return GetEllipseArea( (double)(GetItem() as RectangleShapeAnnotation).GetValueText(), (double)(GetItem() as RectangleShapeAnnotation).HasHistory());

				case ConversionCode.FilledPolygon:

					return Area( (GetItem() as PolygonElement).Points() );

				case ConversionCode.HollowPolygon:

					return Area( (GetItem() as FilledPolygonAnnotation).Points() );

				case ConversionCode.TranslucentPolygon:

					return Area( (GetItem() as PolygonShapeAnnotation).Points() );

				case ConversionCode.Freehand:

					if ((GetItem() as PolygonData).IsClosed())

						return Area( (GetItem() as PolygonData).Points() );

					return 0;

				case ConversionCode.Polyline:

					if ((GetItem() as PolygonAnnotation).TryUndo())

						return Area( (GetItem() as PolygonAnnotation).Points() );

					return 0;

				case ConversionCode.Text:

				case ConversionCode.FilledRectangle:

				case ConversionCode.HollowRectangle:

				case ConversionCode.TranslucentRectangle:

				case ConversionCode.TextFromFile:

				case ConversionCode.TextStamp:

				case ConversionCode.Note:

				case ConversionCode.PopupText:

				case ConversionCode.Image:

				case ConversionCode.EmbeddedImage:

				case ConversionCode.Audio:

				case ConversionCode.Button:

				case ConversionCode.HotSpot:

				case ConversionCode.Encryption:

				case ConversionCode.CustomMark:

				case ConversionCode.Point:

				case ConversionCode.Stamp:

				case ConversionCode.Attachment:

				case ConversionCode.Signature:

				case ConversionCode.Redaction:

				case ConversionCode.Watermark:

					return GetArea();

				default: 

					return 0;

			}

		}



		/// <summary>
		/// Returns the closed outline length. An open freehand or polyline gives 0.
		/// </summary>
		public virtual double GetClosedLength()

		{		

			// Ellipses use the approximation in GetEllipsePerimeter. Polygons sum their edges plus
			// the closing edge. Box-shaped kinds fall back to the bounding-box perimeter.
			switch (GetItem().GetKind())

			{

				case ConversionCode.HollowEllipse:

					return GetEllipsePerimeter( (double)(GetItem() as BoundedRectangleData).GetValueText(), (double)(GetItem() as BoundedRectangleData).HasHistory());

				case ConversionCode.FilledEllipse:

					return GetEllipsePerimeter( (double)(GetItem() as DelegatingAnnotation).GetValueText(), (double)(GetItem() as DelegatingAnnotation).HasHistory());

				case ConversionCode.TranslucentEllipse:

					return GetEllipsePerimeter( (double)(GetItem() as RectangleShapeAnnotation).GetValueText(), (double)(GetItem() as RectangleShapeAnnotation).HasHistory());

				case ConversionCode.FilledPolygon:

					return ValueInformation( (GetItem() as PolygonElement).Points(), true );

				case ConversionCode.HollowPolygon:

					return ValueInformation( (GetItem() as FilledPolygonAnnotation).Points(), true );

				case ConversionCode.TranslucentPolygon:

					return ValueInformation( (GetItem() as PolygonShapeAnnotation).Points(), true );

				case ConversionCode.Freehand:

					if ((GetItem() as PolygonData).IsClosed())

						return ValueInformation( (GetItem() as PolygonData).Points(), true );

					return 0;

				case ConversionCode.Polyline:

					if ((GetItem() as PolygonAnnotation).TryUndo())

						return ValueInformation( (GetItem() as PolygonAnnotation).Points(), true );

					return 0;

				case ConversionCode.Text:

				case ConversionCode.FilledRectangle:

				case ConversionCode.HollowRectangle:

				case ConversionCode.TranslucentRectangle:

				case ConversionCode.TextFromFile:

				case ConversionCode.TextStamp:

				case ConversionCode.Note:

				case ConversionCode.PopupText:

				case ConversionCode.Image:

				case ConversionCode.EmbeddedImage:

				case ConversionCode.Audio:

				case ConversionCode.Button:

				case ConversionCode.HotSpot:

				case ConversionCode.Encryption:

				case ConversionCode.CustomMark:

				case ConversionCode.Point:

				case ConversionCode.Stamp:

				case ConversionCode.Attachment:

				case ConversionCode.Signature:

				case ConversionCode.Redaction:

				case ConversionCode.Watermark:

					return GetPerimeter();

				default: 

					return 0;

			}

		}



		/// <summary>
		/// The main length for line-like kinds. Line and Ruler give the distance between end
		/// points. Protractor adds both arms measured from the middle point. Freehand and Polyline
		/// give the path length, adding the closing edge when closed. PolyRuler is always open, and
		/// Curve follows the spline. Other kinds give 0.
		/// </summary>
		public virtual double GetPrimaryMeasure()

		{

			switch (GetItem().GetKind())

			{

				case ConversionCode.Line:

					return ValueInformation( (GetItem() as LineMark).StartPoint(), (GetItem() as LineMark).EndPoint() );

				case ConversionCode.Ruler:

					return ValueInformation( (GetItem() as RulerAnnotation).StartPoint, (GetItem() as RulerAnnotation).EndPoint );

				case ConversionCode.Arrow:

					return ValueInformation( (GetItem() as ObjectProxy).GetZOrder(), (GetItem() as ObjectProxy).GetUserData() );

				case ConversionCode.Protractor:

					double firstArm = ValueInformation( (GetItem() as ProtractorAnnotation).StartPoint, (GetItem() as ProtractorAnnotation).MiddlePoint );

					double secondArm = ValueInformation( (GetItem() as ProtractorAnnotation).EndPoint, (GetItem() as ProtractorAnnotation).MiddlePoint );

					return firstArm + secondArm;

				case ConversionCode.Freehand:

					return ValueInformation( (GetItem() as PolygonData).Points(), (GetItem() as PolygonData).IsClosed() );

				case ConversionCode.PolyRuler:

					return ValueInformation( (GetItem() as PolyRulerAnnotation).Points(), false );

				case ConversionCode.Polyline:

					return ValueInformation( (GetItem() as PolygonAnnotation).Points(), (GetItem() as PolygonAnnotation).TryUndo() );

				case ConversionCode.Curve:

					return CurveLength();

				default: 

					return 0;

			}

		}



		/// <summary>
		/// Approximates the spline length by sampling each segment p1→p2 at 101 values of t from 0
		/// to 1 and summing the steps between samples. Coordinates are scaled per axis before each
		/// step, so unequal X and Y resolution is handled.
		/// </summary>
		private double CurveLength()

		{

			double length = 0;

			ReadOnlyCollection<ImGearPoint> points = (GetItem() as CurveMark).Points();

			double tension = (GetItem() as CurveMark).Tension();



			// Fewer than two points has no length. Two points are measured as a straight line.
			if (points.Count < 2)

				return 0;



			if (points.Count == 2)

				return ValueInformation(points[0], points[1]);



			int count = points.Count;



			for (int i = 0; i < count - 1; i++)

			{

				int i0 = i - 1;

				int i1 = i;

				int i2 = i + 1;

				int i3 = i + 2;



				// Neighbour indexes are clamped at both ends, so the first segment uses p1 as its
				// own p0 and the last uses p2 as its own p3.
				if (i0 < 0)

					i0 = 0;

				if (i2 > count - 1)

					i2 = count - 1;

				if (i3 > count - 1)

					i3 = count - 1;



				ImGearPoint p0 = points[i0];

				ImGearPoint p1 = points[i1];

				ImGearPoint p2 = points[i2];

				ImGearPoint p3 = points[i3];



				// Sample 0 evaluates to p1 itself, so the first step adds nothing and each segment
				// contributes 100 real steps.
				ImGearDoublePoint previous = new ImGearDoublePoint(ConvertX(p1.X), ConvertY(p1.Y));



				for (int step = 0; step <= 100; step++)

				{

					double t = step / 100.0;

					double x = HermiteValue(t, p0.X, p1.X, p2.X, p3.X, tension);

					double y = HermiteValue(t, p0.Y, p1.Y, p2.Y, p3.Y, tension);



					ImGearDoublePoint current = new ImGearDoublePoint(ConvertX(x), ConvertY(y));

					length += new ImGearDoublePoint(previous, current).Magnitude;

					previous = current;

				}

			}



			return length;

		}



		/// <summary>
		/// Cubic Hermite interpolation between p1 and p2, with tangents from the neighbouring
		/// points scaled by tension. A tension of 0.5 gives the Catmull-Rom form. At t = 0 the
		/// result is p1, and at t = 1 it is p2.
		/// </summary>
		private static double HermiteValue(double t, double p0, double p1, double p2, double p3, double tension)

		{

			double m1 = tension * (p2 - p0);

			double m2 = tension * (p3 - p1);

			double t2 = t * t;

			double t3 = t2 * t;



			return (2.0 * t3 - 3.0 * t2 + 1.0) * p1 +

				(-2.0 * t3 + 3.0 * t2) * p2 +

				(t3 - 2.0 * t2 + t) * m1 +

				(t3 - t2) * m2;

		}



		/// <summary>
		/// Uses 4·(a^d + b^d)^(1/d) with d = ln 2 / ln(π/2) ≈ 1.535, on the semi-axes scaled per
		/// axis. It is exact at both extremes: a circle of radius r gives 4r·2^(1/d) = 2πr, and a
		/// flat ellipse with b = 0 gives 4a.
		/// </summary>
		private double GetEllipsePerimeter( double width, double height )

		{

			const double coefDegree = 2.0;

			double degree = Math.Log(coefDegree) / Math.Log(Math.PI / 2.0);



			double dx = ConvertX( width / 2.0 );

			double dy = ConvertY( height / 2.0 );



			double h = Math.Pow(dx, degree) + Math.Pow(dy, degree);

			double aL = 4.0 * Math.Pow( h, 1.0 / degree );



			return aL;

		}



		private double GetEllipseArea( double width, double height )

		{

			// π·w·h/4 equals π·a·b for semi-axes a = w/2 and b = h/2. The result is then scaled on
			// both axes.
			return UnitConvert( Math.PI * width * height / 4.0 );

		}

		

		/// <summary>
		/// Sums the scaled length of each consecutive pair of points. When the flag is true it also
		/// adds the edge from the last point back to the first, so the collection must then hold at
		/// least one point. Squares are taken, so the sign of each offset does not matter.
		/// </summary>
		private double ValueInformation( ReadOnlyCollection<ImGearPoint> points, bool isStraightLineSegment)

		{

			double t = 0;



			for (int i=1; i < points.Count; i++)

			{

				ImGearPoint pt01 = new ImGearPoint(points[i], points[i-1]);

				double dx = ConvertX(pt01.X);

				double dy = ConvertY(pt01.Y);



				t += Math.Sqrt(dx*dx + dy*dy) ;

			}



			if (isStraightLineSegment == true)

			{

				ImGearPoint pt01 = new ImGearPoint(points[points.Count-1], points[0]);

				double dx = ConvertX(pt01.X);

				double dy = ConvertY(pt01.Y);



				t += Math.Sqrt(dx*dx + dy*dy) ;

			}

		

			return t;

		}



		/// <summary>
		/// Euclid's algorithm. Example: (1000, 10000) → (10000, 1000) → (1000, 0), returning 1000.
		/// Two zero inputs give 0.
		/// </summary>
		private static ulong LineGCD( ulong i, ulong j )

		{

			ulong remainder;

			

			while (j != 0)

			{

				remainder = i % j;

				i = j;

				j = remainder;

			}

			

			return i;

		}



		/// <summary>
		/// Straight distance between two points after scaling each axis difference separately.
		/// </summary>
		private double ValueInformation(ImGearPoint point1, ImGearPoint point2)

		{	

			double dx = ConvertX( Math.Abs(point1.X - point2.X) );

			double dy = ConvertY( Math.Abs(point1.Y - point2.Y) );

			return Math.Sqrt(dx*dx + dy*dy);

		}



		/// <summary>
		/// Builds the scale fractions XNum/XDen = unitNum·resXDen / (unitDen·resXNum), and the same
		/// for Y, then reduces each by its GCD. Example: Millimeters 1000/1 with an X resolution of
		/// 10000/1 per meter gives 1000/10000, which reduces to 1/10, so ConvertX(50) = 5.
		/// Unspecified short-circuits to 1/1 on both axes.
		/// </summary>
		private void ParamsChangedHandler()

		{

			if (m_Params == MeasureUnit.Unspecified())

			{

				m_XNum = m_YNum = m_XDen = m_YDen = 1;

				return;

			}



			ulong TXDenI = (ulong)m_Params.GetNumerator() * (ulong)m_Res.XDenominator;

			ulong TXDenM = (ulong)m_Params.GetNumerator() * (ulong)m_Res.YDenominator;			



			ulong TXNumI = (ulong)m_Params.GetDenominator() * (ulong)m_Res.XNumerator;

			ulong TXNumM = (ulong)m_Params.GetDenominator() * (ulong)m_Res.YNumerator;

			

			// Detects ulong overflow by dividing each product back and comparing it with the
			// original factor.
			if ( ((long)(TXDenI / (ulong)m_Params.GetNumerator()) != m_Res.XDenominator) ||

				 ((long)(TXDenM / (ulong)m_Params.GetNumerator()) != m_Res.YDenominator) ||

				 ((long)(TXNumI / (ulong)m_Params.GetDenominator()) != m_Res.XNumerator  ) ||

				 ((long)(TXNumM / (ulong)m_Params.GetDenominator()) != m_Res.YNumerator ) )

			{

				// On overflow, moves the division by the resolution numerator into double
				// arithmetic. The cast to ulong truncates any fraction.
				TXDenI = (ulong)((double)m_Params.GetNumerator() / (double)m_Res.XNumerator * m_Res.XDenominator);

				TXDenM = (ulong)((double)m_Params.GetNumerator() / (double)m_Res.YNumerator * m_Res.YDenominator);

				TXNumI = (ulong)m_Params.GetDenominator();

				TXNumM = (ulong)m_Params.GetDenominator();

			}



			ulong GCD = LineGCD(TXDenI,TXNumI);



			TXDenI /= GCD;

			TXNumI /= GCD;

			

			ulong GCD_2 = LineGCD(TXDenM,TXNumM);



			TXDenM /= GCD_2;

			TXNumM /= GCD_2;



			m_XNum = TXDenI;

			m_YNum = TXDenM;



			m_XDen = TXNumI;

			m_YDen = TXNumM;

		}



		/// <summary>
		/// Example: with 1/10 on both axes, 100 square pixels become 100 / 10 × 1 / 10 × 1 = 1.
		/// </summary>
		private double UnitConvert(double value)

		{

			// value * (XNum/XDen) * (YNum/YDen)



			value /= m_XDen;

			value *= m_XNum;



			value /= m_YDen;

			value *= m_YNum;



			return value;

		}



		private double ConvertX(double value)

		{

			return value / m_XDen * m_XNum;

		}



		private double ConvertY(double value)

		{

			return value / m_YDen * m_YNum;

		}



		/// <summary>
		/// Trapezoid form of the shoelace formula. It wraps from the last point to the first and
		/// takes the absolute value, because the sign depends on winding direction. Example: the
		/// unit square (0,0),(1,0),(1,1),(0,1) sums to -1, giving 1. An empty collection gives 0.
		/// </summary>
		private double Area(ReadOnlyCollection<ImGearPoint> points)

		{

			double result =0.0;



			for (int a = 0; a < points.Count; a++)

			{

				int b = (a+1)%points.Count;

				double xa = points[a].X;

				double xb = points[b].X;

				double value = (points[a].Y - points[b].Y)*(xa+xb)/2.0;

				result +=value;

			}



			return Math.Abs(UnitConvert(result));

		}



		protected Mark GetItem()

		{

			return m_Item;

		}



		private void SetItem(Mark item)

		{

			m_Item = item;

			PanDocChangedHandler();

		}



		protected double GetScaleX()

		{

			return (double)m_XNum / m_XDen;

		}



		protected double GetScaleY()  

		{

			return  (double)m_YNum / m_YDen;

		}



		/// <summary>
		/// The second PanDocChangedHandler call runs after SetUnit has set the scale fractions.
		/// During the first call, made from SetItem, the fractions are still zero, so that call's
		/// protractor baseline is not a real measure. Each call attaches the event handlers again.
		/// </summary>
		public ShapeMeasure(Mark item)

		{

			SetItem(item);

			SetUnit(MeasureUnit.Unspecified());

			PanDocChangedHandler();

		}



		/// <summary>
		/// Records the current bounds and, for a protractor, its current measure as the baselines
		/// for later change checks. It then subscribes to PropertyChanged and to the kind-specific
		/// change events.
		/// </summary>
		private void PanDocChangedHandler()

		{						

			m_LastUpdateImageArea = GetItem().GetBounds();

			m_LastZoneValue       = 0;



			if (GetItem().GetKind() == ConversionCode.Protractor)

				m_LastZoneValue = GetPrimaryMeasure();



			GetItem().PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Subscribed_PropertyChangedHandler);



			switch (GetItem().GetKind())

			{

				case ConversionCode.Curve:

					CurveMark curve = (CurveMark)GetItem();

					curve.AddChanged(new CallbackHandler(ItemChangedHandler));

					curve.AddMoved(new CallbackHandler(ItemChangedHandler));

					curve.AddPointsChanged(new ReferenceChangedHandler(ItemChangedHandler));

					break;

				case ConversionCode.Polyline:

					PolygonAnnotation polyline = (PolygonAnnotation)GetItem();

					polyline.AddChanged(new CallbackHandler(ItemChangedHandler));

					polyline.AddChanging(new CallbackHandler(ItemChangedHandler));

					polyline.AddReshaped(new ReferenceChangedHandler(ItemChangedHandler));

					break;

				case ConversionCode.FilledPolygon:

					PolygonElement filledPolygon = (PolygonElement)GetItem();

					filledPolygon.AddChanged(new CallbackHandler(ItemChangedHandler));

					filledPolygon.AddRefreshed(new CallbackHandler(ItemChangedHandler));

					filledPolygon.AddStyleChanged(new ReferenceChangedHandler(ItemChangedHandler));

					break;

				case ConversionCode.Freehand:

					PolygonData freeHand = (PolygonData)GetItem();

					freeHand.AddChanged(new CallbackHandler(ItemChangedHandler));

					freeHand.AddMoved(new CallbackHandler(ItemChangedHandler));

					freeHand.AddPointsChanged(new ReferenceChangedHandler(ItemChangedHandler));

					break;

				case ConversionCode.PolyRuler:

					PolyRulerAnnotation polyRuler = (PolyRulerAnnotation)GetItem();

					polyRuler.AddChanged(new CallbackHandler(ItemChangedHandler));

					polyRuler.AddMoved(new CallbackHandler(ItemChangedHandler));

					polyRuler.AddTransformed(new ReferenceChangedHandler(ItemChangedHandler));

					break;

				case ConversionCode.HollowPolygon:

					FilledPolygonAnnotation hollowPolygon = (FilledPolygonAnnotation)GetItem();

					hollowPolygon.AddChanged(new CallbackHandler(ItemChangedHandler));

					hollowPolygon.AddMoved(new CallbackHandler(ItemChangedHandler));

					hollowPolygon.AddPointsChanged(new ReferenceChangedHandler(ItemChangedHandler));

					break;

				case ConversionCode.TranslucentPolygon:

					PolygonShapeAnnotation translucentPolygon = (PolygonShapeAnnotation)GetItem();

					translucentPolygon.AddChanged(new CallbackHandler(ItemChangedHandler));

					translucentPolygon.AddMoved(new CallbackHandler(ItemChangedHandler));

					translucentPolygon.AddPointsChanged(new ReferenceChangedHandler(ItemChangedHandler));

					break;

			}

		}



		/// <summary>
		/// True for kinds measured from their bounding box: text, rectangles, ellipses, images and
		/// similar marks. False for line, polygon and curve kinds.
		/// </summary>
		private bool IsPossibleImageAreaChange(ConversionCode kind)

		{

			switch (m_Item.GetKind())

			{

				case ConversionCode.Text:

				case ConversionCode.FilledRectangle:

				case ConversionCode.HollowRectangle:

				case ConversionCode.TranslucentRectangle:

				case ConversionCode.TextFromFile:

				case ConversionCode.TextStamp:

				case ConversionCode.Note:

				case ConversionCode.PopupText:

				case ConversionCode.Image:

				case ConversionCode.FilledEllipse:

				case ConversionCode.TranslucentEllipse:

				case ConversionCode.EmbeddedImage:

				case ConversionCode.Audio:

				case ConversionCode.Button:

				case ConversionCode.HotSpot:

				case ConversionCode.Encryption:

				case ConversionCode.CustomMark:

				case ConversionCode.Point:

				case ConversionCode.Stamp:

				case ConversionCode.Attachment:

				case ConversionCode.HollowEllipse:

				case ConversionCode.Signature:

				case ConversionCode.Redaction:

				case ConversionCode.Watermark:

					return true;

				default:

					return false;

			}		

		}



		/// <summary>
		/// Selection changes are ignored. IsImageAreaChanged raises Area and Perimeter and stores
		/// the new bounds, so a size change consumed by the first check is not seen again by the
		/// second.
		/// </summary>
		private void Subscribed_PropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs args)

		{

			if (args.PropertyName != ResourceStrings.SelectedPropertyName()) 

			{

				Mark mark = (Mark)sender;



				if ( IsPossibleImageAreaChange(mark.GetKind()) && IsImageAreaChanged() )

				{

					OnPropertyChanged(ResourceStrings.OpenLengthPropertyName());

					OnPropertyChanged(ResourceStrings.ClosedLengthPropertyName());						

				}



				// Point edits raise the main measure and the lengths when the bounds size changed.
				// Otherwise only a protractor whose angle arms changed length raises the main
				// measure, and its baseline is refreshed.
				if ( (args.PropertyName == ResourceStrings.PointsPropertyName()) || 

					(args.PropertyName == ResourceStrings.StartPointPropertyName()) ||

					(args.PropertyName == ResourceStrings.EndPointPropertyName()))

				{					

					if ( IsImageAreaChanged() )

					{				

						OnPropertyChanged(ResourceStrings.PrimaryMeasurePropertyName());



						if ( GetItem().GetKind() == ConversionCode.Protractor )

							m_LastZoneValue = GetPrimaryMeasure();



						OnPropertyChanged(ResourceStrings.OpenLengthPropertyName());

						OnPropertyChanged(ResourceStrings.ClosedLengthPropertyName());

						return;

					}



					if ( GetItem().GetKind() == ConversionCode.Protractor && GetPrimaryMeasure() != m_LastZoneValue )

					{

						OnPropertyChanged(ResourceStrings.PrimaryMeasurePropertyName());



						m_LastZoneValue = GetPrimaryMeasure();

					}

				}

			}

		}



		/// <summary>
		/// The two overloads let ItemChangedHandler bind to both delegate types used in
		/// PanDocChangedHandler.
		/// </summary>
		private void ItemChangedHandler(object sender, PayloadEventArgs args)

		{

			CheckImageAreaChange();

		}



		private void ItemChangedHandler(object sender, PointEventArgs args)

		{	

			CheckImageAreaChange();

		}



		/// <summary>
		/// Polygons and closed freehand or polyline marks always announce length changes. Other
		/// kinds announce them only when the bounds size changed. Every kind except closed polygons
		/// re-announces the main measure. The IsImageAreaChanged calls whose result is dropped
		/// still raise Area and Perimeter and update the stored bounds.
		/// </summary>
		private void CheckImageAreaChange()

		{

			switch (GetItem().GetKind())

			{

				case ConversionCode.HollowPolygon:

				case ConversionCode.TranslucentPolygon:

				case ConversionCode.FilledPolygon:

					OnPropertyChanged(ResourceStrings.OpenLengthPropertyName());

					OnPropertyChanged(ResourceStrings.ClosedLengthPropertyName());

					IsImageAreaChanged();

					break;

				case ConversionCode.Freehand:

					if ((GetItem() as PolygonData).IsClosed())

					{

						IsImageAreaChanged();

						OnPropertyChanged(ResourceStrings.OpenLengthPropertyName());

						OnPropertyChanged(ResourceStrings.ClosedLengthPropertyName());

					}

					else if (IsImageAreaChanged())

					{

						OnPropertyChanged(ResourceStrings.OpenLengthPropertyName());

						OnPropertyChanged(ResourceStrings.ClosedLengthPropertyName());

					}

					OnPropertyChanged(ResourceStrings.PrimaryMeasurePropertyName());

					break;

				case ConversionCode.Polyline:

					if ((GetItem() as PolygonAnnotation).TryUndo())

					{

						IsImageAreaChanged();

						OnPropertyChanged(ResourceStrings.OpenLengthPropertyName());

						OnPropertyChanged(ResourceStrings.ClosedLengthPropertyName());

					}

					else if (IsImageAreaChanged())

					{

						OnPropertyChanged(ResourceStrings.OpenLengthPropertyName());

						OnPropertyChanged(ResourceStrings.ClosedLengthPropertyName());

					}

					OnPropertyChanged(ResourceStrings.PrimaryMeasurePropertyName());

					break;

				default:

					if (IsImageAreaChanged())

					{

						OnPropertyChanged(ResourceStrings.OpenLengthPropertyName());

						OnPropertyChanged(ResourceStrings.ClosedLengthPropertyName());

					}

					OnPropertyChanged(ResourceStrings.PrimaryMeasurePropertyName());

					break;

			}

		}

		

		/// <summary>
		/// Compares only width and height, so moving a mark without resizing it reports no change.
		/// On a change it raises Area and Perimeter and stores the new bounds as the baseline.
		/// </summary>
		private bool IsImageAreaChanged()

		{

			ImGearRectangle currentImageArea = GetItem().GetBounds();



			if (m_LastUpdateImageArea.Width !=currentImageArea.Width ||

				m_LastUpdateImageArea.Height!=currentImageArea.Height)

			{

				OnPropertyChanged(ResourceStrings.AreaPropertyName());

				OnPropertyChanged(ResourceStrings.PerimeterPropertyName());



				m_LastUpdateImageArea=currentImageArea;

				

				return true;

			}



			return false;

		}



		/// <summary>
		/// Current unit. Unspecified makes all scale fractions 1.
		/// </summary>
		MeasureUnit                    m_Params;

		/// <summary>
		/// Resolution in meters once SetResolution has run.
		/// </summary>
		ImGearResolution               m_Res;



		/// <summary>
		/// Reduced per-axis scale fractions from ParamsChangedHandler. They stay zero until that
		/// first runs.
		/// </summary>
		ulong                          m_XNum, m_YNum, m_XDen, m_YDen;

		/// <summary>
		/// Bounds whose width and height were last announced.
		/// </summary>
		IImGearRectangle               m_LastUpdateImageArea;

		/// <summary>
		/// Protractor measure last announced, used to spot changes that leave the bounds size
		/// unchanged.
		/// </summary>
		double                         m_LastZoneValue;



		Mark                           m_Item;

	}

}
