/*
 * Holds nested helpers of the partial UPC class. PPC, QPC, RPC and SPC each keep one boolean
 * changed flag per annotation attribute, and callers set a flag as they edit that attribute. QPC,
 * RPC and SPC also fold their flags into two summaries: LB is true when any flag is set, and MB is
 * true when visibility is the only flag set. They pass the ImGearPDFAnnotation and owning UPC to
 * the KPC base constructor. TPC appends formatted coordinates and fixed lines to one
 * StringBuilder, and each call returns the same instance, so calls chain until E reads the text.
 */
using System.Drawing;
using System.Text;
using ImageGear.Formats.PDF;

namespace Dollar2PDF_LiveTile.Sources
{
    internal partial class UPC : ImGearPDFObject
    {
        /// <summary>
        /// 線端やスタイルの変更管理情報を保持するクラスです。
        /// </summary>
        internal partial class PPC : KPC, ZC
        {
            #region プロパティ

            /// <summary>
            /// HeadFillColor が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsHeadFillColorChanged
            {
                // Passes straight through to S with no check and no effect on any other flag, so
                // setting true twice is the same as setting it once.
                get { return S; }
                set { this.S = value; }
            }

            /// <summary>
            /// EndHeadAngle が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsEndHeadAngleChanged
            {
                // Backed by X. The end-head angle uses X while the end-head length uses Y, so keep
                // each property paired with its own member when editing this list.
                get { return X; }
                set { this.X = value; }
            }
            /// <summary>
            /// EndHeadLength が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsEndHeadLengthChanged
            {
                // Backed by Y; it reads and writes nothing else.
                get { return Y; }
                set { this.Y = value; }
            }

            /// <summary>
            /// EndHeadType が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsEndHeadTypeChanged
            {
                // Backed by W, the member for the end-head type.
                get { return W; }
                set { this.W = value; }
            }

            /// <summary>
            /// StartHeadAngle が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsStartHeadAngleChanged
            {
                // Backed by BB. The start-head members (BB, V, T) follow a different pattern from
                // the end-head ones (X, Y, W), so match them by property, not by letter order.
                get { return BB; }
                set { this.BB = value; }
            }
            /// <summary>
            /// StartHeadLength が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsStartHeadLengthChanged
            {
                // Backed by V, the start-head length member.
                get { return V; }
                set { this.V = value; }
            }

            /// <summary>
            /// StartHeadType が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsStartHeadTypeChanged
            {
                // Backed by T, the start-head type member.
                get { return T; }
                set { this.T = value; }
            }

            /// <summary>
            /// CapStyle が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsCapStyleChanged
            {
                // Backed by Z, which holds the cap-style flag.
                get { return Z; }
                set { this.Z = value; }
            }

            /// <summary>
            /// JoinStyle が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsJoinStyleChanged
            {
                // Backed by CB, which holds the join-style flag; it is the last of the nine flags
                // PPC exposes here.
                get { return CB; }
                set { this.CB = value; }
            }
            #endregion
        }

        /// <summary>
        /// 注釈の変更管理情報を保持するクラスです。
        /// </summary>
        internal class QPC : KPC, YC
        {
            /// <summary>
            /// 変更管理情報を初期化します。
            /// </summary>
            /// <param name="igPdfAnnotation">基となる PDF の注釈</param>
            /// <param name="AnnotationFactory">親となる UPC のインスタンス</param>
            public QPC(ImGearPDFAnnotation igPdfAnnotation, UPC AnnotationFactory)
                : base(igPdfAnnotation, AnnotationFactory)
            {
            }

            /// <summary>
            /// いずれかの項目が変更されたかどうかを示す値を取得します。
            /// </summary>
            public bool LB
            {
                // Evaluated on each read, with nothing cached, so it always reflects the current
                // flag values.
                get
                {
                    // Short-circuit OR over all six flags. With only IsFillRuleChanged set the
                    // result is true. It is false only when every flag is false, as on a new
                    // instance, because bool fields start as false.
                    return (this.IsVisibilityChanged || this.IsPointChanged ||
                    this.IsFillColorChanged || this.IsBorderChanged ||
                    this.IsOpacityChanged || this.IsFillRuleChanged);
                }
            }

            /// <summary>
            /// 可視性のみが変更されたかどうかを示す値を取得します。
            /// </summary>
            public bool MB
            {
                // Recomputed from the flags on each read, like LB.
                get
                {
                    // True only when visibility is the sole change. Visibility alone gives true,
                    // but visibility plus IsFillColorChanged gives false. With no flags set it is
                    // false, so MB true always implies LB true.
                    return this.IsVisibilityChanged && !(this.IsPointChanged ||
                    this.IsFillColorChanged || this.IsBorderChanged ||
                    this.IsOpacityChanged || this.IsFillRuleChanged);
                }
            }

            #region プロパティ

            /// <summary>
            /// Visibility が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsVisibilityChanged
            {
                // Plain field access; the value stays false until a caller sets it.
                get { return this.m_bIsVisibilityChanged; }
                set { this.m_bIsVisibilityChanged = value; }
            }

            /// <summary>
            /// Point が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsPointChanged
            {
                get { return this.m_bIsPointChanged; }
                set { this.m_bIsPointChanged = value; }
            }

            /// <summary>
            /// FillColor が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsFillColorChanged
            {
                get { return this.m_bIsFillColorChanged; }
                set { this.m_bIsFillColorChanged = value; }
            }

            /// <summary>
            /// Border が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsBorderChanged
            {
                get { return this.m_bIsBorderChanged; }
                set { this.m_bIsBorderChanged = value; }
            }

            /// <summary>
            /// Opacity が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsOpacityChanged
            {
                get { return this.m_bIsOpacityChanged; }
                set { this.m_bIsOpacityChanged = value; }
            }

            /// <summary>
            /// FillRule が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsFillRuleChanged
            {
                get { return this.m_bIsFillRuleChanged; }
                set { this.m_bIsFillRuleChanged = value; }
            }
            #endregion

            #region フィールド

            /// <summary>
            /// One backing field per property. A flag added here must also be added to both LB and
            /// MB, or MB could report a visibility-only change while the new attribute had also
            /// changed.
            /// </summary>
            private bool m_bIsVisibilityChanged;
            private bool m_bIsPointChanged;
            private bool m_bIsFillColorChanged;
            private bool m_bIsBorderChanged;
            private bool m_bIsOpacityChanged;
            private bool m_bIsFillRuleChanged;
            #endregion
        }

        /// <summary>
        /// テキストを持つ注釈の変更管理情報を保持するクラスです。
        /// </summary>
        internal class RPC : KPC, LD
        {
            /// <summary>
            /// 変更管理情報を初期化します。
            /// </summary>
            /// <param name="igPdfAnnotation">基となる PDF の注釈</param>
            /// <param name="AnnotationFactory">親となる UPC のインスタンス</param>
            public RPC(ImGearPDFAnnotation igPdfAnnotation, UPC AnnotationFactory)
                : base(igPdfAnnotation, AnnotationFactory)
            {
            }

            /// <summary>
            /// いずれかの項目が変更されたかどうかを示す値を取得します。
            /// </summary>
            public bool LB
            {
                // Recomputed on each read from the fourteen flags below.
                get
                {
                    // True if any of the fourteen flags is set. For example, only IsCalloutChanged
                    // set gives true, and no flags set gives false.
                    return (this.IsVisibilityChanged || this.IsPositionChanged || this.IsSizeChanged ||
                            this.IsOrientationChanged || this.IsAlignmentChanged || this.IsTextChanged ||
                            this.IsTextColorChanged || this.IsFillColorChanged || this.IsBorderChanged ||
                            this.IsOpacityChanged || this.IsTextOpacityChanged || this.IsFontChanged ||
                            this.IsPinChanged || this.IsCalloutChanged);
                }
            }

            /// <summary>
            /// 可視性のみが変更されたかどうかを示す値を取得します。
            /// </summary>
            public bool MB
            {
                // Recomputed on each read and kept in step with LB, whose flag list it repeats
                // inside the negation.
                get
                {
                    // Visibility must be set and the other thirteen flags clear. Visibility plus
                    // IsPinChanged gives false, and visibility alone gives true.
                    return (this.IsVisibilityChanged && !(this.IsPositionChanged || this.IsSizeChanged ||
                            this.IsOrientationChanged || this.IsAlignmentChanged || this.IsTextChanged ||
                            this.IsTextColorChanged || this.IsFillColorChanged || this.IsBorderChanged ||
                            this.IsOpacityChanged || this.IsTextOpacityChanged || this.IsFontChanged ||
                            this.IsPinChanged || this.IsCalloutChanged));
                }
            }

            #region プロパティ

            /// <summary>
            /// Position が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsPositionChanged
            {
                // The position and size flags are separate, so a move can be recorded without a
                // resize.
                get { return this.m_bIsPositionChanged; }
                set { this.m_bIsPositionChanged = value; }
            }

            /// <summary>
            /// Size が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsSizeChanged
            {
                get { return this.m_bIsSizeChanged; }
                set { this.m_bIsSizeChanged = value; }
            }

            /// <summary>
            /// Visibility が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsVisibilityChanged
            {
                // Visibility is the flag that MB singles out, so its getter feeds both summaries.
                get { return this.m_bIsVisibilityChanged; }
                set { this.m_bIsVisibilityChanged = value; }
            }

            /// <summary>
            /// Orientation が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsOrientationChanged
            {
                get { return this.m_bIsOrientationChanged; }
                set { this.m_bIsOrientationChanged = value; }
            }

            /// <summary>
            /// Alignment が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsAlignmentChanged
            {
                get { return this.m_bIsAlignmentChanged; }
                set { this.m_bIsAlignmentChanged = value; }
            }

            /// <summary>
            /// Text が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsTextChanged
            {
                // The text change is tracked apart from text color, text opacity and font, which
                // each have their own flag.
                get { return this.m_bIsTextChanged; }
                set { this.m_bIsTextChanged = value; }
            }

            /// <summary>
            /// TextColor が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsTextColorChanged
            {
                get { return this.m_bIsTextColorChanged; }
                set { this.m_bIsTextColorChanged = value; }
            }

            /// <summary>
            /// FillColor が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsFillColorChanged
            {
                get { return this.m_bIsFillColorChanged; }
                set { this.m_bIsFillColorChanged = value; }
            }

            /// <summary>
            /// Border が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsBorderChanged
            {
                get { return this.m_bIsBorderChanged; }
                set { this.m_bIsBorderChanged = value; }
            }

            /// <summary>
            /// Opacity が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsOpacityChanged
            {
                get { return this.m_bIsOpacityChanged; }
                set { this.m_bIsOpacityChanged = value; }
            }

            /// <summary>
            /// TextOpacity が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsTextOpacityChanged
            {
                get { return this.m_bIsTextOpacityChanged; }
                set { this.m_bIsTextOpacityChanged = value; }
            }

            /// <summary>
            /// Font が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsFontChanged
            {
                get { return this.m_bIsFontChanged; }
                set { this.m_bIsFontChanged = value; }
            }

            /// <summary>
            /// Pin が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsPinChanged
            {
                // Pin and callout flags exist only on RPC, not on QPC or SPC.
                get { return this.m_bIsPinChanged; }
                set { this.m_bIsPinChanged = value; }
            }

            /// <summary>
            /// Callout が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsCalloutChanged
            {
                get { return this.m_bIsCalloutChanged; }
                set { this.m_bIsCalloutChanged = value; }
            }
            #endregion

            #region フィールド

            /// <summary>
            /// Fourteen backing fields, one per property, all false on construction. Any field
            /// added needs its property listed in both LB and MB.
            /// </summary>
            private bool m_bIsPositionChanged;
            private bool m_bIsSizeChanged;
            private bool m_bIsVisibilityChanged;
            private bool m_bIsOrientationChanged;
            private bool m_bIsAlignmentChanged;
            private bool m_bIsTextChanged;
            private bool m_bIsTextColorChanged;
            private bool m_bIsFillColorChanged;
            private bool m_bIsBorderChanged;
            private bool m_bIsOpacityChanged;
            private bool m_bIsTextOpacityChanged;
            private bool m_bIsFontChanged;
            private bool m_bIsPinChanged;
            private bool m_bIsCalloutChanged;

            #endregion
        }

        /// <summary>
        /// 内容を持つ注釈の変更管理情報を保持するクラスです。
        /// </summary>
        internal class SPC : KPC, JD
        {
            /// <summary>
            /// 変更管理情報を初期化します。
            /// </summary>
            /// <param name="igPdfAnnotation">基となる PDF の注釈</param>
            /// <param name="AnnotationFactory">親となる UPC のインスタンス</param>
            public SPC(ImGearPDFAnnotation igPdfAnnotation, UPC AnnotationFactory)
                : base(igPdfAnnotation, AnnotationFactory)
            {
            }

            /// <summary>
            /// いずれかの項目が変更されたかどうかを示す値を取得します。
            /// </summary>
            public bool LB
            {
                // Recomputed on each read from the eight flags below.
                get
                {
                    // True if any of the eight flags is set. SPC tracks Content, which QPC does
                    // not, and it has no Point or FillRule flags.
                    return (this.IsVisibilityChanged || this.IsPositionChanged || this.IsSizeChanged ||
                            this.IsContentChanged || this.IsOrientationChanged || this.IsOpacityChanged ||
                            this.IsFillColorChanged || this.IsBorderChanged);
                }
            }

            /// <summary>
            /// 可視性のみが変更されたかどうかを示す値を取得します。
            /// </summary>
            public bool MB
            {
                // Recomputed on each read and kept in step with LB's flag list.
                get
                {
                    // Visibility set with the other seven flags clear gives true. Visibility plus
                    // IsContentChanged gives false.
                    return (this.IsVisibilityChanged && !(this.IsPositionChanged || this.IsSizeChanged ||
                            this.IsContentChanged || this.IsOrientationChanged || this.IsOpacityChanged ||
                            this.IsFillColorChanged || this.IsBorderChanged));
                }
            }

            #region プロパティ

            /// <summary>
            /// Position が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsPositionChanged
            {
                get { return this.m_bIsPositionChanged; }
                set { this.m_bIsPositionChanged = value; }
            }

            /// <summary>
            /// Size が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsSizeChanged
            {
                get { return this.m_bIsSizeChanged; }
                set { this.m_bIsSizeChanged = value; }
            }

            /// <summary>
            /// Visibility が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsVisibilityChanged
            {
                get { return this.m_bIsVisibilityChanged; }
                set { this.m_bIsVisibilityChanged = value; }
            }

            /// <summary>
            /// Content が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsContentChanged
            {
                // The content flag is unique to SPC among these classes, so it is the one to check
                // when content edits must be detected.
                get { return this.m_bIsContentChanged; }
                set { this.m_bIsContentChanged = value; }
            }

            /// <summary>
            /// Orientation が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsOrientationChanged
            {
                get { return this.m_bIsOrientationChanged; }
                set { this.m_bIsOrientationChanged = value; }
            }

            /// <summary>
            /// Opacity が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsOpacityChanged
            {
                get { return this.m_bIsOpacityChanged; }
                set { this.m_bIsOpacityChanged = value; }
            }

            /// <summary>
            /// FillColor が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsFillColorChanged
            {
                get { return this.m_bIsFillColorChanged; }
                set { this.m_bIsFillColorChanged = value; }
            }

            /// <summary>
            /// Border が変更されたかどうかを示す値を取得または設定します。
            /// </summary>
            public bool IsBorderChanged
            {
                get { return this.m_bIsBorderChanged; }
                set { this.m_bIsBorderChanged = value; }
            }
            #endregion

            #region フィールド

            /// <summary>
            /// Eight backing fields, one per property, all false on construction. New fields need
            /// matching terms in LB and MB.
            /// </summary>
            private bool m_bIsPositionChanged;
            private bool m_bIsSizeChanged;
            private bool m_bIsVisibilityChanged;
            private bool m_bIsContentChanged;
            private bool m_bIsOrientationChanged;
            private bool m_bIsOpacityChanged;
            private bool m_bIsFillColorChanged;
            private bool m_bIsBorderChanged;
            #endregion
        }

        /// <summary>
        /// 座標を含む文字列を組み立てるビルダクラスです。
        /// </summary>
        internal class TPC
        {
            #region コンストラクタ

            /// <summary>
            /// Creates the builder here, so B, C, D and E never see a null builder. Each TPC starts
            /// with empty text.
            /// </summary>
            public TPC()
            {
                this.m_sbStringBuilder = new StringBuilder();
            }
            #endregion

            #region パブリック メソッド

            /// <summary>
            /// 座標を書式に従って追加します。
            /// </summary>
            /// <param name="fpX">座標の x 値</param>
            /// <param name="fpY">座標の y 値</param>
            /// <returns>この Builder インスタンス</returns>
            public TPC B(double fpX, double fpY)
            {
                // Uses InvariantCulture, so a value such as 12.5 is written with a period whatever
                // the thread's culture is. fpX is format argument 0 and fpY is argument 1 of the
                // DVC.B(32201) format.
                this.m_sbStringBuilder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, DVC.B(32201), fpX, fpY);
                // Returning this lets calls chain, for example new TPC().B(0, 0).C(10, 5).D().E().
                return this;
            }
            /// <summary>
            /// 座標を書式に従って追加します。
            /// </summary>
            /// <param name="fpX">座標の x 値</param>
            /// <param name="fpY">座標の y 値</param>
            /// <returns>この Builder インスタンス</returns>
            public TPC C(double fpX, double fpY)
            {
                // Same as B but with the DVC.B(32224) format string, again culture-invariant, with
                // fpX as argument 0 and fpY as argument 1.
                this.m_sbStringBuilder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, DVC.B(32224), fpX, fpY);
                return this;
            }
            /// <summary>
            /// 固定の行を追加します。
            /// </summary>
            /// <returns>この Builder インスタンス</returns>
            public TPC D()
            {
                // AppendLine adds Environment.NewLine after the DVC.B(32247) text, and this is the
                // only method here that adds a line break.
                this.m_sbStringBuilder.AppendLine(DVC.B(32247));
                return this;
            }
            #endregion

            /// <summary>
            /// 組み立てた文字列を取得します。
            /// </summary>
            /// <returns>この Builder の文字列表現</returns>
            public string E()
            {
                // Does not clear the builder. Calling E twice returns the same text, and further
                // appends extend it.
                return this.m_sbStringBuilder.ToString();
            }

            /// <summary>
            /// フィールド
            /// </summary>
            private StringBuilder m_sbStringBuilder;
        }
    }
}
