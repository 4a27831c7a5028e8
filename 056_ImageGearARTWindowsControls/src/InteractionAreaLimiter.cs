/*
 * Keeps annotation points and rectangles within the image when Settings.InteractionArea is Image,
 * clamping X to 0..width and Y to 0..height of the displayed page's DIB; in other modes the input
 * passes through unclamped. The image-coordinate overloads clamp directly, while the
 * view-coordinate ones convert to image coordinates through _page, clamp, and convert back. Mode
 * and image size are read on every call.
 */
using System;
using ImageGear.Display;
using ImageGear.Core;

namespace ImageGear.ART.Windows.Controls
{
  class InteractionAreaLimiter
  {
    Annotator _annotator;
    ImGearARTPage _page;
    public InteractionAreaLimiter(Annotator annotator, ImGearARTPage page)
    {
      _annotator = annotator;
      _page = page;
    }

    public IImGearPoint Evaluate(IImGearPoint point)
    {
      // Works on a copy, so the caller's point is left as is; bounds are inclusive, so with width
      // 100 an X of 130 becomes 100 and -5 becomes 0.
      IImGearPoint p = new ImGearPoint(point);
      if (_annotator.Settings.InteractionArea == InteractionArea.Image)
      {
        int width = _annotator.PageView.Display.Page.DIB.Width;
        int height = _annotator.PageView.Display.Page.DIB.Height;
        if (point.X > width)
          p.X = width;
        if (point.Y > height)
          p.Y = height;
        if (point.X < 0)
          p.X = 0;
        if (point.Y < 0)
          p.Y = 0;
      }
      return p;
    }

    /// <summary>
    /// Clamps the array in place, unlike the single-point overload, which returns a new point.
    /// </summary>
    public void Evaluate(ImGearPoint[] points)
    {
      if (_annotator.Settings.InteractionArea == InteractionArea.Image)
      {
        int width = _annotator.PageView.Display.Page.DIB.Width;
        int height = _annotator.PageView.Display.Page.DIB.Height;
        for (int i = 0; i < points.Length; i++)
        {
          if (points[i].X > width)
            points[i].X = width;
          if (points[i].Y > height)
            points[i].Y = height;
          if (points[i].X < 0)
            points[i].X = 0;
          if (points[i].Y < 0)
            points[i].Y = 0;
        }
      }
    }

    /// <summary>
    /// Takes rect before it is moved by dx, dy. It moves rect by dx, dy and then reduces dx and dy
    /// to the shift that stays inside the image. For example, Right 70, width 100 and dx 40: rect
    /// moves to Right 110, the clamped Right is 100, so dx becomes 30. The rect is left at its
    /// moved position.
    /// </summary>
    public void Evaluate(IImGearRectangle rect, ref int dx, ref int dy)
    {
      // A null rect, or any mode other than Image, leaves dx and dy as passed and the rect
      // unmoved.
      if (rect == null)
        return;
      if (_annotator.Settings.InteractionArea == InteractionArea.Image)
      {
        int l = rect.Left;
        int t = rect.Top;
        int r = rect.Right;
        int b = rect.Bottom;
        rect.Offset(dx, dy);
        IImGearRectangle retRect = this.Evaluate(rect);
        // The sign picks which side is measured: for dx -20 and Left 10 the moved Left is -10,
        // clamped to 0, so dx becomes -10. A zero shift is measured on the left or top side.
        dx = dx > 0 ? retRect.Right - r : retRect.Left - l;
        dy = dy > 0 ? retRect.Bottom - b : retRect.Top - t;
      }
    }

    public IImGearRectangle Evaluate(IImGearRectangle rect)
    {
      // Clamps the two corners separately and returns a new rectangle; rect itself is not changed.
      IImGearPoint p1 = Evaluate((IImGearPoint)new ImGearPoint(rect.Left, rect.Top));
      IImGearPoint p2 = Evaluate((IImGearPoint)new ImGearPoint(rect.Right, rect.Bottom));
      return new ImGearRectangle(p1, p2);
    }

    public System.Windows.Point Evaluate(System.Windows.Point point)
    {
      if (_annotator.Settings.InteractionArea == InteractionArea.Image)
      {
        ImGearDoublePoint[] p = new ImGearDoublePoint[] { new ImGearDoublePoint(point.X, point.Y) };
        _page.ConvertCoordinates(_annotator.PageView, _annotator.PageView.Display, ImGearCoordConvModes.ImageViewToImage, p);
        // Rounding to whole image pixels means even a point inside the image comes back snapped to
        // the nearest pixel position in view.
        ImGearPoint[] ip = new ImGearPoint[] { new ImGearPoint((int)Math.Round(p[0].X), (int)Math.Round(p[0].Y)) };
        ip[0] = (ImGearPoint)Evaluate((IImGearPoint)ip[0]);
        _page.ConvertCoordinates(_annotator.PageView, _annotator.PageView.Display, ImGearCoordConvModes.ImageToImageView, ip);
        return new System.Windows.Point(ip[0].X, ip[0].Y);
      }
      return point;
    }

    public ImGearPoint[] EvaluateD(ImGearPoint[] points)
    {
      if (_annotator.Settings.InteractionArea == InteractionArea.Image)
      {
        // Conversion and clamping run on a clone of the array, while outside Image mode the passed
        // array itself is returned.
        ImGearPoint[] ip = (ImGearPoint[])points.Clone();
        _page.ConvertCoordinates(_annotator.PageView, _annotator.PageView.Display, ImGearCoordConvModes.ImageViewToImage, ip);
        Evaluate(ip);
        _page.ConvertCoordinates(_annotator.PageView, _annotator.PageView.Display, ImGearCoordConvModes.ImageToImageView, ip);
        return ip;
      }
      return points;
    }

    public bool IsPointOutOfArea(IImGearPoint point)
    {
      if (_annotator.Settings.InteractionArea == InteractionArea.Image)
      {
        int width = _annotator.PageView.Display.Page.DIB.Width;
        int height = _annotator.PageView.Display.Page.DIB.Height;
        // Expects image coordinates; a point exactly at width or height counts as inside, matching
        // the clamping bounds.
        return point.X < 0 || point.Y < 0 || point.X > width || point.Y > height;
      }
      return false;
    }
  }
}
