namespace A {
using System;
using ImageGear.Core;

using ImageGear.Processing;

//////////////////////////////////////////////////////////////////////////////////////////
/// Rounded rectangular shading shape.
/// This is a derived class from ShadingShape.
/// It implements the rounded rectangular shading shape.
//////////////////////////////////////////////////////////////////////////////////////////
internal class AntialiasedRoundedRectangleShadingShape : ShadingShape
{
	//////////////////////////////////////////////////
	/// The constructor. Initializes the shade.
	/// shape - The rounded rectangle shape to be used.
	//////////////////////////////////////////////////
	public AntialiasedRoundedRectangleShadingShape(IImGearShape shape) : base()
	{			
		IImGearRoundedRectangle rectangle = (IImGearRoundedRectangle)shape;

		left = rectangle.LeftTop.X;
		right = rectangle.RightBottom.X;
		top = rectangle.LeftTop.Y;
		bottom = rectangle.RightBottom.Y; 		
		// The inner test uses a radius one pixel smaller, so the pixels on the rim are left for
		// anti-aliased coverage. Coverage compares against the full outerRadius.
		radius = rectangle.Radius-1;
		outerRadius = radius + 1;
		radiusSquared = radius * radius;

		halfWidth = (right - left)/2.0f;
		halfHeight = (bottom - top)/2.0f;		
		centerX = (right + left)/2.0f;
		centerY = (bottom + top)/2.0f;

		aspect = halfHeight/halfWidth;
	}

	/// <summary>
	/// The absolute values fold all four corners into one quadrant. The sampled pixel spans from
	/// |dx|,|dy| to one unit further out.
	/// </summary>
	private double CornerShade(double dx, double dy)
	{
		dx = System.Math.Abs(dx);
		dy = System.Math.Abs(dy);

		return Coverage(dx, dy, dx + 1, dy + 1, 5);
	}

	/// <summary>
	/// This recursive supersampling returns the fraction of the box that lies outside outerRadius.
	/// At depth 5 the finest cells are 1/32 of a pixel wide.
	/// </summary>
	private double Coverage(double x1, double y1, double x2, double y2, int depth)
	{
		double first;
		double second;

		if (System.Math.Sqrt(x1*x1+y1*y1) < outerRadius)
		{
			first = 0;
		}
		else
		{
			first = 1;
		}

		// At the last depth only the first corner is sampled, and that sample stands for the whole
		// cell.
		if(depth <= 0)
		{
			return first;
		}

		if (System.Math.Sqrt(x2*x2+y2*y2) < outerRadius)
		{
			second = 0;
		}
		else
		{
			second = 1;
		}

		// When both diagonal corners agree, the cell is treated as uniform. Arcs that clip only
		// the other two corners are missed.
		if (first == second)
		{
			return first; // The same color
		}
		
		double midX = (x1+x2)/2;
		double midY = (y1+y2)/2;
 
		// The four quadrants are weighted equally, so the result stays between 0 and 1.
		return Coverage(x1, y1, midX, midY, depth-1)/4 + Coverage(midX, midY, x2, y2, depth-1)/4 + Coverage(x1, midY, midX, y2, depth-1)/4 + Coverage(midX, y1, x2, midY, depth-1)/4;
	}
	//////////////////////////////////////////////////
	/// The specified point is on an internal part of the shape.
	/// Overridden method in order to get a better performance.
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
	/// Calculates the shade value for the specified point.
	/// The corners are smoothed by sampling the pixel area.
	/// Params:
	/// x - X of the point.
	/// y - Y of the point.
	/// Returns:
	/// The value of the shade between 0 and 1.
	/// It is 0 for the internal part of the shape.
	//////////////////////////////////////////////////
    public override double Z(double x, double y)
    {		
		if (Y(x, y))
		{
			return 0;
		}

		double dx;
		double dy;

		// The corner branches match those in Y, so any point that reaches them is outside its arc.
		if (x < left+radius)
		{
			if (y < top + radius)
			{
				dx = x - left - radius;
				dy = y - top - radius;
			
				return CornerShade(dx, dy);
			}
		}
			
		if (x > right - radius && y > bottom - radius)
		{
			dx = x - right + radius;
			dy = y - bottom + radius;

			return CornerShade(dx, dy);
		}
		
		if (x < left+radius && y > bottom - radius)
		{
			dx =  x - left - radius;
			dy = y - bottom + radius;
			
			return CornerShade(dx, dy);
		}
		
		if (x > right - radius && y < top + radius)
		{
			dx =  x - right + radius;
			dy = y - top - radius;

			return CornerShade(dx, dy);
		}
				
		// Y already returned false at the top of this method, so this check never succeeds.
		// Straight-edge outside points get 1.
		if (Y(x, y))
		{
			return 0;
		}

		return 1;	
	}
	
	private double halfWidth, halfHeight, centerX, centerY, aspect, left, top, right, bottom, radius, radiusSquared, outerRadius;

}
}
