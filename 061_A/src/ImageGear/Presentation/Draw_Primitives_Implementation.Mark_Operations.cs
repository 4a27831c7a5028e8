/*
 * Draws and hit-tests the annotation marks of a page display, on both the ART page and an internal
 * overlay page. Each entry point builds three contexts: a pre-scaled one for marks in device
 * coordinates, a direct one for the rest, and a DisplayDrawARTContext. That last context carries
 * page settings, plus MarkID and selection reset for every mark. Drawing walks the mark collection
 * in order between OnBeginDrawDisplay and OnEndDrawDisplay. Hit testing walks it in reverse, so
 * the mark drawn last is found first. On the ART page, access rights and hidden groups filter
 * marks out; the overlay methods apply neither check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART;

namespace ImageGear.Presentation
{
  internal class ImGearPageDisplayControlMarkOperations : IImGearPageDisplayControlMarkOperations
  {
    public ImGearPageDisplayControlMarkOperations()
    {
    }

    #region IImGearPageDisplayControlMarkOperations Members

    /// <summary>
    /// Does nothing when the display has no ART page. Image and popup-text marks are drawn even
    /// when they are not Visible, while selection handles are added only for selected marks that
    /// are Visible.
    /// </summary>
    public virtual void DrawMarks(IImGearScrollableView control, ImGearPageDisplay PageDisplay, DrawContext drawContext, int scale, int marginsScale, bool IsSelected, object state, double handlerRadius, bool highlightSelected, double capRadiusScale)
    {
      if (PageDisplay.ARTPage != null)
      {
        // All three contexts are built on every call. The pre-scaled one is used only for
        // DEVICE_COORD marks when the display has an image page.
        DrawGearContext PreScaleGearContext = 
          new PreScaledGearContext(control, PageDisplay, PageDisplay.ARTPage as ImGearARTPage, drawContext, scale, marginsScale, capRadiusScale);
        DrawGearContext DirectGearContext = new DirectDrawGearContext(drawContext);
        DrawARTContext DirectDrawARTContext = 
          new DisplayDrawARTContext(drawContext, control, state as ImGearDisplayScaleSettings);

        ImGearARTPage pPage = PageDisplay.ARTPage as ImGearARTPage;

        if (pPage != null)
        {
          // This early return comes before OnBeginDrawDisplay, so the begin and end calls stay
          // paired.
          if (pPage.AccessController != null)
          {
            if (!pPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.View))
            {
              return;
            }
          }

          DirectDrawARTContext.AspectKind = pPage.AspectKind;
          DirectDrawARTContext.PopupTextIcon = pPage.PopupTextIcon;

        }

        if (PageDisplay.Page != null)
        {
          if (PageDisplay.Page.DIB != null)
          {
            // ImageResolution is set only when the page has a DIB; otherwise the context keeps its
            // default.
            DirectDrawARTContext.ImageResolution = PageDisplay.Page.DIB.ImageResolution;
          }
        }

        ImGearARTPage.MarkImplementation.OnBeginDrawDisplay(DirectDrawARTContext);

        if (pPage != null)
        {
          // The list is sorted ascending, or null when no hidden group exists. BinarySearch below
          // relies on that order.
          List<int> hiddenGroupMarks = GetHiddenGroupMarksIndexes(pPage.Groups);

          foreach (ImGearARTPageMarkPair pair in ((ImGearARTPage)PageDisplay.ARTPage).MarkColl)
          {
            if (pPage.AccessController != null)
            {
              if (!pPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.View, pair.Mark))
              {
                continue;
              }
            }


            if (hiddenGroupMarks != null && hiddenGroupMarks.Count > 0)
            {
              // Removing an entry keeps the list sorted, and later searches run over fewer ids.
              int foundIndex = hiddenGroupMarks.BinarySearch(pair.MarkId);
              if (foundIndex >= 0)
              {
                hiddenGroupMarks.RemoveAt(foundIndex);
                continue;
              }
            }


            if (pair.Mark.Visible || pair.Mark is ImGearARTImage ||
              (pair.Mark is ImGearARTPopupText))
            {
              DrawGearContext DrawContext = DirectGearContext;
              // DEVICE_COORD marks switch to the pre-scaled context only when an image page
              // exists; otherwise they fall back to the direct context.
              if (pair.CoordinatesType == ImGearARTCoordinatesType.DEVICE_COORD)
              {
                if (PageDisplay.Page != null)
                {
                  DrawContext = PreScaleGearContext;
                }
              }

              // The ART context is shared by every mark, so MarkID and the selection flag must be
              // reset before each draw.
              DirectDrawARTContext.MarkID = pair.MarkId;
              DirectDrawARTContext.IsMarkSelected = pair.IsSelected;

              pair.Mark.OnDrawDisplay(DirectDrawARTContext, DrawContext);

              // For blurred marks, the element the mark just added is taken as the last child of
              // the context's TempMarksCanvas. This block must therefore run right after that
              // mark's OnDrawDisplay. The mask is rendered from the overlay canvas, with the page
              // background color passed only when that overlay is the control template's temp
              // canvas.
              if (Controls.ImGearBlurEffect.IsBlurredMark(pair.Mark))
              {
                System.GC.Collect();

                Controls.ImGearBlurEffect blurEffect = new Controls.ImGearBlurEffect();

                Canvas overlay = ((IImGearDisplayClassPrivate)drawContext).TempMarksCanvas;
                // The canvas is null when no control is given, so in that case null is passed
                // instead of the background color.
                Canvas canvas = (control != null) ? (Canvas)((Control)control).Template.FindName("TempMarksCanvasTemplateName", (FrameworkElement)control) : null;

                Canvas markCanvas = ((DisplayDrawARTContext)DirectDrawARTContext).TempMarksCanvas;
                FrameworkElement element = (FrameworkElement)(markCanvas.Children[markCanvas.Children.Count - 1]);

                blurEffect.MaskBrush = new ImageBrush(blurEffect.Convert(overlay, element, (overlay == canvas) ? PageDisplay.Background.Color : null));

                element.Effect = (Effect)blurEffect;
              }

              if (pair.IsSelected)
              {
                if (pair.Mark.Visible)
                {
                  ImGearARTPage.MarkImplementation.OnDrawHandlers(pair.Mark, DirectDrawARTContext, DrawContext, handlerRadius, highlightSelected);
                }
              }
            }
          }
        }

        ImGearARTPage.MarkImplementation.OnEndDrawDisplay(DirectDrawARTContext);
      }
    }

    /// <summary>
    /// Draws InternalARTPage with no access-rights, hidden-group, aspect, resolution or blur
    /// handling. Invisible marks are skipped unless they are ImGearARTImage. Handles are drawn only
    /// for marks that are selected and Visible, and only when handlerRadius is positive.
    /// </summary>
    public virtual void DrawOverlayMarks(IImGearScrollableView control, ImGearPageDisplay PageDisplay, DrawContext drawContext, int scale, int marginsScale, bool IsSelected, object state, double handlerRadius, bool highlightSelected, double capRadiusScale)
    {
      if (PageDisplay.InternalARTPage != null)
      {
        DrawGearContext PreScaleGearContext =
          new PreScaledGearContext(control, PageDisplay, PageDisplay.InternalARTPage as ImGearARTPage, drawContext, scale, marginsScale, capRadiusScale);
        DrawGearContext DirectGearContext = new DirectDrawGearContext(drawContext);
        DrawARTContext DirectDrawARTContext =
          new DisplayDrawARTContext(drawContext, control, state as ImGearDisplayScaleSettings);

        ImGearARTPage.MarkImplementation.OnBeginDrawDisplay(DirectDrawARTContext);

        foreach (ImGearARTPageMarkPair pair in ((ImGearARTPage)PageDisplay.InternalARTPage).MarkColl)
        {
          if (!pair.Mark.Visible)
          {
            if (!(pair.Mark is ImGearARTImage))
            {
              continue;
            }
          }

          DrawGearContext DrawContext = DirectGearContext;
          if (pair.CoordinatesType == ImGearARTCoordinatesType.DEVICE_COORD)
          {
            if (PageDisplay.Page != null)
            {
              DrawContext = PreScaleGearContext;
            }
          }

          DirectDrawARTContext.MarkID = pair.MarkId;
          DirectDrawARTContext.IsMarkSelected = pair.IsSelected;

          pair.Mark.OnDrawDisplay(DirectDrawARTContext, DrawContext);

          if ((pair.IsSelected) && (pair.Mark.Visible) && (handlerRadius > 0.0))
          {
            ImGearARTPage.MarkImplementation.OnDrawHandlers(pair.Mark, DirectDrawARTContext, DrawContext, handlerRadius, highlightSelected);
          }
        }

        ImGearARTPage.MarkImplementation.OnEndDrawDisplay(DirectDrawARTContext);
      }
    }

    /// <summary>
    /// Returns the id of the last-drawn visible mark that reports Hit at point. It returns -1 when
    /// nothing hits, when the page denies View, or when there is no ART page. Unlike drawing,
    /// DEVICE_COORD marks use the pre-scaled context even without an image page, and invisible
    /// image or popup-text marks are never hit.
    /// </summary>
    public virtual int HitTest
    (
        ImGearDoublePoint point, IImGearScrollableView control, ImGearPageDisplay PageDisplay, DrawContext drawContext,
        int scale, int marginsScale, bool point_physical_coords, double capRadiusScale
    )
    {
      DrawGearContext PreScaleGearContext =
        new PreScaledGearContext(control, PageDisplay, (ImGearARTPage)PageDisplay.ARTPage, drawContext, scale, marginsScale, capRadiusScale);
      DrawGearContext DirectGearContext = new DirectDrawGearContext(drawContext);
      DrawARTContext DirectDrawARTContext = new DisplayDrawARTContext(drawContext);

      ImGearARTPage pPage = PageDisplay.ARTPage as ImGearARTPage;

      if (pPage != null)
      {
        if (pPage.AccessController != null)
        {
          if (!pPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.View))
          {
            return -1;
          }
        }

        DirectDrawARTContext.AspectKind = pPage.AspectKind;

      }

      if (PageDisplay.Page != null)
      {
        if (PageDisplay.Page.DIB != null)
        {
          DirectDrawARTContext.ImageResolution = PageDisplay.Page.DIB.ImageResolution;
        }
      }

      if (PageDisplay.ARTPage != null)
      {
        List<int> hiddenGroupMarks = GetHiddenGroupMarksIndexes(((ImGearARTPage)PageDisplay.ARTPage).Groups);

        // The loop runs from the end so that the topmost mark is tested first and the first Hit
        // wins.
        for (int i = ((ImGearARTPage)PageDisplay.ARTPage).MarkColl.Count - 1; i >= 0; i--)
        {
          ImGearARTPageMarkPair pair = ((ImGearARTPage)PageDisplay.ARTPage).MarkColl[i];

          if (pPage.AccessController != null)
          {
            if (!pPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.View, pair.Mark))
            {
              continue;
            }
          }

          if (hiddenGroupMarks != null && hiddenGroupMarks.Count > 0)
          {
            int foundIndex = hiddenGroupMarks.BinarySearch(pair.MarkId);
            if (foundIndex >= 0)
            {
              hiddenGroupMarks.RemoveAt(foundIndex);
              continue;
            }
          }

          if (pair.Mark.Visible)
          {
            DrawGearContext DrawContext = DirectGearContext;
            if (pair.CoordinatesType == ImGearARTCoordinatesType.DEVICE_COORD)
            {
              DrawContext = PreScaleGearContext;
            }

            DirectDrawARTContext.MarkID = pair.MarkId;
            DirectDrawARTContext.IsMarkSelected = pair.IsSelected;

            // point_physical_coords is passed through unchanged, and each mark interprets the
            // point accordingly.
            ImGearARTMarkHitTest result =
              pair.Mark.OnHitTestDisplay(
                point, DirectDrawARTContext, DrawContext, point_physical_coords
              );

            if (result == ImGearARTMarkHitTest.Hit)
            {
              return pair.MarkId;
            }
          }
        }
      }

      return -1;
    }

    /// <summary>
    /// Runs the same reverse search over InternalARTPage, without access or group filtering. It
    /// returns the first hitting mark id, or -1.
    /// </summary>
    public virtual int OverlayHitTest
    (
        ImGearDoublePoint point, IImGearScrollableView control, ImGearPageDisplay PageDisplay, DrawContext drawContext,
        int scale, int marginsScale, bool point_physical_coords, double capRadiusScale
    )
    {
      DrawGearContext PreScaleGearContext =
        new PreScaledGearContext(control, PageDisplay, (ImGearARTPage)PageDisplay.InternalARTPage, drawContext, scale, marginsScale, capRadiusScale);
      DrawGearContext DirectGearContext = new DirectDrawGearContext(drawContext);
      DrawARTContext DirectDrawARTContext = new DisplayDrawARTContext(drawContext);

      if (PageDisplay.InternalARTPage != null)
      {
        for (int i = ((ImGearARTPage)PageDisplay.InternalARTPage).MarkColl.Count - 1; i >= 0; i--)
        {
          ImGearARTPageMarkPair pair = ((ImGearARTPage)PageDisplay.InternalARTPage).MarkColl[i];

          if (pair.Mark.Visible)
          {
            DrawGearContext DrawContext = DirectGearContext;
            if (pair.CoordinatesType == ImGearARTCoordinatesType.DEVICE_COORD)
            {
              DrawContext = PreScaleGearContext;
            }

            DirectDrawARTContext.MarkID = pair.MarkId;
            DirectDrawARTContext.IsMarkSelected = pair.IsSelected;

            ImGearARTMarkHitTest result =
              pair.Mark.OnHitTestDisplay(
                point, DirectDrawARTContext, DrawContext, point_physical_coords
              );

            if (result == ImGearARTMarkHitTest.Hit)
            {
              return pair.MarkId;
            }
          }
        }
      }

      return -1;
    }

    #region Private Member Functions

    /// <summary>
    /// Collects the ids of marks in groups that are not Visible and sorts them ascending. It
    /// returns null when no group is hidden, and an empty list when the hidden groups hold no
    /// marks. Groups whose own controller denies View are skipped, so their marks are not added.
    /// Example: hidden groups holding ids {7,3} and {5} give [3,5,7].
    /// </summary>
    private List<int> GetHiddenGroupMarksIndexes(ImGearARTGroupArray markGroups)
    {
      List<int> hiddenGroupMarks = null;

      foreach (ImGearARTGroup group in markGroups)
      {
        if (group.AccessController != null)
        {
          if (!group.AccessController.IsAccessAllowed(ImGearARTAccessRights.View, group))
          {
            continue;
          }
        }

        if (!group.Visible)
        {
          if (hiddenGroupMarks == null)
          {
            hiddenGroupMarks = new List<int>();
          }

          for (int j = 0; j < group.Count; j++)
          {
            ImGearARTPageMarkPair pair = group.MarkPairAt(j);
            hiddenGroupMarks.Add(pair.MarkId);
          }
        }
      }

      if (hiddenGroupMarks != null && hiddenGroupMarks.Count > 0)
      {
        hiddenGroupMarks.Sort();
      }

      return hiddenGroupMarks;
    }

    #endregion

    #endregion

  }
}
