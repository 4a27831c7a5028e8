/*
 * Internal value type wrapping a single public ulong field, usable as a key.
 */
namespace EvroLia.DocumentObjects
{
  internal struct TextPropertyKey
  {
    public ulong SizeDirFont;
  }
}
