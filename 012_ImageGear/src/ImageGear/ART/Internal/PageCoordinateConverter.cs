using System;
using System.Drawing;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART;
using ImageGear.ART.XML;

namespace ImageGear.ART.Internal
{
	internal class PageCoordinateConverter : A.Q
	{
		/// <summary>
		/// Two-slot scratch buffer shared by every rectangle and point conversion, so an instance
		/// must not be used from more than one thread at a time.
		/// </summary>
		private ImGearPoint[] _coordArray;
		private IImGearScrollableView _displayToConvert;
		private ImGearARTPage _pageToConvert;
		private Graphics _graphicsToConvert;
		private ImGearCoordConvModes _coordConvModeFromPage;
		private ImGearCoordConvModes _coordConvModeToPage;
		private ImGearPageDisplay _pageDisplay;

		private int _xCoordOffset;
		private int _yCoordOffset;
		private ImGearPoint _origin;

		private PageCoordinateConverter()
		{
		}
		
		/// <summary>
		/// The offsets are subtracted from display-side input before conversion to page
		/// coordinates, but they are never added back when converting to the display.
		/// </summary>
		public PageCoordinateConverter(IImGearScrollableView display, ImGearPageDisplay pageDisplay, ImGearARTPage artPage, 
						Graphics graphics, int xCoordOffset, int yCoordOffset)
		{
			_coordArray = new ImGearPoint[2];
			_displayToConvert		= display;
			_graphicsToConvert		= graphics;
			_pageToConvert			= artPage;
			_coordConvModeFromPage	= ImGearCoordConvModes.IMAGE_TO_DEVICE;
			_coordConvModeToPage	= ImGearCoordConvModes.DEVICE_TO_IMAGE;
			_pageDisplay			= pageDisplay;

			_xCoordOffset = xCoordOffset;
			_yCoordOffset = yCoordOffset;
		}

		public static float _DEFAULT_DPI = 96.0f;

		public static float defaultDpiY = (float)72; //For font scaling 

		public int GetPageResolution()
		{
			// If there is no page display, no page, or a DIB resolution of zero or less, the
			// result falls back to 96 dpi.
			if(_pageDisplay != null && _pageDisplay.Page != null){
				int pageResolution = (int)_pageDisplay.Page.DIB.GetXResolution();
				if (pageResolution > 0) {
					return pageResolution;
				}
				else {
					return (int)_DEFAULT_DPI;
				}
			}
			else{
				return (int)_DEFAULT_DPI;
			}
		}

		public float ScaleFont(float size)
		{
			return this.ScaleFont(size, _graphicsToConvert.DpiX);
		}
		public float ScaleFont(float size, float destinationResolutionDpi)
		{
			// Point sizes count against 72 dpi, so at a 300 dpi page a 12 pt font gives 300*12/72
			// + 0.5 = 50.5, which truncates to 50 page pixels.
			size = (float)(GetPageResolution()*size / defaultDpiY + 0.5); //font sizes are calculated relative to 72 dpi
			// The page-pixel size goes through the display size conversion here, so zoom is
			// applied and the result is never below 1.
			size = AdjustToMinimumSize((int)size); 
			// Scaling the font size from document resolution
			// to the resolution we displaying the font at.
			float destResDpi = destinationResolutionDpi / _DEFAULT_DPI;
			// If the resulting ratio is not 0 we need top 
			// scale against it.
			if (0 != (double)destResDpi){
				// Dividing by destination dpi / 96 cancels the device's own scaling, so a 192 dpi
				// device halves the size.
				size /= destResDpi;
			}
			return size;
		}

		public System.Drawing.Font ScaleFont(ImGearARTXMLfont font)
		{
			return this.ScaleFont(font, _graphicsToConvert.DpiX);
		}

        /// <summary>
        /// This function computes the font, scaled for correct representation
        /// on the selected device.
        /// </summary>
        /// <param name="font">the XML string descriptor for the font</param>
        /// <param name="destinationResolutionDpi">the resolution of the destination device in dpi</param>
        public System.Drawing.Font ScaleFont(ImGearARTXMLfont font, float destinationResolutionDpi)
        {
			System.Drawing.Font scaledFont			= null;
			// This size is used directly as a pixel height in the scaled branches. In the
			// DisablePPM branch it is passed as an em size in the font's default unit.
			float normalizedHeight					= font.Size; // pixels
            //fix for ED04526: has to specify disablePPM
            if (ImageGear.ART.ImGearART.DisablePPM || font.DisablePPM)
            {
                // When DisablePPM is set, the size ignores page resolution and zoom, and any
                // ArgumentException from the Font constructor is not caught here.
                scaledFont = new System.Drawing.Font( font.Name, Math.Abs(normalizedHeight), ( System.Drawing.FontStyle ) font.Style );
                return scaledFont;
            }
            else
            {
                if (ImageGear.ART.ImGearART.IsLegacyFontScalingEnabled)
                {
                    //to enable rendering that behaves like IG9, enable LegacyScaling
                    //when IG9 uses explicit step within SetFont, it will use this formula ultimately, 
                    //however the normalizes for fonts made by SetFont are different from XML.
                    ImGearSize size = new ImGearSize();
                    // The + 0.5 rounds to nearest for non-negative sizes. For example, 11.6
                    // becomes (int)12.1, which is 12.
                    size.cX = (int)(normalizedHeight + 0.5);// Adding 0.5 is to make sure that we properly round the final calculated int value (emulate Ceiling instead of Floor)
                    size.cY = (int)(normalizedHeight + 0.5);
                    Size sizeResult = ConvertSizeToDisplay(size);
                    // Change the size into pixels.
                    normalizedHeight = (float)Math.Max(sizeResult.Width, sizeResult.Height);
                    //
                    // Depending on the layer's resolution and the current device's resolution,
                    // we need to scale down how the text is being displayed, because we're 
                    // using a constant document resolution (otherwise the generated text will
                    // be way too small.
                    // normalize the font to the appropriate dpi
                    // scale against it.
                    float destResDpi = destinationResolutionDpi / _DEFAULT_DPI;
                    // This is the same device dpi correction as in ScaleFont(float, float). A zero
                    // ratio leaves the height unscaled, so there is no division by zero.
                    if (0d != (double)destResDpi)
                    {
                        normalizedHeight /= destResDpi;
                    }
                }
                else
                    normalizedHeight = ScaleFont(normalizedHeight, destinationResolutionDpi);
                // An ArgumentException from Font, such as a height that scales down to 0, leaves
                // scaledFont null, so callers must handle a null return.
                try
                {
                    scaledFont = new System.Drawing.Font(font.Name, Math.Abs(normalizedHeight), (System.Drawing.FontStyle)font.Style, System.Drawing.GraphicsUnit.Pixel);
                }
                catch (System.ArgumentException) { 	//we just catch exception and ignore the font. otherwise the application will crash
                    //we can't just special case size==0, because in a rare case scaled down value could effectively become 0
                }
                return scaledFont;
            }
        }

		/// <summary>
		/// From page: the orientation transform runs first, then the page display's zoom and scroll
		/// mapping. ConvertCoordinatesToPage applies the two in reverse order, so each undoes the
		/// other.
		/// </summary>
		public void ConvertCoordinatesFromPage(System.Array coords)
		{
			TransformPoints(_pageDisplay.Page, _displayToConvert, _graphicsToConvert,
                            _coordConvModeFromPage, coords);

			_pageDisplay.ConvertCoordinates(_displayToConvert, _graphicsToConvert, _coordConvModeFromPage, coords);
		}

		/// <summary>ConvertCoordinatesToPage under the name the page's ConvertCoordinates calls.</summary>
		public void ConvertPointsFromDeviceToLogical(System.Array coords)
		{
			ConvertCoordinatesToPage(coords);
		}

		/// <summary>ConvertCoordinatesFromPage under the name the page's ConvertCoordinates calls.</summary>
		public void ConvertPointsFromLogicalToDevice(System.Array coords)
		{
			ConvertCoordinatesFromPage(coords);
		}

		public void ConvertCoordinatesToPage(System.Array coords)
		{
			_pageDisplay.ConvertCoordinates(_displayToConvert, _graphicsToConvert, _coordConvModeToPage, coords);

			TransformPoints(_pageDisplay.Page, _displayToConvert, _graphicsToConvert,
                            _coordConvModeToPage, coords);
		}

        /// <summary>
        /// Converts the ImGearRectangle as displayed on the control into the
        /// destination Rectangle in pixel coordinates.
        /// </summary>
        /// <param name="sourceRect">The named rectangle using the same coordinates as the
        /// display coordinates in the Windows Forms ImGearDisplay control.</param>
        /// <returns>The destination rectangle using display pixel coordinates</returns>
        public Rectangle ConvertCoordinatesToDisplay(IImGearRectangle sourceRect)
        {
            // Fill in the corners of the rectangle.
			_coordArray[0].X = sourceRect.Left;
			_coordArray[0].Y = sourceRect.Top; 
			_coordArray[1].X = sourceRect.Right;
			_coordArray[1].Y = sourceRect.Bottom;

			// Convert the corners into display coordinates.
			TransformPoints(_pageDisplay.Page, _displayToConvert, _graphicsToConvert,
                            _coordConvModeFromPage, _coordArray);

			_pageDisplay.ConvertCoordinates(_displayToConvert, _graphicsToConvert, _coordConvModeFromPage, _coordArray);

			// Rotation or flipping can swap the corners, so they are re-sorted before the
			// rectangle is built.
			int xMin = Math.Min(_coordArray[0].X, _coordArray[1].X);
			int yMin = Math.Min(_coordArray[0].Y, _coordArray[1].Y);
			int xMax = Math.Max(_coordArray[0].X, _coordArray[1].X);
			int yMax = Math.Max(_coordArray[0].Y, _coordArray[1].Y);

			// The + 1 makes the size inclusive of both corner pixels. For example, corners 10 and
			// 19 give a width of 10.
			return new System.Drawing.Rectangle(
						xMin - _origin.X,
						yMin - _origin.Y,  
						xMax - xMin + 1, 
						yMax - yMin + 1);
        }

        /// <summary>
        /// Converts the ImGearRectangle as needed for the 
        /// LED coordinates.
        /// </summary>
        /// <param name="sourceRect">The named rectangle using the same coordinates as the
        /// display coordinates in the Windows Forms ImGearDisplay control.</param>
        /// <returns>The destination rectangle using display pixel coordinates</returns>
        public Rectangle ConvertCoordinatesToLed(IImGearRectangle sourceRect)
        {
            // This mutates the caller's rectangle. The offset is applied here, and the rectangle
            // is then overwritten with the normalized page corners below.
            sourceRect.Offset(-_xCoordOffset, -_yCoordOffset);

            // Fill in the corners of the rectangle.
			_coordArray[0].X = sourceRect.Left;
			_coordArray[0].Y = sourceRect.Top; 
			_coordArray[1].X = sourceRect.Right;
			_coordArray[1].Y = sourceRect.Bottom;

			// Convert the corners into page coordinates.
			_pageDisplay.ConvertCoordinates(_displayToConvert, _graphicsToConvert, _coordConvModeToPage, _coordArray);
			TransformPoints(_pageDisplay.Page, _displayToConvert, _graphicsToConvert,
                            _coordConvModeToPage, _coordArray);

			sourceRect.Left = Math.Min(_coordArray[0].X, _coordArray[1].X);
			sourceRect.Top = Math.Min(_coordArray[0].Y, _coordArray[1].Y);
			sourceRect.Right = Math.Max(_coordArray[0].X, _coordArray[1].X);
			sourceRect.Bottom = Math.Max(_coordArray[0].Y, _coordArray[1].Y);

			return new System.Drawing.Rectangle(
				sourceRect.Left,
				sourceRect.Top,  
				sourceRect.Width, 
				sourceRect.Height);
        }

		/// <summary>
		/// Converts the point as displayed on the control into the
        /// destination Point in pixel coordinates.
		/// </summary>
		/// <param name="sourcePoint">The named point using the same coordinates as the
        /// display coordinates in the Windows Forms ImGearDisplay control.</param>
		/// <returns>The destination point using display pixel coordinates</returns>
		public System.Drawing.Point ConvertCoordinatesToDisplay(IImGearPoint sourcePoint)
        {
			_coordArray[0].X = sourcePoint.X;
			_coordArray[0].Y = sourcePoint.Y;

			// Convert the point into display coordinates.
			TransformPoints(_pageDisplay.Page, _displayToConvert, _graphicsToConvert,
                            _coordConvModeFromPage, _coordArray);

			_pageDisplay.ConvertCoordinates(_displayToConvert, _graphicsToConvert, _coordConvModeFromPage, _coordArray);

			// Only the display-direction results are shifted by Origin. The LED conversions ignore
			// it.
			int x = _coordArray[0].X - _origin.X;
			int y = _coordArray[0].Y - _origin.Y;

			return new System.Drawing.Point(x, y);
        }

		/// <summary>
		/// Converts the point as needed for the the LED coordinates.
		/// </summary>
		/// <param name="sourcePoint">The named point using the same coordinates as the
		/// display coordinates in the Windows Forms ImGearDisplay control.</param>
		/// <returns>The destination point using display pixel coordinates</returns>
		public ImGearPoint ConvertCoordinatesToLed(IImGearPoint sourcePoint)
        {
			_coordArray[0].X = sourcePoint.X - _xCoordOffset;
			_coordArray[0].Y = sourcePoint.Y - _yCoordOffset;

			// Convert the point into page coordinates.
			_pageDisplay.ConvertCoordinates(_displayToConvert, _graphicsToConvert, _coordConvModeToPage, _coordArray);

			TransformPoints(_pageDisplay.Page, _displayToConvert, _graphicsToConvert,
                            _coordConvModeToPage, _coordArray);

			ImGearPoint returnValue = new ImGearPoint();
			returnValue.X = _coordArray[0].X;
			returnValue.Y = _coordArray[0].Y;
			
			return returnValue;
        }

        /// <summary>
        /// Adjusts the given ImGearART coordinate to take into account the
        /// ImageGear image resolution and the screen resolution so that the text
		/// will be the same size on any resolution device
        /// </summary>
        public int AdjustToMinimumSize(int size)
        {
            ImGearSize ledSize					= new ImGearSize();

            // Inputs of zero or less are clamped to 1, so the result is always at least 1.
            ledSize.cX							= Math.Max(size, 1);
            ledSize.cY							= Math.Max(size, 1);
            Size dispSize						= ConvertSizeToDisplay(ledSize);
            
			return Math.Max(Math.Max(dispSize.Width, dispSize.Height), 1);
        }

        /// <summary>
        /// Adjusts the given ImGearART coordinate to take into account the
        /// ImageGear image resolution and the screen resolution so that the LED
        /// will be the same size on any resolution device
        /// </summary>
        public int AdjustToMinimumLedSize(int size)
        {
            ImGearSize ledSize					= new ImGearSize();

            ledSize.cX							= Math.Max(size, 1);
            ledSize.cY							= Math.Max(size, 1);
            Size dispSize						= ConvertToFromPageSize(ledSize);
            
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
            // Without an ImGearPageDisplay behind InternalUseOnly, this returns an empty Size.
            // Callers then fall back to their Math.Max(..., 1) floors.
            if( _pageDisplay.InternalUseOnly() is ImGearPageDisplay )
                return ((ImGearPageDisplay)_pageDisplay.InternalUseOnly()).ConvertSize( _displayToConvert, _graphicsToConvert, 
                                                                                   _coordConvModeFromPage, sourceSize);
            else
                return new Size();
		}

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
			// The size is measured as a rectangle from the origin, so it picks up the LED offset
			// subtraction and the orientation swap of width and height.
			ImGearRectangle tempImGearRect = new ImGearRectangle(0, 0, sourceSize.cX, sourceSize.cY);
			Rectangle tempRect = ConvertCoordinatesToLed(tempImGearRect);
            return new System.Drawing.Size(tempRect.Width, tempRect.Height);      
		}

        /// <summary>
        /// Gets or sets the Origin of the Converter.  This is used when the
        /// Converter is returning Point coordinates.
        /// </summary>
        public IImGearPoint Origin
        {
			// The value is copied into the struct field, so later changes to the passed point have
			// no effect on Origin.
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
			// Only ImGearPoint[] arrays are transformed. Any other array type passes through
			// unchanged.
			if(points is ImGearPoint[]){
				ImGearPoint[] pts = (ImGearPoint[]) points;
				// FromPage and ToPage call different mappings because the rotated orientations
				// need the inverse of each other.
				if(convMode == ImGearCoordConvModes.IMAGE_TO_DEVICE)
				{
					FlipAndNegatePoint(imagePage, view, graphics, convMode, pts);
				}
				else if(convMode == ImGearCoordConvModes.DEVICE_TO_IMAGE)
				{
					FlipAndRotatePoints(imagePage, view, graphics, convMode, pts);
				}
			}
		}

		internal void FlipAndNegatePoint(ImGearPage imagePage, 
			IImGearScrollableView view, System.Drawing.Graphics graphics, 
			ImGearCoordConvModes convMode, ImGearPoint[] points)
		{
			// Figure out what orientation our ART page is set to.
			ImGearOrientationModes artPageOrientation = _pageToConvert.Orientation.Value;

			ImGearRectangle orient;
			orient = _pageToConvert.GetPageBounds(imagePage, view);
			int pageWidth = orient.Width;
			int pageHeight = orient.Height;

			for(int i = 0; i < points.Length; i++)
			{				   
				int xCoordLocal = points[i].X;
				int yCoordLocal = points[i].Y;
				int temp;

				switch(artPageOrientation)
				{
				case ImGearOrientationModes.TOP_LEFT:
					// With TopLeft, the method returns on the first point. This is safe only
					// because every point shares one orientation, so the remaining points need no
					// change either.
					return;
				case ImGearOrientationModes.TOP_RIGHT:
					xCoordLocal = pageWidth - xCoordLocal;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					xCoordLocal = pageWidth - xCoordLocal;
					yCoordLocal = pageHeight - yCoordLocal;
					break;
				case ImGearOrientationModes.BOTTOM_LEFT:
					yCoordLocal = pageHeight - yCoordLocal;
					break;
				// For the rotated modes, x is reflected against pageWidth and y against
				// pageHeight, using the rectangle returned by GetRectangle for this view.
				case ImGearOrientationModes.RIGHT_BOTTOM:
					temp = xCoordLocal;
					xCoordLocal = pageWidth - yCoordLocal;
					yCoordLocal = pageHeight - temp;
					break;
				case ImGearOrientationModes.RIGHT_TOP:
					temp = xCoordLocal;
					xCoordLocal = pageWidth - yCoordLocal;
					yCoordLocal = temp;
					break;
				case ImGearOrientationModes.LEFT_TOP:
					temp = xCoordLocal;
					xCoordLocal = yCoordLocal;
					yCoordLocal = temp;
					break;
				case ImGearOrientationModes.LEFT_BOTTOM:
					temp = xCoordLocal;
					xCoordLocal = yCoordLocal;
					yCoordLocal = pageHeight - temp;
					break;
				}
				
				points[i].X = xCoordLocal;
				points[i].Y = yCoordLocal;
			}
		}

		internal void FlipAndRotatePointsCW90_CCW180_BU_NOT_USED(ImGearPage imagePage, 
			IImGearScrollableView view, System.Drawing.Graphics graphics, 
			ImGearCoordConvModes convMode, ImGearPoint[] points)		{
			// Figure out what orientation our ART page is set to.
			ImGearOrientationModes artPageOrientation = _pageToConvert.Orientation.Value;

			ImGearRectangle orient;
			orient = _pageToConvert.GetPageBounds(imagePage, view);
			double theta = 0;
			bool flip = false;
			bool doX = false;
			bool doY = false;

			switch(artPageOrientation)
			{
			case ImGearOrientationModes.TOP_LEFT:
				return;
			case ImGearOrientationModes.TOP_RIGHT:
				doX = true;
				break;
			case ImGearOrientationModes.BOTTOM_RIGHT:
				theta = 180;
				break;
			case ImGearOrientationModes.BOTTOM_LEFT:
				doY = true;
				break;
			case ImGearOrientationModes.LEFT_TOP:
				theta = 270;
				flip = true;
				doY = true;
				break;
			case ImGearOrientationModes.RIGHT_TOP:
				theta = 90;
				flip = true;
				break;
			case ImGearOrientationModes.RIGHT_BOTTOM:
				theta = 90;
				flip = true;
				doY = true;
				break;
			case ImGearOrientationModes.LEFT_BOTTOM:
				theta = 270;
				flip = true;
				break;
			}
			int width, height;
			width = orient.Width;
			height = orient.Height;

			double thetaRadians = (double)(theta*Math.PI)/((double)180);
			double costheta = (double)Math.Cos(thetaRadians);
			double sintheta = (double)Math.Sin(thetaRadians);
			double a = ((double)width)/((double)2);
			double b = ((double)height)/((double)2);

			for(int index = 0; index < points.Length; index++)
			{
				if(flip){
					double temp1 = ((double)points[index].X) - b;
					double temp2 = ((double)points[index].Y) - a;

					points[index].X = (int)(((double)(temp1*costheta -temp2*sintheta))+a);
					points[index].Y = (int)(((double)(temp1*sintheta +temp2*costheta))+b);

					if (doX)
						points[index].X = height - points[index].X;
					if (doY)
						points[index].Y = width - points[index].Y;
				}else{
					double temp1 = ((double)points[index].X) - a;
					double temp2 = ((double)points[index].Y) - b;

					points[index].X = (int)(((double)(temp1*costheta -temp2*sintheta))+a);
					points[index].Y = (int)(((double)(temp1*sintheta +temp2*costheta))+b);

					if (doX)
						points[index].X = width - points[index].X;
					if (doY)
						points[index].Y = height - points[index].Y;
				}
			}
		}

		internal void FlipAndRotatePoints(ImGearPage imagePage, 
			IImGearScrollableView view, System.Drawing.Graphics graphics, 
			ImGearCoordConvModes convMode, ImGearPoint[] points)
		{
			// Figure out what orientation our ART page is set to.
			ImGearOrientationModes artPageOrientation = _pageToConvert.Orientation.Value;

			ImGearRectangle orient;
			orient = _pageToConvert.GetPageBounds(imagePage, view);
			int pageWidth = orient.Width;
			int pageHeight = orient.Height;

			for(int i = 0; i < points.Length; i++)
			{				   
				int xCoordLocal = points[i].X;
				int yCoordLocal = points[i].Y;
				int temp;

				switch(artPageOrientation)
				{
				case ImGearOrientationModes.TOP_LEFT:
					return;
				case ImGearOrientationModes.TOP_RIGHT:
					xCoordLocal = pageWidth - xCoordLocal;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					xCoordLocal = pageWidth - xCoordLocal;
					yCoordLocal = pageHeight - yCoordLocal;
					break;
				case ImGearOrientationModes.BOTTOM_LEFT:
					yCoordLocal = pageHeight - yCoordLocal;
					break;
				// These rotated cases pair pageHeight with x and pageWidth with y, which is the
				// reverse of FlipAndNegatePoint. For example, in RightBottom on a page with width 100
				// and height 200, the point (10, 20) maps to (180, 90).
				case ImGearOrientationModes.RIGHT_BOTTOM:
					temp = xCoordLocal;
					xCoordLocal = pageHeight - yCoordLocal;  
					yCoordLocal = pageWidth - temp;
					break;
				case ImGearOrientationModes.RIGHT_TOP:
					temp = xCoordLocal;
					xCoordLocal = yCoordLocal;  
					yCoordLocal = -temp + pageWidth;
					break;
				case ImGearOrientationModes.LEFT_TOP:
					temp = xCoordLocal;
					xCoordLocal = yCoordLocal;
					yCoordLocal = temp;
					break;
				case ImGearOrientationModes.LEFT_BOTTOM:
					temp = xCoordLocal;
					xCoordLocal = -yCoordLocal + pageHeight;
					yCoordLocal = temp;  
					break;
				}
				
				points[i].X = xCoordLocal;
				points[i].Y = yCoordLocal;
			}
		}

		internal void FlipAndRotatePoints_LATER(ImGearPage imagePage, 
			IImGearScrollableView view, System.Drawing.Graphics graphics, 
			ImGearCoordConvModes convMode, ImGearPoint[] points)
		{
			// Figure out what orientation our ART page is set to.
			ImGearOrientationModes artPageOrientation = _pageToConvert.Orientation.Value;

			ImGearRectangle orient;
			orient = _pageToConvert.GetPageBounds(imagePage, view);
			double theta = 0;
			bool flip = false;

			switch(artPageOrientation)
			{
			case ImGearOrientationModes.TOP_LEFT:
				return;
			case ImGearOrientationModes.BOTTOM_RIGHT:
				theta = 180;
				break;
			case ImGearOrientationModes.RIGHT_TOP:
				theta = 270;
				flip = true;
				break;
			case ImGearOrientationModes.LEFT_BOTTOM:
				theta = 90;
				flip = true;
				break;
			}
			int width, height;
			width = orient.Width;
			height = orient.Height;

			double thetaRadians = (double)(theta*Math.PI)/((double)180);
			double costheta = (double)Math.Cos(thetaRadians);
			double sintheta = (double)Math.Sin(thetaRadians);
			double a = ((double)width)/((double)2);
			double b = ((double)height)/((double)2);

			for(int index = 0; index < points.Length; index++)
			{
				double temp1 = ((double)points[index].X) - a;
				double temp2 = ((double)points[index].Y) - b;
				if(flip){
					points[index].X = (int)(((double)(temp1*costheta -temp2*sintheta))+b);
					points[index].Y = (int)(((double)(temp1*sintheta +temp2*costheta))+a);
				} else {
					points[index].X = (int)(((double)(temp1*costheta -temp2*sintheta))+a);
					points[index].Y = (int)(((double)(temp1*sintheta +temp2*costheta))+b);
				}
			}
		}

		#region properties
		public ImGearOrientationModes ViewOrientation
		{
			get{
				// TopLeft is the identity, so combining it first yields the page orientation. When
				// the page and page display are null, the result stays TopLeft.
				ImGearOrientation result = new ImGearOrientation(ImGearOrientationModes.TOP_LEFT);
				if(_pageToConvert != null){
					result = ImGearOrientation.Combine(
						result, _pageToConvert.Orientation);
				}
				if(_pageDisplay != null){
					result = ImGearOrientation.Combine(
						result, _pageDisplay.Orientation);
				}
				return result.Value;
			}
		}
		#endregion properties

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
