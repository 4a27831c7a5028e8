/*
 * Declares a custom attribute whose constructor accepts one string and keeps nothing.
 */
using System;

namespace A
{
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
