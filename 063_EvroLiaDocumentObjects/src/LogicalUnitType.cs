namespace EvroLia.DocumentObjects
{
  ///<summary>A standard set of logical unit types that are mentioned in Abbyy's help file such as Article, Headline etc. </summary>
  public enum LogicalUnitType : byte
  {
    /// <summary>
    /// Zero is the default for an unknown logical type.
    /// </summary>
    Unknown = 0,
    Article,
    Headline,   
    Paragraph,  
    Table,      
    TableRow,   
    TableCellHeading,  
    TableCellData,     
  }
}
