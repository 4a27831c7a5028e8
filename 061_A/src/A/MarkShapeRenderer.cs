using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using ImageGear.ART;
using ImageGear.Core;

namespace A
{

  /// <summary>
  /// Class from which all derive that create and maintain the 
  /// program elements for one ImGearARTMark and its corresponding 
  /// WPF shapes.
  /// </summary>
  /// <typeparam name="TMark">
  /// TMark must be a class that derives from ImGearARTMark. It exposes 
  /// all the data required to draw the specific vector annotation.
  /// </typeparam>
  /// <typeparam name="T1">
  /// The type returned when the display list is created.
  /// </typeparam>
  internal abstract class MarkShapeRenderer<TMark, T1> where TMark : ImGearARTMark
  {
    private TMark m_Mark;
    private ReferenceLayerContext m_Parameters;
    private G m_Converter;

    #region - Ctor -

    /// <summary>
    /// Constructor. 
    /// Initializes all data members.
    /// </summary>
    public MarkShapeRenderer(TMark mark, ReferenceLayerContext parameters, G converter)
    {
      Mark = mark;
      Parameters = parameters;
      Converter = converter;
    }

    #endregion

    #region - Properties -

    /// <summary>
    /// Mark, Parameters and Converter are set only in the constructor and are read-only to derived
    /// classes.
    /// </summary>
    protected TMark Mark
    {
      get { return m_Mark; }
      private set { m_Mark = value; }
    }

    protected ReferenceLayerContext Parameters
    {
      get { return m_Parameters; }
      private set { m_Parameters = value; }
    }

    protected G Converter
    {
      get { return m_Converter; }
      private set { m_Converter = value; }
    }

    #endregion

    #region - Abstract Methods -

    /// <summary>
    /// Create and return the display list.
    /// </summary>
    /// <returns>The marks display list.</returns>
    protected abstract T1 E(IList<UIElement> list);

    #endregion

    #region - Virtual Methods -

    /// <summary>
    /// Create and return the shape that highlights the given mark's shape.
    /// Override this method if the given mark's shape can be highlighted.
    /// </summary>
    /// <returns>Highlighted shape, is null if the given 
    /// mark's shape cannot be highlighted.</returns>
    protected virtual Shape F()
    {
      return null;
    }

    /// <summary>
    /// Create and return the shape that represents selected mark's shape.
    /// Override this method if the given mark's shape can be selected.
    /// </summary>
    /// <returns>Selected shape, is null if the given mark cannot be selected.</returns>
    protected virtual Shape G()
    {
      return null;
    }

    #endregion

    #region - Non-Virtual Methods -

    /// <summary>
    /// Sets mark's visibility according to the mark's visibility data.
    /// </summary>
    private void ApplyVisibility(IList<UIElement> list)
    {
      // Every element in the list gets the mark's visibility, including elements that were already
      // in the list before this call.
      IEnumerator<UIElement> iter = list.GetEnumerator();

      while (iter.MoveNext())
        iter.Current.Visibility = (Mark.Visible ? Visibility.Visible : Visibility.Collapsed);
    }

    /// <summary>
    /// Called before any elements are added to the canvas.
    /// </summary>
    protected virtual void H(Canvas parent) { }

    /// <summary>
    /// Called after all elements are added to the canvas.
    /// </summary>
    protected virtual void I(Canvas parent) { }

    /// <summary>
    /// Create the display list for the given mark and the given
    /// ImGearPointConverter
    /// </summary>
    public void FB(IList<UIElement> list)
    {
      // ask for highlight mark, if any
      Shape highlights = this.F();
      if (null != highlights)
        list.Add(highlights);

      // ask for selected mark, if any
      Shape selection = this.G();
      if (null != selection)
        list.Add(selection);

      E(list);

      // set visibility according to out mark's visible state
      ApplyVisibility(list);
    }

    /// <summary>
    /// Create the UIElements that represent this mark and add them to the canvas.
    /// </summary>
    public void E()
    {
      List<UIElement> list = new List<UIElement>();
      H(Parameters.K);

      // add mark to display list
      FB(list);

      // move UIElements to Canvas
      foreach (UIElement i in list)
        Parameters.K.Children.Add(i);

      I(Parameters.K);
    }
    #endregion

    protected static void SetDashPattern(DoubleCollection dashArray, ImGearARTPenStyle style)
    {
      // With no pattern for the style the existing dashes are cleared, giving a solid line;
      // otherwise the entries are appended without clearing, so the collection should start empty.
      double[] dashPattern = GeometryHelper.GetDashPattern(style);
      if (null == dashPattern)
      {
        dashArray.Clear();
        return;
      }

      for (int i = 0; i < dashPattern.Length; i++)
        dashArray.Add(dashPattern[i]);
    }
  }

}
