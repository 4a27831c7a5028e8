namespace A {
using ImageGear.Core;

using ImageGear.Processing;

//////////////////////////////////////////////////////////////////////////////////////////
/// Rectangular shading shape.
/// This is a derived class from ShadingShape.
/// It implements the rectangular shading shape.
//////////////////////////////////////////////////////////////////////////////////////////
internal class RectangleShadingShape : ShadingShape
{
	//////////////////////////////////////////////////
	/// The constructor. Initializes the shading shape.
	/// Params:
	/// shape - The rectangle shape to be used.
	//////////////////////////////////////////////////
	public RectangleShadingShape(IImGearShape shape):base()
	{		
		// The cast throws if shape is not an ImGearRectangle. The factory only passes rectangles.
		ImGearRectangle rectangle = (ImGearRectangle)shape;
		
		left = rectangle.Left;
		right = rectangle.Right;
		top = rectangle.Top;
		bottom = rectangle.Bottom;

		halfWidth = (rectangle.Right - rectangle.Left)/2;
		halfHeight = (rectangle.Bottom - rectangle.Top)/2;		
		centerX = (rectangle.Right + rectangle.Left)/2;
		centerY = (rectangle.Bottom + rectangle.Top)/2;
	}

	//////////////////////////////////////////////////
	/// The specified point is on an internal part of the shape.
	/// Overridden method in order to get a better performance.
	/// Params:
	/// x - X of the point.
	/// y - Y of the point.
	/// Returns:
	/// True if the point is on the internal part of the shading shape
	//////////////////////////////////////////////////
    public override bool Y(double x, double y)
    {    
		// The edges are inclusive, so border pixels count as inside and get shade 0.
		if (x >= left && x <= right )
		{
			if (y >= top && y <= bottom)
			{
				return true;
			}
		}

		return false;
    }

	//////////////////////////////////////////////////
	/// The main method for the algorithm everything is based on.
	/// It calculates the distance to the nearest point on the border.
	/// Params:
	/// x - X of the point.
	/// y - Y of the point.
	/// Returns:
	/// The distance to the nearest point on the border.
	/// It is 0 for the internal part of the shape.
	//////////////////////////////////////////////////
    public override double AB(double x, double y)
    {		
		if (Y(x,y))
		{
			return 0;
		}

		// Points outside the rectangle give the distance to the nearer side, measured along one
		// axis only. Corner regions therefore use the larger axis gap (Chebyshev), not a Euclidean
		// distance.
		if (x <= left)
		{
			double distance = left-x;
			if (y >= top - distance && y <= bottom + distance)
			{
				return distance;
			}
		}
		else if (x >= right)
		{
			double distance = x - right;

			if (y >= top - distance && y <= bottom + distance)
			{
				return distance;
			}
		}	
		
		if (y <= top)
		{
			double distance = top - y;
			
			if (x >= left - distance && x <= right + distance)
			{
				return distance;
			}
		}
		else if (y >= bottom)
		{
			double distance = y - bottom;

			// The right limit here is exclusive (<), unlike the other branches. A point on that
			// diagonal falls through to return 0.
			if (x >= left - distance && x < right + distance)
			{
				return distance;
			}
		}		

		// This is only reached in cases none of the branches above cover. It returns 0, which
		// gives that point full interior weight.
		return 0;
    }

	private double halfWidth = 0, halfHeight = 0, centerX = 0, centerY = 0, left = 0, top = 0, right = 0, bottom = 0;

	
}
}
