using System;

namespace A
{
	public class AssemblyInfoAttribute : System.Attribute
	{
		/// <summary>
		/// The string argument is accepted but never stored.
		/// </summary>
		public AssemblyInfoAttribute(string str)
		{
		} // AssemblyInfoAttribute
	} // AssemblyInfoAttribute class
} // A
