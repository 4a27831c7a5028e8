/*
 * Declares the public core contracts for geometry, colour books, colour values, resolution,
 * orientation, metadata records and sizes, plus a warning callback. Points and rectangles come in
 * int and double forms. The shape interfaces extend IImGearShape, and the rectangle, RGB quad and
 * orientation contracts also extend INotifyPropertyChanged so listeners can follow edits. Colour
 * books are get-only and expose their colours as an array of ImGearColorBookColor.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ImageGear.Core;

/// <summary>
/// Two corner points bound the shape, and Distance is a separate int alongside them.
/// </summary>
public interface IImGearBinocular : IImGearShape
{
    ImGearPoint LeftTop
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

    ImGearPoint RightBottom
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

    int Distance
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }
}

/// <summary>
/// Every member has a getter only, so colour book contents cannot be changed through this
/// interface.
/// </summary>
public interface IImGearColorBook
{
	//This is to be a read-only object

    #region Properties

        #region Vendor ID

        ImGearSpotColorVendorID VendorID
        {
            get;
        }

        #endregion Vendor ID

        #region File Name

        string FileName{get;}

        #endregion  File Name

        #region Title Strings

        string Title{get;}
        string Prefix{get;}
        string Postfix{get;}

        string Description{get;}

        #endregion  title string

        #region  Num Colors

        int NumberOfColors
        {
            get;
        }

        #endregion  Num Colors

        #region ColorsPerPage

        int ColorsPerPage
        {
            get;
        }


        #endregion ColorsPerPage

        #region KeyColorPage

        int KeyColorPage
        {
            get;
        }


        #endregion KeyColorPage

        #region Color Type

        /// <summary>
        /// ColorType is an ImGearColorSpaceIDs value, which may combine a base space with flag
        /// bits, so mask it with ColorMask before comparing it with a base space.
        /// </summary>
        ImGearColorSpaceIDs ColorType
        {
            get;
        }

        #endregion "Color Type


        #region Colors


        ImGearColorBookColor[] Colors
        {
            get;
        }


        #endregion Colors
    #endregion Properties
}

public interface IImGearColorBookColor
{
    #region Properties

        #region Name


         string Name
        {
            get;
        }

        #endregion Name


        #region ID

        long ID
        {
            get;
        }

        #endregion ID


        #region Color Color value

        /// <summary>
        /// The only method on this interface; the colour value is reached through it rather than
        /// through a property.
        /// </summary>
        ImGearPixel GetColorValueCopy();
       
        #endregion Color value
    #endregion
}

public interface IImGearDoublePoint
{
	double X {get;set;}
    double Y {get;set;}
    
    void Offset(double offsetX, double offsetY);
}

/// <summary>
/// Width and Height have no setters, so resizing goes through the four edges, Offset or CopyFrom.
/// </summary>
public interface IImGearDoubleRectangle : IImGearShape
{
    double Left
    {
        get; set;
    }

    double Top
    {
        get; set;
    }

    double Right
    {
        get; set;
    }

    double Bottom
    {
        get; set;
    }

    double Width
    {
        get;
    }

    double Height
    {
        get;
    }

    /// <summary>
    /// IsWellFormed and IsEmpty are separate checks, Empty is the call that changes the rectangle,
    /// and Intersect reports its outcome as a bool.
    /// </summary>
    bool IsWellFormed();
    bool IsEmpty();
    void Empty();
    void Offset(double offsetX, double offsetY);
    bool Intersect(IImGearDoubleRectangle rect);
    void CopyFrom(IImGearDoubleRectangle rect);
}

public interface IImGearEllipse : IImGearShape
{
    ImGearPoint LeftTop
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

    ImGearPoint RightBottom
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }
}

public interface IImGearMetadataDictRecord
{
    int Tag
    {
        [SpecialName()]
        get; [SpecialName()]
        set;
    }

    string Name
    {
        [SpecialName()]
        get; [SpecialName()]
        set;
    }
}

/// <summary>
/// Value can be set directly or changed through Rotate and Flip, and SetToDefault resets it.
/// </summary>
public interface IImGearOrientation : INotifyPropertyChanged 
{
    // Properties
    ImGearOrientationModes Value
    {
        get;
        set;
    }

    // Methods
    void Rotate(ImGearRotationValues rotationValue);
    
    void Flip(ImGearFlipModes flipMode);

    void SetToDefault();

}

public interface IImGearPoint
{
    int X
    {
        get; set;
    }
    int Y
    {
        get; set;
    }

    void Offset(int offsetX, int offsetY);
}

/// <summary>
/// Adds Contains and Join to the members shared with the double rectangle; both take an
/// IImGearPoint, the int point contract.
/// </summary>
public interface IImGearRectangle : IImGearShape, INotifyPropertyChanged
{
    int Left
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

    int Top
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

    int Right
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

    int Bottom
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

	int Width
    {
        get;
    }

    int Height
    {
        get;
    }

    bool IsWellFormed();
    bool IsEmpty();
    void Empty();
    void Offset(int offsetX, int offsetY);
    bool Intersect(IImGearRectangle rect);
    void CopyFrom(IImGearRectangle rect);

    bool Contains(IImGearPoint point);
    void Join(IImGearPoint point);
}

/// <summary>
/// Each channel is a byte from 0 to 255, and Reserved is a fourth byte beside the three colour
/// channels.
/// </summary>
public interface IImGearRGBQuad : INotifyPropertyChanged
{
    [SpecialName()]
    byte Green
    {
        get; set;
    }

    [SpecialName()]
    byte Red
    {get; set;
    }

    [SpecialName()]
    byte Blue
    {get;set;
    }

    [SpecialName()]
    byte Reserved
    {get;set;
    }
}

/// <summary>
/// Each axis's resolution is a numerator and denominator pair: for example, 300 per unit is 300/1
/// and 72.5 is 145/2. Units names the unit, and ConvertUnits moves the resolution to another unit.
/// </summary>
public interface IImGearResolution
{
    [SpecialName()]
    int XNumerator
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }
    [SpecialName()]
    int XDenominator
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }
    [SpecialName()]
    int YNumerator
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

    [SpecialName()]
    int YDenominator
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }
    [SpecialName()]
    ImGearResolutionUnits Units
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

    void ConvertUnits(ImGearResolutionUnits newUnits);
}

public interface IImGearRoundedRectangle : IImGearShape
{
    ImGearPoint LeftTop
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

    ImGearPoint RightBottom
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }

    int Radius
    {
        [SpecialName()]
        get;
        [SpecialName()]
        set;
    }
}

/// <summary>
/// Four settable ints: Width and Height, with cX and cY beside them.
/// </summary>
public interface IImGearSize
{
    int Width
    {
        get; set;
    }
    int Height
    {
        get; set;
    }
    int cX
    {
        get; set;
    }
    int cY
    {
        get; set;
    }
}

/// <summary>
/// A callback that receives one ImGearWarning per call.
/// </summary>
public delegate void ImGearAddWarning(ImGearWarning warning);
