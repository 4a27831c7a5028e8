/*
 * Byte-sized codes for a layout block's logical role; zero means no role is assigned yet.
 */
namespace EvroLia.LogicalLayout
{
    public enum BlockType : byte
    { 
        Unset = 0,
        Unknown = 1,
        TextBody = 2,
        Headline = 3,
        Header = 4,
        Footer = 5,
        PageNumber = 6,
        Enumeration = 7,
        Table = 8,
        TableOfContents = 9,
        Bibliography = 10,
    }
}
