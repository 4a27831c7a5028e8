/*
 * Declares a log severity scale running from Error at zero to Verbose, and log output modes.
 */
namespace ImageGear.Web
{
    internal enum LogLevel
    {
        Error = 0,
        Critical,
        Warning,
        Info,
        Verbose
    }

    internal enum LogEventMode
    {
        Default = 0,
        /// <summary>
        /// Each mode after Default is a distinct power of two, so modes can be combined bitwise.
        /// </summary>
        File = 0x1,
        Event = 0x2,
        Socket = 0x4,
        MSMQ = 0x8,
        UDP = 0x10,
        Named_Pipes = 0x20,
        TCP = 0x40,
        IP = 0x80,
        HTML = 0x100,
    }
}
