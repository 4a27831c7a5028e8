/*
 * An attribute that accepts one string argument and keeps nothing from it.
 */
#region Using directives
using System;
#endregion

namespace A
{
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        {
        }
    }
}
