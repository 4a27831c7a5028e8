/*
 * Empty save-options package returned by PCD.CreateIOPackage and cast in SaveImage.
 */
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.Advanced
{
	internal class PCDSaveInfo : AIOPackage
	{
		public PCDSaveInfo()
		{}
	}
	
}
