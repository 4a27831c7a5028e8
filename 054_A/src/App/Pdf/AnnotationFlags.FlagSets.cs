/*
 * Nested helper types of AnnotationFlags. Several flag-set classes derive from AnnotationHandler,
 * and each is built from a PDF annotation and its owning AnnotationFlags, both handed straight to
 * the base constructor. Each holds its own plain boolean flags, with no state shared between
 * instances. Two derived queries report whether any flag is set and whether one designated flag is
 * set alone. TextBuilder collects text in a StringBuilder, with each append returning the builder
 * for chaining, and Build returns everything gathered so far.
 */
namespace App.Pdf
{
    using System.Globalization;
    using System.Text;
    using ImGearPDF = ImageGear.Formats.PDF;
    
    partial class AnnotationFlags : ImGearPDF.ImGearPDFObject
    {
        // Inner classes for annotation structures
        internal partial class SingleFlagSet : AnnotationHandler, global::D.K
        {
            /// <summary>
            /// Selected is a direct view of the pending field: setting it overwrites pending, and
            /// reading it returns whatever pending currently holds, including changes made through
            /// pending itself.
            /// </summary>
            public bool Selected { get { return pending; } set { pending = value; } }
        }
        
        /// <summary>
        /// Holds six independent flags. The two summary properties are recomputed from the current
        /// flag values on every read rather than cached, so they never go stale after a setter
        /// call.
        /// </summary>
        internal class MarkupFlagSet : AnnotationHandler, global::D.c
        {
            /// <summary>
            /// Bool fields default to false, so a freshly constructed instance reports AnyFlagSet
            /// as false and OnlyFirstFlag as false until a setter runs.
            /// </summary>
            private bool flag1Value, flag2Value, flag3Value, flag4Value, flag5Value, flag6Value;
            
            /// <summary>
            /// Only forwards the annotation and owner to AnnotationHandler; no flag is initialized
            /// here, so all six start false.
            /// </summary>
            public MarkupFlagSet(ImGearPDF.ImGearPDFAnnotation s, AnnotationFlags t) : base(s, t) { }
            
            /// <summary>
            /// True when at least one of the six flags is true; for example, only Flag5 set gives
            /// true, and all false gives false.
            /// </summary>
            public bool AnyFlagSet { get { return Flag1 || Flag2 || Flag3 || Flag4 || Flag5 || Flag6; } }
            /// <summary>
            /// True only when Flag1 is set and the other five are clear; Flag1 and Flag4 both set
            /// gives false, as does Flag1 clear with nothing else set.
            /// </summary>
            public bool OnlyFirstFlag { get { return Flag1 && !Flag2 && !Flag3 && !Flag4 && !Flag5 && !Flag6; } }
            public bool Flag1 { get { return flag1Value; } set { flag1Value = value; } }
            public bool Flag2 { get { return flag2Value; } set { flag2Value = value; } }
            public bool Flag3 { get { return flag3Value; } set { flag3Value = value; } }
            public bool Flag4 { get { return flag4Value; } set { flag4Value = value; } }
            public bool Flag5 { get { return flag5Value; } set { flag5Value = value; } }
            public bool Flag6 { get { return flag6Value; } set { flag6Value = value; } }
        }
        
        /// <summary>
        /// Same pattern as MarkupFlagSet, widened to fourteen flags, all false after construction.
        /// </summary>
        internal class TextFieldFlagSet : AnnotationHandler, global::D.e
        {
            private bool flag1Value, flag2Value, flag3Value, flag4Value, flag5Value, flag6Value, flag7Value, flag8Value, flag9Value, flag10Value, flag11Value, flag12Value, flag13Value, flag14Value;
            
            public TextFieldFlagSet(ImGearPDF.ImGearPDFAnnotation s, AnnotationFlags t) : base(s, t) { }
            
            /// <summary>
            /// Flag5 is tested before Flag4 here, which does not change the result because the
            /// getters only read fields and OR does not depend on order.
            /// </summary>
            public bool AnyFlagSet { get { return Flag1 || Flag2 || Flag3 || Flag5 || Flag4 || Flag6 || Flag7 || Flag8 || Flag9 || Flag10 || Flag11 || Flag12 || Flag13 || Flag14; } }
            /// <summary>
            /// Requires Flag1 set and all thirteen others clear; any extra flag, such as Flag14,
            /// makes this false.
            /// </summary>
            public bool OnlyFirstFlag { get { return Flag1 && !Flag2 && !Flag3 && !Flag5 && !Flag4 && !Flag6 && !Flag7 && !Flag8 && !Flag9 && !Flag10 && !Flag11 && !Flag12 && !Flag13 && !Flag14; } }
            
            public bool Flag1 { get { return this.flag1Value; } set { this.flag1Value = value; } }
            public bool Flag2 { get { return this.flag2Value; } set { this.flag2Value = value; } }
            public bool Flag3 { get { return this.flag3Value; } set { this.flag3Value = value; } }
            public bool Flag4 { get { return this.flag4Value; } set { this.flag4Value = value; } }
            public bool Flag5 { get { return this.flag5Value; } set { this.flag5Value = value; } }
            public bool Flag6 { get { return this.flag6Value; } set { this.flag6Value = value; } }
            public bool Flag7 { get { return this.flag7Value; } set { this.flag7Value = value; } }
            public bool Flag8 { get { return this.flag8Value; } set { this.flag8Value = value; } }
            public bool Flag9 { get { return this.flag9Value; } set { this.flag9Value = value; } }
            public bool Flag10 { get { return this.flag10Value; } set { this.flag10Value = value; } }
            public bool Flag11 { get { return this.flag11Value; } set { this.flag11Value = value; } }
            public bool Flag12 { get { return this.flag12Value; } set { this.flag12Value = value; } }
            public bool Flag13 { get { return this.flag13Value; } set { this.flag13Value = value; } }
            public bool Flag14 { get { return this.flag14Value; } set { this.flag14Value = value; } }
        }
        
        /// <summary>
        /// Sixteen-flag variant of the same pattern. Its constructor parameters are named
        /// differently, but it still just passes the annotation and owner to the base.
        /// </summary>
        internal class ChoiceFlagSet : AnnotationHandler, global::D.H
        {
            private bool flag1Value, flag2Value, flag3Value, flag4Value, flag5Value, flag6Value, flag7Value, flag8Value, flag9Value, flag10Value, flag11Value, flag12Value, flag13Value, flag14Value, flag15Value, flag16Value;
            
            public ChoiceFlagSet(ImGearPDF.ImGearPDFAnnotation z, AnnotationFlags aa) : base(z, aa) { }
            
            /// <summary>
            /// Short-circuit OR stops at the first true flag, so the cost depends on how early a
            /// set flag appears. The result is the same either way.
            /// </summary>
            public bool AnyFlagSet { get { return Flag1 || Flag2 || Flag3 || Flag4 || Flag5 || Flag6 || Flag7 || Flag8 || Flag9 || Flag10 || Flag11 || Flag12 || Flag13 || Flag14 || Flag15 || Flag16; } }
            /// <summary>
            /// Flag1 must be true and Flag2 through Flag16 all false; for example, Flag1 with
            /// Flag16 gives false.
            /// </summary>
            public bool OnlyFirstFlag { get { return Flag1 && !Flag2 && !Flag3 && !Flag4 && !Flag5 && !Flag6 && !Flag7 && !Flag8 && !Flag9 && !Flag10 && !Flag11 && !Flag12 && !Flag13 && !Flag14 && !Flag15 && !Flag16; } }
            
            public bool Flag1 { get { return this.flag1Value; } set { this.flag1Value = value; } }
            public bool Flag2 { get { return this.flag2Value; } set { this.flag2Value = value; } }
            public bool Flag3 { get { return this.flag3Value; } set { this.flag3Value = value; } }
            public bool Flag4 { get { return this.flag4Value; } set { this.flag4Value = value; } }
            public bool Flag5 { get { return this.flag5Value; } set { this.flag5Value = value; } }
            public bool Flag6 { get { return this.flag6Value; } set { this.flag6Value = value; } }
            public bool Flag7 { get { return this.flag7Value; } set { this.flag7Value = value; } }
            public bool Flag8 { get { return this.flag8Value; } set { this.flag8Value = value; } }
            public bool Flag9 { get { return this.flag9Value; } set { this.flag9Value = value; } }
            public bool Flag10 { get { return this.flag10Value; } set { this.flag10Value = value; } }
            public bool Flag11 { get { return this.flag11Value; } set { this.flag11Value = value; } }
            public bool Flag12 { get { return this.flag12Value; } set { this.flag12Value = value; } }
            public bool Flag13 { get { return this.flag13Value; } set { this.flag13Value = value; } }
            public bool Flag14 { get { return this.flag14Value; } set { this.flag14Value = value; } }
            public bool Flag15 { get { return this.flag15Value; } set { this.flag15Value = value; } }
            public bool Flag16 { get { return this.flag16Value; } set { this.flag16Value = value; } }
        }
        
        /// <summary>
        /// Same six-flag shape as MarkupFlagSet, with the same defaults and derived queries.
        /// </summary>
        internal class SignatureFlagSet : AnnotationHandler, global::D.G
        {
            private bool flag1Value, flag2Value, flag3Value, flag4Value, flag5Value, flag6Value;
            
            public SignatureFlagSet(ImGearPDF.ImGearPDFAnnotation s, AnnotationFlags t) : base(s, t) { }
            
            /// <summary>
            /// True when any of the six flags is set.
            /// </summary>
            public bool AnyFlagSet { get { return Flag1 || Flag2 || Flag3 || Flag4 || Flag5 || Flag6; } }
            /// <summary>
            /// Requires Flag1 alone; Flag1 plus any other of the six yields false.
            /// </summary>
            public bool OnlyFirstFlag { get { return Flag1 && !Flag2 && !Flag3 && !Flag4 && !Flag5 && !Flag6; } }
            
            public bool Flag1 { get { return this.flag1Value; } set { this.flag1Value = value; } }
            public bool Flag2 { get { return this.flag2Value; } set { this.flag2Value = value; } }
            public bool Flag3 { get { return this.flag3Value; } set { this.flag3Value = value; } }
            public bool Flag4 { get { return this.flag4Value; } set { this.flag4Value = value; } }
            public bool Flag5 { get { return this.flag5Value; } set { this.flag5Value = value; } }
            public bool Flag6 { get { return this.flag6Value; } set { this.flag6Value = value; } }
        }
        
        /// <summary>
        /// Fourteen-flag variant whose lone-flag query is keyed on Flag3 rather than Flag1, so
        /// callers must set Flag3 to satisfy OnlyFirstFlag.
        /// </summary>
        internal class ActionFlagSet : AnnotationHandler, global::D.N
        {
            private bool flag1Value, flag2Value, flag3Value, flag4Value, flag5Value, flag6Value, flag7Value, flag8Value, flag9Value, flag10Value, flag11Value, flag12Value, flag13Value, flag14Value;
            
            public ActionFlagSet(ImGearPDF.ImGearPDFAnnotation s, AnnotationFlags t) : base(s, t) { }
            
            /// <summary>
            /// Checks Flag3 first, then the remaining thirteen. The ordering only affects where
            /// short-circuiting stops, not the answer.
            /// </summary>
            public bool AnyFlagSet { get { return Flag3 || Flag1 || Flag2 || Flag4 || Flag5 || Flag6 || Flag7 || Flag8 || Flag9 || Flag10 || Flag11 || Flag12 || Flag13 || Flag14; } }
            /// <summary>
            /// True only when Flag3 is set and every other flag, including Flag1, is clear; Flag1
            /// alone gives false here, and Flag3 alone gives true.
            /// </summary>
            public bool OnlyFirstFlag { get { return Flag3 && !Flag1 && !Flag2 && !Flag4 && !Flag5 && !Flag6 && !Flag7 && !Flag8 && !Flag9 && !Flag10 && !Flag11 && !Flag12 && !Flag13 && !Flag14; } }
            
            public bool Flag1 { get { return this.flag1Value; } set { this.flag1Value = value; } }
            public bool Flag2 { get { return this.flag2Value; } set { this.flag2Value = value; } }
            public bool Flag3 { get { return this.flag3Value; } set { this.flag3Value = value; } }
            public bool Flag4 { get { return this.flag4Value; } set { this.flag4Value = value; } }
            public bool Flag5 { get { return this.flag5Value; } set { this.flag5Value = value; } }
            public bool Flag6 { get { return this.flag6Value; } set { this.flag6Value = value; } }
            public bool Flag7 { get { return this.flag7Value; } set { this.flag7Value = value; } }
            public bool Flag8 { get { return this.flag8Value; } set { this.flag8Value = value; } }
            public bool Flag9 { get { return this.flag9Value; } set { this.flag9Value = value; } }
            public bool Flag10 { get { return this.flag10Value; } set { this.flag10Value = value; } }
            public bool Flag11 { get { return this.flag11Value; } set { this.flag11Value = value; } }
            public bool Flag12 { get { return this.flag12Value; } set { this.flag12Value = value; } }
            public bool Flag13 { get { return this.flag13Value; } set { this.flag13Value = value; } }
            public bool Flag14 { get { return this.flag14Value; } set { this.flag14Value = value; } }
        }
        
        /// <summary>
        /// Appends are chained because each method returns this, so a sequence of calls can end
        /// with Build on the same instance.
        /// </summary>
        internal class TextBuilder
        {
            /// <summary>
            /// Never cleared, so text accumulates across calls and repeated Build calls return
            /// everything appended so far.
            /// </summary>
            private StringBuilder content = new StringBuilder();
            
            /// <summary>
            /// Coordinates are written through a format string from resources, so the separator and
            /// number layout come from that string and from the invariant culture passed to
            /// AppendFormat.
            /// </summary>
            public TextBuilder AppendCoordinates(double s, double t) { content.AppendFormat(CultureInfo.InvariantCulture, hb.ResourceStrings.HW(), s, t); return this; }
            /// <summary>
            /// Works like AppendCoordinates but uses a different resource format string; s and t
            /// are passed as the first and second format arguments under the invariant culture.
            /// </summary>
            public TextBuilder AppendCoordinatesAlt(double s, double t) { content.AppendFormat(CultureInfo.InvariantCulture, hb.ResourceStrings.Hw(), s, t); return this; }
            /// <summary>
            /// StringBuilder.AppendLine writes the resource string followed by the environment's
            /// default line terminator.
            /// </summary>
            public TextBuilder AppendLine() { content.AppendLine(hb.ResourceStrings.HX()); return this; }
            /// <summary>
            /// Returns a snapshot of the accumulated text and leaves the buffer intact for further
            /// appends.
            /// </summary>
            public string Build() { return content.ToString(); }
        }
    }
}
