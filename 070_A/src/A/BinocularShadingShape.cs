namespace A {
using ImageGear.Core;

using ImageGear.Processing;

//////////////////////////////////////////////////////////////////////////////////////////
/// Binocular shading shape.
/// This is a derived class from ShadingShape.
/// It implements the binocular shading shape.
//////////////////////////////////////////////////////////////////////////////////////////
internal class BinocularShadingShape : ShadingShape
{
	//////////////////////////////////////////////////
	/// The constructor. Initializes the shading shape.
	/// shape - The Binocular shape to be used.
	//////////////////////////////////////////////////
	public BinocularShadingShape(IImGearShape shape):base()
	{		
		ImGearBinocular binocular = (ImGearBinocular)shape;
				
		ImGearEllipse leftShape = new ImGearEllipse();
		ImGearEllipse rightShape = new ImGearEllipse();

		leftShape.LeftTop = binocular.LeftTop;
		// Each ellipse spans the full box minus Distance horizontally, so the two overlap when
		// Distance is less than half the width.
		leftShape.RightBottom = new ImGearPoint(binocular.RightBottom.X - binocular.Distance, binocular.RightBottom.Y);
		
		rightShape.RightBottom = binocular.RightBottom;
		rightShape.LeftTop = new ImGearPoint(binocular.LeftTop.X + binocular.Distance, binocular.LeftTop.Y);
				
		// The split line is the midpoint of the whole box. Each half is shaded only by its own
		// ellipse, even where the two overlap.
		centerX = (binocular.LeftTop.X + binocular.RightBottom.X)/2;

		leftEllipse = new EllipseShadingShape(leftShape);
		rightEllipse = new EllipseShadingShape(rightShape);
	}
	
	//////////////////////////////////////////////////
	/// Calculates the distance to the nearest point on the border.
	/// Params:
	/// x - X of the point.
    /// y - Y of the point.
	/// Returns:
	/// The distance to the nearest point on the border.
	//////////////////////////////////////////////////
	public override double AB(double x, double y)
	{
		// Distance is never used for this shape, because Z is overridden to delegate to the
		// ellipses.
		return 0;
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
		if (x < centerX)
		{
			return leftEllipse.Y(x, y);
		}
		return rightEllipse.Y(x, y);
	}
	//////////////////////////////////////////////////
	/// Calculates the shade value for the specified point
	/// using the ellipse on the same side of the center.
	/// Params:
	/// x - X of the point.
	/// y - Y of the point.
	/// Returns:
	/// The value of the shade between 0 and 1.
	//////////////////////////////////////////////////
	public override double Z(double x, double y)
	{		
		if (x < centerX)
		{
			return leftEllipse.Z(x, y);
		}
		
		return rightEllipse.Z(x, y);
	}
	//////////////////////////////////////////////////
	/// This function initialized the shade array by the given number of steps and power.
	/// The higher is the number of steps,
	/// the smoother is the shade.
	/// Params:
	/// steps - Number of steps.
	/// power - Power.
	//////////////////////////////////////////////////
	public override void BB(int steps, double power)
	{	
		// The base table is never filled for this shape. Only the two ellipses hold shade tables.
		rightEllipse.BB(steps, power);
		leftEllipse.BB(steps, power);
	}
	
	private double centerX;
	private EllipseShadingShape leftEllipse, rightEllipse;

}
}
