using System;
using System.Windows.Input;

namespace ImageGear.ART.Windows.Controls
{
  /// <summary>
  /// Provides data for the PageView.ArtMouseMove 
  /// event, and the MarkCollection.ArtMouseMove.
  /// </summary>
  /// <remarks>
  /// <para>Use the ArtMouseEventArgs.EventData property to retrieve 
  /// information about the Input.MouseEventArgs object associated with 
  /// the event.</para>
  /// </remarks>
  /// <remarks>
  /// <note>This class will be removed from the public API in a future release. The annotation user interface can now be accessed directly through the PageView control by referencing the ImageGear.Windows.Controls.Art.dll assembly. This change is in part to help to reduce the size of the ImageGear for .NET Framework installer.
  /// </note>
  /// </remarks>
  [Obsolete("This class will be removed from the public API in a future release. The annotation user interface can now be accessed directly through the PageView control by referencing the ImageGear.Windows.Controls.Art.dll assembly.")]
  public class ArtMouseEventArgs : EventArgs
  {
    /// <summary>
    /// Holds the mark this event refers to.
    /// </summary>
    private ImGearARTMark mark;
    /// <summary>
    /// The WPF mouse event data is kept as passed, with no copy or check.
    /// </summary>
    private MouseEventArgs eventData;
    /// <summary>
    /// Internal, so only this assembly raises these events. Neither argument is checked for null.
    /// </summary>
    internal ArtMouseEventArgs(ImGearARTMark mark, MouseEventArgs args)
    {
      this.mark = mark;
      this.eventData = args;
    }

    /// <summary>
    /// Gets the annotation (mark) to which the user interface event 
    /// applies.
    /// </summary>
    public ImGearARTMark Mark
    {
      get
      {
        return mark;
      }
    }

    ///<summary>
    ///Gets the Input.MouseEventArgs that holds additional information 
    ///about the event. </summary>
    public MouseEventArgs EventData
    {
      get
      {
        return eventData;
      }
    }
  }
}
