using System;
using System.IO;

namespace ImageGear.ART
{
    /// <summary>
    /// The stream an image mark saves its page to and loads it from: read over the parts of a paged
    /// byte array (ImGearBigByteArrayPage.DataPart), or written and then cut into parts of at most
    /// PartSize bytes (one part when the data fits, which the mark keeps as plain Data).
    /// </summary>
    internal class ViewPageStream : MemoryStream
    {
        internal const int PartSize = 0x100000;

        /// <summary>An empty stream to write to.</summary>
        public ViewPageStream()
        {
        }

        /// <summary>A stream over the parts, joined in order, positioned at the start.</summary>
        public ViewPageStream(byte[][] parts)
        {
            foreach (byte[] part in parts)
            {
                if (part != null)
                {
                    this.Write(part, 0, part.Length);
                }
            }
            this.Position = 0;
        }

        /// <summary>The data written so far, cut into parts of at most PartSize bytes.</summary>
        public byte[][] Parts
        {
            get
            {
                byte[] data = this.ToArray();
                int count = Math.Max(1, (data.Length + PartSize - 1) / PartSize);
                byte[][] parts = new byte[count][];
                for (int i = 0; i < count; i++)
                {
                    int length = Math.Min(PartSize, data.Length - i * PartSize);
                    parts[i] = new byte[Math.Max(0, length)];
                    Array.Copy(data, i * PartSize, parts[i], 0, parts[i].Length);
                }
                return parts;
            }
        }
    }
}
