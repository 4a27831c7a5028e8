/*
 * Declares an attribute that accepts one string and keeps nothing from it.
 */
using System;


namespace ImageGear.Formats
{
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
