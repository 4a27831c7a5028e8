/*
 * Wraps a PDF annotation in an operation object that first normalises the annotation. The
 * constructor records whether the Print and NoViewU flags were already set, forces both on, and
 * makes sure the annotation dictionary holds a non-empty string under one key, using a new GUID
 * when needed. GetSetter picks the concrete operation type from an integer annotation type code.
 * Each concrete type carries independent boolean change flags that a caller sets and then reads
 * back through IsRecreate (any flag set) and, for most types, IsModify (only the visibility flag
 * set). The nested JPC class holds text appearance settings, parses them with Build, writes them
 * back with ToDA, and converts font names through a native library.
 */
namespace A
{
    using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ImageGear.Formats.PDF;

    internal partial class PdfController : ImageGear.Formats.PDF.ImGearPDFObject
    {
        /// <summary>
        /// Операции с аннотациями в документе.
        /// Не обновляют отображения страниц и не вызывают события.
        /// </summary>
        internal abstract class ImPdfOperation
        {
            /// <summary>
            /// Аннотация, над которой выполняем операции.
            /// </summary>
            public readonly ImageGear.Formats.PDF.ImGearPDFAnnotation Annotation;
            /// <summary>
            /// Признак того, что аннотация была помечена на печать.
            /// </summary>
            public readonly bool Printable;
            /// <summary>
            /// Признак того, что аннотация была помечена для экрана.
            /// </summary>
            public readonly bool Displayable;

            /// <summary>
            /// This runs for every concrete operation type through its base call, so creating any
            /// operation changes the annotation in place. Its flags, and possibly its name entry,
            /// are rewritten before the caller can set any change flag. The control argument is
            /// used only for its Z value, which is passed to each new PDF string.
            /// </summary>
            public ImPdfOperation(ImageGear.Formats.PDF.ImGearPDFAnnotation annotation, PdfController control)
            {
                // The flags are read once into a local so that Printable and Displayable reflect
                // the state before the Print and NoViewU bits are forced on below. Reading
                // annotation.Flags after that write would give true for both.
                PDF_ANNOT_FLAG flags = annotation.Flags;
                // The field refers to the same annotation object that the rest of this constructor
                // modifies, so after construction it points at the normalised annotation.
                this.Annotation = annotation;
                // This is a bitwise test on the original value. For example, flags holding Print
                // alone give Printable true and Displayable false.
                this.Printable = (flags & PDF_ANNOT_FLAG.Print) == PDF_ANNOT_FLAG.Print;
                // Displayable is true exactly when the NoViewU bit was already set in the original
                // flags; no other bit is examined.
                this.Displayable = (flags & PDF_ANNOT_FLAG.NoViewU) == PDF_ANNOT_FLAG.NoViewU;
                // Для печати так же установим и Display, т.к. затем можно будет печатать без окна PDF.

                flags |= PDF_ANNOT_FLAG.Print | PDF_ANNOT_FLAG.NoViewU;
                // The combined value is written back, so any other bits the annotation had are
                // kept and only Print and NoViewU are added. If both were already set, the value
                // is unchanged.
                annotation.Flags = flags;

                // The key is built once and reused for the lookup and for every Put below.
                var _key = new ImageGear.Formats.PDF.ImGearPDFAtom(PdfText.TLS(2117));
                // The dictionary wrapper is disposed when this block ends, after any Put has been
                // made.
                using (var dict = (ImageGear.Formats.PDF.ImGearPDFBasDict)annotation.Dict())
                {
                    // Three cases end with a new GUID string under the key: no entry, an empty or
                    // null string entry, or an entry of another PDF type. An existing non-empty
                    // string is kept unchanged, whatever its value.
                    if (!dict.Known(_key))
                    {
                        // Аннотации без имени добавим уникальное имя.
                        dict.Put(_key, new ImageGear.Formats.PDF.ImGearPDFBasString(
                            control.Z, false, System.Guid.NewGuid().ToString()));
                    }
                    else
                    {
                        // The retrieved value object is disposed when the block ends; any
                        // replacement has already been put into the dictionary by then.
                        using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = dict.Get(_key))
                        {
                            // The type test decides the branch. A string entry is kept only if it
                            // has text, and anything else is overwritten.
                            if (obj is ImageGear.Formats.PDF.ImGearPDFBasString)
                            {
                                // Guid.NewGuid().ToString() yields the 36-character hyphenated
                                // form, so the replacement name is never empty.
                                if (string.IsNullOrEmpty(((ImageGear.Formats.PDF.ImGearPDFBasString)obj).Value)) // Пустое имя - заменим на уникальное.
                                dict.Put(_key, new ImageGear.Formats.PDF.ImGearPDFBasString(
                                    control.Z, false, System.Guid.NewGuid().ToString()));
                            }
                            else // Не строка - заменим на строку, чтоб не было проблем при работе
                                dict.Put(_key, new ImageGear.Formats.PDF.ImGearPDFBasString(
                                    control.Z, false, System.Guid.NewGuid().ToString()));
                        }
                    }
                }
            }

            /// <summary>
            /// Создает объект операций по типу аннотации.
            /// </summary>
            /// <param name="type">Тип аннотации</param>
            /// <param name="annotation">Аннотация</param>
            /// <returns>Созданный объект.</returns>
            internal static PdfController.ImPdfOperation GetSetter(int type, ImageGear.Formats.PDF.ImGearPDFAnnotation annotation, PdfController control)
            {
                // Dispatch is a plain switch on the numeric code, and each case returns a fresh
                // object. Constructing that object runs the base constructor, so even this lookup
                // normalises the annotation's flags and name. The code is not checked against the
                // annotation itself: a code that does not match the annotation still yields the
                // type for that code.
                switch (type)
                {
                    case 3: return new ImPdfOperationC(annotation, control);
                    case 502: return new ImPdfOperationP(annotation, control);
                    case 606: return new ImPdfOperationF(annotation, control);
                    case 600: return new ImPdfOperationH(annotation, control);
                    case 601: return new ImPdfOperationT(annotation, control);
                    case 604: return new PdfController.QPC(annotation, control);
                    case 515: return new PdfController.SPC(annotation, control);
                    case 605: return new PdfController.RPC(annotation, control);

                    // Any code outside the eight listed ones, such as 0 or 602, throws
                    // ArgumentOutOfRangeException. The parameter name and the message format both
                    // come from PdfText, with the code inserted into the message. No operation
                    // object is created in this case, so the annotation is left untouched.
                    default: throw new ArgumentOutOfRangeException(PdfText.TLS(32052), string.Format(PdfText.TLS(32061), type));
                }
            }
        }

        /// <summary>
        /// Операции над изменяемым объектом-рисунком.
        /// </summary>
        internal class ImPdfOperationF : ImPdfOperation, IImageGearMark
        {
            /// <summary>
            /// This constructor adds no setup of its own; all annotation changes happen in the base
            /// constructor.
            /// </summary>
            public ImPdfOperationF(ImageGear.Formats.PDF.ImGearPDFAnnotation annotation, PdfController control) : base(annotation, control)
            {
            }

            /// <summary>
            /// Требуется ли пересоздание аннотации.
            /// </summary>
            public bool IsRecreate
            {
                get
                {
                    // This is true as soon as any of the nine change flags is set. All flags start
                    // false, so a new object reports false until a caller sets one. This type has
                    // no IsModify, so a visibility-only change also counts as needing recreation.
                    return
                        IsVisibilityChanged
                        || IsPositionChanged
                        || IsSizeChanged
                        || IsFitModeChanged
                        || IsAlignmentChanged
                        || IsBorderChanged
                        || IsOrientationChanged
                        || IsContentChanged
                        || IsAspectRatioChanged;
                }
            }

            /// <summary>
            /// Each change flag is a plain auto-property with no side effects; setting it only
            /// affects what IsRecreate reports.
            /// </summary>
            public bool IsVisibilityChanged
            {
                get;
                set;
            }

            public bool IsPositionChanged
            {
                get;
                set;
            }

            public bool IsSizeChanged
            {
                get;
                set;
            }

            public bool IsFitModeChanged
            {
                get;
                set;
            }

            public bool IsAlignmentChanged
            {
                get;
                set;
            }

            public bool IsBorderChanged
            {
                get;
                set;
            }

            public bool IsOrientationChanged
            {
                get;
                set;
            }

            public bool IsContentChanged
            {
                get;
                set;
            }

            public bool IsAspectRatioChanged
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Операции над объектом-эллипсом.
        /// </summary>
        internal class ImPdfOperationH : ImPdfOperation, IEllipseMark
        {
            /// <summary>
            /// All annotation normalisation for ellipses happens in the base constructor.
            /// </summary>
            public ImPdfOperationH(ImageGear.Formats.PDF.ImGearPDFAnnotation annotation, PdfController control) : base(annotation, control)
            {
            }

            /// <summary>
            /// Требуется ли пересоздание аннотации.
            /// </summary>
            public bool IsRecreate
            {
                get
                {
                    // Any one of the six flags makes this true, including visibility on its own.
                    return
                        IsVisibilityChanged
                        || IsPositionChanged
                        || IsSizeChanged
                        || IsBorderChanged
                        || IsFillColorChanged
                        || IsOpacityChanged;
                }
            }

            /// <summary>
            /// Требуется только изменение атрибутов аннотации.
            /// </summary>
            public bool IsModify
            {
                get
                {
                    // This is true only when visibility changed and none of the other five flags
                    // is set. With only IsVisibilityChanged set, both IsModify and IsRecreate are
                    // true. Adding IsSizeChanged makes IsModify false while IsRecreate stays true.
                    // With no flag set, both are false.
                    return
                         IsVisibilityChanged
                        && !IsPositionChanged
                        && !IsSizeChanged
                        && !IsBorderChanged
                        && !IsFillColorChanged
                        && !IsOpacityChanged;
                }
            }

            /// <summary>
            /// Visibility is the only flag that can make IsModify true for this type.
            /// </summary>
            public bool IsVisibilityChanged
            {
                get;
                set;
            }

            public bool IsPositionChanged
            {
                get;
                set;
            }

            public bool IsSizeChanged
            {
                get;
                set;
            }

            public bool IsBorderChanged
            {
                get;
                set;
            }

            public bool IsFillColorChanged
            {
                get;
                set;
            }

            public bool IsOpacityChanged
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Операции над объектом-линией.
        /// </summary>
        internal class ImPdfOperationC : ImPdfOperation, ILineMark
        {
            /// <summary>
            /// All annotation normalisation for lines happens in the base constructor.
            /// </summary>
            public ImPdfOperationC(ImageGear.Formats.PDF.ImGearPDFAnnotation annotation, PdfController control) : base(annotation, control)
            {
            }

            /// <summary>
            /// Требуется ли пересоздание аннотации.
            /// </summary>
            public bool IsRecreate
            {
                get
                {
                    // Fourteen flags feed this: visibility, point, width, colour, style, opacity,
                    // head fill colour, the three start-head and three end-head attributes, and
                    // cap style. This type has no join style flag.
                    return
                        IsVisibilityChanged
                        || IsPointChanged
                        || IsWidthChanged
                        || IsColorChanged
                        || IsStyleChanged
                        || IsOpacityChanged
                        || IsHeadFillColorChanged
                        || IsStartHeadTypeChanged
                        || IsStartAngleHeadChanged
                        || IsStartHeadLengthChanged
                        || IsEndHeadTypeChanged
                        || IsEndHeadAngleChanged
                        || IsEndHeadLengthChanged
                        || IsCapStyleChanged;
                }
            }

            /// <summary>
            /// Требуется только изменение атрибутов аннотации.
            /// </summary>
            public bool IsModify
            {
                get
                {
                    // This is true when visibility is set and the thirteen other flags are clear.
                    // The negated list names the same thirteen flags as IsRecreate in a different
                    // order, so whenever IsModify is true, IsRecreate is true as well.
                    return
                         IsVisibilityChanged
                        && !IsPointChanged
                        && !IsWidthChanged
                        && !IsStyleChanged
                        && !IsColorChanged
                        && !IsOpacityChanged
                        && !IsHeadFillColorChanged
                        && !IsStartHeadTypeChanged
                        && !IsStartAngleHeadChanged
                        && !IsStartHeadLengthChanged
                        && !IsEndHeadTypeChanged
                        && !IsEndHeadAngleChanged
                        && !IsEndHeadLengthChanged
                        && !IsCapStyleChanged;
                }
            }

            public bool IsVisibilityChanged
            {
                get;
                set;
            }

            public bool IsPointChanged
            {
                get;
                set;
            }

            public bool IsWidthChanged
            {
                get;
                set;
            }

            public bool IsColorChanged
            {
                get;
                set;
            }

            public bool IsStyleChanged
            {
                get;
                set;
            }

            public bool IsOpacityChanged
            {
                get;
                set;
            }

            public bool IsHeadFillColorChanged
            {
                get;
                set;
            }

            public bool IsStartHeadTypeChanged
            {
                get;
                set;
            }

            /// <summary>
            /// The start-angle flag is named StartAngleHead here and in ILineMark, while the
            /// polyline type uses StartHeadAngle. Callers must use the name that belongs to the
            /// type they hold.
            /// </summary>
            public bool IsStartAngleHeadChanged
            {
                get;
                set;
            }

            public bool IsStartHeadLengthChanged
            {
                get;
                set;
            }

            public bool IsEndHeadTypeChanged
            {
                get;
                set;
            }

            public bool IsEndHeadAngleChanged
            {
                get;
                set;
            }

            public bool IsEndHeadLengthChanged
            {
                get;
                set;
            }

            public bool IsCapStyleChanged
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Операции над объектом-фигурой.
        /// </summary>
        internal class ImPdfOperationP : ImPdfOperation, IPolylineMark
        {
            /// <summary>
            /// All annotation normalisation for polyline figures happens in the base constructor.
            /// </summary>
            public ImPdfOperationP(ImageGear.Formats.PDF.ImGearPDFAnnotation annotation, PdfController control) : base(annotation, control)
            {
            }

            /// <summary>
            /// Требуется ли пересоздание аннотации.
            /// </summary>
            public bool IsRecreate
            {
                get
                {
                    // Sixteen flags feed this: the fourteen line-type attributes under the
                    // polyline names, plus IsClosedChanged and IsJoinStyleChanged.
                    return
                        IsWidthChanged
                        || IsColorChanged
                        || IsStyleChanged
                        || IsPointChanged
                        || IsClosedChanged
                        || IsVisibilityChanged
                        || IsOpacityChanged
                        || IsHeadFillColorChanged
                        || IsEndHeadAngleChanged
                        || IsEndHeadLengthChanged
                        || IsEndHeadTypeChanged
                        || IsStartHeadAngleChanged
                        || IsStartHeadLengthChanged
                        || IsStartHeadTypeChanged
                        || IsCapStyleChanged
                        || IsJoinStyleChanged;
                }
            }

            /// <summary>
            /// Требуется только изменение атрибутов аннотации.
            /// </summary>
            public bool IsModify
            {
                get
                {
                    // This is true when visibility is set and all fifteen other flags are clear.
                    // For example, visibility plus a join style change gives false here but true
                    // for IsRecreate.
                    return IsVisibilityChanged
                        && !IsPointChanged
                        && !IsColorChanged
                        && !IsWidthChanged
                        && !IsStyleChanged
                        && !IsClosedChanged
                        && !IsOpacityChanged
                        && !IsHeadFillColorChanged
                        && !IsEndHeadAngleChanged
                        && !IsEndHeadLengthChanged
                        && !IsEndHeadTypeChanged
                        && !IsStartHeadAngleChanged
                        && !IsStartHeadLengthChanged
                        && !IsStartHeadTypeChanged
                        && !IsCapStyleChanged
                        && !IsJoinStyleChanged;
                }
            }

            public bool IsVisibilityChanged
            {
                get;
                set;
            }

            public bool IsPointChanged
            {
                get;
                set;
            }

            public bool IsColorChanged
            {
                get;
                set;
            }

            public bool IsWidthChanged
            {
                get;
                set;
            }

            public bool IsStyleChanged
            {
                get;
                set;
            }

            /// <summary>
            /// The closed-state change belongs only to this type, and it is checked in both
            /// IsRecreate and IsModify.
            /// </summary>
            public bool IsClosedChanged
            {
                get;
                set;
            }

            public bool IsOpacityChanged
            {
                get;
                set;
            }

            public bool IsHeadFillColorChanged
            {
                get;
                set;
            }

            public bool IsEndHeadAngleChanged
            {
                get;
                set;
            }

            public bool IsEndHeadLengthChanged
            {
                get;
                set;
            }

            public bool IsEndHeadTypeChanged
            {
                get;
                set;
            }

            public bool IsStartHeadAngleChanged
            {
                get;
                set;
            }

            public bool IsStartHeadLengthChanged
            {
                get;
                set;
            }

            public bool IsStartHeadTypeChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменился-ли тип закрытия концов фигуры.
            /// Линия и контур.
            /// </summary>
            public bool IsCapStyleChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменился-ли тип сваркии стыков линии.
            /// Линия и свободный многоугольник.
            /// </summary>
            public bool IsJoinStyleChanged
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Операции над объектом-прямоугольником.
        /// </summary>
        internal class ImPdfOperationT : ImPdfOperation, IRectangleMark
        {
            /// <summary>
            /// All annotation normalisation for rectangles happens in the base constructor.
            /// </summary>
            public ImPdfOperationT(ImageGear.Formats.PDF.ImGearPDFAnnotation annotation, PdfController control) : base(annotation, control)
            {
            }

            /// <summary>
            /// Требуется ли пересоздание аннотации.
            /// </summary>
            public bool IsRecreate
            {
                get
                {
                    // These are the same six flags and the same any-of rule as the ellipse type.
                    return
                        IsVisibilityChanged
                        || IsPositionChanged
                        || IsSizeChanged
                        || IsBorderChanged
                        || IsFillColorChanged
                        || IsOpacityChanged;
                }
            }

            /// <summary>
            /// Требуется только изменение атрибутов аннотации.
            /// </summary>
            public bool IsModify
            {
                get
                {
                    // The rule is identical to the ellipse type: visibility set and the five other
                    // flags clear.
                    return
                         IsVisibilityChanged
                        && !IsPositionChanged
                        && !IsSizeChanged
                        && !IsBorderChanged
                        && !IsFillColorChanged
                        && !IsOpacityChanged;
                }
            }

            public bool IsVisibilityChanged
            {
                get;
                set;
            }

            public bool IsPositionChanged
            {
                get;
                set;
            }

            public bool IsSizeChanged
            {
                get;
                set;
            }

            public bool IsBorderChanged
            {
                get;
                set;
            }

            public bool IsFillColorChanged
            {
                get;
                set;
            }

            public bool IsOpacityChanged
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Свойства объекта-рисунка.
        /// </summary>
        internal interface IImageGearMark
        {
            /// <summary>
            /// Требуется ли пересоздание аннотации.
            /// </summary>
            bool IsRecreate { get; }

            /// <summary>
            /// ImPdfOperationF implements IsRecreate by OR-ing these nine flags, and no member here
            /// reports an attribute-only change.
            /// </summary>
            bool IsVisibilityChanged { get; set; }

            bool IsPositionChanged { get; set; }

            bool IsSizeChanged { get; set; }

            bool IsFitModeChanged { get; set; }

            bool IsAlignmentChanged { get; set; }

            bool IsBorderChanged { get; set; }

            bool IsOrientationChanged { get; set; }

            bool IsContentChanged { get; set; }

            bool IsAspectRatioChanged { get; set; }
        }

        /// <summary>
        /// Свойства объекта-эллипса.
        /// </summary>
        internal interface IEllipseMark
        {
            /// <summary>
            /// Требуется ли пересоздание аннотации.
            /// </summary>
            bool IsRecreate
            {
                // The interface only requires a getter; ImPdfOperationH computes it from the flags
                // below.
                get;
            }

            /// <summary>
            /// Требуется только изменение атрибутов аннотации.
            /// </summary>
            bool IsModify
            {
                // This must agree with IsRecreate: in the implementation, a true IsModify always
                // comes with a true IsRecreate.
                get;
            }

            bool IsVisibilityChanged
            {
                get;
                set;
            }

            bool IsPositionChanged
            {
                get;
                set;
            }

            bool IsSizeChanged
            {
                get;
                set;
            }

            bool IsBorderChanged
            {
                get;
                set;
            }

            bool IsFillColorChanged
            {
                get;
                set;
            }

            bool IsOpacityChanged
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Свойства объекта-прямоугольника.
        /// </summary>
        internal interface IRectangleMark
        {
            /// <summary>
            /// Требуется ли пересоздание аннотации.
            /// </summary>
            bool IsRecreate
            {
                // The interface only requires a getter; ImPdfOperationT computes it from the six
                // flags below.
                get;
            }

            /// <summary>
            /// Требуется только изменение атрибутов аннотации.
            /// </summary>
            bool IsModify
            {
                // ImPdfOperationT returns true only for a change of visibility alone.
                get;
            }

            bool IsVisibilityChanged
            {
                get;
                set;
            }

            bool IsPositionChanged
            {
                get;
                set;
            }

            bool IsSizeChanged
            {
                get;
                set;
            }

            bool IsBorderChanged
            {
                get;
                set;
            }

            bool IsFillColorChanged
            {
                get;
                set;
            }

            bool IsOpacityChanged
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Свойства объекта-линии.
        /// </summary>
        internal interface ILineMark
        {
            /// <summary>
            /// Требуется ли пересоздание аннотации.
            /// </summary>
            bool IsRecreate
            {
                // ImPdfOperationC computes this from fourteen flags.
                get;
            }

            /// <summary>
            /// Требуется только изменение атрибутов аннотации.
            /// </summary>
            bool IsModify
            {
                // ImPdfOperationC returns true only when visibility is the sole flag set.
                get;
            }

            bool IsVisibilityChanged
            {
                get;
                set;
            }

            bool IsPointChanged
            {
                get;
                set;
            }

            bool IsWidthChanged
            {
                get;
                set;
            }

            bool IsColorChanged
            {
                get;
                set;
            }

            bool IsStyleChanged
            {
                get;
                set;
            }

            bool IsOpacityChanged
            {
                get;
                set;
            }

            bool IsHeadFillColorChanged
            {
                get;
                set;
            }

            bool IsStartHeadTypeChanged
            {
                get;
                set;
            }

            bool IsStartAngleHeadChanged
            {
                get;
                set;
            }

            bool IsStartHeadLengthChanged
            {
                get;
                set;
            }

            bool IsEndHeadTypeChanged
            {
                get;
                set;
            }

            bool IsEndHeadAngleChanged
            {
                get;
                set;
            }

            bool IsEndHeadLengthChanged
            {
                get;
                set;
            }

            bool IsCapStyleChanged
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Свойства объекта-полилинии.
        /// </summary>
        internal interface IPolylineMark
        {
            /// <summary>
            /// Требуется ли пересоздание аннотации.
            /// </summary>
            bool IsRecreate
            {
                // ImPdfOperationP computes this from all sixteen flags, including closed and join
                // style.
                get;
            }

            /// <summary>
            /// Требуется только изменение атрибутов аннотации.
            /// </summary>
            bool IsModify
            {
                // ImPdfOperationP returns true only when visibility is the sole flag set.
                get;
            }

            bool IsVisibilityChanged
            {
                get;
                set;
            }

            bool IsPointChanged
            {
                get;
                set;
            }

            bool IsColorChanged
            {
                get;
                set;
            }

            bool IsWidthChanged
            {
                get;
                set;
            }

            bool IsStyleChanged
            {
                get;
                set;
            }

            bool IsClosedChanged
            {
                get;
                set;
            }

            bool IsOpacityChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменился-ли цвет заливки линии.
            /// </summary>
            bool IsHeadFillColorChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменился-ля угол головы в конце линии.
            /// </summary>
            bool IsEndHeadAngleChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменилась-ля длина головы в конце линии.
            /// </summary>
            bool IsEndHeadLengthChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменился-ля тип головы в конце линии.
            /// </summary>
            bool IsEndHeadTypeChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменился-ля угол головы в начале линии.
            /// </summary>
            bool IsStartHeadAngleChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменилась-ля длина головы в начале линии.
            /// </summary>
            bool IsStartHeadLengthChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменился-ля тип головы в начале линии.
            /// </summary>
            bool IsStartHeadTypeChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменился-ли тип закрытия концов фигуры.
            /// Линия и контур.
            /// </summary>
            bool IsCapStyleChanged
            {
                get;
                set;
            }

            /// <summary>
            /// Изменился-ли тип сваркии стыков линии.
            /// Линия и свободный многоугольник.
            /// </summary>
            bool IsJoinStyleChanged
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Holds one set of text appearance values: the caption in Source, a font and an RGB colour
        /// in the ART XML types, horizontal alignment and a border sign. Only the last constructor
        /// sets Alignment and BorderType; the others leave Left and 0.
        /// </summary>
        private class JPC
        {
            /// <summary>
            /// Название.
            /// </summary>
            public string Source;
            /// <summary>
            /// Выравнивание.
            /// </summary>
            public System.Windows.Forms.HorizontalAlignment Alignment;
            /// <summary>
            /// Тип рамки.
            /// Отрицательный, 0 - нет, положительный.
            /// </summary>
            public int BorderType;

            /// <summary>
            /// Both imports pass strings as ANSI pointers. The StringBuilder serves as an output
            /// buffer that the native function fills, and its capacity, set to 256 by the callers,
            /// bounds what can come back.
            /// </summary>
            [DllImport("igPDFnu.dll", EntryPoint = "CPDFFontNameConverter_FromDict")]
            private static extern void FontNameConverterFromDict([MarshalAs(UnmanagedType.LPStr)] string dictname, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder fontname);

            [DllImport("igPDFnu.dll", EntryPoint = "CPDFFontNameConverter_ToDict")]
            private static extern void FontNameConverterToDict([MarshalAs(UnmanagedType.LPStr)] string fontname, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder dictname);

            /// <summary>
            /// Шрифт.
            /// </summary>
            public ImageGear.ART.XML.ImGearARTXMLfont Font = new ImageGear.ART.XML.ImGearARTXMLfont();
            /// <summary>
            /// Цвет текста.
            /// </summary>
            public ImageGear.ART.XML.ImGearARTXMLrgb Color = new ImageGear.ART.XML.ImGearARTXMLrgb();

            /// <summary>
            /// The defaults are a font name from PdfText, size 11 and regular style. The colour
            /// stays the object created by the field initialiser.
            /// </summary>
            public JPC(string caption)
            {
                this.Source = caption;
                Font.Name = PdfText.TLS(32041);
                Font.Size = 11;
                Font.Style = (int)System.Drawing.FontStyle.Regular;
            }

            /// <summary>
            /// This stores the given font and colour objects themselves, not copies. Later in-place
            /// changes, such as ToDA rewriting Font.Size, are therefore visible to whoever passed
            /// them in.
            /// </summary>
            public JPC(string caption, ImageGear.ART.XML.ImGearARTXMLfont font, ImageGear.ART.XML.ImGearARTXMLrgb color)
            {
                this.Source = caption;
                this.Font = font;
                this.Color = color;
            }

            /// <summary>
            /// Values are copied out of the System.Drawing types. The colour's alpha is dropped,
            /// and the style is stored as the FontStyle bit mask, so Bold combined with Italic
            /// gives 3.
            /// </summary>
            public JPC(string caption, System.Drawing.Font font, System.Drawing.Color color, System.Windows.Forms.HorizontalAlignment alignment, int borderType)
            {
                this.Source = caption;
                this.Font.Name = font.Name;
                this.Font.Size = font.Size;
                this.Font.Style = (int)font.Style;
                this.Color.Red = color.R;
                this.Color.Green = color.G;
                this.Color.Blue = color.B;
                this.Alignment = alignment;
                this.BorderType = borderType;
            }

            /// <summary>
            /// Reports whether a non-default layout value is present: an alignment other than Left,
            /// or a non-zero border. Font, colour and Source are ignored, so a custom font with
            /// Left alignment and no border returns false.
            /// </summary>
            public bool IsSetted()
            {
                if (this.Alignment != System.Windows.Forms.HorizontalAlignment.Left)
                    return true;
                if (this.BorderType != 0)
                    return true;
                return false;
            }

            public bool IsLike(System.Drawing.Font font, System.Drawing.Color color, System.Windows.Forms.HorizontalAlignment alignment, int borderType)
            {
                // Fields are compared one by one and the method returns on the first difference.
                // Source and Color.Reserved are not compared, and size uses exact float equality,
                // so 11 and 11.0001 differ.
                if (this.Font.Name != font.Name)
                    return false;
                if (this.Font.Size != font.Size)
                    return false;
                if (this.Font.Style != (int)font.Style)
                    return false;
                if (this.Color.Red != color.R)
                    return false;
                if (this.Color.Green != color.G)
                    return false;
                if (this.Color.Blue != color.B)
                    return false;
                if (this.Alignment != alignment)
                    return false;
                if (this.BorderType != borderType)
                    return false;
                return true;
            }

            /// <summary>
            /// Проверка объекта с заданными деталями.
            /// </summary>
            public bool IsLike(PdfController.JPC old)
            {
                // Same checks, in the same order, as the other overload, but against another
                // instance instead of System.Drawing values.
                if (this.Font.Name != old.Font.Name)
                    return false;
                if (this.Font.Size != old.Font.Size)
                    return false;
                if (this.Font.Style != old.Font.Style)
                    return false;
                if (this.Color.Red != old.Color.Red)
                    return false;
                if (this.Color.Green != old.Color.Green)
                    return false;
                if (this.Color.Blue != old.Color.Blue)
                    return false;
                if (this.Alignment != old.Alignment)
                    return false;
                if (this.BorderType != old.BorderType)
                    return false;
                return true;
            }

            public void Build(string aptext)
            {
                // A null string leaves every field as it was, so the constructor defaults remain.
                if (aptext == null)
                    return;
                // Splitting on both characters treats them alike, so a:b;c:d becomes the four
                // tokens a, b, c, d. Key/value pairs are recovered only from their positions in
                // the flat list.
                char[] cs = { ':', ';' };
                string[] ps = aptext.Split(cs);
                // When a token matches a known key, q is advanced inside the body so the next
                // token is consumed as its value. Unknown tokens are skipped one at a time. A
                // known key as the final token makes ps[q] read past the array and throw
                // IndexOutOfRangeException.
                for (int q = 0; q < ps.Length; q++)
                {
                    string s = ps[q];
                    if (s == PdfText.TLS(22355))
                    {
                        q++;
                        // The value is passed through the native name converter; if that call
                        // throws, the raw token is kept as the name.
                        this.Font.Name = this.ConvertFromDictName(ps[q]);
                    }
                    else if (s == PdfText.TLS(22378))
                    {
                        q++;
                        // Only the part before the first 'p' is parsed, using invariant culture,
                        // so 12.5pt gives 12.5 and 12 gives 12. A non-numeric token throws
                        // FormatException.
                        this.Font.Size = System.Convert.ToSingle(ps[q].Split(new char[] { 'p' })[0], System.Globalization.NumberFormatInfo.InvariantInfo);
                    }
                    else if (s == PdfText.TLS(22443))
                    {
                        q++;
                        if (ps[q] == PdfText.TLS(31485))
                        {
                            // Style is incremented, not OR-ed, and is not reset before parsing, so
                            // a key that appears twice adds its value twice. The values 1, 2, 4
                            // and 8 are the bits ToDA tests; in FontStyle they are Bold, Italic,
                            // Underline and Strikeout, so bold and italic from a default of 0 give
                            // 3.
                            this.Font.Style += 1;
                        }
                    }
                    else if (s == PdfText.TLS(22422))
                    {
                        q++;
                        if (ps[q] == PdfText.TLS(31494))
                        {
                            this.Font.Style += 2;
                        }
                    }
                    else if (s == PdfText.TLS(31393))
                    {
                        // This key has two recognised values, adding 4 or 8; any other value adds
                        // nothing.
                        q++;
                        if (ps[q] == PdfText.TLS(31507))
                        {
                            this.Font.Style += 4;
                        }
                        if (ps[q] == PdfText.TLS(22609))
                        {
                            this.Font.Style += 8;
                        }
                    }
                    else if (s == PdfText.TLS(31424))
                    {
                        q++;
                        // A new colour object replaces the old one before parsing. A value in
                        // neither recognised format therefore leaves the new object's defaults
                        // rather than the previous colour.
                        this.Color = new ImageGear.ART.XML.ImGearARTXMLrgb();
                        if (ps[q].StartsWith(PdfText.TLS(22054)))
                        {
                            // First format: one prefix character, then three two-character hex
                            // groups. A token whose characters 1 to 6 are 1A2B3C gives Red 26,
                            // Green 43 and Blue 60. A token shorter than 7 characters makes
                            // Substring throw.
                            this.Color.Red = this.ConvertToByte(ps[q].Substring(1, 2));
                            this.Color.Green = this.ConvertToByte(ps[q].Substring(3, 2));
                            this.Color.Blue = this.ConvertToByte(ps[q].Substring(5, 2));
                        }
                        else if (ps[q].StartsWith(PdfText.TLS(22045)))
                        {
                            // Second format: three three-character decimal groups at offsets 4, 8
                            // and 12. If those groups are 255, 128 and 000, the result is 255, 128
                            // and 0; a group above 255 throws OverflowException.
                            this.Color.Red = this.ConvertToByte(ps[q].Substring(4, 3));
                            this.Color.Green = this.ConvertToByte(ps[q].Substring(8, 3));
                            this.Color.Blue = this.ConvertToByte(ps[q].Substring(12, 3));
                        }
                    }
                    else if (s == PdfText.TLS(31435))
                    {
                        // The three checks are independent, and a value matching none of them
                        // leaves Alignment unchanged.
                        q++;
                        if (ps[q] == PdfText.TLS(31526))
                        {
                            this.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
                        }
                        if (ps[q] == PdfText.TLS(31535))
                        {
                            this.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
                        }
                        if (ps[q] == PdfText.TLS(31546))
                        {
                            this.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
                        }
                    }
                    else if (s == PdfText.TLS(31456))
                    {
                        // Only the sign of BorderType is set, either -6 or +6, chosen by how the
                        // value starts. ToDA reads only whether it is negative, positive or zero.
                        q++;
                        if (ps[q].StartsWith(PdfText.TLS(5813)))
                        {
                            this.BorderType = -6;
                        }
                        if (ps[q].StartsWith(PdfText.TLS(31559)))
                        {
                            this.BorderType = +6;
                        }
                    }
                }
            }

            /// <summary>
            /// Builds the appearance string by appending PdfText-formatted pieces in a fixed order:
            /// colour, alignment, border, then font style markers, size and converted name. Left
            /// alignment and a zero border add nothing, and a null Font or Color skips its part.
            /// </summary>
            public string ToDA()
            {
                string text = "";
                if (this.Color != null)
                {
                    // The three stored byte channels go straight into the format string, which
                    // decides how they are written.
                    text += string.Format(PdfText.TLS(31562)
                        , this.Color.Red
                        , this.Color.Green
                        , this.Color.Blue
                        );
                }
                if (this.Alignment == System.Windows.Forms.HorizontalAlignment.Center)
                {
                    text += string.Format(PdfText.TLS(31615));
                }
                else if (this.Alignment == System.Windows.Forms.HorizontalAlignment.Right)
                {
                    text += string.Format(PdfText.TLS(31652));
                }
                if (this.BorderType < 0)
                {
                    text += string.Format(PdfText.TLS(31687));
                }
                else if (this.BorderType > 0)
                {
                    text += string.Format(PdfText.TLS(31732));
                }
                if (this.Font != null)
                {
                    if (this.BorderType != 0)
                    {
                        // With any non-zero border, Font.Size is overwritten in place by whatever
                        // PdfController.TAB returns. A second call therefore passes the
                        // already-changed size through TAB again. A font object shared through the
                        // second constructor is changed for its owner too.
                        this.Font.Size = PdfController.TAB(this.Font.Size);
                    }
                    // Style bits are tested from 8 down to 1, so the markers are appended in that
                    // order regardless of the order Build read them. For example, Style 3 appends
                    // the piece for 2 and then the piece for 1.
                    if ((this.Font.Style & 8) > 0)
                    {
                        text += string.Format(PdfText.TLS(31777));
                    }
                    if ((this.Font.Style & 4) > 0)
                    {
                        text += string.Format(PdfText.TLS(31836));
                    }
                    if ((this.Font.Style & 2) > 0)
                    {
                        text += string.Format(PdfText.TLS(31889));
                    }
                    if ((this.Font.Style & 1) > 0)
                    {
                        text += string.Format(PdfText.TLS(31926));
                    }
                    // Invariant culture keeps the decimal separator a dot, so a size of 12.5 is
                    // not written as 12,5 on comma cultures.
                    text += string.Format(System.Globalization.NumberFormatInfo.InvariantInfo
                        , PdfText.TLS(31961)
                        , this.Font.Size);
                    // Название шрифта нужо перевести в название для PDF.

                    text += string.Format(PdfText.TLS(32000)
                        , this.ConvertToDictName(this.Font.Name));
                }
                return text;
            }

            /// <summary>
            /// Конвертация из короткого названия шрифта для строки Dictionary в основное.
            /// </summary>
            /// <param name="dictname"></param>
            /// <returns></returns>
            public string ConvertFromDictName(string dictname)
            {
                // Any exception from the native call, for example when the library cannot be
                // loaded, makes the method return its input unchanged. Otherwise the buffer's
                // contents are returned.
                System.Text.StringBuilder sb = new System.Text.StringBuilder(256);
                try
                {
                    FontNameConverterFromDict(dictname, sb);
                }
                catch (System.Exception)
                {
                    return dictname;
                }
                return sb.ToString();
            }

            /// <summary>
            /// Конвертация из основного названия шрифта в короткое для строки Dictionary.
            /// </summary>
            /// <param name="fontname"></param>
            /// <returns></returns>
            public string ConvertToDictName(string fontname)
            {
                // Works like ConvertFromDictName in the opposite direction: on any exception from
                // the native call, the input name is returned unchanged.
                System.Text.StringBuilder sb = new System.Text.StringBuilder(256);
                try
                {
                    FontNameConverterToDict(fontname, sb);
                }
                catch (System.Exception)
                {
                    return fontname;
                }
                return sb.ToString();
            }

            /// <summary>
            /// Получить 1 байт из шестандцатиричного кода RR, длинной 2 символа.
            /// </summary>
            private byte ConvertToByte(string value)
            {
                // The length decides the base: two characters are read as hexadecimal, and
                // anything else as decimal. Two specific two-character values from PdfText return
                // 0 before any parsing is attempted.
                if (value.Length == 2)
                { // быстрая проверка.
                    if (value == PdfText.TLS(32031))
                        return 0;
                    if (value == PdfText.TLS(32036))
                        return 0;
                    // For example, 7F gives 127 and FF gives 255; two characters that are not hex
                    // digits throw FormatException.
                    return System.Convert.ToByte(value, 16);
                }
                else
                {
                    // This branch handles the three-character groups of the second colour format:
                    // 128 gives 128, while 300 throws OverflowException.
                    return System.Convert.ToByte(value);
                }
            }

            public PdfController.JPC Copy()
            {
                // Starts from the one-argument constructor and then discards its default font.
                // Font and colour are rebuilt as new objects, so the copy shares neither with this
                // instance, and ToDA rewriting the copy's size leaves the original untouched.
                PdfController.JPC newitem = new PdfController.JPC(this.Source);
                newitem.Font = new ImageGear.ART.XML.ImGearARTXMLfont();
                newitem.Font.Name = this.Font.Name;
                newitem.Font.Size = this.Font.Size;
                newitem.Font.Style = this.Font.Style;
                newitem.Color = new ImageGear.ART.XML.ImGearARTXMLrgb();
                newitem.Color.Red = this.Color.Red;
                newitem.Color.Green = this.Color.Green;
                newitem.Color.Blue = this.Color.Blue;
                // Reserved is carried over here even though neither IsLike overload compares it.
                newitem.Color.Reserved = this.Color.Reserved;
                newitem.Alignment = this.Alignment;
                newitem.BorderType = this.BorderType;
                return newitem;
            }
        }
    }
}
