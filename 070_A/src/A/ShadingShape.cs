namespace A {
using System;
using ImageGear.Core;

using ImageGear.Processing;

//////////////////////////////////////////////////////////////////////////////////////////
/// Region shape.
/// This class represents the base shape to be used in the shading algorithm.
/// The shape itself is smooth. There is no hole in the region.
/// Each point in it has a defined value which is between 0 and 1. 
/// The shape depends on the distance from the nearest point on the border.
/// This shape is used in the shading algorithm.
/// This is the base class, it contains the common methods and properties for all shapes.
//////////////////////////////////////////////////////////////////////////////////////////
internal class ShadingShape : RegionShading
{
	public ShadingShape()
	{
	}

	//////////////////////////////////////////////////
	/// Shape property.
	/// Gets the shape that was used to create this shading shape.
	//////////////////////////////////////////////////
	public IImGearShape CB
	{
		get
		{
			return shape;
		}
	}

	//////////////////////////////////////////////////
	/// Steps property.
	/// Gets/sets the Steps property.
	//////////////////////////////////////////////////
	public int DB
	{
		get
		{
			return steps;
		}
		set
		{
			steps = value;
			// The table is rebuilt on every set, so setting both properties builds it twice.
			BB(steps, power);
		}
	}

	//////////////////////////////////////////////////
	/// Power property.
	/// Gets/sets the Power property.
	//////////////////////////////////////////////////
	public double EB
	{
		get
		{
			return power;
		}
		set
		{
			power = value;
			BB(steps, power);
		}
	}

	//////////////////////////////////////////////////
	/// Defines whether the specified point is on an internal(continus) part of the shape.
	/// The same as Z(x, y) <= min. 
	/// It has better performance than the function Z.
	/// By default this method always returns false. <br>
	/// If the derivative classes need higher performance, they can override this method.
	/// Params:
	/// x - X of the point. <br>
	/// y - Y of the point.
	/// Returns:
	/// True if the point is on an intrnal part of the shape, false otherwise
	//////////////////////////////////////////////////
	public override bool Y(double x, double y)
	{
		return false;
	}

	//////////////////////////////////////////////////
	/// Calculates the distance to the nearest point on the border.
	/// This is the main function for all shapes. This method must be overridden in all derived classes.
	/// This method is used in the function Z to calculate the shade value.
	/// The distance could be negative, which means the point is outside the shape.
	/// Params:
	/// x - X of the point.
	/// y - Y of the point.
	/// Returns:
	/// The distance to the nearest point on the border.
	//////////////////////////////////////////////////
	public virtual double AB(double x, double y)
	{
		return 0;
	}

	//////////////////////////////////////////////////
	/// Calculates the shade value for the specified point.
	/// The shade is between 0 and 1.
	/// If the value is equal to 0, it means that the point is within the most 
	/// internal part of the shape(not close to the border).
	/// It also can be out of the shape is the distance (the value returned by the function AB) is negative.
	/// The higher is the value, the closer is the point to the border
	/// or it could mean that the point is outside the shape.
	/// The maximum value is 1.
	/// Params:
	/// x - X of the point.
	/// y - Y of the point.
	/// Returns:
	/// The value of the shade for the specified pixel.
	/// This is between 0 and 1.
	//////////////////////////////////////////////////
	public override double Z(double x, double y)
	{
		// A negative distance from AB means the point lies inside the shape; it is clamped to zero
		// below, so every inside point takes shades[0], which is 0.
		double distance = AB(x, y);
		// With no shade table (steps was 0), the shade is a hard edge: 0 on the inner part, 1
		// everywhere else.
		if (shades == null)
		{
			if(Y(x, y)) 
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}
		
		if (distance < 0)
		{
			distance = 0;
		}		
		
		// The table has steps + 10 entries, so distances from steps up to steps + 9 still read
		// values above 1. Only distances past that return exactly 1.
		if (distance >= shadeCount)
		{
			return 1;
		}			
		
		// The cast truncates the distance, so the shade changes in whole-pixel steps. For example,
		// a distance of 3.7 reads shades[3].
		return shades[(int)distance];
	}
	//////////////////////////////////////////////////
	/// This function initialized the shade array by the given number of steps and power.
	/// The higher is the number of steps,
	/// the smoother is the shade.
	/// Params:
	/// steps - Number of steps.
	/// power - Power.
	//////////////////////////////////////////////////
	public virtual void BB(int steps, double power)
	{		
		// With zero steps the existing table is left as it is. A fresh shape keeps shades null,
		// and Z then falls back to a hard edge.
		if (steps == 0) 
		{			
			return;
		}

		shadeCount = steps + 10;
		shades = new double[shadeCount];
		// This scales the curve so that shades[steps] equals 1. For example, with steps 4 and
		// power 2, factor is 1/16 and shades[2] is 4/16 = 0.25.
		double factor = 1 / System.Math.Pow(steps, power);
		
		for (int i = 0; i < shadeCount; i++)
		{
			// When steps is negative, Pow(steps, power) can return NaN, and negative steps + 10
			// makes the array size throw.
			shades[i] = System.Math.Pow(i, power) * factor;
		}
	}

	//////////////////////////////////////////////////
	/// Creates the appropriate shading shape based on the shape type.
	/// Params:
	/// shape - The shape object
	/// steps - Number of steps used for the shading.
	/// power - Power used for the shading.
	/// Returns:
	/// The shading shape object.
	//////////////////////////////////////////////////
	public static ShadingShape FB(IImGearShape shape, int steps, double power)
	{
		ShadingShape result = null;
		
		// These checks are separate ifs, not else-ifs, so the last matching type wins if a shape
		// implements more than one.
		if (shape is ImGearEllipse)
		{
			result = new EllipseShadingShape(shape);
		} 

		if (shape is ImGearRectangle)
		{
			result = new RectangleShadingShape(shape);
		}

		if (shape is IImGearRoundedRectangle)
		{
			// With fewer than 2 steps the rounded rectangle uses the area-sampled corner shape.
			// Otherwise it uses the distance table.
			if (steps < 2)
			{
				result = new AntialiasedRoundedRectangleShadingShape(shape);
			}
			else
			{
				result = new RoundedRectangleShadingShape(shape);
			}
		}

		if (shape is IImGearBinocular)
		{
			result = new BinocularShadingShape(shape);
		}

		// An unrecognised shape type returns null, and the caller must handle that.
		if (result != null)
		{		
			// BB runs before the fields are assigned, because BinocularShadingShape overrides it to fill its two
			// ellipses. The fields are set directly here so the property setters do not build the
			// table a second time.
			result.BB(steps, power);
			result.steps = steps;
			result.power = power;
			result.shape = shape;
		}
		
		return result;
	}
	
	private IImGearShape shape = null;
	
	private double[] shades = null;
	private int shadeCount;
	private int steps = 0;
	private double power;
}
}
