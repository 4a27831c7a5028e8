/*
 * An attribute that takes one string argument and stores nothing.
 */
using System;

namespace ImageGear.ART.Forms
{
    public class AssemblyInfoAttribute: Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
