/*
 * Defines the enums that UserParams stores for processing mode, reader, serialization mode and
 * text encoding.
 */
namespace EvroLia.ControlCenter
{
    public enum ProcessingMode
    {
        OcrFromImage = 0,
        ExtractFromEText = 1,
        VoteOcrAndEText = 2
    }

    public enum Reader
    {
        ReaderRecoStar = 0,
        ReaderPsw = 1,
        ReaderVoter = 2
    }

    /// <summary>
    /// These values match the integers that the UserParams constructor maps.
    /// </summary>
    public enum SerializationMode
    {
        None = 0,
        Input = 1,
        All = 2
    }

    /// <summary>
    /// Members carry explicit, non-sequential numbers that an int cast returns. Unknown is zero and
    /// is therefore the default value.
    /// </summary>
    public enum Encoding
    {
        Unknown = 0,
        Unicode = 1200,
        WinThai = 874,
        WinCentralEurope = 1250,
        WinCyrillic = 1251,
        WinWesternEurope = 1252,
        WinGreek = 1253,
        WinTurkish = 1254,
        WinHebrew = 1255,
        WinArabic = 1256,
        WinBaltic = 1257,
        WinVietnamese = 1258,
        WinJapanese = 932,
        WinChineseSimplified = 936,
        WinKorean = 949,
        WinChineseTraditional = 950,
        WinChineseTraditionalHK = 951,
    }
}
