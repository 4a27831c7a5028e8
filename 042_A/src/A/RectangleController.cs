/*
 * Controls a rectangle mark's geometry. UpdateBounds copies a rectangle's position and size into
 * the mark and then calls FixBounds, which makes a negative width or height positive by swapping
 * the opposite edges before writing them back. DrawInProgressMark sizes the mark from the first
 * two points, and CreateInProgressMark returns F.QG().
 */
using System;
using System.Collections.Generic;

using ImageGear.Core;
using ImageGear.ART;

using ImageGear.Windows.Controls;

namespace A
{
  // Defines the custom annotator controller for the default rectangle mark type
  class RectangleController : ImGearAnnotatorRectangleController
  {
    public RectangleController()
    {
    }

    public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle rect)
    {
      ImGearARTRectangle mr = mark as ImGearARTRectangle;

      if (mr.X != rect.Left)
        mr.X = rect.Left;
      if (mr.Y != rect.Top)
        mr.Y = rect.Top;
      if (mr.Width != rect.Width)
        mr.Width = rect.Width;
      if (mr.Height != rect.Height)
        mr.Height = rect.Height;

      FixBounds(mr);
    }

    void FixBounds(ImGearARTMark mark)
    {
      ImGearRectangle bounds = mark.Bounds;
      
      // For example, Left 50 and Right 20 give a width of -30; swapping makes Left 20 and Right
      // 50, so X becomes 20 and Width becomes 30.
      if (bounds.Width < 0)
      {
        int tempInt = bounds.Right;
        bounds.Right = bounds.Left;
        bounds.Left = tempInt;
      }
      
      if (bounds.Height < 0)
      {
        int tempInt = bounds.Top;
        bounds.Top = bounds.Bottom;
        bounds.Bottom = tempInt;
      }

      ImGearARTRectangle mr = (ImGearARTRectangle)mark;
      mr.X = bounds.Left;
      mr.Y = bounds.Top;
      mr.Width = bounds.Width;
      mr.Height = bounds.Height;
    }

    public override IImGearMarkEditorWindow GetPropertiesWindow()
    {
      IImGearMarkEditorWindow window = new YIE();
      return window;
    }

    public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData)
    {
      return F.QG();
    }

    public override ImGearARTMark DrawInProgressMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, ImGearAnnotatorCreateMarkData createMarkData)
    {
      // Needs at least two points and uses only the first two. The +1 counts both end pixels, so
      // (30,40) and (10,20) give X 10, Y 20, Width 21 and Height 21.
      ImGearPoint[] pointsArray = ImGearAnnotatorMarkController.CopyPoints(points);
      ((ImGearARTRectangle)mark).X = Math.Min(pointsArray[0].X, pointsArray[1].X);
      ((ImGearARTRectangle)mark).Y = Math.Min(pointsArray[0].Y, pointsArray[1].Y);
      ((ImGearARTRectangle)mark).Width = Math.Abs(pointsArray[1].X - pointsArray[0].X) + 1;
      ((ImGearARTRectangle)mark).Height = Math.Abs(pointsArray[1].Y - pointsArray[0].Y) + 1;
      return mark;
    }    
  }
}
