/*
 * Chooses the mouse cursor shown over a PageView and records which part of an annotation a click
 * would grab. SetForPoint hit-tests one control point and, on a hit, stores its index in PointId
 * with ResizeType.Point. SetForBounds hit-tests strips around a rectangle's edges and, on a hit,
 * stores an edge or corner ResizeType picked for the combined page and display orientation. Both
 * take the click in view coordinates and convert the annotation geometry from image to view
 * coordinates before testing, and ResizeType and PointId keep the result for later reads, while
 * the plain Set methods only change PageView.Cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using ImageGear.ART.Windows.Controls;
using ImageGear.Display;
using ImageGear.Core;
using ImageGear.Windows.Controls;
namespace ImageGear.ART.Windows.Controls
{
  class Cursor
  {
    private PageView _pageView;
    /// <summary>
    /// Half-width of the hit square or strip. SetForPoint applies it in view units after
    /// conversion, while SetForBounds applies it in image units before conversion, so there the
    /// strip width grows with zoom.
    /// </summary>
    double _clickPrecision = 2;
    /// <summary>
    /// Which edge, corner or single point the last hit selected; it starts as Point and is left
    /// unchanged when a test misses.
    /// </summary>
    private ResizeType _resizeType;
    public ResizeType ResizeType
    {
      get { return _resizeType; }
    }

    /// <summary>
    /// Index of the point hit by the last SetForPoint call, or -1 after a miss; SetForBounds never
    /// changes it.
    /// </summary>
    private int _pointID = -1;
    public int PointId
    {
      get { return _pointID; }
    }

    public Cursor(PageView pageView)
    {
      _pageView = pageView;
      _resizeType = ResizeType.Point;
    }
    public void SetDefault()
    {
      _pageView.Cursor = System.Windows.Input.Cursors.Arrow;
    }
    /// <summary>
    /// Compares with Cursors.Arrow, so any other cursor, including one set outside this class,
    /// counts as not default.
    /// </summary>
    public bool IsDefault()
    {
      return (_pageView.Cursor == System.Windows.Input.Cursors.Arrow);
    }

    public void SetSizeAll()
    {
      _pageView.Cursor = System.Windows.Input.Cursors.SizeAll;
    }
    public bool IsSizeAll()
    {
      return (_pageView.Cursor == System.Windows.Input.Cursors.SizeAll);
    }
    public void SetHand()
    {
      _pageView.Cursor = System.Windows.Input.Cursors.Hand;
    }
    /// <summary>
    /// Shows the same Hand cursor as SetHand, so a point hit and a hand cursor look alike.
    /// </summary>
    public void SetPoint()
    {
      _pageView.Cursor = System.Windows.Input.Cursors.Hand;
    }
    public void SetSizeNS()
    {
      _pageView.Cursor = System.Windows.Input.Cursors.SizeNS;
    }
    public void SetSizeWE()
    {
      _pageView.Cursor = System.Windows.Input.Cursors.SizeWE;
    }
    public void SetSizeNWSE()
    {
      _pageView.Cursor = System.Windows.Input.Cursors.SizeNWSE;
    }
    public void SetSizeNESW()
    {
      _pageView.Cursor = System.Windows.Input.Cursors.SizeNESW;
    }
    public void SetCross()
    {
      _pageView.Cursor = System.Windows.Input.Cursors.Cross;
    }

    /// <summary>
    /// Hit-tests the click (pointX, pointY, already in view coordinates) against a square of plus
    /// or minus _clickPrecision around point, which is in image coordinates. If point maps to view
    /// (50, 80), the square spans 48..52 in X and 78..82 in Y, so a click at (51, 79) hits and one
    /// at (53, 80) misses. A hit sets Point mode, stores pointID and shows the hand cursor; a miss
    /// only resets PointId to -1.
    /// </summary>
    public bool SetForPoint(ImGearARTPage page, int pointID, ImGearPoint point, double pointX, double pointY)
    {
      double clickX = pointX; double clickY = pointY;
      ImGearDoublePoint[] rec = new ImGearDoublePoint[1];
      rec[0].X = point.X;
      rec[0].Y = point.Y;
      // The image point is converted in place, so the square is built around its view position and
      // stays 2 view units wide on each side at any zoom.
      page.ConvertCoordinates(_pageView, _pageView.Display, ImGearCoordConvModes.ImageToImageView, rec);
      ImGearDoublePoint[] inputData3 = new ImGearDoublePoint[4];
      inputData3[0].X = rec[0].X - _clickPrecision;
      inputData3[0].Y = rec[0].Y - _clickPrecision;
      inputData3[1].X = rec[0].X - _clickPrecision;
      inputData3[1].Y = rec[0].Y + _clickPrecision;
      inputData3[2].X = rec[0].X + _clickPrecision;
      inputData3[2].Y = rec[0].Y - _clickPrecision;
      inputData3[3].X = rec[0].X + _clickPrecision;
      inputData3[3].Y = rec[0].Y + _clickPrecision;
      // The corners are built in order of rising X then Y; the test reads the first and last
      // sorted entries as the low and high corners, so it relies on the comparer keeping that
      // order.
      IComparer compObj = new ImGearDoublePointComparer();
      System.Array.Sort(inputData3, compObj);
      if (clickX >= inputData3[0].X && clickX <= inputData3[3].X &&
         clickY >= inputData3[0].Y && clickY <= inputData3[3].Y)
      {
        _resizeType = ResizeType.Point;
        _pointID = pointID;
        SetPoint();
        return true;
      }
      _pointID = -1;
      return false;
    }

    /// <summary>
    /// Orientation used to map a hit view edge back to a resize direction: the ART page orientation
    /// combined with the display's, then with the PageView page's own orientation, which counts as
    /// TopLeft when no page is set.
    /// </summary>
    ImGearOrientationModes GetCombinedOrientationMode(ImGearARTPage page)
    {
      ImGearOrientation cursorOrientation = ImGearOrientation.Combine(page.Orientation, _pageView.Display.Orientation);
      IImGearOrientation pageOrientation = new ImGearOrientation(ImGearOrientationModes.TopLeft);
      if (_pageView.Page != null)
        pageOrientation = _pageView.Page.Orientation;
      return ImGearOrientation.Combine(cursorOrientation, pageOrientation).Value;
    }

    /// <summary>
    /// Hit-tests the click, in view coordinates, against strips around the edges of bounds, given
    /// in image coordinates. Corners are tested before edges, so a click in the overlap of two
    /// strips yields a corner. Each hit sets _resizeType from the combined orientation and a
    /// matching cursor and returns true; a miss returns false and changes neither _resizeType,
    /// PointId nor the cursor.
    /// </summary>
    public bool SetForBounds(ImGearARTPage page, ImGearRectangle bounds, double pointX, double pointY)
    {
      double clickX = pointX; double clickY = pointY;
      // Builds a 4 by 4 grid: X in Left-p, Left+p, Right-p, Right+p crossed with Y in Top-p,
      // Top+p, Bottom-p, Bottom+p, with p = _clickPrecision, stored at index 4 times column plus
      // row. For bounds from (10, 20) to (110, 70) this gives X 8, 12, 108, 112 and Y 18, 22, 68,
      // 72.
      ImGearDoublePoint[] rec = new ImGearDoublePoint[16];
      rec[0].X = bounds.Left - _clickPrecision;
      rec[0].Y = bounds.Top - _clickPrecision;
      rec[1].X = bounds.Left - _clickPrecision;
      rec[1].Y = bounds.Top + _clickPrecision;
      rec[2].X = bounds.Left - _clickPrecision;
      rec[2].Y = bounds.Bottom - _clickPrecision;
      rec[3].X = bounds.Left - _clickPrecision;
      rec[3].Y = bounds.Bottom + _clickPrecision;
      rec[4].X = bounds.Left + _clickPrecision;
      rec[4].Y = bounds.Top - _clickPrecision;
      rec[5].X = bounds.Left + _clickPrecision;
      rec[5].Y = bounds.Top + _clickPrecision;
      rec[6].X = bounds.Left + _clickPrecision;
      rec[6].Y = bounds.Bottom - _clickPrecision;
      rec[7].X = bounds.Left + _clickPrecision;
      rec[7].Y = bounds.Bottom + _clickPrecision;
      rec[8].X = bounds.Right - _clickPrecision;
      rec[8].Y = bounds.Top - _clickPrecision;
      rec[9].X = bounds.Right - _clickPrecision;
      rec[9].Y = bounds.Top + _clickPrecision;
      rec[10].X = bounds.Right - _clickPrecision;
      rec[10].Y = bounds.Bottom - _clickPrecision;
      rec[11].X = bounds.Right - _clickPrecision;
      rec[11].Y = bounds.Bottom + _clickPrecision;
      rec[12].X = bounds.Right + _clickPrecision;
      rec[12].Y = bounds.Top - _clickPrecision;
      rec[13].X = bounds.Right + _clickPrecision;
      rec[13].Y = bounds.Top + _clickPrecision;
      rec[14].X = bounds.Right + _clickPrecision;
      rec[14].Y = bounds.Bottom - _clickPrecision;
      rec[15].X = bounds.Right + _clickPrecision;
      rec[15].Y = bounds.Bottom + _clickPrecision;
      // Conversion to view coordinates can reorder the grid when the view is rotated or flipped,
      // so the points are sorted afterwards and the tests below use sorted positions rather than
      // the build order.
      page.ConvertCoordinates(_pageView, _pageView.Display, ImGearCoordConvModes.ImageToImageView, rec);
      IComparer compObj = new ImGearDoublePointComparer();
      System.Array.Sort(rec, compObj);
      // With the points ordered by X then Y, [0]..[7] span the two lowest-X columns over the full
      // height (the left strip in view), [8]..[15] the right strip, [0]..[13] the top strip across
      // the full width and [2]..[15] the bottom strip; this branch is the overlap of the left and
      // top strips.
      if (clickX >= rec[0].X && clickX <= rec[7].X && clickY >= rec[0].Y && clickY <= rec[7].Y &&
        clickX >= rec[0].X && clickX <= rec[13].X && clickY >= rec[0].Y && clickY <= rec[13].Y)
      {
        // The same view corner maps to a different resize direction per orientation: under TopLeft
        // it is NW, under BottomRight SE. An orientation missing from the switch leaves
        // _resizeType as it was.
        switch (GetCombinedOrientationMode(page))
        {
          case ImGearOrientationModes.TopLeft:
            _resizeType = ResizeType.NW;
            break;
          case ImGearOrientationModes.RightTop:
            _resizeType = ResizeType.SW;
            break;
          case ImGearOrientationModes.BottomRight:
            _resizeType = ResizeType.SE;
            break;
          case ImGearOrientationModes.LeftBottom:
            _resizeType = ResizeType.NE;
            break;
          case ImGearOrientationModes.LeftTop:
            _resizeType = ResizeType.NW;
            break;
          case ImGearOrientationModes.RightBottom:
            _resizeType = ResizeType.SE;
            break;
          case ImGearOrientationModes.TopRight:
            _resizeType = ResizeType.NE;
            break;
          case ImGearOrientationModes.BottomLeft:
            _resizeType = ResizeType.SW;
            break;
        }

        this.SetSizeNWSE();
        return true;
      }
      else if (clickX >= rec[8].X && clickX <= rec[15].X && clickY >= rec[8].Y && clickY <= rec[15].Y &&
        clickX >= rec[2].X && clickX <= rec[15].X && clickY >= rec[2].Y && clickY <= rec[15].Y)
      {
        // Overlap of the right and bottom strips, the view corner opposite the first branch, which
        // under TopLeft resolves to SE.
        switch (GetCombinedOrientationMode(page))
        {
          case ImGearOrientationModes.TopLeft:
            _resizeType = ResizeType.SE;
            break;
          case ImGearOrientationModes.RightTop:
            _resizeType = ResizeType.NE;
            break;
          case ImGearOrientationModes.BottomRight:
            _resizeType = ResizeType.NW;
            break;
          case ImGearOrientationModes.LeftBottom:
            _resizeType = ResizeType.SW;
            break;
          case ImGearOrientationModes.LeftTop:
            _resizeType = ResizeType.SE;
            break;
          case ImGearOrientationModes.RightBottom:
            _resizeType = ResizeType.NW;
            break;
          case ImGearOrientationModes.TopRight:
            _resizeType = ResizeType.SW;
            break;
          case ImGearOrientationModes.BottomLeft:
            _resizeType = ResizeType.NE;
            break;
        }
        SetSizeNWSE();
        return true;
      }
      else if (clickX >= rec[0].X && clickX <= rec[7].X && clickY >= rec[0].Y && clickY <= rec[7].Y &&
        clickX >= rec[2].X && clickX <= rec[15].X && clickY >= rec[2].Y && clickY <= rec[15].Y)
      {
        // Overlap of the left and bottom strips; this branch and the next show the NE-SW cursor
        // whatever direction the switch picks.
        switch (GetCombinedOrientationMode(page))
        {
          case ImGearOrientationModes.TopLeft:
            _resizeType = ResizeType.SW;
            break;
          case ImGearOrientationModes.RightTop:
            _resizeType = ResizeType.SE;
            break;
          case ImGearOrientationModes.BottomRight:
            _resizeType = ResizeType.NE;
            break;
          case ImGearOrientationModes.LeftBottom:
            _resizeType = ResizeType.NW;
            break;
          case ImGearOrientationModes.LeftTop:
            _resizeType = ResizeType.NE;
            break;
          case ImGearOrientationModes.RightBottom:
            _resizeType = ResizeType.SW;
            break;
          case ImGearOrientationModes.TopRight:
            _resizeType = ResizeType.SE;
            break;
          case ImGearOrientationModes.BottomLeft:
            _resizeType = ResizeType.NW;
            break;
        }

        this.SetSizeNESW();
        return true;
      }
      else if (clickX >= rec[8].X && clickX <= rec[15].X && clickY >= rec[8].Y && clickY <= rec[15].Y &&
        clickX >= rec[0].X && clickX <= rec[13].X && clickY >= rec[0].Y && clickY <= rec[13].Y)
      {
        // Overlap of the right and top strips.
        switch (GetCombinedOrientationMode(page))
        {
          case ImGearOrientationModes.TopLeft:
            _resizeType = ResizeType.NE;
            break;
          case ImGearOrientationModes.RightTop:
            _resizeType = ResizeType.NW;
            break;
          case ImGearOrientationModes.BottomRight:
            _resizeType = ResizeType.SW;
            break;
          case ImGearOrientationModes.LeftBottom:
            _resizeType = ResizeType.SE;
            break;
          case ImGearOrientationModes.LeftTop:
            _resizeType = ResizeType.SW;
            break;
          case ImGearOrientationModes.RightBottom:
            _resizeType = ResizeType.NE;
            break;
          case ImGearOrientationModes.TopRight:
            _resizeType = ResizeType.NW;
            break;
          case ImGearOrientationModes.BottomLeft:
            _resizeType = ResizeType.SE;
            break;
        }

        this.SetSizeNESW();
        return true;
      }
      else if (clickX >= rec[0].X && clickX <= rec[7].X && clickY >= rec[0].Y && clickY <= rec[7].Y)
      {
        // Only the left strip matched; since all four corners were tested first, the click lies
        // off the top and bottom strips. The WE cursor is shown even when the orientation maps
        // this edge to N or S.
        switch (GetCombinedOrientationMode(page))
        {
          case ImGearOrientationModes.TopLeft:
            _resizeType = ResizeType.W;
            break;
          case ImGearOrientationModes.RightTop:
            _resizeType = ResizeType.S;
            break;
          case ImGearOrientationModes.BottomRight:
            _resizeType = ResizeType.E;
            break;
          case ImGearOrientationModes.LeftBottom:
            _resizeType = ResizeType.N;
            break;
          case ImGearOrientationModes.LeftTop:
            _resizeType = ResizeType.N;
            break;
          case ImGearOrientationModes.RightBottom:
            _resizeType = ResizeType.S;
            break;
          case ImGearOrientationModes.TopRight:
            _resizeType = ResizeType.E;
            break;
          case ImGearOrientationModes.BottomLeft:
            _resizeType = ResizeType.W;
            break;
        }

        this.SetSizeWE();
        return true;
      }
      else if (clickX >= rec[8].X && clickX <= rec[15].X && clickY >= rec[8].Y && clickY <= rec[15].Y)
      {
        // Only the right strip matched; for each orientation the direction is the opposite of the
        // left-strip case.
        switch (GetCombinedOrientationMode(page))
        {
          case ImGearOrientationModes.TopLeft:
            _resizeType = ResizeType.E;
            break;
          case ImGearOrientationModes.RightTop:
            _resizeType = ResizeType.N;
            break;
          case ImGearOrientationModes.BottomRight:
            _resizeType = ResizeType.W;
            break;
          case ImGearOrientationModes.LeftBottom:
            _resizeType = ResizeType.S;
            break;
          case ImGearOrientationModes.LeftTop:
            _resizeType = ResizeType.S;
            break;
          case ImGearOrientationModes.RightBottom:
            _resizeType = ResizeType.N;
            break;
          case ImGearOrientationModes.TopRight:
            _resizeType = ResizeType.W;
            break;
          case ImGearOrientationModes.BottomLeft:
            _resizeType = ResizeType.E;
            break;
        }
        this.SetSizeWE();
        return true;
      }
      else if (clickX >= rec[0].X && clickX <= rec[13].X && clickY >= rec[0].Y && clickY <= rec[13].Y)
      {
        // Only the top strip matched; top and bottom hits both show the NS cursor.
        switch (GetCombinedOrientationMode(page))
        {
          case ImGearOrientationModes.TopLeft:
            this._resizeType = ResizeType.N;
            break;
          case ImGearOrientationModes.RightTop:
            _resizeType = ResizeType.W;
            break;
          case ImGearOrientationModes.BottomRight:
            _resizeType = ResizeType.S;
            break;
          case ImGearOrientationModes.LeftBottom:
            _resizeType = ResizeType.E;
            break;
          case ImGearOrientationModes.LeftTop:
            _resizeType = ResizeType.W;
            break;
          case ImGearOrientationModes.RightBottom:
            _resizeType = ResizeType.E;
            break;
          case ImGearOrientationModes.TopRight:
            _resizeType = ResizeType.N;
            break;
          case ImGearOrientationModes.BottomLeft:
            _resizeType = ResizeType.S;
            break;
        }
        this.SetSizeNS();
        return true;
      }
      else if (clickX >= rec[2].X && clickX <= rec[15].X && clickY >= rec[2].Y && clickY <= rec[15].Y)
      {
        // Only the bottom strip matched.
        switch (GetCombinedOrientationMode(page))
        {
          case ImGearOrientationModes.TopLeft:
            _resizeType = ResizeType.S;
            break;
          case ImGearOrientationModes.RightTop:
            _resizeType = ResizeType.E;
            break;
          case ImGearOrientationModes.BottomRight:
            _resizeType = ResizeType.N;
            break;
          case ImGearOrientationModes.LeftBottom:
            _resizeType = ResizeType.W;
            break;
          case ImGearOrientationModes.LeftTop:
            _resizeType = ResizeType.E;
            break;
          case ImGearOrientationModes.RightBottom:
            _resizeType = ResizeType.W;
            break;
          case ImGearOrientationModes.TopRight:
            _resizeType = ResizeType.S;
            break;
          case ImGearOrientationModes.BottomLeft:
            _resizeType = ResizeType.N;
            break;
        }
        this.SetSizeNS();
        return true;
      }

      // A click inside the rectangle but away from its edges also misses.
      return false;
    }
  }
}
