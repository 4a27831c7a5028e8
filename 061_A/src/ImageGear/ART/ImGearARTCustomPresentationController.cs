using System.Collections.Generic;

namespace ImageGear.ART {
  /// <summary>
  /// Provides a base class for creating custom ART presentation controllers.
  /// </summary>
  public abstract class ImGearARTCustomPresentationController : ImGearARTCustomController {
    /// <summary>
    /// Implements drawing ART mark to the presentation area. 
    /// </summary>
    /// 
    /// <param name="mark">The mark to be processed.</param>
    /// <param name="presentationState">An <b>ImGearARTPresentationState</b>
    /// object that provides access to various properties of presentation.</param>
    public abstract void Draw( ImGearARTCustomMark mark,
      ImGearARTPresentationState presentationState );

    /// <summary>
    /// Performs a hit test when the mouse cursor passes over an ART mark in the presentation area.
    /// </summary>
    /// 
    /// <param name="mark">The mark to be processed.</param>
    /// <param name="presentationState">An <b>ImGearARTPresentationState</b>
    /// object that provides access to various properties of presentation.</param>
    /// <param name="devicePoint">The mouse cursor location specified in device
    /// (pixel) coordinates.</param>
    /// 
    /// <returns>An <b>ImGearARTMarkHitTest</b> value that holds the result of the hit test.</returns>
    /// 
    /// <remarks>
    /// The <b>HitTest</b> method is more complicated than the <b>Draw</b> method because it must
    /// deside if the mouse cursor is above an object, calculate the precision of the hit test (to
    /// tolerate some error), determine what action occurred (e.g. a left mouse button click) and
    /// generate the response (visible in the interactive mode only). The cursor may be in one of the
    /// three different states: moving through the mark, above the mark's handle, or above the vertex
    /// or the edge of the mark. For the first case, <b>HitTest</b> should return a negative number. If
    /// the cursor is over the handle, <b>HitTest</b> should return zero. If the cursor is above a
    /// vertex, <b>HitTest</b> should return the number of the vertex (positive number, begins from 1).
    /// If the cursor is above an edge, <b>HitTest</b> should return a number less than (-1), which
    /// means that the cursor is above the edge with number (-<paramref name="hitTest" />)-2 (the
    /// first edge is #0).
    /// </remarks>
    public abstract ImGearARTMarkHitTest HitTest( ImGearARTCustomMark mark,
      ImGearARTPresentationState presentationState, ImageGear.Core.ImGearDoublePoint devicePoint );

    /// <summary>
    /// Initializes a new instance of the <b>ImGearARTCustomPresentationController</b> class.
    /// </summary>
    protected ImGearARTCustomPresentationController() {
    }

    #region Class members

    /// <summary>
    /// The registry is keyed by user type string. Registration locks the dictionary, but lookup
    /// does not.
    /// </summary>
    static Dictionary<string, ImGearARTCustomPresentationController> registeredItems =
        new Dictionary< string, ImGearARTCustomPresentationController >();

    /// <summary>
    /// Returns the registered custom presentation controller.
    /// </summary>
    /// 
    /// <param name="userType">A string that identifies the custom controller.</param>
    /// 
    /// <returns>An <b>ImGearARTCustomPresentationController</b> object that represents the custom
    /// presentation controller.</returns>
    public static ImGearARTCustomPresentationController GetCustomController( string userType ) {
      // An unknown user type returns null rather than throwing.
      if ( registeredItems.ContainsKey( userType ) )
        return registeredItems[userType];
      return null;
    }

    /// <summary>
    /// Registers the custom presentation controller.
    /// </summary>
    /// 
    /// <param name="userType">A string to identify the custom controller.</param>
    /// <param name="controller">An <b>ImGearARTCustomPresentationController</b>
    /// object that represents the custom presentation controller to be registered.</param>
    public static void RegisterCustomController( string userType,
      ImGearARTCustomPresentationController controller ) {
      // Add throws if the user type is already registered, so each type can be registered only
      // once.
      lock ( registeredItems )
        registeredItems.Add( userType, controller );
    }

    #endregion

    #region Explicit implementation of internal members

    //-------------------------------------------
    // ImGearARTCustomController
    //-------------------------------------------

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal void Internal_Draw( ImGearARTCustomMark mark, A.K parameters,
      A.G converter ) {
      // A fresh presentation state wraps the internal parameters and converter on every call, so
      // one state should not be kept across calls.
      ImGearARTPresentationState presentationState =
          new ImGearARTPresentationState( parameters, converter );
      Draw( mark, presentationState );
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal ImGearARTMarkHitTest Internal_HitTest( ImGearARTCustomMark mark, A.K parameters,
      A.G converter, ImageGear.Core.ImGearDoublePoint devicePoint ) {
      ImGearARTPresentationState presentationState =
          new ImGearARTPresentationState( parameters, converter );
      return HitTest( mark, presentationState, devicePoint );
    }

    #endregion
  }
}
