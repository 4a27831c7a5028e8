using EvroLia.DocumentObjects;

namespace EvroLia.LogicalLayout
{
   /// <summary>
   /// Helper methods to check fonts/anticipate font changes.
   /// </summary>
   public static class FontHelper
   {
      /// <summary>
      /// Properties
      /// </summary>
      
      //Some parameters to support olg. decisions
      private const float ContrastSizeRatio = (float)1.2;

      /// <summary>
      /// Tests whether two font sizes differ sufficiently to take influence on the 
      /// heuristically determined block font
      /// </summary>
      /// <param name="size1">One font size</param>
      /// <param name="size2">Another font size</param>
      /// <returns>bool value indicating whether font sizes are "sufficiently different"</returns>
      public static bool ContrastingSizes(int size1, int size2)
      {
         bool contrast = false;
         // Orders the pair so the ratio is always at least 1 regardless of argument order.
         int mayor = size1 >= size2 ? size1 : size2;
         int minor = size1 < size2 ? size1 : size2;
         // Strict ratio above 1.2, e.g. 12 vs 10 gives 1.2 and does not contrast, 13 vs 10 does. A
         // minor of 0 divides to infinity or NaN in float math.
         if ((float)mayor / minor > ContrastSizeRatio)
         {
            contrast = true;
         }
         return contrast;
      }
   }
}
