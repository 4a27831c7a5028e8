/*
 * A user control that reports a fixed design size of 475 by 459 and, in its constructor, builds
 * two pixels with ImGearPixel(3, 8) that its properties return: a transparent color and a bright
 * color.
 */
using System.Windows.Controls;
using ImageGear.Core;

namespace A
{
	/// <summary>
	/// Interaction logic for EGB.xaml
	/// </summary>
	internal partial class EGB : UserControl
	{
		public EGB()
		{
			InitializeComponent();
			_transparentColor = new ImGearPixel(3, 8);
			// The transparent color's indexes 0 and 1 are 0 and index 2 is 255; the bright color
			// below sets all three indexes to 255.
			_transparentColor[0] = 0;
			_transparentColor[1] = 0;
			_transparentColor[2] = 255;
			_brightColor = new ImGearPixel(3, 8);
			_brightColor[0] = 255;
			_brightColor[1] = 255;
			_brightColor[2] = 255;
		} // EGB

		public int DesignWidth
		{
			get
			{
				return 475;
			}
		} // DesignWidth

		public int DesignHeight
		{
			get
			{
				return 459;
			}
		} // DesignHeight

		public ImGearPixel TransparentColor
		{
			get
			{
				return _transparentColor;
			}
		} // TransparentColor

		public ImGearPixel BrightColor
		{
			get
			{
				return _brightColor;
			}
		} // BrightColor

		private ImGearPixel _transparentColor;
		private ImGearPixel _brightColor;
	} // EGB class
} // A
