namespace A
{
    internal partial class CGC : LY
    {
        internal partial class LFC
        {
            public int A; // number of entries
            public int B; // first mapped value
            public int C; // bits per entry
            public ushort[] D = null; // table data

            public LFC(int size)
            {
                this.A = size;
                B = 0;
                C = 16;
                D = new ushort[size];
            }
        }
    }
}
