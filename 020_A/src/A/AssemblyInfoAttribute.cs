/*
 * An attribute that takes one string argument and keeps none of it.
 */
using System;

namespace A {
	public class AssemblyInfoAttribute : Attribute {
		public AssemblyInfoAttribute(String str){
		}
	}
}
