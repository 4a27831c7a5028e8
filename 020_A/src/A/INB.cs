namespace A
{
    /// <summary>
    /// A filter ImGearAdvancedFormats registers. Nothing but that registration tells which format it
    /// reads or how, so it recognizes no file and reads and writes nothing (the format stays UNKNOWN).
    /// </summary>
    internal class INB : LY
    {
    }
}
