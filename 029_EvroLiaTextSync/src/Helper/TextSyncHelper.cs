/*
 * Declares an empty subclass of TextSynchronizer that adds no members of its own.
 */
namespace EvroLia.TextSync.Helper
{
    class TextSyncHelper : TextSynchronizer
    {        
    }
}
