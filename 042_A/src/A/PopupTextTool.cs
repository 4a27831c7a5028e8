using System;
using System.Windows.Input;

using ImageGear.Core;
using ImageGear.ART;

using ImageGear.Windows.Controls;

namespace A
{
  internal sealed class PopupTextTool : AnnotationTool
  {
    // Initialize Popup Tool
    public PopupTextTool(AnnotationToolManager pnl) : base(pnl)
    {
      T();
    }

    public override void I(double x, double y)
    {
      // A hand cursor is shown over any mark on page H.
      if (R(x, y) >= 0)
        Q.YF = Cursors.Hand;
      else
        Q.YF = Cursors.Arrow;
    }

    public override void J(double x, double y)
    {
      ImGearARTPopupText popup = null;
      bool isOpen = false;
      // Only popup marks on page H can be toggled. Other hits and misses leave popup null.
      int pickupIndex = R(x, y);

      // Check hit on the mark
      if (pickupIndex != -1)
      {
        popup = this.H.MarkGet(pickupIndex) as ImGearARTPopupText;
        if (popup != null)
        {
          isOpen = popup.IsOpen;
        }
      }

      // Change visibility state and redraw mark if necessary
      bool redraw = T();
      if (popup != null)
      {
        popup.IsOpen = !isOpen;
        redraw = true;
      }

      if (redraw == true)
      {
        Q.KF(true);
      }
    }

    public override void K(double x, double y)
    {
    }

    public override void L(double doubleX, double doubleY)
    {
      I(doubleX, doubleY);
      this.B.K(doubleX, doubleY);
    }


    // Handles losing focus
    internal override void M(object sender, EventArgs e)
    {
    }
  }
}
