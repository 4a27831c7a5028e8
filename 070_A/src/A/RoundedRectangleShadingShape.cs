namespace A {
using System;
using ImageGear.Core;

using ImageGear.Processing;

//////////////////////////////////////////////////////////////////////////////////////////
/// Rounded rectangular shading shape.
/// This is a derived class from ShadingShape.
/// It implements the rounded rectangular shading shape.
//////////////////////////////////////////////////////////////////////////////////////////
internal class RoundedRectangleShadingShape : ShadingShape
{
	//////////////////////////////////////////////////
	/// The constructor. Initializes the shade.
	/// Params:
	/// shape - The rounded rectangle shape to be used.
	//////////////////////////////////////////////////
	public RoundedRectangleShadingShape(IImGearShape shape) : base()
	{		
		IImGearRoundedRectangle rectangle = (IImGearRoundedRectangle)shape;

		left = rectangle.LeftTop.X;
		right = rectangle.RightBottom.X;
		top = rectangle.LeftTop.Y;
		bottom = rectangle.RightBottom.Y; 
		radius = rectangle.Radius;

		radiusSquared = radius * radius;

		halfWidth = (right - left)/2.0f;
		halfHeight = (bottom - top)/2.0f;		
		centerX = (right + left)/2.0f;
		centerY = (bottom + top)/2.0f;

		// Aspect is computed but never read. A zero-width rectangle would make it infinite or NaN.
		aspect = halfHeight/halfWidth;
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
		if (x >= left && x <= right )
		{
			if (y >= top && y <= bottom)
			{
				// out of the radius.

				if (x < left+radius &&  y < top + radius)
				{
					double dx = x - left - radius;
					double dy = y - top - radius;
					
					// The test is written as not-greater-than, so points exactly on the arc count
					// as inside.
					return !(dx*dx + dy*dy > radius*radius);
				}
					
				if (x > right - radius && y > bottom - radius)
				{
					double dx = x - right + radius;
					double dy = y - bottom + radius;
					
					return !(dx*dx + dy*dy > radius*radius);
				}
				
				if (x < left+radius && y > bottom - radius)
				{
					double dx =  x - left - radius;
					double dy = y - bottom + radius;
					
					return !(dx*dx + dy*dy > radius*radius);
				}
				
				if (x > right - radius && y < top + radius)
				{
					double dx =  x - right + radius;
					double dy = y - top - radius;

					return !(dx*dx + dy*dy > radius*radius);
				}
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
	/// The distance (could be negative) to the nearest point on the border.
	/// It is 0 for the internal part of the shape.
	//////////////////////////////////////////////////
    public override double AB(double x, double y)
    {
		if (Y(x,y))
		{
			return 0;
		}
								
		// Corner regions outside the arc use the true Euclidean distance to the arc. For example,
		// with radius 5 and a point 8 from the arc centre, the result is 3.
		if(x < left+radius &&  y < top + radius)
		{
			double dx = x - left - radius;
			double dy = y - top - radius;
			
			return System.Math.Sqrt(dx*dx + dy*dy) - radius;
		}
			
		if (x > right - radius && y > bottom - radius)
		{
			double dx = x - right + radius;
			double dy = y - bottom + radius;
			
			return System.Math.Sqrt(dx*dx + dy*dy) - radius;
		}
		
		if (x < left+radius && y > bottom - radius)
		{
			double dx =  x - left - radius;
			double dy = y - bottom + radius;
			
			return System.Math.Sqrt(dx*dx + dy*dy) - radius;
		}
		
		if (x > right - radius && y < top + radius)
		{
			double dx =  x - right + radius;
			double dy = y - top - radius;

			return System.Math.Sqrt(dx*dx + dy*dy) - radius;
		}

		// Along straight edges the distance is measured per axis, the same way as in RectangleShadingShape.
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

			if (x >= left - distance && x < right + distance)
			{
				return distance;
			}
		}		

		return 0;
    }
		
	private double halfWidth, halfHeight, centerX, centerY, aspect, left, top, right, bottom, radius, radiusSquared;
}
}
