/*
 * Declares the internal item contracts of the annotation model. Every interface extends
 * IRenderTarget and INotifyPropertyChanged, so each item is a render target that can report
 * property changes, and each adds Get/Set method pairs for its own attributes. IContainerItem ties
 * the others together by handing out an IMeasureItem and an IAnnotationItem.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using App.ByteConversion;
using ImageGear.Core;

namespace Annotations.Model;

internal interface IAnnotationItem : IRenderTarget, INotifyPropertyChanged
{
    [SpecialName()]
    ToolFlags GetOrientation();

    [SpecialName()]
    void SetOrientation(ToolFlags orientation);

    [SpecialName()]
    AnchorPoint GetAnchor();

    [SpecialName()]
    void SetAnchor(AnchorPoint anchor);
}

internal interface IGroupItem : IRenderTarget, INotifyPropertyChanged
{
    [SpecialName()]
    ScaleMode GetDensity();

    [SpecialName()]
    void SetDensity(ScaleMode density);

    [SpecialName()]
    int GetCount();

    [SpecialName()]
    void SetCount(int count);
}

internal interface IRevisionItem : IRenderTarget, INotifyPropertyChanged
{
    [SpecialName()]
    RotationAngle GetStyle();

    [SpecialName()]
    void SetStyle(RotationAngle style);
}

internal interface IMeasureItem : IRenderTarget, INotifyPropertyChanged
{
    [SpecialName()]
    bool GetVisible();

    [SpecialName()]
    void SetVisible(bool visible);

    /// <summary>
    /// Opacity is a double here, unlike the int opacities of the attribute interfaces.
    /// </summary>
    [SpecialName()]
    double GetOpacity();

    [SpecialName()]
    void SetOpacity(double opacity);
}

/// <summary>
/// Its three rectangles have getters only, so callers can read them but not replace them through
/// this interface.
/// </summary>
internal interface IContainerItem : IRenderTarget, INotifyPropertyChanged
{
    [SpecialName()]
    IImGearRectangle GetPrimaryRect();

    [SpecialName()]
    IImGearRectangle GetSecondaryRect();

    [SpecialName()]
    IImGearRectangle GetBoundsRect();

    [SpecialName()]
    EdgeSet GetTheme();

    [SpecialName()]
    void SetTheme(EdgeSet theme);

    [SpecialName()]
    IMeasureItem GetFlags();

    [SpecialName()]
    bool GetEnabled();

    [SpecialName()]
    void SetEnabled(bool enabled);

    [SpecialName()]
    IAnnotationItem GetPair();
}

internal interface IBorderItem : IRenderTarget, INotifyPropertyChanged
{
    [SpecialName()]
    ZoomMode GetScale();

    [SpecialName()]
    void SetScale(ZoomMode scale);

    /// <summary>
    /// Level is a uint, so it cannot be negative.
    /// </summary>
    [SpecialName()]
    uint GetLevel();

    [SpecialName()]
    void SetLevel(uint level);
}
