using System.Collections.ObjectModel;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Provides a collection of items to add to the context menu of
    /// <see cref="ImGearPageDisplayControl"/>. This class is part of
    /// <see cref="ImGearCustomMarkMenuItemDictionary"/> which you can use to
    /// extend the context menu with custom actions.
    ///
    /// <para><b>Class Library:</b> ImageGear.Windows.Controls.dll</para>
    /// <para><b>Namespace:</b> ImageGear.Windows.Controls</para>
    /// <para><b>Class:</b> ImGearCustomMarkMenuItemCollection</para>
    /// </summary>
    /// <seealso cref="ImGearCustomMarkMenuItemDictionary"/>
    public class ImGearCustomMarkMenuItemCollection :
            ObservableCollection<object>
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ImGearCustomMarkMenuItemCollection()
        {
        }
    }
}
