/*
 * Type converter that reads ViewportBounds from comma-separated text and writes it back as text.
 * Both directions keep the field order Top, Left, Right, Bottom, Direction.
 */
namespace App.ByteConversion {
    using System;
    using System.ComponentModel;
    using Resources;

    class MarginsConverter : TypeConverter {

        public MarginsConverter() {}

        public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType) {
            if(sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom (ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            if( value is string ) {
                // Five parts are required, and fewer throws IndexOutOfRangeException. For example,
                // "4,8,12,16,Extended" gives Top 4, Left 8, Right 12 and Bottom 16, and the last
                // part is handed to the converter that TypeDescriptor returns for DisplayFlags.
                // The culture argument is ignored, so the integers parse with the current culture.
                string[] parts = (((string)value).Split(new char[] { ',' }));

                int index = 0;
                ViewportBounds margins = new ViewportBounds();

                margins.Top = Convert.ToInt32(parts[index++]);
                margins.Left = Convert.ToInt32(parts[index++]);
                margins.Right = Convert.ToInt32(parts[index++]);
                margins.Bottom = Convert.ToInt32(parts[index++]);
                margins.Direction = (DisplayFlags)TypeDescriptor.GetConverter(typeof(DisplayFlags)).ConvertFrom(parts[index++]);

                return margins;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo (ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            if (destinationType == typeof(string)) {
                // The value must be a ViewportBounds or the cast throws. Fields are joined by
                // ResourceStrings.FieldSeparator(), and Direction is written through its
                // ToString().
                ViewportBounds margins = ((ViewportBounds) value);

                return
                    margins.Top.ToString() + ResourceStrings.FieldSeparator() +
                    margins.Left.ToString() + ResourceStrings.FieldSeparator() +
                    margins.Right.ToString() + ResourceStrings.FieldSeparator() +
                    margins.Bottom.ToString() + ResourceStrings.FieldSeparator() +
                    margins.Direction.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
