using System;
using System.IO;

namespace ImageGear.ART.ART30.WANG
{
    /// <summary>
    /// A page of marks in the Wang annotation form, the block an image page keeps its marks in (tag
    /// 32932): the legacy form's INFO block on its own, without the legacy file's page table. Read
    /// by the legacy reader's INFO-block import.
    /// </summary>
    internal class PageSerializer
    {
        public ImGearARTLoadEvents LoadEvents { get; set; }

        /// <summary>
        /// Whether the stream, at its position, holds a Wang block: the 8-byte header (4 reserved
        /// zero bytes, then the layout word 0 or 1) and a first record of one of the three kinds
        /// (page named block 2, mark 5, mark named block 6). The position is restored.
        /// </summary>
        public static bool IsWangPage(Stream stream)
        {
            long position = stream.Position;
            try
            {
                byte[] head = new byte[12];
                int read = 0;
                while (read < head.Length)
                {
                    int count = stream.Read(head, read, head.Length - read);
                    if (count <= 0)
                        return false;
                    read += count;
                }
                int reserved = BitConverter.ToInt32(head, 0);
                int layout = BitConverter.ToInt32(head, 4);
                int kind = BitConverter.ToInt32(head, 8);
                return reserved == 0 && (layout == 0 || layout == 1) && (kind == 2 || kind == 5 || kind == 6);
            }
            finally
            {
                stream.Position = position;
            }
        }

        /// <summary>
        /// Reads the block from the stream's position to its end into a new page (a Wang block
        /// holds one page, so the page number is not used). CreatingPage may drop the page: null.
        /// </summary>
        public ImGearARTPage LoadPage(Stream stream, int pageNumber)
        {
            ImGearARTPage artPage = new ImGearARTPage();
            A.VDB input = A.VDB.VB(stream);
            new A.ARTReader().ImportINFOBlock(artPage, input, (int)(stream.Length - stream.Position), null, null);
            artPage.MarksChangedNoAccessCheck = false;

            if (LoadEvents != null && LoadEvents.CreatingPage != null)
            {
                ImGearARTCreatingPageEventArgs args = new ImGearARTCreatingPageEventArgs(artPage);
                LoadEvents.CreatingPage(null, args);
                if (args.IgnorePage)
                    return null;
            }
            return artPage;
        }
    }
}
