using System;
using System.Windows;
using System.Windows.Controls;
using ImageGear.Display;

namespace A
{
  /// <summary>
  /// Provides the Canvas used as a reference layer for a display.
  /// </summary>
  internal class ReferenceLayerContext : K
  {
    private Canvas layerCanvas;
    private readonly string namePrefix = "_ImageGearReferenceLayerDisplay_";
    private IImGearScrollableView scrollableView;
    private ImGearDisplayScaleSettings scaleSettings;

    /// <summary>
    /// Initializes a new instance of the reference layer class using the specified display.
    /// </summary>
    /// <param name="display">The display that owns this helper object.</param>
    public ReferenceLayerContext(MBB display)
      : base(display)
    {
      // A display that is not an IVD gets a detached canvas. An IVD whose FB is null leaves the
      // canvas null.
      if (display is IVD)
      {
        IVD viewDisplay = (IVD) display;
        if (viewDisplay.FB != null)
        {
          Canvas canvas = this.FindLayerCanvas(viewDisplay.FB);
          if (canvas != null)
          {
            this.layerCanvas = canvas;
            // An existing layer is raised to ZIndex 1 only when its value is 0 or below, so a
            // higher value someone set stays as it is.
            if ((int) this.layerCanvas.GetValue(Panel.ZIndexProperty) <= 0)
            {
              this.layerCanvas.SetValue(Panel.ZIndexProperty, 1);
              return;
            }
          }
          else
          {
            this.layerCanvas = new Canvas();
            // The unique name is given only when the container's Name is non-null. Format "N"
            // gives 32 hex digits with no hyphens.
            if (viewDisplay.FB.Name != null)
            {
              Guid guid = Guid.NewGuid();
              this.layerCanvas.Name = this.namePrefix + guid.ToString("N");
            }
            // Being added last, the new layer is drawn above earlier siblings that have the same
            // ZIndex.
            viewDisplay.FB.Children.Add((UIElement) this.layerCanvas);
            return;
          }
        }
      }
      else
        this.layerCanvas = new Canvas();
    }

    /// <summary>
    /// Initializes a new instance of the reference layer class with the specified display, scrollable view, and scale settings.
    /// </summary>
    /// <param name="display">The display that owns this helper object.</param>
    /// <param name="scrollableView">The object to keep track of.</param>
    /// <param name="scaleSettings">The scale settings to use when calculating scaled image coordinates.</param>
    public ReferenceLayerContext(MBB display, IImGearScrollableView scrollableView, ImGearDisplayScaleSettings scaleSettings)
      : this(display)
    {
      // Both are set after the layer canvas is resolved, so the lookup never depends on them.
      this.ScrollableView = scrollableView;
      this.L = scaleSettings;
    }

    /// <summary>
    /// Gets the Canvas object.
    /// </summary>
    public Canvas K
    {
      get
      {
        return this.layerCanvas;
      }
    }

    /// <summary>
    /// Gets or sets the IImGearScrollableView to keep track of.
    /// </summary>
    public IImGearScrollableView ScrollableView
    {
      get
      {
        return this.scrollableView;
      }
      set
      {
        this.scrollableView = value;
      }
    }

    /// <summary>
    /// Gets or sets the scale settings to use when calculating scaled image coordinates.
    /// </summary>
    public ImGearDisplayScaleSettings L
    {
      get
      {
        return this.scaleSettings;
      }
      set
      {
        this.scaleSettings = value;
      }
    }

    private Canvas FindLayerCanvas(Canvas parent)
    {
      Canvas canvas = (Canvas) null;
      foreach (UIElement uiElement in parent.Children)
      {
        Canvas childCanvas = uiElement as Canvas;
        if (childCanvas != null)
        {
          string str = childCanvas.Name;
          // A name must be strictly longer than the prefix, so a canvas named exactly the prefix
          // is not matched. When several canvases match, the last one in child order wins.
          if (str != null && str.Length > this.namePrefix.Length && str.Substring(0, this.namePrefix.Length) == this.namePrefix)
            canvas = uiElement as Canvas;
        }
      }
      return canvas;
    }
  }
}
