/*
 * Builds an article as a logical unit whose children are paragraphs. AddParagraph creates and
 * appends one, and GetParagraph and ParagraphCount read that same child list by position.
 */
using EvroLia.Serialization;

namespace EvroLia.DocumentObjects
{
    [XmlSerializable("Article")]
    public class Article : LogicalUnit
    {
        #region Constructor
        public Article()
            :
            base( LogicalUnitType.Article, "Article" )
        {
        }
        #endregion


        #region Methods
        public Paragraph AddParagraph()
        {
            Paragraph p = new Paragraph();
            _children.Add(p);
            return p;
        }
        public Paragraph GetParagraph(int i)
        {
            // Throws InvalidCastException if the child at i is not a Paragraph, for example one
            // added through AddChild.
            return (Paragraph)_children[i];
        }
        #endregion


        #region Properties
        public int ParagraphCount
        {
            get
            {
                return _children.Count;
            }
        }
        #endregion
    }
}
