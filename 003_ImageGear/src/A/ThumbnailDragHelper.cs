/*
 * Turns the selected, file-backed thumbnails of a list into a file-drop drag. When the drop target
 * reports a move, those items are then deleted from the owner control. PrepareDrag arms a one-shot
 * flag, and the next StartDrag call made with the left button down consumes it. IsDragging is true
 * only while DoDragDrop is running.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.IO;

namespace A
{
	internal class ThumbnailDragHelper
	{
		private bool dragPending;

		private bool dragging;

		public bool IsDragging
		{
			get
			{
				return dragging;
			}
		}

		public void PrepareDrag()
		{
			dragPending = true;
		}

		/// <summary>
		/// Makes two passes over items. The first counts the non-null selected items that have a
		/// source file, so the path array is sized exactly. The second fills the array with their
		/// paths in list order. Returns null when no item qualifies, and StartDrag then does
		/// nothing.
		/// </summary>
		private IDataObject CreateDataObject(bool move, ObservableCollection<ImageGear.WPF.ImGearThumbnailItem> items)
		{
			int num = 0;
			foreach (ImageGear.WPF.ImGearThumbnailItem item in items)
			{
				if (item != null)
				{
					if (item.Selected)
					{
						if (item.Source != null && item.Source.File != null)
						{
							num++;
						}
					}
				}
			}
			string[] array = new string[num];
			int num2 = 0;
			foreach (ImageGear.WPF.ImGearThumbnailItem item2 in items)
			{
				if (item2 != null)
				{
					if (item2.Selected)
					{
						if (item2.Source != null && item2.Source.File != null)
						{
							array[num2++] = item2.Source.File.Path;
						}
					}
				}
			}
			if (array != null && array.Length != 0)
			{
				IDataObject dataObject = new DataObject(DataFormats.FileDrop, array);
				return dataObject;
			}
			return null;
		}

		public bool StartDrag(ImageGear.WPF.ImGearThumbnailCtl owner, ObservableCollection<ImageGear.WPF.ImGearThumbnailItem> items, MouseEventArgs e)
		{
			if (dragPending)
			{
				if (e.LeftButton == MouseButtonState.Pressed)
				{
					dragPending = false;
					IDataObject data = CreateDataObject(false, items);
					dragging = data != null;
					if (data != null)
					{
						// DoDragDrop blocks until the drop finishes, and only a Move result
						// removes the dragged items.
						DragDropEffects dragDropEffects = DragDrop.DoDragDrop(owner, data, DragDropEffects.Copy | DragDropEffects.Move);
						dragging = false;
						if (dragDropEffects == DragDropEffects.Move)
						{
							System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
							// Selected items are gathered into a separate list, scanning from last
							// to first, before any DeleteItem call. This keeps the scan from
							// walking a collection that deleting is changing.
							for (int i = items.Count - 1; i >= 0; i--)
							{
								if (items[i].Selected)
								{
									arrayList.Add(items[i]);
								}
							}
							for (int j = 0; j < arrayList.Count; j++)
							{
								owner.DeleteItem((ImageGear.WPF.ImGearThumbnailItem)arrayList[j]);
							}
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
