using System.Windows.Controls;
using ImageGear.Core;

namespace A
{
	/// <summary>
	/// Interaction logic for FGB.xaml
	/// </summary>
	internal partial class FGB : UserControl
	{
		public FGB()
		{
			InitializeComponent();
			// Same three-channel, eight-bit layout as EGB, but every channel is zero.
			_transparentColor = new ImGearPixel(3, 8);
			_transparentColor[0] = 0;
			_transparentColor[1] = 0;
			_transparentColor[2] = 0;
		} // FGB

		/// <summary>
		/// The design size is the same as EGB's, 475 by 459.
		/// </summary>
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

		private ImGearPixel _transparentColor;
	} // FGB class
} // A
