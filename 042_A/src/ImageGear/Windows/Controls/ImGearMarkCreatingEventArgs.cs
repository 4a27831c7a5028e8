using ImageGear.ART;
using System;

namespace ImageGear.Windows.Controls
{
	/// <summary>
	/// Arguments sent when a mark is being created.
	/// </summary>
	public class ImGearMarkCreatingEventArgs : EventArgs
	{
		/// <summary>
		/// Handlers may replace the mark, so read Mark after raising the event.
		/// </summary>
		private ImGearARTMark _mark;
		/// <summary>
		/// Defaults to false, so the mark is created unless a handler sets Cancel.
		/// </summary>
		private bool _cancel = false;

		/// <summary>
		/// Initializes a new instance of the  <see cref="ImGearMarkCreatingEventArgs"/> class.
		/// </summary>
		/// <param name="mark"><para>Mark.</para></param>
		public ImGearMarkCreatingEventArgs(ImGearARTMark mark)
		{
			_mark = mark;
		}

		/// <summary>
		/// <para>The mark being created.</para>
		/// </summary>
		public ImGearARTMark Mark
		{
			get
			{
				return _mark;
			}
			set
			{
				_mark = value;
			}
		}

		/// <summary>
		/// <para>If true, the mark will not be created.</para>
		/// </summary>
		public bool Cancel
		{
			get
			{
				return _cancel;
			}
			set
			{
				_cancel = value;
			}
		}
	}
}
