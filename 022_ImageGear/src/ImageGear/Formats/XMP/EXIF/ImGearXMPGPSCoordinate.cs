/*
 * Holds a GPS coordinate as separate XMP values for degrees, minutes, seconds, a minute fraction
 * and a direction, each open to reading and replacing through its own property.
 */
namespace ImageGear.Formats.XMP.EXIF
{
	public class ImGearXMPGPSCoordinate : ImGearXMPValue
	{
		private ImGearXMPInteger degreeValue;
		private ImGearXMPInteger minuteValue;
		private ImGearXMPInteger secondValue;
		private ImGearXMPInteger minuteFractionValue;
		private ImGearXMPEnum<ImGearXMPGPSDirection> directionValue;
		public ImGearXMPGPSCoordinate()
		{
		}
		/// <summary>
		/// Wraps each argument as given, with no range check, and leaves MinuteFraction null. For
		/// example, (40, 26, 46, dir) gives Degree 40, Minute 26, Second 46 and no fraction. The
		/// parameterless constructor leaves all five fields null.
		/// </summary>
		public ImGearXMPGPSCoordinate(int degree, int minute, int second, ImGearXMPGPSDirection direction)
		{
			degreeValue = new ImGearXMPInteger(degree);
			minuteValue = new ImGearXMPInteger(minute);
			secondValue = new ImGearXMPInteger(second);
			minuteFractionValue = null;
			directionValue = new ImGearXMPEnum<ImGearXMPGPSDirection>(direction);
		}
		public ImGearXMPInteger Degree
		{
			get
			{
				return degreeValue;
			}
			set
			{
				degreeValue = value;
			}
		}
		public ImGearXMPInteger Minute
		{
			get
			{
				return minuteValue;
			}
			set
			{
				minuteValue = value;
			}
		}
		public ImGearXMPInteger Second
		{
			get
			{
				return secondValue;
			}
			set
			{
				secondValue = value;
			}
		}
		public ImGearXMPInteger MinuteFraction
		{
			get
			{
				return minuteFractionValue;
			}
			set
			{
				minuteFractionValue = value;
			}
		}
		public ImGearXMPEnum<ImGearXMPGPSDirection> Direction
		{
			get
			{
				return directionValue;
			}
			set
			{
				directionValue = value;
			}
		}
		internal override void SetValue( string value)
		{
		}
	}
}
