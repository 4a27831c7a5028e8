/*
 * Overwrites the recognized text of a RecognitionResult in reading order: each CharacterBox that
 * VUD.F returns for each RecognizedLine from VUD.D is given one character of Codes, with a single
 * running position shared across all lines. Once that position passes the end of Codes, only boxes
 * whose position is a multiple of ten are rewritten, with "{}"; the other boxes keep their text.
 */
using System.Text;
using Google.Protobuf;
using ImageGear.OCR;

namespace A
{
    internal class BTD
    {
        internal BTD()
        {
        }

        /// <summary>
        /// B reads this one character at a time, so its length decides how many boxes get a single
        /// character before the every-tenth rule takes over.
        /// </summary>
        private static readonly string Codes =
            "{ba90403e-fb0d-11d9-a311-000347424e3f}{ba90403f-fb0d-11d9-a311-000347424e3f}{ba904043-fb0d-11d9-a311-000347424e3f}{6cd02445-0761-11da-a311-000347424e3f}{6cd02442-0761-11da-a311-000347424e3f}{6cd02465-0761-11da-a311-000347424e3f}{ba904000-fb0d-11d9-a311-000347424e3f}{ba904001-fb0d-11d9-a311-000347424e3f}{ba904002-fb0d-11d9-a311-000347424e3f}{ba904003-fb0d-11d9-a311-000347424e3f}{ba904004-fb0d-11d9-a311-000347424e3f}{ba904005-fb0d-11d9-a311-000347424e3f}{ba904006-fb0d-11d9-a311-000347424e3f}{ba904007-fb0d-11d9-a311-000347424e3f}{ba904008-fb0d-11d9-a311-000347424e3f}{ba904009-fb0d-11d9-a311-000347424e3f}{ba90400a-fb0d-11d9-a311-000347424e3f}{ba90400b-fb0d-11d9-a311-000347424e3f}{ba90400c-fb0d-11d9-a311-000347424e3f}{ba90400d-fb0d-11d9-a311-000347424e3f}{ba90400e-fb0d-11d9-a311-000347424e3f}{ba90400f-fb0d-11d9-a311-000347424e3f}{ba904010-fb0d-11d9-a311-000347424e3f}{ba904011-fb0d-11d9-a311-000347424e3f}{ba904012-fb0d-11d9-a311-000347424e3f}{ba904013-fb0d-11d9-a311-000347424e3f}{ba904014-fb0d-11d9-a311-000347424e3f}{ba904015-fb0d-11d9-a311-000347424e3f}{ba904016-fb0d-11d9-a311-000347424e3f}{ba904017-fb0d-11d9-a311-000347424e3f}{ba904018-fb0d-11d9-a311-000347424e3f}{ba904019-fb0d-11d9-a311-000347424e3f}{ba90401a-fb0d-11d9-a311-000347424e3f}{ba90401b-fb0d-11d9-a311-000347424e3f}{ba90401c-fb0d-11d9-a311-000347424e3f}";

        internal static void B(RecognitionResult result)
        {
            int position = 0;
            foreach (RecognizedLine column in VUD.D(result))
            {
                foreach (CharacterBox value in VUD.F(column))
                {
                    if (position < BTD.Codes.Length)
                    {
                        var ch = BTD.Codes.Substring(position, 1);
                        // Encoding.Unicode yields UTF-16 little-endian bytes, so each single
                        // character is stored as two bytes in RtUtf8.
                        value.RtUtf8 = ByteString.CopyFrom(Encoding.Unicode.GetBytes(ch));
                    }
                    else if (position % 10 == 0)
                    {
                        value.RtUtf8 = ByteString.CopyFrom(Encoding.Unicode.GetBytes("{}"));
                    }
                    ++position;
                }
            }
        }
    }
}
