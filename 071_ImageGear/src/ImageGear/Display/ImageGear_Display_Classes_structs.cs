/*
 * Holds the display settings objects: aspect ratio, alignment, layout, anti-aliasing, color
 * anti-aliasing, resampling and background, plus a zoom struct with a string converter. Each
 * settings class keeps private fields behind a lock-free PropertyChanged event, and its setters
 * raise that event only when the value changes. InitToDefault writes fields directly, and CopyFrom
 * casts the source, resets to defaults and then assigns through the public properties. A copy
 * therefore raises change events only where the source differs from the defaults, not from the
 * previous values. IGLayout composes nested rectangle, aspect ratio and alignment objects. The
 * zoom struct converts to and from a four-field semicolon string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ImageGear.Core;
using A;

namespace ImageGear.Display
{
internal class IGAspectRatio : IImGearAspectRatio, IImGearDisplayObject, INotifyPropertyChanged
{
    /// <summary>
    /// InitToDefault makes this fixed with value 1.0; a fresh instance holds false and 0.0 until
    /// then.
    /// </summary>
    private bool m_fixed;

    private double m_value;

    private PropertyChangedEventHandler m_propertyChanged = null;

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            // The combined delegate is built from a snapshot and swapped in with CompareExchange,
            // looping until no other thread changed the field meanwhile.
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            // Removal uses the same retry loop; removing a handler that was never added leaves the
            // list as it was.
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, removed, previous);
            }
            while (current != previous);
        }
    }

    private void RaisePropertyChanged(string name)
    {
        if (m_propertyChanged != null)
        {
            m_propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public bool Fixed
    {
        get
        {
            return m_fixed;
        }

        set
        {
            if (m_fixed != value)
            {
                m_fixed = value;
                RaisePropertyChanged("Fixed");
            }
        }
    }

    public double Value
    {
        get
        {
            return m_value;
        }

        set
        {
            // The comparison is exact, so each assignment of NaN raises the event, since NaN never
            // equals itself.
            if (m_value != value)
            {
                m_value = value;
                RaisePropertyChanged("Value");
            }
        }
    }

    public void InitToDefault()
    {
        m_fixed = true;
        m_value = 1.0;
    }

    public void CopyFrom(IImGearDisplayObject src)
    {
        // The cast throws InvalidCastException when src isn't an IImGearAspectRatio. With a source
        // of Value 2.0 and Fixed true, the reset to 1.0 and true means only "Value" is raised.
        IImGearAspectRatio source = (IImGearAspectRatio)src;
        InitToDefault();
        Value = source.Value;
        Fixed = source.Fixed;
    }
}

internal class IGAlignment : IImGearAlignment, IImGearDisplayObject, INotifyPropertyChanged
{
    private ImGearAlignmentHModes m_horizontal;
    private ImGearAlignmentVModes m_vertical;

    private PropertyChangedEventHandler m_propertyChanged = null;

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, removed, previous);
            }
            while (current != previous);
        }
    }

    private void RaisePropertyChanged(string name)
    {
        if (m_propertyChanged != null)
        {
            m_propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public ImGearAlignmentHModes Horizontal
    {
        get
        {
            return m_horizontal;
        }

        set
        {
            if (m_horizontal != value)
            {
                m_horizontal = value;
                RaisePropertyChanged("Horizontal");
            }
        }
    }

    public ImGearAlignmentVModes Vertical
    {
        get
        {
            return m_vertical;
        }

        set
        {
            if (m_vertical != value)
            {
                m_vertical = value;
                RaisePropertyChanged("Vertical");
            }
        }
    }

    public void InitToDefault()
    {
        m_horizontal = ImGearAlignmentHModes.CENTER;
        m_vertical = ImGearAlignmentVModes.CENTER;
    }

    public void CopyFrom(IImGearDisplayObject src)
    {
        // Vertical is assigned before Horizontal, so when both differ from CENTER, listeners see
        // "Vertical" first.
        IImGearAlignment source = (IImGearAlignment)src;
        InitToDefault();
        Vertical = source.Vertical;
        Horizontal = source.Horizontal;
    }
}

internal class IGLayout : IImGearLayout, IImGearDisplayObject, INotifyPropertyChanged
{
    /// <summary>
    /// The nested objects stay null until InitToDefault runs, so ImageRect, DeviceRect, ClipRect,
    /// AspectRatio and Alignment return null on a fresh instance.
    /// </summary>
    private ObservableRectangle m_imageRect;

    private ObservableRectangle m_deviceRect;

    private ObservableRectangle m_clipRect;

    private IImGearAlignment m_alignment;

    private ImGearFitModes m_fitMode;

    private IImGearAspectRatio m_aspectRatio;

    private bool m_useImageResolution;

    private PropertyChangedEventHandler m_propertyChanged = null;

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, removed, previous);
            }
            while (current != previous);
        }
    }

    private void RaisePropertyChanged(string name)
    {
        if (m_propertyChanged != null)
        {
            m_propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public void InitToDefault()
    {
        // New nested objects are created on every call, so references taken earlier from
        // ImageRect, AspectRatio and the others, and handlers attached to them, no longer belong
        // to this layout.
        m_imageRect = new ObservableRectangle();
        m_imageRect.Empty();
        m_deviceRect = new ObservableRectangle();
        m_deviceRect.Empty();
        m_clipRect = new ObservableRectangle();
        m_clipRect.Empty();
        m_aspectRatio = new IGAspectRatio();
        m_aspectRatio.InitToDefault();
        m_alignment = new IGAlignment();
        m_alignment.InitToDefault();
        m_fitMode = ImGearFitModes.FIT_TO_DEVICE;
        m_useImageResolution = true;
    }

    public void CopyFrom(IImGearDisplayObject src)
    {
        IImGearLayout source = (IImGearLayout)src;
        InitToDefault();
        // The nested values are filled through their own CopyFrom into the fresh instances
        // InitToDefault just made, so the copy holds no reference to the source's nested objects.
        ImageRect.CopyFrom(source.ImageRect);
        DeviceRect.CopyFrom(source.DeviceRect);
        ClipRect.CopyFrom(source.ClipRect);
        AspectRatio.CopyFrom(source.AspectRatio);
        Alignment.CopyFrom(source.Alignment);
        // FitMode and UseImageResolution raise this layout's events only when the source differs
        // from FIT_TO_DEVICE and true.
        FitMode = source.FitMode;
        UseImageResolution = source.UseImageResolution;
    }

    /// <summary>
    /// These getters hand out the nested objects themselves; nothing in this class subscribes to
    /// them, so edits made through them don't raise this layout's PropertyChanged.
    /// </summary>
    public IImGearRectangle ImageRect => m_imageRect;

    public IImGearRectangle DeviceRect => m_deviceRect;

    public IImGearRectangle ClipRect => m_clipRect;

    public ImGearFitModes FitMode
    {
        get
        {
            return m_fitMode;
        }

        set
        {
            if (m_fitMode != value)
            {
                m_fitMode = value;
                RaisePropertyChanged("FitMode");
            }
        }
    }

    public IImGearAspectRatio AspectRatio => m_aspectRatio;

    public bool UseImageResolution
    {
        get
        {
            return m_useImageResolution;
        }

        set
        {
            if (m_useImageResolution != value)
            {
                m_useImageResolution = value;
                RaisePropertyChanged("UseImageResolution");
            }
        }
    }

    public IImGearAlignment Alignment => m_alignment;
}

internal class IGAntiAlias : IImGearAntiAlias, IImGearDisplayObject, INotifyPropertyChanged
{
    private ImGearAliasModes m_method;

    private int m_threshold;

    private PropertyChangedEventHandler m_propertyChanged = null;

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, removed, previous);
            }
            while (current != previous);
        }
    }

    private void RaisePropertyChanged(string name)
    {
        if (m_propertyChanged != null)
        {
            m_propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public void InitToDefault()
    {
        // The defaults are SCALE_TO_GRAY with threshold 50; Threshold accepts any int, as no range
        // is checked here.
        m_method = ImGearAliasModes.SCALE_TO_GRAY;
        m_threshold = 50;
    }

    public void CopyFrom(IImGearDisplayObject src)
    {
        // A source threshold of 50 fires no "Threshold" event, because the reset already set 50.
        IImGearAntiAlias source = (IImGearAntiAlias)src;
        InitToDefault();
        Method = source.Method;
        Threshold = source.Threshold;
    }

    public ImGearAliasModes Method
    {
        get
        {
            return m_method;
        }

        set
        {
            if (m_method != value)
            {
                m_method = value;
                RaisePropertyChanged("Method");
            }
        }
    }

    public int Threshold
    {
        get
        {
            return m_threshold;
        }

        set
        {
            if (m_threshold != value)
            {
                m_threshold = value;
                RaisePropertyChanged("Threshold");
            }
        }
    }
}

internal class IGColorAntiAlias : IImGearColorAntiAlias, IImGearDisplayObject, INotifyPropertyChanged
{
    private ImGearColorAliasModes m_method;

    private uint m_quality;

    private PropertyChangedEventHandler m_propertyChanged = null;

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, removed, previous);
            }
            while (current != previous);
        }
    }

    private void RaisePropertyChanged(string name)
    {
        if (m_propertyChanged != null)
        {
            m_propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public void InitToDefault()
    {
        // Quality defaults to 50; it is unsigned, so negative values can't be stored.
        m_method = ImGearColorAliasModes.INTERPOLATE;
        m_quality = 50u;
    }

    public void CopyFrom(IImGearDisplayObject src)
    {
        IImGearColorAntiAlias source = (IImGearColorAntiAlias)src;
        InitToDefault();
        // Method is assigned before Quality, so when both differ from INTERPOLATE and 50, "Method"
        // is raised first.
        Method = source.Method;
        Quality = source.Quality;
    }

    public ImGearColorAliasModes Method
    {
        get
        {
            return m_method;
        }

        set
        {
            if (m_method != value)
            {
                m_method = value;
                RaisePropertyChanged("Method");
            }
        }
    }

    public uint Quality
    {
        get
        {
            return m_quality;
        }

        set
        {
            if (m_quality != value)
            {
                m_quality = value;
                RaisePropertyChanged("Quality");
            }
        }
    }
}

internal class IGResample : IImGearResample, IImGearDisplayObject, INotifyPropertyChanged
{
    private ImGearResampleModes m_method;

    private PropertyChangedEventHandler m_propertyChanged = null;

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, removed, previous);
            }
            while (current != previous);
        }
    }

    private void RaisePropertyChanged(string name)
    {
        if (m_propertyChanged != null)
        {
            m_propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public void InitToDefault()
    {
        // NONE is the default, so copying a source whose method is NONE raises nothing.
        m_method = ImGearResampleModes.NONE;
    }

    public void CopyFrom(IImGearDisplayObject src)
    {
        IImGearResample source = (IImGearResample)src;
        InitToDefault();
        Method = source.Method;
    }

    public ImGearResampleModes Method
    {
        get
        {
            return m_method;
        }

        set
        {
            if (m_method != value)
            {
                m_method = value;
                RaisePropertyChanged("Method");
            }
        }
    }
}

internal class IGBackground : IImGearBackground, IImGearDisplayObject, INotifyPropertyChanged
{
    /// <summary>
    /// The colors are interface-typed fields, so assigning default(ImGearRGBQuad) boxes the struct;
    /// the channel writes that follow change that box, which is why they persist.
    /// </summary>
    private IImGearRGBQuad m_color;

    private IImGearRGBQuad m_secondaryColor;

    private ImGearBackgroundModes m_mode;

    private PropertyChangedEventHandler m_propertyChanged = null;

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                current = global::System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, removed, previous);
            }
            while (current != previous);
        }
    }

    private void RaisePropertyChanged(string name)
    {
        if (m_propertyChanged != null)
        {
            m_propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public void InitToDefault()
    {
        // Mode is a flag combination, UNDER_IMAGE with BEYOND_IMAGE. The main color is mid gray,
        // 127 on each channel, and the secondary color has green 127 with red and blue 0.
        m_mode = ImGearBackgroundModes.UNDER_IMAGE | ImGearBackgroundModes.BEYOND_IMAGE;
        m_color = default(ImGearRGBQuad);
        m_secondaryColor = default(ImGearRGBQuad);
        m_color.Blue = 127;
        m_color.Green = 127;
        m_color.Red = 127;
        m_secondaryColor.Blue = 0;
        m_secondaryColor.Green = 127;
        m_secondaryColor.Red = 0;
    }

    public void CopyFrom(IImGearDisplayObject src)
    {
        IImGearBackground source = (IImGearBackground)src;
        InitToDefault();
        // Only Mode goes through a change-checking setter; the color channels are written into the
        // boxed quad without raising PropertyChanged.
        Mode = source.Mode;
        Color.Red = source.Color.Red;
        Color.Green = source.Color.Green;
        Color.Blue = source.Color.Blue;
    }

    public ImGearBackgroundModes Mode
    {
        get
        {
            return m_mode;
        }

        set
        {
            if (m_mode != value)
            {
                m_mode = value;
                RaisePropertyChanged("Mode");
            }
        }
    }

    /// <summary>
    /// Returns the boxed quad itself, so a caller writing Color.Red changes this background's color
    /// directly.
    /// </summary>
    public IImGearRGBQuad Color => m_color;
}

/// <summary>
/// As a struct, zoom info is copied on assignment; InitToDefault and CopyFrom change only the
/// variable or box they are called on.
/// </summary>
[TypeConverter(typeof(ImGearZoomInfoConverter))]
public struct ImGearZoomInfo : IImGearDisplayObject
{
    public ImGearZoomComponentInfo Horizontal;

    public ImGearZoomComponentInfo Vertical;

    public ImGearZoomInfo(double horizontalZoomValue, double verticalZoomValue, bool isHorizontalZoomFixed, bool isVerticalZoomFixed)
    {
        // Every field is set from the arguments, so the struct is complete without calling
        // InitToDefault.
        Horizontal.Value = horizontalZoomValue;
        Horizontal.Fixed = isHorizontalZoomFixed;
        Vertical.Value = verticalZoomValue;
        Vertical.Fixed = isVerticalZoomFixed;
    }

    public void InitToDefault()
    {
        // The default zoom is 1.0 on both axes, with neither axis fixed.
        SetValues(1.0, 1.0, horizontalFixed: false, verticalFixed: false);
    }

    public void CopyFrom(IImGearDisplayObject value)
    {
        // Unboxing throws InvalidCastException unless value is a boxed ImGearZoomInfo, and
        // NullReferenceException when it is null.
        ImGearZoomInfo source = (ImGearZoomInfo)value;
        SetValues(source.Horizontal.Value, source.Vertical.Value, source.Horizontal.Fixed, source.Vertical.Fixed);
    }

    private void SetValues(double horizontalValue, double verticalValue, bool horizontalFixed, bool verticalFixed)
    {
        // Writes straight into the public fields; this struct has no change notification.
        Horizontal.Value = horizontalValue;
        Horizontal.Fixed = horizontalFixed;
        Vertical.Value = verticalValue;
        Vertical.Fixed = verticalFixed;
    }
}

public class ImGearZoomInfoConverter : TypeConverter
{
    /// <summary>
    /// ConvertFrom splits on this character; ConvertTo writes the same character as a literal.
    /// </summary>
    private const char Separator = ';';

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        // Only string sources are claimed here; every other type is left to the base class.
        if (sourceType == typeof(string))
        {
            return true;
        }

        return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value is string)
        {
            // Expects four parts in order: horizontal value, vertical value, horizontal fixed and
            // vertical fixed. Fewer parts throw IndexOutOfRangeException and extra parts are
            // ignored. Under the invariant culture, "1.5;2;True;False" gives 1.5, 2, true and
            // false.
            string[] parts = ((string)value).Split(Separator);
            int index = 0;
            // The numbers are parsed with the culture argument, or the current thread culture when it is null.
            double horizontalZoomValue = Convert.ToDouble(parts[index++], culture);
            double verticalZoomValue = Convert.ToDouble(parts[index++], culture);
            // The flags go through Convert.ToBoolean, which accepts "true" or "false" in any
            // letter case and ignores the culture.
            bool isHorizontalZoomFixed = Convert.ToBoolean(parts[index++]);
            bool isVerticalZoomFixed = Convert.ToBoolean(parts[index++]);
            return new ImGearZoomInfo(horizontalZoomValue, verticalZoomValue, isHorizontalZoomFixed, isVerticalZoomFixed);
        }

        return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == typeof(string))
        {
            // The cast throws unless value is a boxed ImGearZoomInfo. Boolean.ToString writes
            // "True" or "False", which ConvertFrom reads back, so 1.5, 2, true and false under the
            // invariant culture become "1.5;2;True;False".
            ImGearZoomInfo zoomInfo = (ImGearZoomInfo)value;
            // The numbers are formatted with the culture argument, as ConvertFrom parses them.
            return zoomInfo.Horizontal.Value.ToString(culture) + ";" + zoomInfo.Vertical.Value.ToString(culture) + ";" + zoomInfo.Horizontal.Fixed.ToString() + ";" + zoomInfo.Vertical.Fixed.ToString();
        }

        return base.ConvertTo(context, culture, value, destinationType);
    }
}
}
