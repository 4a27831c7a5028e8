/*
 * Tracks which properties of a PDF annotation have been edited, using one boolean flag per
 * property, kept in small flag classes nested in QPC, one class per kind of annotation. It also
 * holds a fluent builder that assembles text from formatted coordinate pairs. Each flag class
 * passes its annotation and owning QPC to the GPC base, and each starts with every flag false,
 * since bool fields default to false. Callers set flags one at a time, then read LB to learn
 * whether any flag is set and MB to learn whether the visibility flag is the only one set. PPC is
 * used by chaining B, C and D calls on one instance and reading the collected text with E.
 */
using System.Globalization;
using System.Text;
using ImageGear.Formats.PDF;
namespace A
{
    internal partial class QPC : ImGearPDFObject
    {
        internal partial class JPC : GPC, TC
        {
            /// <summary>
            /// Reads and writes N directly and keeps no storage of its own, so a change made
            /// through either name is seen through the other.
            /// </summary>
            public bool IsOpacityChanged { get => N; set => N = value; }
        }
        /// <summary>
        /// Flag set of fourteen change flags. Each flag has its own private field and a plain
        /// get/set property with no side effects, so setting one flag never touches another.
        /// </summary>
        internal class KPC : GPC, XC
        {
            private bool visibilityChanged;
            private bool pointChanged;
            private bool widthChanged;
            private bool colorChanged;
            private bool styleChanged;
            private bool opacityChanged;
            private bool headFillColorChanged;
            private bool startHeadTypeChanged;
            private bool startAngleHeadChanged;
            private bool startHeadLengthChanged;
            private bool endHeadTypeChanged;
            private bool endHeadAngleChanged;
            private bool endHeadLengthChanged;
            private bool capStyleChanged;
            /// <summary>
            /// Adds no state beyond the base class; every flag here starts false until a caller
            /// sets it.
            /// </summary>
            public KPC(ImGearPDFAnnotation annotation, QPC owner)
                                : base(annotation, owner)

            {
            }

            /// <summary>
            /// True once any of the fourteen flags is set. The || chain stops at the first true
            /// operand, so with only the width flag set it returns true without reading the flags
            /// after it. A flag added to this class counts as a change only if it is also added
            /// here.
            /// </summary>
            public bool LB => IsVisibilityChanged || IsPointChanged || IsWidthChanged || IsStyleChanged || IsColorChanged || IsOpacityChanged || IsHeadFillColorChanged || IsStartHeadTypeChanged || IsStartAngleHeadChanged || IsStartHeadLengthChanged || IsEndHeadTypeChanged || IsEndHeadAngleChanged || IsEndHeadLengthChanged || IsCapStyleChanged;
            /// <summary>
            /// True only when the visibility flag is set and each of the other thirteen is clear.
            /// For example, visibility plus color gives false, and no flags at all also gives
            /// false, because the first operand is the visibility flag itself. A new flag must be
            /// added here negated, or it would not stop this from being true.
            /// </summary>
            public bool MB => this.IsVisibilityChanged && !this.IsPointChanged && !this.IsWidthChanged && !this.IsStyleChanged && !this.IsColorChanged && !this.IsOpacityChanged && !this.IsHeadFillColorChanged && !this.IsStartHeadTypeChanged && !this.IsStartAngleHeadChanged && !this.IsStartHeadLengthChanged && !this.IsEndHeadTypeChanged && !this.IsEndHeadAngleChanged && !this.IsEndHeadLengthChanged && !this.IsCapStyleChanged;
            public bool IsVisibilityChanged { get => visibilityChanged; set => visibilityChanged = value; }
            public bool IsPointChanged { get => pointChanged; set => pointChanged = value; }
            public bool IsWidthChanged { get => widthChanged; set => widthChanged = value; }
            public bool IsColorChanged { get => colorChanged; set => colorChanged = value; }
            public bool IsStyleChanged { get => styleChanged; set => styleChanged = value; }
            public bool IsOpacityChanged { get => opacityChanged; set => opacityChanged = value; }
            public bool IsHeadFillColorChanged { get => headFillColorChanged; set => headFillColorChanged = value; }
            public bool IsStartHeadTypeChanged { get => startHeadTypeChanged; set => startHeadTypeChanged = value; }
            public bool IsStartAngleHeadChanged { get => startAngleHeadChanged; set => startAngleHeadChanged = value; }
            public bool IsStartHeadLengthChanged { get => startHeadLengthChanged; set => startHeadLengthChanged = value; }
            public bool IsEndHeadTypeChanged { get => endHeadTypeChanged; set => endHeadTypeChanged = value; }
            public bool IsEndHeadAngleChanged { get => endHeadAngleChanged; set => endHeadAngleChanged = value; }
            public bool IsEndHeadLengthChanged { get => endHeadLengthChanged; set => endHeadLengthChanged = value; }
            public bool IsCapStyleChanged { get => capStyleChanged; set => capStyleChanged = value; }
        }
        /// <summary>
        /// Flag set of sixteen change flags. It carries the same kinds of flags as KPC, plus one
        /// for closed and one for join style, each backed by its own field.
        /// </summary>
        internal class LPC : GPC, ZC
        {
            private bool visibilityChanged;
            private bool pointChanged;
            private bool colorChanged;
            private bool widthChanged;
            private bool styleChanged;
            private bool closedChanged;
            private bool opacityChanged;
            private bool headFillColorChanged;
            private bool endHeadAngleChanged;
            private bool endHeadLengthChanged;
            private bool endHeadTypeChanged;
            private bool startHeadAngleChanged;
            private bool startHeadLengthChanged;
            private bool startHeadTypeChanged;
            private bool capStyleChanged;
            private bool joinStyleChanged;

            /// <summary>
            /// Adds no state beyond the base class; all sixteen flags start false.
            /// </summary>
            public LPC(ImGearPDFAnnotation annotation, QPC owner)
                                : base(annotation, owner)

            {
            }

            /// <summary>
            /// True once any of the sixteen flags is set, including the closed and join style
            /// flags. It stops evaluating at the first true flag.
            /// </summary>
            public bool LB => IsVisibilityChanged || IsPointChanged || IsColorChanged || IsWidthChanged || IsStyleChanged || IsClosedChanged || IsOpacityChanged || IsHeadFillColorChanged || IsEndHeadAngleChanged || IsEndHeadLengthChanged || IsEndHeadTypeChanged || IsStartHeadAngleChanged || IsStartHeadLengthChanged || IsStartHeadTypeChanged || IsCapStyleChanged || IsJoinStyleChanged;
            /// <summary>
            /// True only when visibility is the single flag set. For example, visibility plus
            /// closed gives false. Any flag added to this class has to appear here negated as well
            /// as in LB.
            /// </summary>
            public bool MB => this.IsVisibilityChanged && !this.IsPointChanged && !this.IsColorChanged && !this.IsWidthChanged && !this.IsStyleChanged && !this.IsClosedChanged && !this.IsOpacityChanged && !this.IsHeadFillColorChanged && !this.IsEndHeadAngleChanged && !this.IsEndHeadLengthChanged && !this.IsEndHeadTypeChanged && !this.IsStartHeadAngleChanged && !this.IsStartHeadLengthChanged && !this.IsStartHeadTypeChanged && !this.IsCapStyleChanged && !this.IsJoinStyleChanged;
            public bool IsVisibilityChanged { get => visibilityChanged; set => visibilityChanged = value; }
            public bool IsPointChanged { get => pointChanged; set => pointChanged = value; }
            public bool IsColorChanged { get => colorChanged; set => colorChanged = value; }
            public bool IsWidthChanged { get => widthChanged; set => widthChanged = value; }
            public bool IsStyleChanged { get => styleChanged; set => styleChanged = value; }
            public bool IsClosedChanged { get => closedChanged; set => closedChanged = value; }
            public bool IsOpacityChanged { get => opacityChanged; set => opacityChanged = value; }
            public bool IsHeadFillColorChanged { get => headFillColorChanged; set => headFillColorChanged = value; }
            public bool IsEndHeadAngleChanged { get => endHeadAngleChanged; set => endHeadAngleChanged = value; }
            public bool IsEndHeadLengthChanged { get => endHeadLengthChanged; set => endHeadLengthChanged = value; }
            public bool IsEndHeadTypeChanged { get => endHeadTypeChanged; set => endHeadTypeChanged = value; }
            public bool IsStartHeadAngleChanged { get => startHeadAngleChanged; set => startHeadAngleChanged = value; }
            public bool IsStartHeadLengthChanged { get => startHeadLengthChanged; set => startHeadLengthChanged = value; }
            public bool IsStartHeadTypeChanged { get => startHeadTypeChanged; set => startHeadTypeChanged = value; }
            public bool IsCapStyleChanged { get => capStyleChanged; set => capStyleChanged = value; }
            public bool IsJoinStyleChanged { get => joinStyleChanged; set => joinStyleChanged = value; }
        }
        /// <summary>
        /// Flag set of six change flags: visibility, point, fill color, border, opacity and fill
        /// rule.
        /// </summary>
        internal class MPC : GPC, YC
        {
            private bool visibilityChanged;
            private bool pointChanged;
            private bool fillColorChanged;
            private bool borderChanged;
            private bool opacityChanged;
            private bool fillRuleChanged;

            /// <summary>
            /// Adds no state beyond the base class; all six flags start false.
            /// </summary>
            public MPC(ImGearPDFAnnotation annotation, QPC owner)
                                : base(annotation, owner)

            {
            }

            /// <summary>
            /// True once any of the six flags is set. For example, a set fill rule flag alone makes
            /// this true.
            /// </summary>
            public bool LB => IsVisibilityChanged || IsPointChanged || IsFillColorChanged || IsBorderChanged || IsOpacityChanged || IsFillRuleChanged;
            /// <summary>
            /// True only when visibility is set and the other five are clear. For example,
            /// visibility plus border gives false, and so does an object with no flags set.
            /// </summary>
            public bool MB => this.IsVisibilityChanged && !this.IsPointChanged && !this.IsFillColorChanged && !this.IsBorderChanged && !this.IsOpacityChanged && !this.IsFillRuleChanged;
            public bool IsVisibilityChanged { get => visibilityChanged; set => visibilityChanged = value; }
            public bool IsPointChanged { get => pointChanged; set => pointChanged = value; }
            public bool IsFillColorChanged { get => fillColorChanged; set => fillColorChanged = value; }
            public bool IsBorderChanged { get => borderChanged; set => borderChanged = value; }
            public bool IsOpacityChanged { get => opacityChanged; set => opacityChanged = value; }
            public bool IsFillRuleChanged { get => fillRuleChanged; set => fillRuleChanged = value; }
        }
        /// <summary>
        /// Flag set of fourteen change flags, covering position, size, text, text color, fonts,
        /// pins, callouts and the common visibility, fill, border and opacity flags.
        /// </summary>
        internal class NPC : GPC, LD
        {
            private bool positionChanged;
            private bool sizeChanged;
            private bool visibilityChanged;
            private bool orientationChanged;
            private bool alignmentChanged;
            private bool textChanged;
            private bool textColorChanged;
            private bool fillColorChanged;
            private bool borderChanged;
            private bool opacityChanged;
            private bool textOpacityChanged;
            private bool fontChanged;
            private bool pinChanged;
            private bool calloutChanged;

            /// <summary>
            /// Adds no state beyond the base class; all fourteen flags start false.
            /// </summary>
            public NPC(ImGearPDFAnnotation annotation, QPC owner)
                                : base(annotation, owner)

            {
            }

            /// <summary>
            /// True once any of the fourteen flags is set. The visibility flag is checked first
            /// here, though it is declared third among the fields; the order does not change the
            /// result.
            /// </summary>
            public bool LB => IsVisibilityChanged || IsPositionChanged || IsSizeChanged || IsOrientationChanged || IsAlignmentChanged || IsTextChanged || IsTextColorChanged || IsFillColorChanged || IsBorderChanged || IsOpacityChanged || IsTextOpacityChanged || IsFontChanged || IsPinChanged || IsCalloutChanged;
            /// <summary>
            /// True only when visibility is set and each of the other thirteen flags, including pin
            /// and callout, is clear. For example, visibility plus text gives false.
            /// </summary>
            public bool MB => this.IsVisibilityChanged && !this.IsPositionChanged && !this.IsSizeChanged && !this.IsOrientationChanged && !this.IsAlignmentChanged && !this.IsTextChanged && !this.IsTextColorChanged && !this.IsFillColorChanged && !this.IsBorderChanged && !this.IsOpacityChanged && !this.IsTextOpacityChanged && !this.IsFontChanged && !this.IsPinChanged && !this.IsCalloutChanged;
            public bool IsPositionChanged { get => positionChanged; set => positionChanged = value; }
            public bool IsSizeChanged { get => sizeChanged; set => sizeChanged = value; }
            public bool IsVisibilityChanged { get => visibilityChanged; set => visibilityChanged = value; }
            public bool IsOrientationChanged { get => orientationChanged; set => orientationChanged = value; }
            public bool IsAlignmentChanged { get => alignmentChanged; set => alignmentChanged = value; }
            public bool IsTextChanged { get => textChanged; set => textChanged = value; }
            public bool IsTextColorChanged { get => textColorChanged; set => textColorChanged = value; }
            public bool IsFillColorChanged { get => fillColorChanged; set => fillColorChanged = value; }
            public bool IsBorderChanged { get => borderChanged; set => borderChanged = value; }
            public bool IsOpacityChanged { get => opacityChanged; set => opacityChanged = value; }
            public bool IsTextOpacityChanged { get => textOpacityChanged; set => textOpacityChanged = value; }
            public bool IsFontChanged { get => fontChanged; set => fontChanged = value; }
            public bool IsPinChanged { get => pinChanged; set => pinChanged = value; }
            public bool IsCalloutChanged { get => calloutChanged; set => calloutChanged = value; }
        }
        /// <summary>
        /// Flag set of eight change flags: position, size, visibility, content, orientation,
        /// opacity, fill color and border. The constructor follows the properties, which does not
        /// affect behavior.
        /// </summary>
        internal class OPC : GPC, JD
        {
            private bool positionChanged;
            private bool sizeChanged;
            private bool visibilityChanged;
            private bool contentChanged;
            private bool orientationChanged;
            private bool opacityChanged;
            private bool fillColorChanged;
            private bool borderChanged;
            /// <summary>
            /// True once any of the eight flags is set. For example, only the content flag set
            /// gives true.
            /// </summary>
            public bool LB => IsVisibilityChanged || IsPositionChanged || IsSizeChanged || IsContentChanged || IsOrientationChanged || IsOpacityChanged || IsFillColorChanged || IsBorderChanged;
            /// <summary>
            /// True only when visibility is set and the other seven are clear. For example,
            /// visibility plus size gives false.
            /// </summary>
            public bool MB => this.IsVisibilityChanged && !this.IsPositionChanged && !this.IsSizeChanged && !this.IsContentChanged && !this.IsOrientationChanged && !this.IsOpacityChanged && !this.IsFillColorChanged && !this.IsBorderChanged;
            public bool IsPositionChanged { get => positionChanged; set => positionChanged = value; }
            public bool IsSizeChanged { get => sizeChanged; set => sizeChanged = value; }
            public bool IsVisibilityChanged { get => visibilityChanged; set => visibilityChanged = value; }
            public bool IsContentChanged { get => contentChanged; set => contentChanged = value; }
            public bool IsOrientationChanged { get => orientationChanged; set => orientationChanged = value; }
            public bool IsOpacityChanged { get => opacityChanged; set => opacityChanged = value; }
            public bool IsFillColorChanged { get => fillColorChanged; set => fillColorChanged = value; }
            public bool IsBorderChanged { get => borderChanged; set => borderChanged = value; }
            /// <summary>
            /// Adds no state beyond the base class; all eight flags start false.
            /// </summary>
            public OPC(ImGearPDFAnnotation annotation, QPC owner)
                                : base(annotation, owner)
            {
            }
        }
        /// <summary>
        /// Builds one string by appending formatted fragments in call order. The methods return the
        /// same instance, so several calls can be chained on one object.
        /// </summary>
        internal class PPC
        {
            /// <summary>
            /// Only ever appended to, never cleared or trimmed, so it holds the output of every
            /// call made on this instance, in call order.
            /// </summary>
            private StringBuilder builder;

            public PPC()
            {
                // A fresh builder per instance, so separate PPC objects never share text.
                builder = new StringBuilder();
            }

            public QPC.PPC B(double x, double y)
            {
                // Writes x then y into the format from AVC.B(33054). The numbers are formatted
                // with the invariant culture, so the decimal separator does not follow the
                // thread's settings.
                this.builder.AppendFormat(CultureInfo.InvariantCulture, AVC.B(33054), x, y);
                // Returning this lets calls chain, for example new PPC().B(0, 0).C(10, 5).D().E().
                return this;
            }

            /// <summary>
            /// Works like B but uses the format from AVC.B(33077). It also formats with the
            /// invariant culture, so a value such as 2.5 is written with a period even under a
            /// culture that uses a comma. AppendFormat adds no line ending of its own.
            /// </summary>
            public QPC.PPC C(double x, double y)
            {
                this.builder.AppendFormat(CultureInfo.InvariantCulture, AVC.B(33077), x, y);
                // Returns the same instance for chaining.
                return this;
            }

            public QPC.PPC D()
            {
                // Appends the text from AVC.B(33100) followed by Environment.NewLine. Unlike B and
                // C, this method always ends the line itself.
                this.builder.AppendLine(AVC.B(33100));
                // Returns the same instance, so D can appear in the middle of a chain.
                return this;
            }

            /// <summary>
            /// Returns a snapshot of everything appended so far without clearing the builder. A
            /// second call after more appends therefore also contains the first call's text, and an
            /// instance with no appends yields an empty string.
            /// </summary>
            public string E()
            {
                return builder.ToString();
            }
        }
    }
}
