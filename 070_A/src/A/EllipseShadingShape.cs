namespace A {
using System;
using ImageGear.Core;

using ImageGear.Processing;

//////////////////////////////////////////////////////////////////////////////////////////
/// Elliptic shading shape.
/// This is a derived class from ShadingShape.
/// It implements the elliptic shading shape.
//////////////////////////////////////////////////////////////////////////////////////////
internal class EllipseShadingShape : ShadingShape
{
	//////////////////////////////////////////////////
	/// The constructor. Initializes the shading shape.
	/// Params:
	/// shape - The ellipse shape to be used.
	//////////////////////////////////////////////////
	public EllipseShadingShape(IImGearShape shape) : base()
	{			
		ImGearEllipse ellipse = (ImGearEllipse)shape;

		radiusX = (ellipse.RightBottom.X - ellipse.LeftTop.X)/2;
		radiusY = (ellipse.RightBottom.Y - ellipse.LeftTop.Y)/2;
		
		centerX = (ellipse.RightBottom.X + ellipse.LeftTop.X)/2;
		centerY = (ellipse.RightBottom.Y + ellipse.LeftTop.Y)/2;

		// A zero radius is raised to 1 so that the divisions in Y and AB stay finite. A degenerate
		// ellipse therefore acts as at least 2 pixels across.
		if (radiusX == 0)
		{
			radiusX = 1;
		}
		
		if (radiusY == 0)
		{
			radiusY = 1;
		}
		
		radiusXSquared = radiusX * radiusX;
		radiusYSquared = radiusY * radiusY;
	}
		
	//////////////////////////////////////////////////
	/// The specified point is on an internal part of the shape.
	/// Overridden method in order to get a better performance.
	/// Params:
	/// x - X of the point.
	/// y - Y of the point.
	/// Returns:
	/// True if the point is on an internal part of the shading shape
	//////////////////////////////////////////////////
    public override bool Y(double x, double y)
    {    
		x = x - centerX;
		y = y - centerY;

		// This is the standard normalised ellipse test. A value of 1 or less means the point is
		// inside or on the border.
		return (x*x/radiusXSquared + y*y/radiusYSquared <= 1);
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
		if (Y(x, y))
		{
			return 0;
		}

		double dx, dy;
		
		// X is scaled by radiusY/radiusX to make the ellipse circular before the ray direction is
		// taken. The border point found is approximate, not the true nearest point.
		dx = (x - centerX)*radiusY/radiusX;
		dy = y - centerY;		

		double length = System.Math.Sqrt(dx*dx + dy*dy);

		// A zero length would only occur at the centre, which Y already treats as inside. The
		// guard just avoids division by zero.
		if (length == 0)
		{
			length = 1;
		}		
		
		// For a circle of radius 10 and a point at (20,0) from the centre, the border point is
		// (10,0), and the distance returned is 10.
		double borderX = radiusX * dx / length;
		double borderY = radiusY * dy / length;
		
		dx = x - centerX;
		dy = y - centerY;

		return System.Math.Sqrt((dx - borderX)*(dx - borderX) + (dy - borderY)*(dy - borderY));
	}
	private double centerX = 0, centerY = 0, radiusX = 0, radiusY = 0, radiusXSquared = 0, radiusYSquared = 0;
}
}
