/*
 * Shared base for list-valued members. Compile records whether the member is an array, finds its
 * constructor, and looks up optional Clear and Add methods. The helpers read the list, treat an
 * empty list like a missing one, and create or reset the target before reading fills it. Reference
 * lists only register item identifiers before writing; other lists run each item's own pre-write
 * steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace EvroLia.Serialization {
	[AttributeUsageAttribute(AttributeTargets.All)]
	public abstract class XmlListBaseClass : XmlAttributeBaseClass
	{
        //============================================================
        #region Construction

		protected bool								m_IsArray;
		protected bool								m_IsReferenceList;
		protected ConstructorInfo					m_ConstructorInfo;
		protected MethodInfo						m_ClearMethod;
		protected MethodInfo						m_AddMethod;

		public override SerializationScheme SerializationScheme
		{
			get
			{
				return SerializationScheme.Element;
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
			
			// Resolve the add method and constructor
			m_IsArray = (m_ValueType.BaseType == typeof(Array));

			// Array: Must be initialized with size
			if(m_IsArray) {
				// Arrays are built with their length, lists with a parameterless constructor.
				m_ConstructorInfo = m_ValueType.GetConstructor(new Type[] { typeof(int) });
			}
			else {
				m_ConstructorInfo = m_ValueType.GetConstructor(Type.EmptyTypes);
			}

			// May not exist:
			m_ClearMethod = TryGetMethodInfo("Clear");
			// Clear and Add stay null when the type lacks them.
			m_AddMethod = TryGetMethodInfo("Add");
		}


        public override void PreWriteStep(XmlWriter writer, object instance)
        {
			IEnumerable list = GetFilledList(instance);
            if(list == null) {
                return;
            }
           
            foreach(object listItem in list) {

                // Null and primitive items are skipped.
                if(listItem != null && !listItem.GetType().IsPrimitive) {
                    if(m_IsReferenceList) {
						// No XML output required
                        writer.CreateIdentifier(listItem);
                    }
                    else {
						// All elements are written individually
						XmlStore.GetXmlSerializer(listItem.GetType()).RunPreWriteSteps(writer, listItem);
                    }
                }
            }
        }

		protected IEnumerable GetList(object instance)
		{
			object children = GetValue(instance);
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

		protected IEnumerable GetFilledList(object instance)
		{
			var list = GetList(instance);
			if(list == null) {
				return null;
			}
			// Returns on the first item, so an empty enumeration yields null just like a null
			// member.
			foreach(object item in list) {
				return list;
			}
			return null;
		}

		protected object GetOrCreateList(object instance)
        {
			object list = GetValue(instance);
			// A null member gets a new list assigned; an existing one is cleared and reused.
			if(list == null) {
                list = m_ConstructorInfo.Invoke(null);
				SetValue(instance, list);
			}
			else {
                m_ClearMethod.Invoke(list, null);
			}
			return list;
		}

		protected Array GetOrCreateArray(object instance, int itemCount)
		{
			Array array = GetValue(instance) as Array;
			// Example: an existing array of length 3 for 5 items is replaced by a new length-5
			// array set on the member.
			if(array != null && array.Length == itemCount) {
				return array;
			}

			m_InvokeParameter[0] = itemCount;
            array = m_ConstructorInfo.Invoke(m_InvokeParameter) as Array;
            SetValue(instance, array);
            return array;
		}
		#endregion
	}

}
