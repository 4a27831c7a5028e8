using System;
using System.Collections;
using System.Collections.Generic;
using ImageGear.Windows.Forms;

namespace A
{
    /// <summary>
    /// The page views linked to one reference line of an MPR controller. Every change to the
    /// collection raises B, so the controller can add or remove its line.
    /// </summary>
    internal class AGB : ICollection<ImGearPageView>
    {
        internal delegate void ZFB(object sender, EventArgs e);

        internal event ZFB B;

        private readonly List<ImGearPageView> views = new List<ImGearPageView>();

        public int Count
        {
            get { return views.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(ImGearPageView item)
        {
            views.Add(item);
            OnChanged();
        }

        public bool Remove(ImGearPageView item)
        {
            bool removed = views.Remove(item);
            if (removed)
                OnChanged();
            return removed;
        }

        public void Clear()
        {
            views.Clear();
            OnChanged();
        }

        public bool Contains(ImGearPageView item)
        {
            return views.Contains(item);
        }

        public void CopyTo(ImGearPageView[] array, int arrayIndex)
        {
            views.CopyTo(array, arrayIndex);
        }

        public IEnumerator<ImGearPageView> GetEnumerator()
        {
            return views.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return views.GetEnumerator();
        }

        private void OnChanged()
        {
            if (B != null)
                B(this, EventArgs.Empty);
        }
    }
}
