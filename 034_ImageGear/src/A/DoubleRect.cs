using System;
using System.Collections.Generic;
using System.Linq;
using ImageGear.Formats.PDF;

namespace A {
	/// <summary>
	/// Holds a 2D rectangle.
	/// </summary>
	/// <remarks>
	/// Has several constructors, arithmetic operators, and instance methods.
	/// </remarks>
	internal class DoubleRect {
		private Double x;
		private Double y;
		private Double width;
		private Double height;
	
		public DoubleRect() { }
	
		/// <summary>
		/// Constructor from numeric array with 4 values.
		/// </summary>
		/// <param name="v">Holds the array of 4 numeric values where
		/// v[0] is x, v[1] is y, v[2] is width, and v[3] is height.</param>
		public DoubleRect(params Double[] v) {
			// Any length other than 4 is rejected, so ListFromArrays throws on the first malformed
			// array.
			if(v.Length != 4)
				throw new Exception(GHE.B(23276));
			this.X					= v[0];
			this.Y					= v[1];
			this.Width				= v[2];
			this.Height				= v[3];
		}
	
		/// <summary>
		/// Constructor from PDF (Portable Document Format) coordinates.
		/// </summary>
		/// <param name="maxY">Maximum Y-coordinate, usually the container's height.</param>
		/// <param name="rect">PDF rectangle.</param>
		public DoubleRect(Double maxY, ImGearPDFFixedRect rect) {
			// Every component is rounded to 2 decimals, so small sub-point differences from the
			// fixed-point input are dropped.
			X					= Math.Round(ImGearPDF.FixedToDouble(rect.Left), 2);
			Y					= Math.Round(maxY - ImGearPDF.FixedToDouble(rect.Top), 2);
			Width				= Math.Round(ImGearPDF.FixedToDouble(rect.Right - rect.Left), 2);
			Height				= Math.Round(ImGearPDF.FixedToDouble(rect.Top - rect.Bottom), 2);
		}
	
		/// <inheritdoc cref="DoubleRect(Double, ImGearPDFFixedRect)"/>
		/// <param name="page">PDF page. Used to take its height for the maximum Y-coordinate.</param>
		public DoubleRect(ImGearPDFPage page, ImGearPDFFixedRect rect) : this(page.CropRectangle.Height, rect) { }
	
		/// <inheritdoc cref="DoubleRect(Double, ImGearPDFFixedRect)"/>
		/// <param name="page">Text page. Used to take its height for the maximum Y-coordinate.</param>
		public DoubleRect(ImageGear.Web.TextSearch.TextPage page, ImGearPDFFixedRect rect) : this(page.Height, rect) { }
	
		/// <summary>
		/// Gets/sets X
		/// </summary>
		public Double X										{ get { return x; } set { x = value; } }
		/// <summary>
		/// Gets/sets Y
		/// </summary>
		public Double Y										{ get { return y; } set { y = value; } }
		/// <summary>
		/// Gets/sets Width
		/// </summary>
		public Double Width									{ get { return width; } set { width = value; } }
		/// <summary>
		/// Gets/sets Height
		/// </summary>
		public Double Height								{ get { return height; } set { height = value; } }
	
		/// <summary>
		/// Sets X, Y, Width, and Height.
		/// </summary>
		public DoubleRect Set(
		Double x, Double y, Double width, Double height) {
			X													= x;
			Y													= y;
			Width												= width;
			Height												= height;
			return this;
		}
	
		/// <inheritdoc cref="X"/>
		public DoubleRect SetX(Double value) {
			X													= value;
			return this;
		}
	
		/// <inheritdoc cref="Y"/>
		public DoubleRect SetY(Double value) {
			Y													= value;
			return this;
		}
	
		/// <inheritdoc cref="Width"/>
		public DoubleRect SetWidth(Double value) {
			Width												= value;
			return this;
		}
	
		/// <inheritdoc cref="Height"/>
		public DoubleRect SetHeight(Double value) {
			Height												= value;
			return this;
		}
	
		/// <summary>
		/// Adds each property of A to that of B.
		/// </summary>
		public static DoubleRect operator +(DoubleRect A, DoubleRect B) {
			return new DoubleRect(A.X + B.X,
				           A.Y + B.Y,
				           A.Width + B.Width,
				           A.Height + B.Height
			);
		}	
	
		/// <summary>
		/// Subtracts each property of B from that of A.
		/// </summary>
		public static DoubleRect operator -(DoubleRect A, DoubleRect B) {
			return new DoubleRect(A.X - B.X,
				           A.Y - B.Y,
				           A.Width - B.Width,
				           A.Height - B.Height
			);
		}	
	
		/// <summary>
		/// Multiplies each property of A by those of B.
		/// </summary>
		public static DoubleRect operator *(DoubleRect A, DoubleRect B) {
			return new DoubleRect(A.X * B.X,
				           A.Y * B.Y,
				           A.Width * B.Width,
				           A.Height * B.Height
			);
		}	
	
		/// <summary>
		/// Divides A by B.
		/// </summary>
		public static DoubleRect operator /(DoubleRect A, Double B) {
			return new DoubleRect(A.X / B,
				           A.Y / B,
				           A.Width / B,
				           A.Height / B
			);
		}
	
		/// <summary>
		/// Returns a new rectangle with absolute values.
		/// </summary>
		public DoubleRect Abs() {
			return new DoubleRect(Math.Abs(X), Math.Abs(Y), Math.Abs(Width), Math.Abs(Height));
		}
	
		/// <summary>
		/// Returns a new rectangle where each component is raised to the power A.
		/// </summary>
		public DoubleRect Power(Double A) {
			return new DoubleRect(Math.Pow(X, A)
				          ,Math.Pow(Y, A)
				          ,Math.Pow(Width, A)
				          ,Math.Pow(Height, A));
		}
	
		/// <summary>
		/// Returns a new rectangle where each component is squared.
		/// </summary>
		public DoubleRect Square() {
			return this * this;
		}
	
		/// <summary>
		/// Returns a new rectangle where each component is square rooted.
		/// </summary>
		public DoubleRect SquareRoot() {
			return new DoubleRect(Math.Sqrt(X)
				          ,Math.Sqrt(Y)
				          ,Math.Sqrt(Width)
				          ,Math.Sqrt(Height));
		}
	
		/// <summary>
		/// Returns a rectangle whose components are the minimum
		/// of the components of an array of rectangles.
		/// </summary>
		public static DoubleRect Min(params DoubleRect[] v) {
			return v.Select(m => m).Aggregate(
				new DoubleRect(Double.PositiveInfinity, Double.PositiveInfinity,
				        Double.PositiveInfinity, Double.PositiveInfinity),
				(A, B) => A.Set(Math.Min(A.X, B.X),
				                Math.Min(A.Y, B.Y),
				                Math.Min(A.Width, B.Width),
				                Math.Min(A.Height, B.Height))
			);
		}	
	
		/// <summary>
		/// Returns a rectangle whose components are the maximum
		/// of the components of an array of rectangles.
		/// </summary>
		public static DoubleRect Max(params DoubleRect[] v) {
			return v.Select(m => m).Aggregate(
				new DoubleRect(Double.NegativeInfinity, Double.NegativeInfinity,
				        Double.NegativeInfinity, Double.NegativeInfinity),
				(A, B) => A.Set(Math.Max(A.X, B.X),
				                Math.Max(A.Y, B.Y),
				                Math.Max(A.Width, B.Width),
				                Math.Max(A.Height, B.Height))
			);
		}	
	
		/// <summary>
		/// Return new rectangle equally divided
		/// among the number of columns.
		/// </summary>
		/// <param name="nCols">Number of desired columns</param>
		/// <returns>Array of divided rectangles.</returns>
		public DoubleRect[] Divide(Int32 nCols) {
			if(nCols < 2)
				return new DoubleRect[]{ this };

			return Enumerable.Range(0, nCols).Select(i => new DoubleRect {
				X      = X + i * Width / nCols,
				Y      = Y,
				Width  = Width / nCols,
				Height = Height
			}).ToArray();	
		}
	
		/// <summary>
		/// Deep copy.
		/// </summary>
		public DoubleRect Copy() {
			return new DoubleRect(X, Y, Width, Height);
		}
	
		/// <summary>
		/// Returns an array of length 4:
		/// <para>[x, y, width, height]</para>
		/// </summary>
		public Double[] ToArray() {
			return new Double[]{ X, Y, Width, Height };
		}
	
		/// <summary>
		/// Creates a list of DoubleRect from a list of
		/// double arrays of length 4.
		/// </summary>
		public static List<DoubleRect> ListFromArrays(IEnumerable<Double[]> list) {
			return list.Select(v => new DoubleRect(v)).ToList();
		}
	
		/// <summary>
		/// Creates a list of double arrays of length 4
		/// from a list of DoubleRects.
		/// </summary>
		public static List<Double[]> ArraysFromList(IEnumerable<DoubleRect> list) {
			return list.Select(r => r.ToArray()).ToList();
		}
	
		/// <summary>
		/// Returns a string representation of the rectangle,
		/// e.g., with 6 spaces and 2 fractional digits after the decimal point.
		/// </summary>
		public String ToString(Int32 nSpaces = 6, Int32 nFracDigits = 2) {
			String           format = GHE.B(23146);
			// Precision is clamped to 0..15, the range Math.Round accepts for digits, so
			// out-of-range values cannot throw.
			if(nFracDigits < 0)
				nFracDigits = 0;
			else if(nFracDigits > 15)
				nFracDigits = 15;
			if(nSpaces < 0)
				nSpaces = 0;
			// The field width grows by the fractional digits plus one for the decimal point.
			// Example: nSpaces 6 with 2 digits gives 9.
			nSpaces += nFracDigits != 0
				? nFracDigits + 1						//1 additional for the decimal point
				: 0;												//0 decimal point for no fractional digits
			// The format text is built first from the width and precision, then applied to the
			// four rounded values.
			return String.Format(String.Format(format, nSpaces, nFracDigits),
				Math.Round(X, nFracDigits),
				Math.Round(Y, nFracDigits),
				Math.Round(Width, nFracDigits),
				Math.Round(Height, nFracDigits)
			);
		}
	
		/// <inheritdoc cref="ToString(Int32, Int32)"/>
		public override String ToString() {
			return ToString(2, 4);
		}
	}
}
