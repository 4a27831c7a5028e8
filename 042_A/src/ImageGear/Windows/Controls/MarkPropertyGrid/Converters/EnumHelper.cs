using System;

namespace ImageGear.Windows.Controls.MarkPropertyGrid.Converters
{
    /// <summary>
    /// The values of an enumeration, for the enum value editor's list.
    /// </summary>
    internal static class EnumHelper
    {
        public static object[] GetValues(Type enumType)
        {
            Array values = Enum.GetValues(enumType);
            object[] result = new object[values.Length];
            values.CopyTo(result, 0);
            return result;
        }
    }
}
