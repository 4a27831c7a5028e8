namespace A
{
    /// <summary>
    /// An X, Y pair of values (the text offset in TextMarkRenderer).
    /// </summary>
    internal class XYPair<TX, TY>
    {
        private readonly TX x;
        private readonly TY y;

        public XYPair(TX x, TY y)
        {
            this.x = x;
            this.y = y;
        }

        public TX X { get { return x; } }

        public TY Y { get { return y; } }
    }
}
