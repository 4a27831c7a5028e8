/*
 * Computes a 32-bit FNV-1a hash over the string's UTF-16 characters, returning 0 for null.
 */
namespace A
{
  internal sealed class AVC
  {
    internal static uint HF(string text)
    {
      uint num = 0;
      if (text != null)
      {
        num = 2166136261U;
        for (int index = 0; index < text.Length; ++index)
          num = (uint) (((uint) text[index] ^ num) * 16777619U);
      }
      return num;
    }
  }
}
