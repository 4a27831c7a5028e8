/*
 * Marks code with a single string argument, which the constructor discards without storing
 * anything.
 */
namespace A
{
    using System;

    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
