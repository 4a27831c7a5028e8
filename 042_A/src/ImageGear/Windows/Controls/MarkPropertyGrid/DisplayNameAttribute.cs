/*
 * Attribute that attaches a display name to a property; the constructor rejects a null or empty
 * name with ArgumentNullException, and the name can be set only inside the class.
 */
using System;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                throw new ArgumentNullException("displayName");
            }
            DisplayName = displayName;
        }

        /// <summary>
        /// Display name of the property.
        /// </summary>
        public string DisplayName { get; private set; }
    }
}
