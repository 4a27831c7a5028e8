/*
 * Declares an attribute whose constructor takes a string and discards it.
 */
using System;

namespace A
{
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {}
    }
}
