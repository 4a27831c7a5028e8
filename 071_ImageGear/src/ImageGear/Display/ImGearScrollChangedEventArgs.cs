/*
 * Carries the details of a scroll bar change to event handlers: the kind of change, which bar
 * changed, its scroll information and three flags. All values are set once by the constructor and
 * exposed through read-only properties, so handlers can read them but not change them.
 */
namespace ImageGear.Display
{
	public class ImGearScrollChangedEventArgs : System.EventArgs
	{
		private ImGearScrollChangeType scrollChangeType;

		private ImGearScrollBarType scrollBarType;

		private ImGearScrollInfo scrollInfo;

		private bool redraw;

		private bool isEnabled;

		private bool isVisible;

		public ImGearScrollChangedEventArgs(ImGearScrollChangeType scrollChangeType, ImGearScrollBarType scrollBarType, ImGearScrollInfo scrollInfo, bool redraw, bool isEnabled, bool isVisible)
		{
			this.scrollChangeType = scrollChangeType;
			this.scrollBarType = scrollBarType;
			this.scrollInfo = scrollInfo;
			this.redraw = redraw;
			this.isEnabled = isEnabled;
			this.isVisible = isVisible;
		}

		public ImGearScrollChangeType ScrollChangeType => this.scrollChangeType;

		public ImGearScrollBarType ScrollBarType => this.scrollBarType;

		public ImGearScrollInfo ScrollInformation => this.scrollInfo;

		public bool Redraw => this.redraw;

		public bool IsEnabled => this.isEnabled;

		public bool IsVisible => this.isVisible;
	}
}
