/*
 * An observable list of toolbar entries that raises change notifications when entries are added or
 * removed.
 */
using System.Collections.ObjectModel;

namespace ImageGear.Windows.Controls
{
    public class ImGearPageViewToolCollection : System.Collections.ObjectModel.ObservableCollection<ImGearPageViewTool>
    {
        public ImGearPageViewToolCollection()
            : base()
        {}
    }
}
