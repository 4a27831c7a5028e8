using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace ImageGear.Display
{
	/// <summary>
	/// The ImGearScrollComponentInfoConverter Type Converter
	/// </summary>
	/// 
	///	<remarks>
	///		This class converts information from the string format
	///		to ImGearScrollComponentInfo format
	///	</remarks>
	///		
	/// <since>ImageGear .NET 25.0.3144.2625</since>
	public partial class ImGearScrollComponentInfoConverter : TypeConverter
	{
		/// <summary>
		/// Constructs the ImGearScrollComponentInfoConverter object
		/// </summary>
		public ImGearScrollComponentInfoConverter()
		{
		}

		/// <summary>
		/// Overrides the Can Convert From method.
		/// </summary>
		/// 
		///	<remarks>
		///		This override method signifies to the system that
		///		this converter can convert from the string type
		///	</remarks>
		///		
		/// <since>ImageGear .NET 25.0.3144.2625</since>
		public override bool CanConvertFrom(
			ITypeDescriptorContext context, 
			Type sourceType
			)
		{
			if (sourceType == typeof (string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		} // public override bool CanConvertFrom(...)

		/// <summary>
		/// Overrides the Convert From method.
		/// </summary>
		/// 
		///	<remarks>
		///		This override method converts information from
		///		the string type to ImGearScrollComponentInfo
		///	</remarks>
		///		
		/// <since>ImageGear .NET 25.0.3144.2625</since>
		public override object ConvertFrom(
			ITypeDescriptorContext context, 
			System.Globalization.CultureInfo culture, 
			object value
			)
		{
			// Only strings are parsed here; any other source type falls through to the base
			// converter, which throws for types it cannot handle.
			if (value is string convert_string)
			{
				// Expects exactly the layout ConvertTo writes: "Min,Max,Page,Pos,Mode". Fewer than
				// five tokens throws IndexOutOfRangeException; extra tokens are ignored.
				string[] tokens = convert_string.Split(',');

				ImGearScrollComponentInfo scrollbarComponent =
					new ImGearScrollComponentInfo();

				// Token order is fixed and must match ConvertTo; reordering either side breaks
				// round-tripping of saved values.
				int token_index = 0;
				// Convert.ToInt32 uses the current culture and throws FormatException on
				// non-numeric text or OverflowException beyond the Int32 range, e.g.
				// "1,100,10,0,SCROLLBAR_AUTO" gives Min 1, Max 100, Page 10, Pos 0.
				scrollbarComponent.Min = Convert.ToInt32(tokens[token_index++]);
				scrollbarComponent.Max = Convert.ToInt32(tokens[token_index++]);
				scrollbarComponent.Page = Convert.ToInt32(tokens[token_index++]);
				scrollbarComponent.Pos = Convert.ToInt32(tokens[token_index++]);

				// The enum's own converter parses the mode by name, so the text must match an
				// ImGearScrollBarModes member as written by ToString.
				TypeConverter converter = 
					TypeDescriptor.GetConverter(typeof(ImGearScrollBarModes));

				scrollbarComponent.Mode = 
					(ImGearScrollBarModes)converter.ConvertFrom(tokens[token_index++]);

				return scrollbarComponent;
			}		
		
			return base.ConvertFrom(context, culture, value);
		} // public override object ConvertFrom(...)

		/// <summary>
		/// Overrides the Convert To method.
		/// </summary>
		/// 
		///	<remarks>
		///		This override method converts information from
		///		the ImGearScrollComponentInfo type to string
		///	</remarks>
		///		
		/// <since>ImageGear .NET 25.0.3144.2625</since>
		public override object ConvertTo(
			ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
			object value, Type destinationType)
		{
			// The value is cast without a type check, so passing anything other than an
			// ImGearScrollComponentInfo throws InvalidCastException.
			if (destinationType == typeof(string))
			{
				ImGearScrollComponentInfo scrollbarComponent =
					(ImGearScrollComponentInfo)(value);

				// DELTA is placed between the five fields so ConvertFrom can split them again; it
				// has to stay the comma that ConvertFrom splits on.
				string convert_string = 
					scrollbarComponent.Min.ToString()   + 
					DELTA + scrollbarComponent.Max.ToString()   +
					DELTA + scrollbarComponent.Page.ToString()  +
					DELTA + scrollbarComponent.Pos.ToString()   +
					DELTA + scrollbarComponent.Mode.ToString();

				return convert_string;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		} // public override object ConvertTo(...)
	} // public class ImGearScrollComponentInfoConverter : TypeConverter
} // namespace ImageGear.Display
