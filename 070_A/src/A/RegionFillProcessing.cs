namespace A {
using ImageGear.Core;

// Processing sub nameSpace
using ImageGear.Processing;

//////////////////////////////////////////////////////////////////////////////////////////
/// Base class used to ROI applying with a shading and an inverse mode. 
/// Provides base implementation.
//////////////////////////////////////////////////////////////////////////////////////////
internal class RegionFillProcessing : RegionProcessing
{
	//////////////////////////////////////////////////
	/// Contructor.
	/// param:shading - Deviation, a RegionShading object.
	/// param:pixel - Target color. An ImGearPixel object.
	/// param:inverse - True if inverse mode.
	//////////////////////////////////////////////////
    public RegionFillProcessing(RegionShading shading, ImGearPixel pixel, bool inverse) : base()
	{
		// The pixel argument is ignored here. Each subclass reads the channels it needs.
		this.A = shading;		
		this.B = inverse;
	}
}
}
