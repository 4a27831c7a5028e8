/*
 * Attribute holding the label for a property, as with "Fill Color" on the text wrapper's
 * FillColor. A null or empty label throws ArgumentNullException when the attribute is created.
 */
using System;

namespace ImageGear.ART.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// Specifies alternate property value for the PropertyGrid
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    class DisplayNameAttribute : Attribute
    {
        public string DisplayName { get; private set; }

        public DisplayNameAttribute(string displayName)
        {
            if (String.IsNullOrEmpty(displayName))
            {
                throw new ArgumentNullException("displayName");
            }
            DisplayName = displayName;
        }
    }
}
