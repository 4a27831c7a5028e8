/*
 * Marks a method that receives children read from XML: reading passes the element read by the
 * reader to that method on the owning instance. Writing is not supported, and both write hooks
 * throw.
 */
using System;
using System.Reflection;

namespace EvroLia.Serialization {
	[AttributeUsageAttribute(AttributeTargets.All)]
	public class XmlAddChildMethodAttribute : XmlAttributeBaseClass
	{
        //============================================================
        #region Construction

        /// <summary>
        ///   Creates a serializable XML element attribute.
        /// </summary>
        public XmlAddChildMethodAttribute()
        {
		}

		public override SerializationScheme SerializationScheme
		{
			get
			{
				return SerializationScheme.AddChildMethod;
			}
		}
		#endregion

		#region Code generation

		public override void Compile(MemberInfo memberInfo)
		{
			// Compiles once; later calls keep the first bound member.
			if(m_MemberInfo != null) {
				return;
			}
			m_MemberInfo = memberInfo;

			// Resolve the add-child method
			CompileMethod();
		}

		public override void PreWriteStep(XmlWriter writer, object instance)
        {
			throw new SerializationException(
				this,
				"XmlAddChildMethodAttribute.PreWriteStep() must not be called."
				);
        }

		public override void WriteTo(XmlWriter writer, object instance)
		{
			throw new SerializationException(
				this,
				"XmlAddChildMethodAttribute.WriteTo() must not be called."
				);
		}

		public override void ReadFrom(XmlReader reader, object instance)
		{
			// The method is called with the single child as its only argument.
			object childInstance = reader.ReadElement(this);
            MethodInfo addChildMethod = m_MemberInfo as MethodInfo;
			addChildMethod.Invoke(instance, new object[] { childInstance });
		}

		#endregion
	}

}
