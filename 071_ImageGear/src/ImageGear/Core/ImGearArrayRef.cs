/*
 * Pairs any array with a starting element index, which ArrayAccessor.FromRef turns into a typed
 * view.
 */
namespace ImageGear.Core
{
public struct ImGearArrayRef
{
public ImGearArrayRef(System.Array content, int offset)
{
Content = content;
Offset = offset;
}


public ImGearArrayRef(System.Array content)
{
Content = content;
Offset = 0;
}
public System.Array Content;
public int Offset;
}
}
