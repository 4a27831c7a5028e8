/*
 * Declares public option and EXIF value enumerations with explicit integer values, so each
 * member's number stays fixed regardless of declaration order.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;
using ImageGear.Formats.EXIF;
namespace ImageGear.Formats
{
    public enum ImGearPNGCompLevel : int
    {
        /// <summary>
        /// Levels span 0 to 9, with 6 as the default member between them.
        /// </summary>
        MIN_COMPRESSION = 0, DEFAULT_COMPRESSION = 6, MAX_COMPRESSION = 9, 
    }
    public enum ImGearPNGStrip : int
    {
        STRIP_FIXED_COUNT = 0, STRIP_FIXED_BUFFER = 1, 
    }
    public enum ImGearPngImprovingFilter : int
    {
        None = 0, Sub = 1, Up = 2, Average = 3, Paeth = 4, Optimal = 5, 
    }
    public enum ImGearRawAlignment : int
    {
        Byte = 0, Word = 1, DoubleWord = 2, 
    }
    /// <summary>
    /// Marked obsolete; its message directs callers to ImGearEXIFMakerNoteType.
    /// </summary>
    [ObsoleteAttribute("MakerNoteType is an internal enumeration which will be removed from the public API in a future release. Use ImGearEXIFMakerNoteType instead.")]
    public enum MakerNoteType : int
    {
        UNKNOWN = 0, IFD = 1, IFD_PREFIXED = 2, TIF_HEADER_PREFIXED = 3, IFD_PREFIXED_OFFSET_II = 4, 
    }
}
namespace ImageGear.Formats.EXIF
{
    public enum ImGearEXIFColorSpace : int
    {
        /// <summary>
        /// Only these two values are named. C# still accepts any other integer cast to this type,
        /// but it matches no member.
        /// </summary>
        SRGB = 1, Uncalibrated = 65535, 
    }
    public enum ImGearEXIFContrastMode : int
    {
        Normal = 0, Soft = 1, Hard = 2, 
    }
    public enum ImGearEXIFCustomRendered : int
    {
        NormalProcess = 0, CustomProcess = 1, 
    }
    public enum ImGearEXIFExposureMode : int
    {
        AutoExposure = 0, ManualExposure = 1, AutoBracket = 2, 
    }
    public enum ImGearEXIFExposureProgram : int
    {
        Undefined = 0, Manual = 1, NormalProgram = 2, AperturePriority = 3, ShutterPriority = 4, CreativeProgram = 5, ActionProgram = 6, PortraitMode = 7, LandscapeMode = 8, 
    }
    public enum ImGearEXIFFileSource : int
    {
        /// <summary>
        /// Declares a single member with value 3; numbers 0 to 2 have no names.
        /// </summary>
        DSC = 3, 
    }
    public enum ImGearEXIFFlashMode : int
    {
        Unknown = 0, CompulsoryFlashFiring = 1, CompulsoryFlashSuppression = 2, AutoMode = 3, 
    }
}
