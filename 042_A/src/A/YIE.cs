/*
 * Shows a modal window for editing one annotation mark in a MarkPropertyGridControl, and Mark and
 * PageResolution forward to that grid. Show hosts the grid, titles the window after the mark's
 * type, moves it to the given point and blocks in ShowDialog. The grid's RequestClose event closes
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Windows.Controls;

namespace A
{
	internal partial class YIE : Window, IImGearMarkEditorWindow
	{
		private MarkPropertyGridControl propertyGrid;

		public ImGearARTMark Mark
		{
			get
			{
				return propertyGrid.Mark;
			}
			set
			{
				propertyGrid.Mark = value;
			}
		}

		public IImGearResolution PageResolution
		{
			get
			{
				return propertyGrid.PageResolution;
			}
			set
			{
				propertyGrid.PageResolution = value;
			}
		}

		public YIE()
		{
			InitializeComponent();
			propertyGrid = new MarkPropertyGridControl(null);
		}

		public YIE(AnnotatorView owner)
		{
			InitializeComponent();
			propertyGrid = new MarkPropertyGridControl(owner);
		}

		public void Show(ImGearARTMark mark, Point position)
		{
			Mark = mark;
			// This check means RequestClose is subscribed once, however often Show runs.
			if ((object)PropertyGridBorder.Child == null)
			{
				PropertyGridBorder.Child = (UIElement)propertyGrid;
				propertyGrid.RequestClose += PropertyGrid_RequestClose;
			}
			if (Mark != null)
			{
				string text = Mark.Type.ToString();
				// Only the first letter keeps its case, so a type name ABC gives the title Abc
				// Properties.
				text = text.Substring(0, 1) + text.Substring(1).ToLower();
				base.Title = text + " Properties";
			}
			base.Left = position.X;
			base.Top = position.Y;
			ShowDialog();
		}

		private void PropertyGrid_RequestClose(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
