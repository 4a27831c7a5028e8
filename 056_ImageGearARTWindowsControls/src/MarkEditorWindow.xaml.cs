using IG.ART;
using ImageGear.Windows.Controls;
using System;
using System.ComponentModel;
using System.Windows;


namespace ImageGear.ART.Windows.Controls
{
	/// <summary>
	/// Interaction logic for MarkEditorWindow.xaml
	/// </summary>
	internal partial class MarkEditorWindow : Window,  IMarkEditorWindow
	{
		private MarkEditor markEditor;


		/// <summary>
		/// The Initialization method for the interface.
		/// </summary>
		public MarkEditorWindow( )
		{
			InitializeComponent();

			markEditor = new MarkEditor();

			// Mark is always null right after construction, so the title here is always
			// "Properties".
			if ( Mark != null )
			{
				String s = Mark.Type.ToString();
				// Keeps the first character of the type name and lower-cases the rest; a type
				// named TEXT gives "Text".
				s = s.Substring( 0, 1 ) + s.Substring( 1 ).ToLower();

				this.Title = s + " Properties";
			}
			else
			{
				this.Title = "Properties";
			}
		}

		/// <summary>
		/// Gets or sets the current Page view.
		/// </summary>
		/// <value>
		/// A ImageGear.Windows.Controls.PageView object.
		/// </value>
		public PageView PageView
		{
			get { return markEditor.PageView; }
			set { markEditor.PageView = value; }
		}

		/// <summary>
		/// Gets or sets the current Mark object.
		/// </summary>
		/// <value>
		/// A ImGearARTMark object.
		/// </value>
		public ImGearARTMark Mark
		{
			get { return markEditor.Mark; }
			set { markEditor.Mark = value; }
		}

		/// <summary>
		/// Shows the Mark Editor dialog box.
		/// </summary>
		public new void Show( )
		{
			// The editor is attached and its close handler wired only once, so calling Show again
			// does not add a second handler.
			if ( PropertyGridPlace.Child == null )
			{
				PropertyGridPlace.Child = markEditor;
				markEditor.RequestClose += PropertyGrid_RequestClose;
			}

			if ( Mark != null )
			{
				String s = Mark.Type.ToString();
				s = s.Substring( 0, 1 ) + s.Substring( 1 ).ToLower();

				this.Title = s + " Properties";
			}

			this.ShowDialog();
		}

		/// <summary>
		/// Only the left and top values are used, as the window's screen position.
		/// </summary>
		public void SetMargin(Thickness margin)
		{
			Left = margin.Left;
			Top = margin.Top;
		}

		private void PropertyGrid_RequestClose( object sender, RoutedEventArgs e )
		{
			this.Close();
		}


	} // class MarkEditorWindow
}
