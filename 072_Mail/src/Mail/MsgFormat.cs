using System.IO;
using OpenMcdf;
using System.Text;
using C;
using B;
using Resources;

namespace Mail
{
    internal class MsgFormat : EmailFormatBase
    {
        public MsgFormat()
        {
            // need to have this functionality
            InitReader();
            A = ImageGear.Formats.ImGearFormats.MSG;
            // This registers code page encodings that .NET Standard lacks by default, so text in
            // legacy code pages can be decoded.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public override bool TestSignature(ImGearInputSource context)
        {
            if (context == null)
                return false;
            // Opening leaves the caller's stream open. Any exception, or a missing test stream,
            // means not MSG.
            try
            {
                // if the msg file can be opened by OpenMcdf (3.x: the root storage) and the test stream exists,
                // then we have a valid MSG file.
                using (var file = RootStorage.Open(context.DataStream, StorageModeFlags.LeaveOpen))
                {
                    if (file.TryOpenStream(StringTable.GetString52(), out _))
                        return true;
                }
            }
            catch
            {
                // ignored
            }

            return false;
        }

        public override ImGearFormatInfo CreateFormatInfo()
        {
            return new MsgFormatInfo();
        }

        public override EmailMessageBase CreateMessage(Stream stream)
        {
            return new MsgMessageReader(stream);
        }

        public class MsgFormatInfo : ImGearFormatInfo
        {
            public MsgFormatInfo() { }
        }
    }
}
