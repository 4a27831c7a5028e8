using System.Collections.Generic;
using System.Windows;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Provides a string key and
    /// <see cref="ImGearCustomMarkMenuItemCollection"/>
    /// collections of menu items that can be used to extend the context menu of
    /// <see cref="ImGearPageDisplayControl"/> with custom actions.
    ///
    /// <para><b>Class Library:</b> ImageGear.Windows.Controls.dll</para>
    /// <para><b>Namespace:</b> ImageGear.Windows.Controls</para>
    /// <para><b>Class:</b> ImGearCustomMarkMenuItemDictionary</para>
    /// </summary>
    public class ImGearCustomMarkMenuItemDictionary :
            Dictionary<string, ImGearCustomMarkMenuItemCollection>

    {
        /// <summary>
        /// Constructs a new <see cref="ImGearCustomMarkMenuItemDictionary" /> instance.
        /// </summary>
        public ImGearCustomMarkMenuItemDictionary()
        {
        }
    }
}
