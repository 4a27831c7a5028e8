/*
 * Declares an attribute taking a string that it does not store.
 */
namespace A {
	using System;
	
	public class AssemblyInfoAttribute : Attribute {
		public AssemblyInfoAttribute(String str) {}
	}
}
