/*
 * Maps a signed value to counts: GB(v) is v + 1, and HB gives 129 + v for negative v, so -1 gives
 * 128.
 */
namespace A
{
    internal class SMB : JZ
    {
        public SMB()
        {
        }

        public override int HB(sbyte value)
        {
            return 256 + ((value ^ 128) + 1);
        }

        public override void EB()
        {
        }

        public override bool FB(sbyte value, long position)
        {
            return true;
        }

        public override int GB(sbyte value)
        {
            return value + 1;
        }
    }
}
