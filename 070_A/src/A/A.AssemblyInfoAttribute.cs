/*
 * Declares an attribute whose constructor accepts a string and stores nothing.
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
