/*
 * An annotation tool that does almost nothing: its I, J and K handlers and its focus-loss handler
 * are empty, and L only passes the pointer coordinates on to B.K.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ImageGear.Core;
using ImageGear.ART;

using ImageGear.Windows.Controls;

namespace A
{
  #region ViewTool

  internal sealed class NJE : AnnotationTool
  {
    public NJE(AnnotationToolManager pnl) : base(pnl)
    {
      bool redraw = T();
    }

    public override void I(double x, double y)
    {
    }

    public override void J(double x, double y)
    {
    }

    public override void K(double x, double y)
    {
    }

    public override void L(double doubleX, double doubleY)
    {
      this.B.K(doubleX, doubleY);
    }
    
    // Handles losing focus
    internal override void M(object sender, EventArgs e)
    {
    }
  }

  #endregion

}
