using System;

namespace ImageGear.Formats.PDF.ToSVG
{
    /// <summary>
    /// Specifies which PDF annotation features to load.
    /// </summary>
    [Flags]
    public enum ImGearPDFToSVGAnnotationFeatures
    {
        /// <summary>
        /// Do not display or load any annotation.
        /// </summary>
        None = 0,
        /// <summary>
        /// Load text annotations.
        /// </summary>
        Text = 1,
        /// <summary>
        /// Load Link annotations.
        /// </summary>
        Link = 1 << 1,
        /// <summary>
        /// Link, under the name the web renderer (011) sets it by.
        /// </summary>
        PDF_ANNOT_TO_SVG_LINK = Link,
        /// <summary>
        /// Load Free Text annotations.
        /// </summary>
        FreeText = 1 << 2,
        /// <summary>
        /// Load Line annotations.
        /// </summary>
        Line = 1 << 3,
        /// <summary>
        /// Load Square annotations.
        /// </summary>
        Square = 1 << 4,
        /// <summary>
        /// Load Circle annotations.
        /// </summary>
        Circle = 1 << 5,
        /// <summary>
        /// Load Polygon annotations.
        /// </summary>
        Polygon = 1 << 6,
        /// <summary>
        /// Load PolyLine annotations.
        /// </summary>
        PolyLine = 1 << 7,
        /// <summary>
        /// Load Highlight annotations.
        /// </summary>
        Highlight = 1 << 8,
        /// <summary>
        /// Load Underline annotations.
        /// </summary>
        Underline = 1 << 9,
        /// <summary>
        /// Load Squiggly annotations.
        /// </summary>
        Squiggly = 1 << 10,
        /// <summary>
        /// Load StrikeOut annotations.
        /// </summary>
        StrikeOut = 1 << 11,
        /// <summary>
        /// Load Stamp annotations.
        /// </summary>
        Stamp = 1 << 12,
        /// <summary>
        /// Load Caret annotations.
        /// </summary>
        Caret = 1 << 13,
        /// <summary>
        /// Load Ink annotations.
        /// </summary>
        Ink = 1 << 14,
        /// <summary>
        /// Load Popup annotations.
        /// </summary>
        Popup = 1 << 15,
        /// <summary>
        /// Load FileAttachment annotations.
        /// </summary>
        FileAttachment = 1 << 16,
        /// <summary>
        /// Load Sound annotations.
        /// </summary>
        Sound = 1 << 17,
        /// <summary>
        /// Load Movie annotations.
        /// </summary>
        Movie = 1 << 18,
        /// <summary>
        /// Load Widget annotations.
        /// </summary>
        Widget = 1 << 19,
        /// <summary>
        /// Load Screen annotations.
        /// </summary>
        Screen = 1 << 20,
        /// <summary>
        /// Load PrinterMark annotations.
        /// </summary>
        PrinterMark = 1 << 21,
        /// <summary>
        /// Load an Annotation of Type TrapNet.
        /// </summary>
        TrapNet = 1 << 22,
        /// <summary>
        /// Load an Annotation of Type Watermark.
        /// </summary>
        Watermark = 1 << 23,
        /// <summary>
        /// Load an Annotation of Type 3D.
        /// </summary>
        Annot3D = 1 << 24,
        /// <summary>
        /// Load an Annotation of Type Redact.
        /// </summary>
        Redact = 1 << 25,

        ///<summary>
        ///Load All supported annotations.
        ///</summary>
        AllSupported = FreeText | Line | Square | Circle | Polygon | PolyLine | Widget,
        /// <summary>
        /// Load all PDF annotations.
        /// </summary>
        All = 0x3FFFFFF,
    };

    /// <summary>
    /// Defines which AcroForm fields should be loaded.
    /// </summary>
    [Flags]
    public enum ImGearPDFToSVGAcroformFeatures
    {
        /// <summary>
        /// Load no AcroForm field.
        /// </summary>
        None = 0,

        /// <summary>
        /// Load pushbutton fields, A common way to obtain user input.
        /// </summary>
        PushButton = 1,

        /// <summary>
        /// Load radio button fields, which usually appear as a group with only one possible selection.
        /// </summary>
        RadioButton = 2,

        /// <summary>
        /// Load checkbox fields.
        /// </summary>
        Checkbox = 4,

        /// <summary>
        /// Load text fields, which includes editable fields, password fields, and password fields with user Input restricted.
        /// </summary>
        Text = 8,

        /// <summary>
        /// Load combo box fields, which are a “drop down” menu item with arrows listing alternatives that can be selected by click on their arrows.
        /// </summary>
        ComboBox = 0x10,

        /// <summary>
        /// Load list box fields, which are similar to combo box fields, but a drop down is not activated.
        /// </summary>
        ListBox = 0x20,

        /// <summary>
        /// Load signature fields.
        /// </summary>
        Signature = 0x40,

        /// <summary>
        /// Load all acroform fields.
        /// </summary>
        All = PushButton | RadioButton | Checkbox | Text | ComboBox | ListBox | Signature
    };
}
