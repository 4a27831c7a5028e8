/*
 * Declares an attribute whose constructor takes a string and keeps nothing.
 */
using System;

namespace Grading
{
	public class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute( string str )
		{ }
	}
}
