/*
 * Chooses the editor control for a PropertyItem. EditorAttribute records an editor type name,
 * given either as a string or as a Type stored by its assembly-qualified name.
 * EditorService.GetEditor honors it only when it names FileNameEditor. Otherwise the type-based
 * overload decides: it checks the property name first and then runs a fixed sequence of type
 * checks in which the first match wins.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ImageGear.Windows.Controls.MarkPropertyGrid.Converters;
using System.Reflection;
using System.Windows.Media;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    sealed class EditorAttribute : Attribute
    {
        public EditorAttribute(string typeName)
        {
            // An empty name is rejected along with null, both as ArgumentNullException.
            if (string.IsNullOrEmpty(typeName))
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
            // The assembly-qualified name lets Type.GetType in EditorService resolve the editor
            // across assemblies.
            EditorTypeName = type.AssemblyQualifiedName;
        }

        /// <summary>
        /// The type name of the editor.
        /// </summary>
        public string EditorTypeName { get; private set; }

        /// <summary>
        /// Equality compares only the stored type name strings, so a string-built attribute matches
        /// a Type-built one only when given the same assembly-qualified name.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            EditorAttribute other = obj as EditorAttribute;
            return (other != null) && other.EditorTypeName == EditorTypeName;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    static class EditorService
    {
        /// <summary>
        /// This method gets the value editor for a property, using the EditorAttribute
        /// if present and otherwise the property type.
        /// </summary>
        /// <param name="propertyItem">The property to edit.</param>
        /// <param name="label">The label of the property.</param>
        public static ValueEditorBase GetEditor(PropertyItem propertyItem, PropertyGridLabel label)
        {
            if (propertyItem == null)
            {
                throw new ArgumentNullException("propertyItem");
            }
            EditorAttribute editorAttribute = propertyItem.GetAttribute<EditorAttribute>();
            Type currentType;
            ValueEditorBase currentEditor;

            // if editor explicitly defined use it
            if (editorAttribute != null)
            {
                // Type.GetType returns null for a name it cannot resolve, and selection then falls
                // through to the property type.
                Type editorType = Type.GetType(editorAttribute.EditorTypeName);
                if (editorType != null)
                {
                    // if edit attribute is filename use the file name editor
                    if (editorType == typeof(FileNameEditor))
                    {
                        // Any other resolvable editor type is ignored, and the property type
                        // decides.
                        return new FileNameEditor(label, propertyItem);
                    }
                }
            }

            // try to determine using property type
            currentType = propertyItem.PropertyType;
            currentEditor = GetEditor(currentType, label, propertyItem);

            // if no editor found using property type, scan backward up the logical inheritance tree
           while ((currentEditor == null) && (currentType.BaseType != null))
            {
                currentType = currentType.BaseType;
                currentEditor = GetEditor(currentType, label, propertyItem);
            }

            return currentEditor;
        }

        public static ValueEditorBase GetEditor(Type propertyType, PropertyGridLabel label, PropertyItem property)
        {
            // Name checks run before type checks, so a property called Unit or EditorUnit gets the
            // unit combo whatever its type.
            if (property.Name == "Unit" || property.Name == "EditorUnit")
            {
                return new MeasurementUnitValueEditor(label, property);
            }
            else if (typeof(System.Nullable<System.Windows.Media.Color>).IsAssignableFrom(propertyType))
            {
                // Nullable<Color> is assignable from Color, so plain Color properties reach this
                // branch too; only AnnColor in the Appearance category gets the RGB ColorEditor,
                // and other color properties get NullableColorEditor.
                if (property.Name == "AnnColor" && property.Category == "Appearance")
                {
                    return new ColorEditor(label, property);
                }
                return new NullableColorEditor(label, property);
            }
            else if (typeof(bool).IsAssignableFrom(propertyType))
            {
                return new BooleanValueEditor(label, property);
            }
            else if (typeof(Enum).IsAssignableFrom(propertyType))
            {
                return new EnumValueEditor(label, property);
            }
            else if (typeof(int).IsAssignableFrom(propertyType))
            {
                return new NumericSliderEditor(label, property);
            }
            else if (typeof(string).IsAssignableFrom(propertyType))
            {
                return new StringValueEditor(label, property);
            }
            else if (typeof(float).IsAssignableFrom(propertyType))
            {
                // Float and double properties share FloatSliderEditor.
                return new FloatSliderEditor(label, property);
            }
            else if (typeof(double).IsAssignableFrom(propertyType))
            {
                return new FloatSliderEditor(label, property);
            }
            else if (typeof(ValueType).IsAssignableFrom(propertyType))
            {
                // Other value types, and in the final branch all remaining types, fall back to the
                // string editor, so this overload never returns null.
                return new StringValueEditor(label, property);
            }
            else
            {
                return new StringValueEditor(label, property);
            }
        }
    }
}
