/*
 * Wraps an XML pin so its alignment and color can be read and set as typed values. Each real
 * change is reported twice: by name through PropertyChanged, and with old and new values through
 * handlers added by AddChangeHandler.
 */
using System;
using System.ComponentModel;
using AnnotationCollections;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;
using Resources;

namespace Annotations.Attributes
{
	internal class PinViewModel : INotifyPropertyChanged
	{
		#region Public Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public void AddChangeHandler( GroupChangedHandler handler)
		{
			overlayPropertyChanged += handler;
		}

		public void RemoveChangeHandler( GroupChangedHandler handler)
		{
			overlayPropertyChanged -= handler;
		}

		protected void OnPropertyChanged( string name)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs( name));
		}

		protected void OnChanged( string name, Object oldValue, Object newValue)
		{
			if(overlayPropertyChanged != null)
				overlayPropertyChanged( this, new PropertyChangeArgs( name,
					oldValue,newValue)); 
		}

		public Sampling Alignment
		{
			get
			{
				return ((Sampling)pin.Alignment);
			}

			set
			{
				// Both notices fire only when the stored integer differs. The old value is read
				// first so that the second notice carries it.
				if( pin.Alignment != (int)value)
				{
					Sampling oldLocation = Alignment;
					pin.Alignment = (int)value;
					OnPropertyChanged( ResourceStrings.MarkLocation);
					OnChanged( ResourceStrings.MarkLocation, oldLocation, value);
				}
			}
		}

		public IImGearRGBQuad Color
		{
			get
			{
				return ( ArtPageConverter.ToRgbQuad( pin.Color));
			}

			set
			{
				ImGearARTXMLrgb pinRGB = ArtPageConverter.ToRgbXml( value);
				if( (object)pin.Color != (object)pinRGB)
				{
					IImGearRGBQuad oldColor = Color;
					pin.Color = pinRGB;
					OnPropertyChanged( ResourceStrings.Color);
					OnChanged( ResourceStrings.Color, oldColor, value);
				}
			}
		}

		/// <summary>
		/// Alignment defaults to 0 in the XML pin.
		/// </summary>
		public PinViewModel( IImGearRGBQuad color)
		{
			pin = ArtPageConverter.CreatePinXmlWithColor( 0, color);
		}

		public PinViewModel( IImGearRGBQuad color, Sampling alignment)
		{
			pin = ArtPageConverter.CreatePinXmlWithColor( (int)alignment, color);
		}

		#endregion

		#region Internal Members

		internal ImGearARTXMLpin pin;

		/// <summary>
		/// Wraps an existing pin object, so later setter calls change that object.
		/// </summary>
		internal PinViewModel( ImGearARTXMLpin xml)
		{
			pin = xml;
		}

		#endregion

		#region Private Members

		/// <summary>
		/// Multicast handler list that stays null until a handler is added; OnChanged checks for
		/// null before invoking it.
		/// </summary>
		GroupChangedHandler overlayPropertyChanged;

		#endregion

	}
}
