namespace A
{
    /// <summary>
    /// Byte order of a VDB stream: A little-endian (the Intel order, TIFF "II"), B big-endian.
    /// Same numbers as App.ByteConversion.DrawMode, which the readable stream uses.
    /// </summary>
    enum ABB
    {
        A = 0,
        B = 1,

        ILSwapBytes = A,
        LittleEndian = A,
        Intel = A,
        LoHi = A,
        BigEndian = B,
        MSBFirst = B,
        HiLo = B,
        LITTLE_ENDIAN = A,
        BIG_ENDIAN = B,
        // the spellings the camera RAW formats (069) use: D big-endian ("MM"), E little-endian ("II")
        D = B,
        E = A,
    }

    /// <summary>
    /// Seek origin of VDB.OB: A the start, B the current position, C the end (the SeekOrigin
    /// numbers).
    /// </summary>
    enum RDB
    {
        A = 0,
        B = 1,
        C = 2,

        Begin = A,
        Current = B,
        End = C,
        SEEK_SET = A,
        SEEK_CUR = B,
        IMG_BUFBEGIN = A,
        RDB_BEGIN = A,
        E_IGSEEK_SET = A,
        E_IGSEEK_CURRENT = B,
    }

    /// <summary>
    /// File mode of VDB.XB, passed on as System.IO.FileMode (same numbers).
    /// </summary>
    enum SDB
    {
        A = 1,
        B = 2,
        C = 3,
        D = 4,
        E = 5,
        F = 6,
    }

    /// <summary>
    /// File access of VDB.XB and VDB.YB, passed on as System.IO.FileAccess (same numbers): A read
    /// only, B write, C read and write.
    /// </summary>
    enum TDB
    {
        A = 1,
        B = 2,
        C = 3,

        Read = A,
    }

    /// <summary>
    /// File sharing of VDB.XB, passed on as System.IO.FileShare (same numbers).
    /// </summary>
    enum UDB
    {
        A = 0,
        B = 1,
        C = 2,
        D = 3,
    }
}
