namespace A
{
    /// <summary>
    /// One font entry of a label page (LabelDocumentFormat): two ids, the font style code and the font size.
    /// </summary>
    internal struct JLB
    {
        public ushort A;
        public ushort B;
        public ushort C;
        public ushort D;
    }
}
