using System;

namespace ImageGear.TWAIN
{
    /// <summary>
    /// Data of the event raised upon transferring an image (see ImGearTWAINAfterPageEventHandler).
    /// </summary>
    public class ImGearTWAINAfterPageEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Data of the event raised prior to transferring an image (see ImGearTWAINBeforePageEventHandler).
    /// </summary>
    public class ImGearTWAINBeforePageEventArgs : EventArgs
    {
    }
}
