/*
 * Serializes an enumerable member as a sequence of child elements with no wrapping element, each
 * written by the serializer for the item's runtime type and numbered from 0. Reading handles one
 * child element per ReadFrom call and appends it with the member type's public Add method, which
 * Compile looks up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace EvroLia.Serialization {
	[AttributeUsageAttribute(AttributeTargets.All)]
	public class XmlChildrenAttribute : XmlAttributeBaseClass
	{
		protected MethodInfo						m_AddMethod;

        //============================================================
        #region Construction

        /// <summary>
        ///   Creates a serializable XML element attribute.
        /// </summary>
        public XmlChildrenAttribute()
        {
		}

		public override SerializationScheme SerializationScheme
		{
			get
			{
				return SerializationScheme.Children;
			}
		}
		#endregion

		#region Code generation

		public override void Compile(MemberInfo memberInfo)
		{
			if(m_MemberInfo != null) {
				return;
			}
			m_MemberInfo = memberInfo;

			// Find out field or property type
			CompileValueType();

			// Resolve the Add() method in the IEnumerable type
			m_AddMethod = m_ValueType.GetMethod("Add");
		}

		public override void PreWriteStep(XmlWriter writer, object instance)
        {
			IEnumerable list = GetChildren(instance);
			if(list == null) {
				return;
			}
			foreach(object listItem in list) {
				XmlStore.GetXmlSerializer(listItem.GetType()).RunPreWriteSteps(writer, listItem);
			}
    	}

		public override void WriteTo(XmlWriter writer, object instance)
		{
            // If no children: no XML output
			IEnumerable list = GetChildren(instance);
			if(list == null) {
				return;
			}

			int n = 0;
            foreach(object listItem in list) {
				XmlSerializableAttribute xmlValue = XmlStore.GetXmlSerializer(listItem.GetType());
				// Numbers restart at 0 on every write: the first child gets 0, the second 1.
				xmlValue.SetNumber(n++);
                xmlValue.WriteTo(writer, listItem);
            }
		}

		public override void ReadFrom(XmlReader reader, object instance)
		{
			object itemInstance = reader.ReadElement(this);
			// The existing collection receives the item; no collection is created when the member
			// is null.
			IEnumerable list = GetChildren(instance);
            m_InvokeParameter[0] = itemInstance;
            m_AddMethod.Invoke(list, m_InvokeParameter);
		}

		/// <summary>
		/// Add may be absent from the member type; this tells whether reading can append.
		/// </summary>
		internal bool HasAddMethod
		{
			get { return m_AddMethod != null; }
		}

		protected IEnumerable GetChildren(object instance)
		{
			object children = GetValue(instance);
			// A null member counts as no children; a non-enumerable value throws.
			if(children == null) {
				return null;
			}
            IEnumerable list = children as IEnumerable;
			if(list == null) {
				throw new SerializationException(this,
					"[{0}] must be used for members of type IEnumerable only.", ProgramAttributeName
					);
			}
			return list;
		}

		#endregion
	}

}
