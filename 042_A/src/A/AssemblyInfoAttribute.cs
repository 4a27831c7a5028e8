/*
 * Defines an attribute that takes one string, which its constructor discards.
 */
using System;

namespace A
{
  public class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str) { }
  }
}
