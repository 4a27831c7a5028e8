/*
 * Turns a kernel's width and height into inclusive offsets of its edges from the center pixel.
 */
namespace Imaging {
    internal class KernelExtent
    {
        private int width;
        private int height;
        private int left;
        private int top;
        private int right;
        private int bottom;

        public KernelExtent(int horzSize, int vertSize)
        {
            // Example: size 3 gives left -1 and right 1; size 4 gives left -2 and right 1, so even
            // sizes reach one further left or up.
            this.left = -(this.width = horzSize) / 2;
            this.top = -(this.height = vertSize) / 2;
            this.right = (this.left + horzSize) - 1;
            this.bottom = (this.top + vertSize) - 1;
        }

        public int Left() => 
            this.left;

        public int Right() => 
            this.right;

        public int Top() => 
            this.top;

        public int Bottom() => 
            this.bottom;

        public int Width() => 
            this.width;

        public int Height() => 
            this.height;
    }
}
