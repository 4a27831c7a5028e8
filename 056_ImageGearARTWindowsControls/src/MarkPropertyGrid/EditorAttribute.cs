/*
 * Attribute that names the editor for a property as a type-name string, taken either as given or
 * from a Type's assembly-qualified name. It compares equal to another instance that holds the same
 * string, and a null or empty name throws ArgumentNullException.
 */
using System;

namespace ImageGear.ART.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// Specifies value editor for the Property in PropertyGrid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    sealed class EditorAttribute : Attribute
    {
        public EditorAttribute(string typeName)
        {
            if (String.IsNullOrEmpty(typeName))
            {
                throw new ArgumentNullException("typeName");
            }

            EditorTypeName = typeName;
        }

        public EditorAttribute(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // A Type gives its assembly-qualified name, so this attribute never equals one made
            // from the namespace-qualified string name of the same type.
            EditorTypeName = type.AssemblyQualifiedName;
        }

        public string EditorTypeName { get; private set; }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            EditorAttribute attr = obj as EditorAttribute;
            return (attr != null && attr.EditorTypeName == EditorTypeName);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
