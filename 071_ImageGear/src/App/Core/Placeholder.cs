using System.Collections.Generic;

namespace App.Core
{
    /// <summary>
    /// The CCITT T.4/T.6 code tables of the fax encoders and decoder.
    /// Code lists (b white, C black): row i holds { length, value, run }; rows 0 to 63 are the
    /// terminating codes of runs 0 to 63, rows 64 to 103 the make-up codes of runs 64, 128, ...,
    /// 2560 (from 1792 on shared by both colours), row 104 the end-of-line code. A value holds the
    /// code's last eight bits; longer codes begin with zeros.
    /// Run decoding (a white, bom black): row p (0 to 7) starts at bit p of a byte (bit 0 the
    /// most significant), a row from 8 on continues a code that ran past the previous byte; the
    /// entry is the code's row, EndOfLine (120), Invalid (121), or minus the row to continue with
    /// on the next byte. boo (white) and bon (black) give the bit position after a code of row i
    /// begun at bit p.
    /// Mode decoding (A): rows as above; the entry holds the mode in its low byte (6 + the
    /// vertical offset, 11 horizontal, 12 pass, 14 extension, 16 end of line, 15 invalid) and the
    /// next bit position in its high byte (0 when the code ends with the byte), or mode 10 and the
    /// row to continue with on the next byte. B holds the vertical codes { length, value } for
    /// offsets b1 - a1 of -3 to 3, boq the horizontal code, bor the pass code, bop the mask of
    /// each bit position.
    /// </summary>
    internal static class Placeholder
    {
        private const short EndOfLine = 120;
        private const short Invalid = 121;

        public static readonly short[,] b;
        public static readonly short[,] C;
        public static readonly short[,] a;
        public static readonly short[,] bom;
        public static readonly byte[,] boo;
        public static readonly byte[,] bon;
        public static readonly int[,] A;
        public static readonly short[,] B = { { 7, 3 }, { 6, 3 }, { 3, 3 }, { 1, 1 }, { 3, 2 }, { 6, 2 }, { 7, 2 } };
        public static readonly short[] boq = { 3, 1 };
        public static readonly short[] bor = { 4, 1 };
        public static readonly byte[] bop = { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01, 0x00 };

        private static readonly string[] WhiteTerminating =
        {
            "00110101", "000111", "0111", "1000", "1011", "1100", "1110", "1111",
            "10011", "10100", "00111", "01000", "001000", "000011", "110100", "110101",
            "101010", "101011", "0100111", "0001100", "0001000", "0010111", "0000011", "0000100",
            "0101000", "0101011", "0010011", "0100100", "0011000", "00000010", "00000011", "00011010",
            "00011011", "00010010", "00010011", "00010100", "00010101", "00010110", "00010111", "00101000",
            "00101001", "00101010", "00101011", "00101100", "00101101", "00000100", "00000101", "00001010",
            "00001011", "01010010", "01010011", "01010100", "01010101", "00100100", "00100101", "01011000",
            "01011001", "01011010", "01011011", "01001010", "01001011", "00110010", "00110011", "00110100",
        };

        private static readonly string[] WhiteMakeup =
        {
            "11011", "10010", "010111", "0110111", "00110110", "00110111", "01100100", "01100101",
            "01101000", "01100111", "011001100", "011001101", "011010010", "011010011", "011010100", "011010101",
            "011010110", "011010111", "011011000", "011011001", "011011010", "011011011", "010011000", "010011001",
            "010011010", "011000", "010011011",
        };

        private static readonly string[] BlackTerminating =
        {
            "0000110111", "010", "11", "10", "011", "0011", "0010", "00011",
            "000101", "000100", "0000100", "0000101", "0000111", "00000100", "00000111", "000011000",
            "0000010111", "0000011000", "0000001000", "00001100111", "00001101000", "00001101100", "00000110111", "00000101000",
            "00000010111", "00000011000", "000011001010", "000011001011", "000011001100", "000011001101", "000001101000", "000001101001",
            "000001101010", "000001101011", "000011010010", "000011010011", "000011010100", "000011010101", "000011010110", "000011010111",
            "000001101100", "000001101101", "000011011010", "000011011011", "000001010100", "000001010101", "000001010110", "000001010111",
            "000001100100", "000001100101", "000001010010", "000001010011", "000000100100", "000000110111", "000000111000", "000000100111",
            "000000101000", "000001011000", "000001011001", "000000101011", "000000101100", "000001011010", "000001100110", "000001100111",
        };

        private static readonly string[] BlackMakeup =
        {
            "0000001111", "000011001000", "000011001001", "000001011011", "000000110011", "000000110100", "000000110101", "0000001101100",
            "0000001101101", "0000001001010", "0000001001011", "0000001001100", "0000001001101", "0000001110010", "0000001110011", "0000001110100",
            "0000001110101", "0000001110110", "0000001110111", "0000001010010", "0000001010011", "0000001010100", "0000001010101", "0000001011010",
            "0000001011011", "0000001100100", "0000001100101",
        };

        private static readonly string[] ExtendedMakeup =
        {
            "00000001000", "00000001100", "00000001101", "000000010010", "000000010011", "000000010100", "000000010101", "000000010110",
            "000000010111", "000000011100", "000000011101", "000000011110", "000000011111",
        };

        private const string EndOfLineCode = "000000000001";

        static Placeholder()
        {
            string[] white = Codes(WhiteTerminating, WhiteMakeup);
            string[] black = Codes(BlackTerminating, BlackMakeup);
            b = CodeList(white);
            C = CodeList(black);
            boo = Positions(white);
            bon = Positions(black);
            a = RunTable(white);
            bom = RunTable(black);
            A = ModeTable();
        }

        private static string[] Codes(string[] terminating, string[] makeup)
        {
            string[] codes = new string[105];
            terminating.CopyTo(codes, 0);
            makeup.CopyTo(codes, 64);
            ExtendedMakeup.CopyTo(codes, 91);
            codes[104] = EndOfLineCode;
            return codes;
        }

        private static short[,] CodeList(string[] codes)
        {
            short[,] list = new short[codes.Length, 3];
            for (int i = 0; i < codes.Length; i++)
            {
                list[i, 0] = (short)codes[i].Length;
                list[i, 1] = (short)(System.Convert.ToInt32(codes[i], 2) & 0xFF);
                list[i, 2] = (short)(i < 64 ? i : i < 104 ? (i - 63) * 64 : 0);
            }
            return list;
        }

        private static byte[,] Positions(string[] codes)
        {
            byte[,] positions = new byte[codes.Length, 8];
            for (int i = 0; i < codes.Length; i++)
            {
                for (int p = 0; p < 8; p++)
                {
                    positions[i, p] = (byte)((p + codes[i].Length) % 8);
                }
            }
            return positions;
        }

        /// <summary>
        /// A binary code tree: children by bit, and what a leaf decodes to.
        /// </summary>
        private class Node
        {
            public Node[] Children = new Node[2];
            public int Result = -1;
            public int Id;
        }

        private static Node Insert(Node root, string code, int result)
        {
            Node node = root;
            foreach (char bit in code)
            {
                int index = bit - '0';
                if (node.Children[index] == null)
                {
                    node.Children[index] = new Node();
                }
                node = node.Children[index];
            }
            node.Result = result;
            return node;
        }

        private static List<Node> Number(Node root)
        {
            List<Node> inner = new List<Node>();
            Queue<Node> queue = new Queue<Node>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                Node node = queue.Dequeue();
                if (node.Result >= 0)
                {
                    continue;
                }
                node.Id = 8 + inner.Count;
                inner.Add(node);
                foreach (Node child in node.Children)
                {
                    if (child != null && !inner.Contains(child))
                    {
                        queue.Enqueue(child);
                    }
                }
            }
            return inner;
        }

        private static short[,] RunTable(string[] codes)
        {
            Node root = new Node();
            for (int i = 0; i < codes.Length; i++)
            {
                Insert(root, codes[i], i == 104 ? EndOfLine : i);
            }
            List<Node> inner = Number(root);
            short[,] table = new short[8 + inner.Count, 256];
            for (int row = 0; row < 8 + inner.Count; row++)
            {
                Node start = row < 8 ? root : inner[row - 8];
                int first = row < 8 ? row : 0;
                for (int value = 0; value < 256; value++)
                {
                    Node node = start;
                    short result = 0;
                    bool done = false;
                    for (int bit = first; bit < 8; bit++)
                    {
                        node = node.Children[(value >> (7 - bit)) & 1];
                        if (node == null)
                        {
                            result = Invalid;
                            done = true;
                            break;
                        }
                        if (node.Result >= 0)
                        {
                            result = (short)node.Result;
                            done = true;
                            break;
                        }
                    }
                    table[row, value] = done ? result : (short)-node.Id;
                }
            }
            return table;
        }

        private static int[,] ModeTable()
        {
            Node root = new Node();
            Insert(root, "1", 6);
            Insert(root, "011", 7);
            Insert(root, "000011", 8);
            Insert(root, "0000011", 9);
            Insert(root, "010", 5);
            Insert(root, "000010", 4);
            Insert(root, "0000010", 3);
            Insert(root, "001", 11);
            Insert(root, "0001", 12);
            for (int extension = 0; extension < 8; extension++)
            {
                Insert(root, "0000001" + System.Convert.ToString(extension, 2).PadLeft(3, '0'), 14);
            }
            // End of line: eleven zeros and a one; further zeros are fill and keep waiting.
            Node zeros = Insert(root, "00000000000", -1);
            zeros.Children[0] = zeros;
            zeros.Children[1] = new Node();
            zeros.Children[1].Result = 16;
            List<Node> inner = Number(root);
            int[,] table = new int[8 + inner.Count, 256];
            for (int row = 0; row < 8 + inner.Count; row++)
            {
                Node start = row < 8 ? root : inner[row - 8];
                int first = row < 8 ? row : 0;
                for (int value = 0; value < 256; value++)
                {
                    Node node = start;
                    int entry = -1;
                    for (int bit = first; bit < 8; bit++)
                    {
                        node = node.Children[(value >> (7 - bit)) & 1];
                        if (node == null)
                        {
                            entry = (((bit + 1) % 8) << 8) | 15;
                            break;
                        }
                        if (node.Result >= 0)
                        {
                            entry = (((bit + 1) % 8) << 8) | node.Result;
                            break;
                        }
                    }
                    table[row, value] = entry >= 0 ? entry : (node.Id << 8) | 10;
                }
            }
            return table;
        }
    }
}
