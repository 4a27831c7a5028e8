/*
 * Holds an image as a Base64 string together with its width and height. The private fields A, B
 * and C only back ImageBase64, Width and Height, and nothing checks that the three agree.
 */
namespace A
{
    internal class ImageData
    {
        private string A;
        private int B;
        private int C;

        public string ImageBase64
        {
            get
            {
                return this.A;
            }
            set
            {
                this.A = value;
            }
        }

        public int Width
        {
            get
            {
                return this.B;
            }
            set
            {
                this.B = value;
            }
        }

        public int Height
        {
            get
            {
                return this.C;
            }
            set
            {
                this.C = value;
            }
        }
    }
}
