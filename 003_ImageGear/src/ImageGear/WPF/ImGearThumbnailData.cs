using System;
using System.Windows.Controls;
using ImageGear.Core;

namespace ImageGear.WPF
{
    /// <summary>
    /// Represents delegate of event handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ImGearThumbnailAfterLoadEventHandler (object sender, ImGearThumbnailAfterLoadEventArgs e);

    /// <summary>
    /// Represents delegate of event handler that informs about thumbnail adding.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ImGearThumbnailBeforeLoadEventHandler (object sender, ImGearThumbnailBeforeLoadEventArgs e);

    /// <summary>
    /// Represents delegate of event handler that informs about thumbnail Action.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ImGearThumbnailItemEventHandler (object sender, ImGearThumbnailItemEventArgs e);
}
