/*
 * Abstract holder of per-mark state for a mouse mode. It keeps the owning MBB, a mark id that
 * starts at -1 with no mark selected, an aspect kind, an image resolution and a popup text icon
 * page. Each value is exposed through a plain get/set property with no validation, so callers must
 * supply consistent values themselves.
 */
using ImageGear.Display;
using ImageGear.Core;
using ImageGear.ART;

namespace A
{
	internal abstract class K
	{
		private MBB _parent = null;
		public K( MBB in_MouseMode )
		{
			_parent = in_MouseMode;

			this.MarkID = -1;
			this.IsMarkSelected = false;
		}

		private int _markID;
		public int MarkID
		{
			get
			{
				return _markID;
			}			
			set
			{
				_markID = value;
			}
		}

		private bool _isMarkSelected;
		public bool IsMarkSelected
		{
			get
			{
				return _isMarkSelected;
			}			
			set
			{
				_isMarkSelected = value;
			}
		}

		private ImGearARTAspectKind _aspectKind;
		public ImGearARTAspectKind AspectKind
		{
			get
			{
				return _aspectKind;
			}
			set
			{
				_aspectKind = value;
			}
		}

		private IImGearResolution _imageResolution;
		public IImGearResolution ImageResolution
		{
			get
			{
				return _imageResolution;
			}
			set
			{
				_imageResolution = value;
			}
		}

		private ImGearRasterPage _popupTextIcon = null;
		public ImGearRasterPage PopupTextIcon
		{
			get
			{
				return _popupTextIcon;
			}			
			set
			{
				_popupTextIcon = value;
			}
		}
	}
}
