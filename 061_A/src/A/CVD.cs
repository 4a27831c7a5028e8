namespace A
{
    /// <summary>
    /// An X, Y pair of values (the text offset in TextMarkRenderer).
    /// </summary>
    internal class CVD<TX, TY>
    {
        private readonly TX x;
        private readonly TY y;

        public CVD(TX x, TY y)
        {
            this.x = x;
            this.y = y;
        }

        public TX X { get { return x; } }

        public TY Y { get { return y; } }
    }
}
