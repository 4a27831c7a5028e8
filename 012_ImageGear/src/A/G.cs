/*
 * Base class for mapping coordinates in two directions. Going by its parameter names, K takes
 * output coordinates to device coordinates and L goes back. Each direction is overloaded for
 * rectangles, point arrays, single points, distances and double points, and here every overload
 * returns or leaves its input unchanged. Subclasses override the mappings they need. M, the N hook
 * and the three orientation properties also default to identity or TOP_LEFT.
 */
using ImageGear.Display;
using ImageGear.Core;
using ImageGear.ART;
using System;

namespace A
{
	internal abstract class G
	{
        protected MBB _parent;
		public G( MBB in_MouseMode )
		{
			this._parent = in_MouseMode;
		}

		public static float A = 96.0f;
		public static float B = 72.0f;

		public virtual IImGearRectangle K(IImGearRectangle in_rectOutput)
		{
			return in_rectOutput;
		}

        public virtual IImGearRectangle L(IImGearRectangle in_rectDevice)
		{
			return in_rectDevice;
		}

        public virtual void K(Array in_points)
		{
		}

        public virtual void L(Array in_points)
		{
		}

        public virtual IImGearPoint K(IImGearPoint in_ptOutput)
		{
			return in_ptOutput;
		}

        public virtual IImGearPoint L(IImGearPoint in_ptDevice)
		{
			return in_ptDevice;
		}

        public virtual double K(double in_dbl_units_output)
		{
			return in_dbl_units_output;
		}

        public virtual double L(double in_dbl_units_device)
		{
			return in_dbl_units_device;
		}

        /// <summary>
        /// The int overloads route through the double ones and truncate toward zero: a subclass
        /// returning 7.9 for K(7.0) makes K(7) return 7.
        /// </summary>
        public virtual int K(int in_iUnits)
        {
            double result = K((double)in_iUnits);
            return (int)result;
        }

        public virtual int L(int in_iUnits)
        {
            double result = L((double)in_iUnits);
            return (int)result;
        }

        public virtual IImGearDoublePoint K(IImGearDoublePoint in_ptfOutput)
		{
			return in_ptfOutput;
		}

        public virtual IImGearDoublePoint L(IImGearDoublePoint in_ptfDevice)
		{
			return in_ptfDevice;
		}

        public virtual float M(float in_points, float in_screenDPI)
		{
			return in_points;
		}

        protected virtual void N(ImGearPage page, IImGearScrollableView pageView, ImGearCoordConvModes modes, Array arr)
		{
		}

        /// <summary>
        /// The three orientation properties default to TOP_LEFT, which I's orientation steps treat
        /// as leaving points untouched.
        /// </summary>
        public virtual ImGearOrientationModes O
		{
			get
			{
                return ImGearOrientationModes.TOP_LEFT;
			}
		}

        public virtual ImGearOrientationModes P
		{
			get
			{
                return ImGearOrientationModes.TOP_LEFT;
			}
		}

        public virtual ImGearOrientationModes Q
		{
			get
			{
                return ImGearOrientationModes.TOP_LEFT;
			}
		}
	}
}
