/*
 * Type converter that lets Bounds be read from text and written as text, turning its four fields
 * into a separated string and back.
 */
namespace App.ByteConversion {
    using System;
    using System.ComponentModel;
    using Resources;

    class BoundsConverter : TypeConverter {

        const char Separator = ';';

        public BoundsConverter() {}

        public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType) {
            if(sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom (ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            if( value is string ) {
                // Parts are read in the order first zoom, second zoom, first visible, second
                // visible. Fewer than four parts throws IndexOutOfRangeException, and extra parts
                // are ignored. For example, "2;3;True;False" gives Bounds(2, 3, true, false). The
                // culture argument is not used, so Convert parses with the current culture.
                string[] parts = (((string)value).Split(new char[] { Separator }));

                int index = 0;
                double firstZoom = Convert.ToDouble(parts[index++]);
                double secondZoom = Convert.ToDouble(parts[index++]);
                bool firstVisible = Convert.ToBoolean(parts[index++]);
                bool secondVisible = Convert.ToBoolean(parts[index++]);

                return new Annotations.Model.Bounds(firstZoom, secondZoom, firstVisible, secondVisible);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo (ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            if( destinationType == typeof(string) ) {
                // Writes the same four values in the same order, joined by
                // ResourceStrings.ListSeparator(). The value must be a Bounds or the cast throws.
                Annotations.Model.Bounds bounds = ((Annotations.Model.Bounds)value);

                return
                    bounds.first.Zoom.ToString() + ResourceStrings.ListSeparator() +
                    bounds.second.Zoom.ToString() + ResourceStrings.ListSeparator() +
                    bounds.first.IsVisible.ToString() + ResourceStrings.ListSeparator() +
                    bounds.second.IsVisible.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
