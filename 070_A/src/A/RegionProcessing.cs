namespace A {
using System;

using ImageGear.Core;

//////////////////////////////////////////////////////////////////////////////////////////
/// Base class used to ROI applying. 
/// Provides base implementation.
//////////////////////////////////////////////////////////////////////////////////////////
internal class RegionProcessing
{    
	//////////////////////////////////////////////////
	/// Contructor.
	//////////////////////////////////////////////////
	public RegionProcessing()
	{
	}
	
	//////////////////////////////////////////////////
	/// Virtual method for applying some effect to raw data of image.
	/// This method applied to specified ROI.
	//////////////////////////////////////////////////
	public virtual void S(System.Array line, int y, int offset, int width)
	{
	}

	
	/// <summary>
	/// This is the shade source that S samples. Derived classes set it.
	/// </summary>
	protected RegionShading A = null;
	/// <summary>
	/// This is the inverse flag. When it is false, the subclasses flip the shade so the target
	/// colour fills the inside.
	/// </summary>
	protected bool B = false;
}

}
