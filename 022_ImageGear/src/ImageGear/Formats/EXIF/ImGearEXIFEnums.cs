namespace ImageGear.Formats.EXIF
{
    // EXIF tag values as the EXIF standard numbers them; the GPS references, which the tags hold as letters, are
    // mapped to and from those letters by the metadata classes. Where callers use two names for one value, both stand.
    public enum ImGearEXIFFlashReturn : int
    {
        NoStrobeReturnDetection = 0, StrobeReturnLightNotDetected = 2, StrobeReturnLightDetected = 3, 
    }
    public enum ImGearEXIFGainControl : int
    {
        None = 0, LowGainUp = 1, HighGainUp = 2, LowGainDown = 3, HighGainDown = 4, 
    }
    public enum ImGearEXIFLightSource : int
    {
        Unknown = 0, Daylight = 1, Fluorescent = 2, Tungsten = 3, Flash = 4, FineWeather = 9, CloudyWeather = 10, Shade = 11, DaylightFluorescent = 12, DayWhiteFluorescent = 13, CoolWhiteFluorescent = 14, WhiteFluorescent = 15, StandardLightA = 17, StandardLightB = 18, StandardLightC = 19, D55 = 20, D65 = 21, D75 = 22, D50 = 23, ISOStudioTungsten = 24, Other = 255, 
    }
    public enum ImGearEXIFMeteringMode : int
    {
        Unknown = 0, Average = 1, CenterWeightedAverage = 2, Spot = 3, MultiSpot = 4, Pattern = 5, Partial = 6, Other = 255, 
    }
    public enum ImGearEXIFSaturationMode : int
    {
        Normal = 0, Low = 1, High = 2, 
    }
    public enum ImGearEXIFSceneCaptureType : int
    {
        Standard = 0, Landscape = 1, Portrait = 2, NightScene = 3, 
    }
    public enum ImGearEXIFSceneType : int
    {
        DirectlyPhotographed = 1, 
    }
    public enum ImGearEXIFSensingMethod : int
    {
        Undefined = 1, OneChipColorArea = 2, TwoChipColorArea = 3, ThreeChipColorArea = 4, ColorSequentialArea = 5, Trilinear = 7, ColorSequentialLinear = 8, 
    }
    public enum ImGearEXIFSharpnessMode : int
    {
        Normal = 0, Soft = 1, Hard = 2, 
    }
    public enum ImGearEXIFSubjectDistanceRange : int
    {
        Unknown = 0, Macro = 1, CloseView = 2, DistantView = 3, 
    }
    public enum ImGearEXIFWhiteBalanceMode : int
    {
        AutoWhiteBalance = 0, ManualWhiteBalance = 1, 
    }
    public enum ImGearEXIFGPSAltitudeReference : int
    {
        AboveSeaLevel = 0, BelowSeaLevel = 1, 
    }
    public enum ImGearEXIFGPSDifferential : int
    {
        WithoutCorrection = 0, CorrectionApplied = 1, 
    }
    public enum ImGearEXIFGPSLatitudeReference : int
    {
        North = 0, South = 1, 
    }
    public enum ImGearEXIFGPSLongitudeReference : int
    {
        East = 0, West = 1, 
    }
    public enum ImGearEXIFGPSStatus : int
    {
        MeasurementInProgress = 0, MeasurementInteroperability = 1, InProgress = MeasurementInProgress, Interoperability = MeasurementInteroperability, 
    }
    public enum ImGearEXIFGPSMeasureMode : int
    {
        TwoDimensionalMeasurement = 2, ThreeDimensionalMeasurement = 3, Mode2D = TwoDimensionalMeasurement, Mode3D = ThreeDimensionalMeasurement, 
    }
    public enum ImGearEXIFGPSSpeedReference : int
    {
        KilometersPerHour = 0, MilesPerHour = 1, Knots = 2, 
    }
    public enum ImGearEXIFGPSDirectionReference : int
    {
        TrueDirection = 0, MagneticDirection = 1, True = TrueDirection, Magnetic = MagneticDirection, 
    }
    public enum ImGearEXIFGPSDistanceReference : int
    {
        Kilometers = 0, Miles = 1, Knots = 2, KilometersPerHour = Kilometers, MilesPerHour = Miles, 
    }
}
