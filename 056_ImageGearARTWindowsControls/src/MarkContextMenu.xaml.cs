/*
 * Builds a WPF context menu for one annotation mark on a page view and applies the chosen edit to
 * that mark or to the page's selected marks. The constructor builds the menu and puts it in place
 * of the canvas's own context menu, keeping the old one so that closing the menu or setting IsOpen
 * to false puts it back. Text clipboard items appear only for text marks, and only when the
 * annotator's settings enable them. The constructor does not set Page, so the caller must assign
 * it; Cut and Copy enumerate Page without a null check. Each handler refreshes the view's
 * annotations, and most of them also close the menu.
 */
using IG.ART;
using ImageGear.Windows.Controls;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ImageGear.ART.Windows.Controls
{
	internal partial class MarkContextMenu : UserControl
	{

		Annotator annotator;
		ContextMenu PopupWindow;
		ContextMenu oldContextMenu;

		public MarkContextMenu( PageView View ,Annotator Annotator, ImGearARTMark mark)
		{
			this.InitializeComponent();

			this.View=View;
			this.annotator = Annotator;
			this.Mark=mark;

			WPF_CreateContextMenu();
		}
		void WPF_CreateContextMenu()
		{
			PopupWindow = new ContextMenu();
			// The previous menu is kept so Canvas_ContextMenuClosing and the IsOpen setter can
			// restore it.
			oldContextMenu = View.Canvas.ContextMenu;
			View.Canvas.ContextMenu = PopupWindow;

			MenuItem menu;

			if ((this.Mark as ImGearARTText) != null && annotator.Settings.IsTextClipboardEnabled)
			{
				menu = new MenuItem() { Header = "Cut Text" };
				menu.Click += btnCutText_Click;
				PopupWindow.Items.Add(menu);

				menu = new MenuItem() { Header = "Copy Text" };
				menu.Click += btnCopyText_Click;
				PopupWindow.Items.Add(menu);

				menu = new MenuItem() { Header = "Paste Text" };
				// Paste is always listed, but it is enabled and given a click handler only when
				// the clipboard holds text.
				if (Clipboard.ContainsText())
				{
					menu.IsEnabled = true;
					menu.Click += btnPasteText_Click;
					PopupWindow.Items.Add(menu);
				}
				else
				{
					menu.IsEnabled = false;
					PopupWindow.Items.Add(menu);
				}

				PopupWindow.Items.Add(new Separator());
			}

			menu = new MenuItem() { Header = "Cut" };
			menu.Click += btnCut_Click;
			PopupWindow.Items.Add(menu);

			menu = new MenuItem() { Header = "Copy" };
			menu.Click += btnCopy_Click;
			PopupWindow.Items.Add(menu);

			menu = new MenuItem() { Header = "Delete" };
			menu.Click += btnRemove_Click;
			PopupWindow.Items.Add(menu);

			PopupWindow.Items.Add(new Separator());

			menu = new MenuItem() { Header = "Bring to Front" };
			menu.Click += btnFront_Click;
			PopupWindow.Items.Add(menu);

			menu = new MenuItem() { Header = "Send to Back" };
			menu.Click += btnBackground_Click;
			PopupWindow.Items.Add(menu);

			PopupWindow.Items.Add(new Separator());

			menu = new MenuItem() { Header = "Properties" };
			menu.Click += btnProperties_Click;
			PopupWindow.Items.Add(menu);


			// Both handlers attach to the shared canvas, so they act on whatever menu the canvas
			// is showing at that moment.
			View.Canvas.ContextMenuClosing += Canvas_ContextMenuClosing;
			View.Canvas.ContextMenuOpening += Canvas_ContextMenuOpening;

			// With StaysOpen false, WPF closes the popup when focus or a click moves outside it.
			PopupWindow.StaysOpen = false;
		}

		void Canvas_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// Marking the event handled stops WPF from opening the canvas menu by itself, so this
			// menu appears only when IsOpen is set.
			e.Handled = true;
		}

		void btnCut_Click(object sender, RoutedEventArgs e)
		{
			// Gathers every selected mark on the page, not only Mark. fRedraw starts true and is
			// false once any selected mark is an image: for example, two shapes and one image give
			// false.
			ArrayList copyMarks = new ArrayList();
			bool fRedraw = true;
			foreach (ImGearARTMark mark in this.Page)
			{
				if (this.Page.MarkIsSelected(mark))
				{
					copyMarks.Add(mark);

					// if there's an image in here, we have to redraw the whole canvas
					fRedraw = fRedraw && !(mark is ImGearARTImage);
				}
			}
			this.Page.CutMarks(copyMarks);
			View.UpdateAnnotations(fRedraw);
		}

		void btnCopy_Click(object sender, RoutedEventArgs e)
		{
			// Same walk over the selection as cut, but the marks stay on the page.
			ArrayList copyMarks = new ArrayList();
			bool fRedraw = true;
			foreach (ImGearARTMark mark in this.Page)
			{
				if (this.Page.MarkIsSelected(mark))
				{
					copyMarks.Add(mark);

					// if there's an image in here, we have to redraw the whole canvas
					fRedraw = fRedraw && !(mark is ImGearARTImage);
				}
			}
			this.Page.CopyMarks(copyMarks);
			View.UpdateAnnotations(fRedraw);
		}
		void Canvas_ContextMenuClosing(object sender, ContextMenuEventArgs e)
		{
			View.Canvas.ContextMenu = oldContextMenu;
		}

		private void PopupWindow_MouseLeave( object sender, MouseEventArgs e )
		{
			PopupWindow.IsOpen = false;
		}

		internal ImGearARTMark Mark { get; set; }
		internal ImGearARTPage Page { get; set; }
		internal PageView View { get; private set; }

		internal double Left
		{
			get { return PopupWindow.HorizontalOffset; }
			set { }
		}
		internal double Top
		{
			get { return PopupWindow.VerticalOffset; }
			set { }
		}

		public bool IsOpen
		{
			get { return PopupWindow.IsOpen; }
			set
			{
				// The old canvas menu is restored before the popup is hidden.
				if ( !value )
				{
					View.Canvas.ContextMenu = oldContextMenu;
				}
				PopupWindow.IsOpen = value;
			}
		}

		private void PopupWindow_MouseMove( object sender, MouseEventArgs e )
		{

		}

		private void PopupWindow_LostFocus( object sender, RoutedEventArgs e )
		{
			IsOpen = false;
		}

		private void btnBackground_Click( object sender, RoutedEventArgs e )
		{
			if ( Page != null && Mark != null )
			{
				Page.MarkSendToBack( Mark );
			}

			IsOpen = false;
			View.UpdateAnnotations( true );
		}

		private void btnCopyText_Click(object sender, RoutedEventArgs e)
		{
			ImGearARTText text;
			if (Page != null && Mark != null && annotator.Settings.IsTextClipboardEnabled && (text = Mark as ImGearARTText) != null)
			{
				Clipboard.SetText(text.Text);
			}

			IsOpen = false;
		}

		private void btnCutText_Click(object sender, RoutedEventArgs e)
		{
			ImGearARTText text;
			if (Page != null && Mark != null && annotator.Settings.IsTextClipboardEnabled && (text = Mark as ImGearARTText) != null)
			{
				Clipboard.SetText(text.Text);
				// The text goes to the clipboard first and is then cleared, so nothing is lost if
				// the mark is empty.
				text.Text = "";
				View.UpdateAnnotations(false);
			}
			IsOpen = false;
		}

		private void btnPasteText_Click(object sender, RoutedEventArgs e)
		{
			ImGearARTText text;
			if (Page != null && Mark != null && annotator.Settings.IsTextClipboardEnabled && (text = Mark as ImGearARTText) != null)
			{

				text.Text = Clipboard.GetText();
				View.UpdateAnnotations(false);
			}
			IsOpen = false;
		}

		private void btnRemove_Click( object sender, RoutedEventArgs e )
		{
			// Only the clicked mark is removed, not the whole selection.
			ArrayList removeMarks = new ArrayList();
			removeMarks.Add( this.Mark );

			if ( Page != null && Mark != null )
			{
				PreDeleteMarkEventArgs evt = new PreDeleteMarkEventArgs( this.Mark );
				// Listeners can set Cancel on the event to keep the mark on the page.
				annotator.HandlePreDeleteMarkEvent( evt );
				if ( !evt.Cancel )
				{
					this.Page.RemoveMarks( removeMarks );
				}
			}

			IsOpen = false;
			// The refresh flag here is false for an image mark and true for any other mark, the
			// opposite of cut and copy.
			if ( this.Mark is ImGearARTImage )
			{
				View.UpdateAnnotations( false );
			}
			else
			{
				View.UpdateAnnotations( true );
			}
		}

		private void btnProperties_Click( object sender, RoutedEventArgs e )
		{
			// If no editor exists, a temporary MarkEditorWindow is made. Its Show runs ShowDialog,
			// so the window is closed and the editor is cleared only after the user finishes.
			bool fDestroyEditor = false;
			if ( annotator.Editor == null )
			{
				annotator.Editor = new MarkEditorWindow();
				fDestroyEditor = true;
			}
			if ( annotator.Editor != null )
			{
				annotator.Editor.PageView = this.View;
				annotator.Editor.Mark = this.Mark;

				if ( annotator.Editor is IMarkEditorWindow )
				{
					// The screen position is read while the menu is still open, because
					// PointToScreen needs the popup to be on screen.
					Point locn = PopupWindow.PointToScreen( new Point( 0, 0 ) );

					IsOpen = false;

					IMarkEditorWindow wnd = ( IMarkEditorWindow )annotator.Editor;
					wnd.SetMargin( new Thickness( locn.X, locn.Y, 0, 0 ) );
					wnd.Show();
				}
			}

			if ( fDestroyEditor )
			{
				( ( Window )annotator.Editor ).Close();
				annotator.Editor = null;
			}
		}

		private void btnFront_Click( object sender, RoutedEventArgs e )
		{
			if ( Page != null && Mark != null )
			{
				Page.MarkBringToFront( Mark );
			}

			IsOpen = false;
			View.UpdateAnnotations( true );
		}

	}
}
