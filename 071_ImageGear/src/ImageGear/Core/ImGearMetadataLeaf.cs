/*
 * Stores one metadata value as a leaf of the metadata tree, along with its tag, format, native
 * type, optional display name and a flag read by IgnoredOnSave. Each constructor that takes data,
 * and the Data setter, passes the value through IsValidDataObject. That check admits value types,
 * strings, arrays of value types or strings, and ObjectWrapper; null and other reference types are
 * rejected with INVALID_TYPE. Clone copies the value in a way that depends on its kind.
 */
using System;
using ImageGear.Formats;
using Palettes;

namespace ImageGear.Core
{
    /// <include file="CoreIncludes\ImGearMetadataLeaf.xml" path="docs/class[@name='ImGearMetadataLeaf']/*" />
    public sealed class ImGearMetadataLeaf : ImGearMetadataNode, ICloneable
    {
        #region Iternal members

        /// <summary>
        /// The stored value. Only the parameterless constructor leaves it null, since validation
        /// rejects null.
        /// </summary>
        private object m_Data;

        /// <include file="CoreIncludes\ImGearMetadataLeaf.xml" path="docs/field[@name='ImGearMetadataLeaf']/NativeType/*"/>
        public object NativeType = ImGearNativeDataTypes.UNKNOWN;
        /// <summary>
        /// Set only at construction and exposed read-only through IgnoredOnSave.
        /// </summary>
        private bool m_IgnoredOnSave;

        #endregion

        #region Constructors and Destructor

        /// <include file="CoreIncludes\ImGearMetadataLeaf.xml" path="docs/constructor[@name='ImGearMetadataLeaf']/ImGearMetadataLeaf()/*" />
        public ImGearMetadataLeaf()
        {
        }


        /// <summary>
        /// Shared by the constructors. The name is copied into a new string instance with
        /// String.Copy, and validation of data runs last, after the other fields have been
        /// assigned.
        /// </summary>
        private void Init(ImGearMetadataFormats format, int tag, object data, object nativeType, bool ignoredOnSave, string name)
        {
            Tag = tag;
            Format = format;
            NativeType = nativeType;
            m_IgnoredOnSave = ignoredOnSave;
            m_name = (name == null) ? null : String.Copy(name);

            // Null data fails here because it is neither a value type, string, array nor
            // ObjectWrapper.
            if (!IsValidDataObject(data))
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_TYPE);

            m_Data = data;
        }

        /// <include file="CoreIncludes\ImGearMetadataLeaf.xml" path="docs/constructor[@name='ImGearMetadataLeaf']/ImGearMetadataLeaf(ImGearMetadataFormats,System.Object,System.Object,System.Object,System.Boolean,System.String)/*" />
        public ImGearMetadataLeaf(ImGearMetadataFormats format, int tag, object data, object nativeType, bool ignoredOnSave, string name)
        {
            Init(format, tag, data, nativeType, ignoredOnSave, name);
        }


        /// <include file="CoreIncludes\ImGearMetadataLeaf.xml" path="docs/constructor[@name='ImGearMetadataLeaf']/ImGearMetadataLeaf(ImGearMetadataFormats,System.Object,System.Object,System.Object,System.Boolean)/*" />
        public ImGearMetadataLeaf(ImGearMetadataFormats format, int tag, object data, object nativeType, bool ignoredOnSave)
        {
            Init(format, tag, data, nativeType, ignoredOnSave, null);
        }

        // the ICO codec leaves out ignoredOnSave: the leaf is saved
        internal ImGearMetadataLeaf(ImGearMetadataFormats format, int tag, object data, object nativeType)
        {
            Init(format, tag, data, nativeType, false, null);
        }
        #endregion

        #region Public Interface

        /// <include file="CoreIncludes\ImGearMetadataLeaf.xml" path="docs/property[@name='Data']/*" />
        public object Data
        {
            get { return m_Data; }
            set
            {
                // The setter applies the same rule as construction; an invalid value leaves the
                // old data in place.
                if (!IsValidDataObject(value))
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_TYPE);

                m_Data = value;
            }
        }

        /// <include file="CoreIncludes\ImGearMetadataLeaf.xml" path="docs/property[@name='IgnoredOnSave']/*" />
        public bool IgnoredOnSave
        {
            get { return m_IgnoredOnSave; }
        }


        ///<include file="CoreIncludes\ImGearMetadataLeaf.xml" path="docs/method[@name='ImGearMetadataLeaf']/Clone()/*" />
        public override ImGearMetadataNode Clone()
        {
            ImGearMetadataLeaf leaf = new ImGearMetadataLeaf();

            // Value types and strings are assigned as they are, strings being immutable. An array
            // gets Array.Clone, a new array of the same length holding the same elements, so
            // replacing an element in the clone leaves the original array unchanged.
            if (m_Data is ValueType)
                leaf.m_Data = m_Data;
            else
                if (m_Data is String)
                    leaf.m_Data = (string)m_Data;
                else
                    if (m_Data is Array)
                        leaf.m_Data = ((Array)m_Data).Clone();


            leaf.NativeType = NativeType;
            leaf.Tag = Tag;
            leaf.Format = Format;
            // The name is copied the same way as in Init.
            leaf.m_name = (m_name == null) ? null : String.Copy(m_name);

            return leaf;
        }

        /// <summary>
        /// Checks whether object is of supported types
        /// </summary>
        /// <param name="value"></param>
        /// <returns>True if object holds supported data</returns>
        public static bool IsValidDataObject(object value)
        {
            // Example: an int passes at once, and int[] and string[] pass the element type check
            // below. object[] and int[][] fail, since their element types are neither value types
            // nor string.
            if (value is ValueType) return true;

            if (value is string) return true;

            if (value is Array)
            {
                Type valueType = value.GetType().GetElementType();
                if (valueType.IsValueType) return true;
                if (valueType == typeof(string)) return true;
            }

            // An ObjectWrapper passes whatever its Value holds.
            if (value is ObjectWrapper) return true;

            return false;
        }
        #endregion
    }
}

namespace Palettes
{
    /// <summary>
    /// Wraps any object in Value so it can be stored as leaf data; IsValidDataObject accepts the
    /// wrapper without inspecting its content.
    /// </summary>
    internal class ObjectWrapper
    {
        public object Value;
        public ObjectWrapper(object val)
        {
            Value = val;
        }
    }
}
