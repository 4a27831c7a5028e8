/*
 * Stores a rectangle as x, y, width and height doubles, built either from four numbers or from a
 * PDF fixed-point box with the vertical axis flipped against a page height. Text search creates
 * one per character and converts lists to and from plain double arrays for output. Arithmetic
 * helpers work component by component and return new instances, while the Set methods change this
 * instance and return it for chaining.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImageGear.Formats.PDF;
using ImageGear.Web.Internal;

namespace ImageGear.Web.TextSearch
{
  class Rectcle
  {
    private double x;
    private double y;
    private double width;
    private double height;

    public Rectcle()
    {
    }
    public Rectcle(params double[] values)
    {
      // Any count other than four, including none, throws, so every array passed to
      // TranslateListForInput must have exactly four entries.
      if (values.Length != 4)
        throw new Exception(StringTranslate.Decode(15893));

      X = values[0];
      Y = values[1];
      Width = values[2];
      Height = values[3];
    }
    public Rectcle(double pageAvailableHeight, ImGearPDFFixedRect rect)
    {
      X = Math.Round(ImGearPDF.FixedToDouble(rect.Left), 2);
      // Y is measured down from the top of the page: with page height 792, a box with left 72,
      // right 172, top 700 and bottom 680 gives X 72, Y 92, width 100, height 20, each rounded to
      // two decimals.
      Y = Math.Round(pageAvailableHeight - ImGearPDF.FixedToDouble(rect.Top), 2);
      Width = Math.Round(ImGearPDF.FixedToDouble(rect.Right - rect.Left), 2);
      Height = Math.Round(ImGearPDF.FixedToDouble(rect.Top - rect.Bottom), 2);
    }
    public Rectcle(ImGearPDFPage element, ImGearPDFFixedRect rect) : this(element.CropRectangle.Height, rect) { }
    public Rectcle(TextPage pageData, ImGearPDFFixedRect rect) : this(pageData.Height, rect) { }

    public double X { get { return x; } set { x = value; } }
    public double Y { get { return y; } set { y = value; } }
    public double Width { get { return width; } set { width = value; } }
    public double Height { get { return height; } set { height = value; } }

    public Rectcle SetX(double x) { X = x; return this; }
    public Rectcle SetY(double y) { Y = y; return this; }
    public Rectcle SetWidth(double width) { Width = width; return this; }
    public Rectcle SetHeight(double height) { Height = height; return this; }
    public Rectcle Set(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; return this; }

    public static Rectcle operator +(Rectcle rect1, Rectcle rect2) { return new Rectcle(new double[] { rect1.X + rect2.X, rect1.Y + rect2.Y, rect1.Width + rect2.Width, rect1.Height + rect2.Height }); }
    public static Rectcle operator -(Rectcle rect1, Rectcle rect2) { return new Rectcle(new double[] { rect1.X - rect2.X, rect1.Y - rect2.Y, rect1.Width - rect2.Width, rect1.Height - rect2.Height }); }
    public static Rectcle operator *(Rectcle rect1, Rectcle rect2) { return new Rectcle(new double[] { rect1.X * rect2.X, rect1.Y * rect2.Y, rect1.Width * rect2.Width, rect1.Height * rect2.Height }); }
    public static Rectcle operator /(Rectcle rect1, double rect2) { return new Rectcle(new double[] { rect1.X / rect2, rect1.Y / rect2, rect1.Width / rect2, rect1.Height / rect2 }); }
    public Rectcle Abs() { return new Rectcle(new double[] { Math.Abs(X), Math.Abs(Y), Math.Abs(Width), Math.Abs(Height) }); }
    public Rectcle Powcle(double exponent) { return new Rectcle(new double[] { Math.Pow(X, exponent), Math.Pow(Y, exponent), Math.Pow(Width, exponent), Math.Pow(Height, exponent) }); }
    public Rectcle Squarecle() { return this * this; }
    public Rectcle Sqrcle() { return new Rectcle(new double[] { Math.Sqrt(X), Math.Sqrt(Y), Math.Sqrt(Width), Math.Sqrt(Height) }); }
    /// <summary>
    /// Each component is the minimum over all inputs on its own, so the result need not equal any
    /// input; with no inputs it stays all positive infinity (Maxcle gives negative infinity). The
    /// accumulator is a fresh object, so the inputs are not changed.
    /// </summary>
    public static Rectcle Minn(params Rectcle[] rects) { return rects.Select(rect => rect).Aggregate(new Rectcle(new double[] { Double.PositiveInfinity, Double.PositiveInfinity, Double.PositiveInfinity, Double.PositiveInfinity }), (rectMin, rect) => rectMin.Set(Math.Min(rectMin.X, rect.X), Math.Min(rectMin.Y, rect.Y), Math.Min(rectMin.Width, rect.Width), Math.Min(rectMin.Height, rect.Height))); }
    public static Rectcle Maxcle(params Rectcle[] rects) { return rects.Select(rect => rect).Aggregate(new Rectcle(new double[] { Double.NegativeInfinity, Double.NegativeInfinity, Double.NegativeInfinity, Double.NegativeInfinity }), (rectMin, rect) => rectMin.Set(Math.Max(rectMin.X, rect.X), Math.Max(rectMin.Y, rect.Y), Math.Max(rectMin.Width, rect.Width), Math.Max(rectMin.Height, rect.Height))); }
    public Rectcle[] SplitRectcleByTiledLength(int length)
    {
      // Below 2 the same instance is returned, not a copy. Otherwise the width is cut into equal
      // slices: X 10 and width 30 with length 3 give slices at X 10, 20 and 30, each 10 wide.
      if (length < 2)
        return new Rectcle[] { this };
      else
        return Enumerable.Range(0, length).Select(i => new Rectcle() { X = this.X + (i * this.Width) / length, Y = this.Y, Width = this.Width / length, Height = this.Height }).ToArray();
    }
    public Rectcle Clone()
    {
      return new Rectcle(new double[] { X, Y, Width, Height });
    }
    public double[] Deconstruct()
    {
      return new double[] { X, Y, Width, Height };
    }

    public static List<Rectcle> TranslateListForInput(IEnumerable<double[]> rectles)
    {
      return rectles.Select(rectle => new Rectcle(rectle)).ToList();
    }
    public static List<double[]> TranslateListForOutput(IEnumerable<Rectcle> rectles)
    {
      return rectles.Select(rectle => rectle.Deconstruct()).ToList();
    }

    override public string ToString()
    {
      // With these arguments the overload below uses precision 4 and a minimum of 2 + 4 + 1 = 7.
      return ToString(2, 4);
    }
    public String ToString(int minPrecision = 6, int precision = 2)
    {
      // Math.Round accepts only 0 to 15 decimals, so precision is clamped to that range before
      // rounding.
      if (precision < 0) precision = 0;
      if (precision > 15) precision = 15;
      if (minPrecision < 0) minPrecision = 0;
      minPrecision += (precision != 0) ? precision + 1 : 0;

      return String.Format(String.Format(StringTranslate.Decode(15763), minPrecision, precision), Math.Round(X, precision), Math.Round(Y, precision), Math.Round(Width, precision), Math.Round(Height, precision));
    }
  }
}
