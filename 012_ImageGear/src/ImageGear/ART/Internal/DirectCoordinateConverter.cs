using System;
using System.Drawing;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART.XML;

namespace ImageGear.ART.Internal
{
	internal class DirectCoordinateConverter : A.Q
	{
		private ImGearPoint _origin;
		
		/// <summary>
		/// All arguments are ignored. This converter keeps no state except Origin, and it maps
		/// coordinates one to one.
		/// </summary>
		public DirectCoordinateConverter(IImGearScrollableView display, ImGearPageDisplay pageDisplay, 
			Graphics graphics)
		{
		}

		public static float _DEFAULT_DPI = 96.0f;
		public static float defaultDpiY = (float)72; //For font scaling

		public int GetPageResolution()
		{
			return (int)_DEFAULT_DPI;
		}

		public float ScaleFont(float size)
		{
			return size;
		}
		public float ScaleFont(float size, float destinationResolutionDpi)
		{
			return size;
		}

		public System.Drawing.Font ScaleFont(ImageGear.ART.XML.ImGearARTXMLfont font)
		{
			// Always passes 96 dpi, whatever the device resolution. The dpi value is unused
			// anyway.
			return this.ScaleFont(font, DirectCoordinateConverter._DEFAULT_DPI);
		}

        public System.Drawing.Font ScaleFont(ImageGear.ART.XML.ImGearARTXMLfont font, float destinationResolutionDpi)
        {
            // The font size is used as given, with no resolution, zoom or device scaling, and no
            // pixel unit. An invalid size throws here, unlike in the page converter.
            return new System.Drawing.Font(font.Name, font.Size, ( System.Drawing.FontStyle ) font.Style);
        }

		public void ConvertCoordinatesFromPage(System.Array coords)
		{
		}

		public void ConvertCoordinatesToPage(System.Array coords)
		{
		}

        /// <summary>
        /// Converts the ImGearRectangle as displayed on the control into the
        /// destination Rectangle in pixel coordinates.  On the W platform, 
        /// this is just a straight conversion.
        /// </summary>
        /// <param name="sourceRect">The named rectangle using the same coordinates as the
        /// display coordinates in the Windows Forms ImGearDisplay control.</param>
        /// <returns>The destination rectangle using display pixel coordinates</returns>
        public Rectangle ConvertCoordinatesToDisplay(IImGearRectangle sourceRect)
        {
            // Width and height are taken as they are, with no + 1 inclusive adjustment like the
            // page converter uses.
            return new System.Drawing.Rectangle(sourceRect.Left, sourceRect.Top,
                                                  sourceRect.Width,
                                                  sourceRect.Height);
        } // end of ConvertCoordinatesToDisplay( IImGearRectangle sourceRect )

        /// <summary>
        /// Converts the ImGearRectangle as displayed on the control into the
        /// destination Rectangle in pixel coordinates.  On the W platform, 
        /// this is just a straight conversion.
        /// </summary>
        /// <param name="sourceRect">The named rectangle using the same coordinates as the
        /// display coordinates in the Windows Forms ImGearDisplay control.</param>
        /// <returns>The destination rectangle using display pixel coordinates</returns>
        public Rectangle ConvertCoordinatesToLed(IImGearRectangle sourceRect)
        {
			return new System.Drawing.Rectangle(sourceRect.Left, sourceRect.Top,
												  sourceRect.Width,
												  sourceRect.Height);

        } // end of ConvertCoordinatesToLed( IImGearRectangle sourceRect )
 
		/// <summary>
		/// Converts the point as displayed on the control into the
        /// destination Point in pixel coordinates.  On the W platform, 
        /// this is just a straight conversion.
		/// </summary>
		/// <param name="sourcePoint">The named point using the same coordinates as the
        /// display coordinates in the Windows Forms ImGearDisplay control.</param>
		/// <returns>The destination point using display pixel coordinates</returns>
		public System.Drawing.Point ConvertCoordinatesToDisplay(IImGearPoint sourcePoint)
        {
			System.Drawing.Point returnValue = new System.Drawing.Point();
			// Origin is stored but not subtracted here.
			returnValue.X = sourcePoint.X;
			returnValue.Y = sourcePoint.Y;

			return returnValue;
        } // end of ConvertCoordinatesToDisplay( IImGearPoint sourcePoint )

		/// <summary>
		/// Converts the point as needed for the the LED coordinates.
		/// </summary>
		/// <param name="sourcePoint">The named point using the same coordinates as the
		/// display coordinates in the Windows Forms ImGearDisplay control.</param>
		/// <returns>The destination point using display pixel coordinates</returns>
		public ImGearPoint ConvertCoordinatesToLed(IImGearPoint sourcePoint)
        {
			ImGearPoint returnValue = new ImGearPoint();
			returnValue.X = sourcePoint.X;
			returnValue.Y = sourcePoint.Y;
			
			return returnValue;
        }
       
       /// <summary>
        /// Adjusts the given ImGearART coordinate to take into account the
        /// ImageGear image resolution and the screen resolution so that the text
		/// will be the same size on any resolution device
        /// </summary>
        public int AdjustToMinimumSize(int size)
        {
            ImGearSize ledSize = new ImGearSize();

            ledSize.cX = Math.Max(size, 1);
            ledSize.cY = Math.Max(size, 1);
            // Because the conversion is the identity, the result is just max(size, 1).
            Size dispSize = ConvertSizeToDisplay(ledSize);
            
			return Math.Max(Math.Max(dispSize.Width, dispSize.Height), 1);
        }

        /// <summary>
        /// Adjusts the given ImGearART coordinate to take into account the
        /// ImageGear image resolution and the screen resolution so that the LED
        /// will be the same size on any resolution device
        /// </summary>
        public int AdjustToMinimumLedSize(int size)
        {
            ImGearSize ledSize = new ImGearSize();

            ledSize.cX = Math.Max(size, 1);
            ledSize.cY = Math.Max(size, 1);
            // Identity again, so this also returns max(size, 1).
            Size dispSize = ConvertToFromPageSize(ledSize);
            
			return Math.Max(Math.Max(dispSize.Width, dispSize.Height), 1);
        }
		/// <summary>
		/// Converts a ImGearSize to a Size in 
		/// device dependant pixels.
		/// </summary>
		/// <param name="sourceSize">The ImGearSize to convert.</param>
		/// <returns>
		/// The resulting Size in device dependant pixels.
		/// </returns>
		public Size ConvertSizeToDisplay(IImGearSize sourceSize)
		{
			// Built as a rectangle from the origin, so the result equals the input size.
			Rectangle dispRect = this.ConvertCoordinatesToDisplay(
				new ImGearRectangle(0,0, sourceSize.cX, sourceSize.cY));
			return new System.Drawing.Size(dispRect.Width, dispRect.Height);
		} // end of ConvertSizeToDisplay( IImGearSize sourceSize )

		/// <summary>
		/// Converts a ImGearSize to a Size in 
		/// device dependant pixels.
		/// </summary>
		/// <param name="sourceSize">The ImGearSize to convert.</param>
		/// <returns>
		/// The resulting Size in device dependant pixels.
		/// </returns>
		public Size ConvertToFromPageSize(IImGearSize sourceSize)
		{
			ImGearRectangle tempImGearRect = new ImGearRectangle(0, 0, sourceSize.cX, sourceSize.cY);
			Rectangle tempRect = ConvertCoordinatesToLed(tempImGearRect);
            return new System.Drawing.Size(tempRect.Width, tempRect.Height);      
		} // end of ConvertToFromPageSize( IImGearSize sourceSize )

        /// <summary>
        /// Gets or sets the Origin of the Converter.  This is used when the
        /// Converter is returning Point coordinates.
        /// </summary>
        public IImGearPoint Origin
        {
			set
			{
				_origin.X = value.X;
				_origin.Y = value.Y;
			}
			get
			{
                return _origin;
            }
        } // end of Origin property

		public void TransformPoints(ImGearPage imagePage, IImGearScrollableView view,
			System.Drawing.Graphics graphics, ImGearCoordConvModes convMode, System.Array points)
		{
		}

		public ImGearOrientationModes ViewOrientation
		{
			get{
				ImGearOrientation result = new ImGearOrientation(ImGearOrientationModes.TOP_LEFT);
				return result.Value;
			}
		}

		#region A.Q
		Font A.Q.O(ImGearARTXMLfont font) { return ScaleFont(font); }

		Font A.Q.O(ImGearARTXMLfont font, float destinationResolutionDpi) { return ScaleFont(font, destinationResolutionDpi); }

		Rectangle A.Q.R(IImGearRectangle sourceRect) { return ConvertCoordinatesToDisplay(sourceRect); }

		Point A.Q.T(IImGearPoint sourcePoint) { return ConvertCoordinatesToDisplay(sourcePoint); }

		int A.Q.V(int size) { return AdjustToMinimumSize(size); }

		Size A.Q.Y(IImGearSize sourceSize) { return ConvertSizeToDisplay(sourceSize); }

		ImGearOrientationModes A.Q.AB { get { return ViewOrientation; } }

		ImGearPoint A.Q.ViewToImage(IImGearPoint viewPoint) { return ConvertCoordinatesToLed(viewPoint); }

		Rectangle A.Q.ImageToView(IImGearRectangle imageRect) { return ConvertCoordinatesToDisplay(imageRect); }

		Point A.Q.ImageToView(IImGearPoint imagePoint) { return ConvertCoordinatesToDisplay(imagePoint); }

		IImGearPoint A.Q.Offset { get { return Origin; } set { Origin = value; } }
		#endregion
	}
}
