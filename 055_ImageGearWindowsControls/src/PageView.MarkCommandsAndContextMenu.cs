/*
 * Turns context-menu use on a page into annotation edits. A set of ICommand properties is created
 * lazily, and each one writes a single mark setting through Z after checking its parameter and
 * calling AnnotationsAreAvailable. Each time the context menu opens, OnContextMenuOpening probes
 * points around the pointer for a mark. If it finds one, SetupMenusItemsForMark builds the
 * type-specific object in Z and binds that mark's menu items; otherwise page items are cloned. The
 * generated menu X replaces the source element's menu while the previous one is kept in Y, and
 * BackupCurrentContextMenu clears Z and X and puts Y back. Cloned display-command items get a
 * checked state read from the current Display.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART;


namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Represents a PageView control.
    /// </summary>
    public partial class PageView : Control, IImGearScrollableView, IImGearCommandManager
    {
        /// <summary>
        /// Execute handler for SetMarkStartHeadTypeCommand.
        /// </summary>
        private void SetMarkStartHeadType(object param)
        {
            // A parameter that is not an ImGearARTLineHeadType, including null, is ignored without
            // error.
            if (!(param is ImGearARTLineHeadType))
            {
                return;
            }

            // AnnotationsAreAvailable may initialize annotation support on its first call, so the
            // first command executed can pay that cost; if initialization failed, the change is
            // dropped.
            if (AnnotationsAreAvailable())
            {
                MarkStartHeadTypeChange((ImGearARTLineHeadType)param);
            }
        }
        /// <summary>
        /// Writes the value through Z. When Z is null, as it is after BackupCurrentContextMenu, the
        /// value is dropped without error.
        /// </summary>
        private void MarkStartHeadTypeChange(ImGearARTLineHeadType type)
        {
            if (Z != null)
            {
                Z.MarkStartHeadType = type;
            }
        }

        /// <summary>
        /// Depends only on Display and its ARTPage and never looks at the parameter. An enabled
        /// command can therefore still do nothing in Execute if the parameter has the wrong type or
        /// Z is null.
        /// </summary>
        private bool CanExecuteSetMarkStartHeadTypeCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 设置端点类型，文档中线的头部显示
		/// </summary>
        public ICommand SetMarkStartHeadTypeCommand
        {
            // The command is created on first read and cached in PB, so every read returns the
            // same instance and all bindings share it.
            get
            {
                if (PB == null)
                {
                    PB = new ImGearDelegateCommand(new Action<object>(SetMarkStartHeadType), new ImGearFunc<object, bool>(CanExecuteSetMarkStartHeadTypeCommand), this);
                }

                return PB;
            }
        }

        /// <summary>
        /// Same flow as the start head, but for the end of the line; a parameter that is not an
        /// ImGearARTLineHeadType is ignored.
        /// </summary>
        private void SetMarkEndHeadType(object param)
        {
            if (!(param is ImGearARTLineHeadType))
            {
                return;
            }

            if (AnnotationsAreAvailable())
            {
                MarkEndHeadTypeChange((ImGearARTLineHeadType)param);
            }
        }
        /// <summary>
        /// Writes to Z.MarkEndHeadType, and does nothing while Z is null.
        /// </summary>
        private void MarkEndHeadTypeChange(ImGearARTLineHeadType type)
        {
            if (Z != null)
            {
                Z.MarkEndHeadType = type;
            }
        }

        /// <summary>
        /// Like the other CanExecute methods here, it is true whenever Display has an ARTPage,
        /// whatever the parameter.
        /// </summary>
        private bool CanExecuteSetMarkEndHeadTypeCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 设置线的类型，文档中线的尾部显示
		/// </summary>
        public ICommand SetMarkEndHeadTypeCommand
        {
            get
            {
                // Cached in QB after the first read, so repeated reads do not create new commands.
                if (QB == null)
                {
                    QB = new ImGearDelegateCommand(new Action<object>(SetMarkEndHeadType), new ImGearFunc<object, bool>(CanExecuteSetMarkEndHeadTypeCommand), this);
                }

                return QB;
            }
        }


        /// <summary>
        /// Accepts only an ImGearARTPenStyle; any other type or null returns before
        /// AnnotationsAreAvailable is called.
        /// </summary>
        private void SetMarkStyle(object param)
        {
            if (!(param is ImGearARTPenStyle))
            {
                return;
            }

            if (AnnotationsAreAvailable())
            {
                MarkStyleChange((ImGearARTPenStyle)param);
            }
        }
        /// <summary>
        /// Passes the pen style to Z unchanged, and does nothing while Z is null.
        /// </summary>
        private void MarkStyleChange(ImGearARTPenStyle penStyle)
        {
            if (Z != null)
            {
                Z.MarkPenStyle = penStyle;
            }
        }

        private bool CanExecuteSetMarkStyleCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 设置线的样式
		/// </summary>
        public ICommand SetMarkStyleCommand
        {
            get
            {
                // Cached in RB after the first read.
                if (RB == null)
                {
                    RB = new ImGearDelegateCommand(new Action<object>(SetMarkStyle), new ImGearFunc<object, bool>(CanExecuteSetMarkStyleCommand), this);
                }

                return RB;
            }
        }


        /// <summary>
        /// Unlike the enum-typed setters, this one runs the parameter through GetInt instead of
        /// checking its type. Only a negative result is rejected, so zero is passed on as a
        /// precision.
        /// </summary>
        private void SetMarkPrecision(object param)
        {
            int precision = GetInt(param);

            if (precision < 0)
            {
                return;
            }

            if (AnnotationsAreAvailable())
            {
                MarkPrecisionChange(precision);
            }

        }
        /// <summary>
        /// Writes to Z.MarkPrecision, and does nothing while Z is null.
        /// </summary>
        private void MarkPrecisionChange(int precision)
        {
            if (Z != null)
            {
                Z.MarkPrecision = precision;
            }
        }

        private bool CanExecuteSetMarkPrecisionCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 线的精度值
        /// <param name="args">int数字</param>
		/// </summary>
        public ICommand SetMarkPrecisionCommand
        {
            get
            {
                // Cached in SB after the first read.
                if (SB == null)
                {
                    SB = new ImGearDelegateCommand(new Action<object>(SetMarkPrecision), new ImGearFunc<object, bool>(CanExecuteSetMarkPrecisionCommand), this);
                }

                return SB;
            }
        }


        /// <summary>
        /// Only an ImGearOrientationModes value passes; anything else is ignored.
        /// </summary>
        private void SetMarkOrientation(object param)
        {
            if (!(param is ImGearOrientationModes))
            {
                return;
            }

            if (AnnotationsAreAvailable())
            {
                MarkOrientationChange((ImGearOrientationModes)param);
            }
        }
        /// <summary>
        /// Writes to Z.MarkOrientation, and does nothing while Z is null.
        /// </summary>
        private void MarkOrientationChange(ImGearOrientationModes type)
        {
            if (Z != null)
            {
                Z.MarkOrientation = type;
            }
        }

        private bool CanExecuteSetMarkOrientationCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 设置标签显示的方向
		/// </summary>
        public ICommand SetMarkOrientationCommand
        {
            get
            {
                if (TB == null)
                {
                    // Created once and kept in TB.
                    TB = new ImGearDelegateCommand(new Action<object>(SetMarkOrientation), new ImGearFunc<object, bool>(CanExecuteSetMarkOrientationCommand), this);
                }

                return TB;
            }
        }


        /// <summary>
        /// Sets the fit mode of the mark through Z, which is a different target from
        /// Display.Layout.FitMode, the value SetBindingContextMenuCheckedItem reads for page
        /// fit-mode items.
        /// </summary>
        private void SetMarkImageFitMode(object param)
        {
            if (!(param is ImGearFitModes))
            {
                return;
            }

            if (AnnotationsAreAvailable())
            {
                MarkImageFitModeChange((ImGearFitModes)param);
            }

        }
        /// <summary>
        /// Writes to Z.MarkImageFitMode, and does nothing while Z is null.
        /// </summary>
        private void MarkImageFitModeChange(ImGearFitModes fitMode)
        {
            if (Z != null)
            {
                Z.MarkImageFitMode = fitMode;
            }
        }

        private bool CanExecuteSetMarkImageFitModeCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 设置图像标记的适应模式
		/// </summary>
        public ICommand SetMarkImageFitModeCommand
        {
            get
            {
                if (UB == null)
                {
                    // Created once and kept in UB.
                    UB = new ImGearDelegateCommand(new Action<object>(SetMarkImageFitMode), new ImGearFunc<object, bool>(CanExecuteSetMarkImageFitModeCommand), this);
                }

                return UB;
            }
        }


        /// <summary>
        /// Only a boxed bool passes this check, so a string such as "True" given as a XAML
        /// CommandParameter is ignored.
        /// </summary>
        private void SetMarkClosed(object param)
        {
            if (!(param is bool))
            {
                return;
            }

            if (AnnotationsAreAvailable())
            {
                MarkClosedChange((bool)param);
            }
        }
        /// <summary>
        /// Writes to Z.MarkClosed, and does nothing while Z is null.
        /// </summary>
        private void MarkClosedChange(bool closed)
        {
            if (Z != null)
            {
                Z.MarkClosed = closed;
            }
        }

        private bool CanExecuteSetMarkClosedCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 多边形线可闭合
        /// <param name="args">True：闭合，false：不闭合</param>
		/// </summary>
        public ICommand SetMarkClosedCommand
        {
            get
            {
                if (VB == null)
                {
                    // Created once and kept in VB.
                    VB = new ImGearDelegateCommand(new Action<object>(SetMarkClosed), new ImGearFunc<object, bool>(CanExecuteSetMarkClosedCommand), this);
                }

                return VB;
            }
        }


        /// <summary>
        /// The length comes from GetInt; a negative result is rejected and zero is accepted.
        /// </summary>
        private void SetMarkStartLength(object param)
        {
            int length = GetInt(param);

            if (length < 0)
            {
                return;
            }

            if (AnnotationsAreAvailable())
            {
                MarkStartLengthChange(length);
            }
        }
        /// <summary>
        /// Writes to Z.MarkStartLength, and does nothing while Z is null.
        /// </summary>
        private void MarkStartLengthChange(int length)
        {
            if (Z != null)
            {
                Z.MarkStartLength = length;
            }
        }

        private bool CanExecuteSetMarkStartLengthCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 根据设定的标签长度对线头类型进行调整
        /// <param name="args">长度，int</param>
		/// </summary>
        public ICommand SetMarkStartLengthCommand
        {
            get
            {
                if (WB == null)
                {
                    WB = new ImGearDelegateCommand(new Action<object>(SetMarkStartLength), new ImGearFunc<object, bool>(CanExecuteSetMarkStartLengthCommand), this);
                }

                return WB;
            }
        }


        /// <summary>
        /// Mirrors SetMarkStartLength for the end of the line: a negative GetInt result is rejected
        /// and zero is accepted.
        /// </summary>
        private void SetMarkEndLength(object param)
        {
            int length = GetInt(param);

            if (length < 0)
            {
                return;
            }

            if (AnnotationsAreAvailable())
            {
                MarkEndLengthChange(length);
            }
        }
        /// <summary>
        /// Writes to Z.MarkEndLength, and does nothing while Z is null.
        /// </summary>
        private void MarkEndLengthChange(int length)
        {
            if (Z != null)
            {
                Z.MarkEndLength = length;
            }
        }

        private bool CanExecuteSetMarkEndLengthCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 根据设定的标签长度对线头类型进行调整
        /// <param name="args">长度，int</param>
		/// </summary>
        public ICommand SetMarkEndLengthCommand
        {
            get
            {
                if (XB == null)
                {
                    // Created once and kept in XB.
                    XB = new ImGearDelegateCommand(new Action<object>(SetMarkEndLength), new ImGearFunc<object, bool>(CanExecuteSetMarkEndLengthCommand), this);
                }

                return XB;
            }
        }


        /// <summary>
        /// Only a boxed bool passes; any other parameter is ignored.
        /// </summary>
        private void SetMarkTextBorderShading(object param)
        {
            if (!(param is bool))
            {
                return;
            }

            if (AnnotationsAreAvailable())
            {
                MarkTextBorderShadingChange((bool)param);
            }

        }
        /// <summary>
        /// Writes to Z.MarkTextBorderShading, and does nothing while Z is null.
        /// </summary>
        private void MarkTextBorderShadingChange(bool shading)
        {
            if (Z != null)
            {
                Z.MarkTextBorderShading = shading;
            }
        }

        private bool CanExecuteSetMarkTextBorderShadingCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 标签是否要阴影效果
        /// <param name="args">True：有阴影，false：无</param>
		/// </summary>
        public ICommand SetMarkTextBorderShadingCommand
        {
            get
            {
                if (YB == null)
                {
                    // Created once and kept in YB.
                    YB = new ImGearDelegateCommand(new Action<object>(SetMarkTextBorderShading), new ImGearFunc<object, bool>(CanExecuteSetMarkTextBorderShadingCommand), this);
                }

                return YB;
            }
        }


        /// <summary>
        /// Only an ImGearARTPinAlignment value passes; anything else is ignored.
        /// </summary>
        private void SetMarkPinAlignment(object param)
        {
            if (!(param is ImGearARTPinAlignment))
            {
                return;
            }

            if (AnnotationsAreAvailable())
            {
                MarkPinAlignmentChange((ImGearARTPinAlignment)param);
            }
        }
        /// <summary>
        /// Writes to Z.MarkPinAlignment, and does nothing while Z is null.
        /// </summary>
        private void MarkPinAlignmentChange(ImGearARTPinAlignment alignment)
        {
            if (Z != null)
            {
                Z.MarkPinAlignment = alignment;
            }
        }

        private bool CanExecuteSetMarkPinAlignmentCommand(object param)
        {
            if (this.Display == null || this.Display.ARTPage == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 设置标签方向
		/// </summary>
        public ICommand SetMarkPinAlignmentCommand
        {
            get
            {
                if (ZB == null)
                {
                    // Created once and kept in ZB.
                    ZB = new ImGearDelegateCommand(new Action<object>(SetMarkPinAlignment), new ImGearFunc<object, bool>(CanExecuteSetMarkPinAlignmentCommand), this);
                }

                return ZB;
            }
        }



        /// <summary>
        /// Fills X with the menu items for one mark and leaves the matching handler in Z, where the
        /// Set*Command handlers and ContextMenuMark read it. Type-specific items come first and the
        /// Common items follow.
        /// </summary>
        private void SetupMenusItemsForMark(ImGearARTPage page, ImGearARTMark mark)
        {
            // A null mark adds nothing, not even the Common items; the caller still appends the
            // original menu's own items afterwards.
            if (mark != null)
            {
                // The cast requires an ImGearPageViewContextMenu, and OnContextMenuOpening calls
                // this method only inside its check for that type.
                ImGearPageViewContextMenu PageContextMenu = (ImGearPageViewContextMenu)ContextMenu;

                // Each case builds a handler from P and the mark, stores it in Z, and appends
                // every item of the matching AnnotationItems collection after passing it through
                // Z.BindCommands. The cast of mark relies on mark.Type agreeing with the mark's
                // actual class, or it throws InvalidCastException.
                switch (mark.Type)
                {
                    case ImGearARTMarkType.Curve:

                        Z = new Annotations.ART.CurveEA(P, (ImGearARTCurve)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Curve.Count; ++nIndex1)
                        {
                            // Items.Add returns the new item's index, which is not used.
                            int itemsCount = this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Curve[nIndex1]));
                        }
                        break;
                    case ImGearARTMarkType.Ellipse:

                        Z = new Annotations.ART.EllipseEA(P, (ImGearARTEllipse)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Ellipse.Count; ++nIndex1)
                        {
                            int itemsCount = this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Ellipse[nIndex1]));
                        }
                        break;

                    case ImGearARTMarkType.Image:

                        Z = new Annotations.ART.ImageEA(P, (ImGearARTImage)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Image.Count; ++nIndex1)
                        {
                            int itemsCount = this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Image[nIndex1]));
                        }
                        break;  
                    case ImGearARTMarkType.Line:

                        Z = new Annotations.ART.LineEA(P, (ImGearARTLine)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Line.Count; ++nIndex1)
                        {
                            this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Line[nIndex1]));
                        }
                        break;
                    case ImGearARTMarkType.Point:

                        // Point marks get the generic ClickHandlerMGR, which is still given the
                        // mark, rather than a class of their own.
                        Z = new Annotations.ART.ClickHandlerMGR(P, mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Point.Count; ++nIndex1)
                        {
                            this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Point[nIndex1]));
                        }
                        break; 


                    case ImGearARTMarkType.Polygon:

                        Z = new Annotations.ART.PolygonEA(P, (ImGearARTPolygon)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Polygon.Count; ++nIndex1)
                        {
                            int itemsCount = this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Polygon[nIndex1]));
                        }
                        break;

                    case ImGearARTMarkType.Polyline:

                        Z = new Annotations.ART.PolylineEA(P, (ImGearARTPolyline)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Polyline.Count; ++nIndex1)
                        {
                            int itemsCount = this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Polyline[nIndex1]));
                        }
                        break;

                        
                    case ImGearARTMarkType.PolyRuler:

                        Z = new Annotations.ART.PolyRulerEA(P, (ImGearARTPolyRuler)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.PolyRuler.Count; ++nIndex1)
                        {
                            this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.PolyRuler[nIndex1]));
                        }
                        break;

                    case ImGearARTMarkType.Protractor:

                        Z = new Annotations.ART.ProtractorEA(P, (ImGearARTProtractor)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Protractor.Count; ++nIndex1)
                        {
                            int itemsCount = this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Protractor[nIndex1]));
                        }
                        break;
                    case ImGearARTMarkType.Rectangle:

                        Z = new Annotations.ART.RectangleEA(P, (ImGearARTRectangle)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Rectangle.Count; ++nIndex1)
                        {
                            int itemsCount = this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Rectangle[nIndex1]));
                        }
                        break;
                    case ImGearARTMarkType.Ruler:

                        Z = new Annotations.ART.RulerEA(P, (ImGearARTRuler)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Ruler.Count; ++nIndex1)
                        {
                            int itemsCount = this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Ruler[nIndex1]));
                        }
                        break;

                    case ImGearARTMarkType.Text:

                        Z = new Annotations.ART.TextEA(P, (ImGearARTText)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.Text.Count; ++nIndex1)
                        {
                            int itemsCount = this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Text[nIndex1]));
                        }
                        break;

                    case ImGearARTMarkType.PopupText:

                        Z = new Annotations.ART.PopupTextEA(P, (ImGearARTPopupText)mark);

                        for (int nIndex1 = 0; nIndex1 < PageContextMenu.AnnotationItems.PopupText.Count; ++nIndex1)
                        {
                            int itemsCount = this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.PopupText[nIndex1]));
                        }
                        break;
                    case ImGearARTMarkType.CUSTOM:

                        // Custom marks also use ClickHandlerMGR with the mark. If Custom is null
                        // or has no entry for the mark, only the Common items follow.
                        Z = new Annotations.ART.ClickHandlerMGR(P, mark);

                        if (PageContextMenu.AnnotationItems.Custom != null)
                        {
                            // The lookup uses the mark's runtime class name without its namespace,
                            // so two custom classes with the same simple name share one entry.
                            if (PageContextMenu.AnnotationItems.Custom.ContainsKey(mark.GetType().Name))
                            {
                                ImGearCustomMarkMenuItemCollection menuItems = null;

                                if (PageContextMenu.AnnotationItems.Custom.TryGetValue(mark.GetType().Name, out menuItems))
                                {
                                    for (int nIndex = 0; nIndex < menuItems.Count; nIndex++)
                                    {
                                        int itemsCount = this.X.Items.Add(Z.BindCommands(menuItems[nIndex]));
                                    }
                                }
                            }
                        }
                        break;
                }
                // A mark type with no case leaves Z as it was. If that leaves Z null, a
                // ClickHandlerMGR without a mark is made so the Common items still have an object
                // to bind through.
                if(Z == null)
                    Z = new Annotations.ART.ClickHandlerMGR(P);

                // Common items are appended after the type-specific ones, so they sit below them
                // in the menu.
                for (int nIndex = 0; nIndex < PageContextMenu.AnnotationItems.Common.Count; nIndex++)
                {
                    this.X.Items.Add(Z.BindCommands(PageContextMenu.AnnotationItems.Common[nIndex]));
                }
            }
        }

        /// <summary>
        /// Gets the mark with which the context menu is associated.
        /// </summary>
        public ImGearARTMark ContextMenuMark
        {
            get
            {
                // Returns null whenever Z is null, which is the state after
                // BackupCurrentContextMenu has run.
                if (Z != null)
                {
                    return Z.Mark;
                }

                return null;
            }
        }


        /// <devdoc>
        /// Description:
        /// Let's user create / edit marks on context menu opening.
        /// </devdoc>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // If the menu built last time is still installed as this control's ContextMenu, the
            // menu kept in Y is restored first. This way the rebuild below reads the original menu
            // rather than a previous copy.
            if (X == ContextMenu)
            {
                BackupCurrentContextMenu();
            }
            
            // Base handlers run before anything is built; if they handle the event or there is no
            // ContextMenu, no menu is generated.
            base.OnContextMenuOpening(e);

            if (e.Handled || ContextMenu == null)
            {
                return;
            }            

            // A fresh menu is built on every opening, and the original ContextMenu is used only as
            // the source of items to clone.
            X = new ContextMenu();

            #region dc

            // Setting the original's DataContext to this control, and giving X the same value,
            // lets bindings in both menus resolve against the PageView.
            ContextMenu.DataContext = this;
            X.DataContext = ContextMenu.DataContext;

            // The position is taken relative to this control, which is the same element passed to
            // HitTestCanvas below.
            Point pt = Mouse.GetPosition(this);

            if (Display != null)
            {
                // A handle of -1 means no mark was found. It stays -1 when there is no ART page or
                // when no probe hits.
                int handle = -1;

                if (ContextMenu is ImGearPageViewContextMenu)
                {
                    if (Display.ARTPage != null)
                    {
                        ImGearARTPage artPage = (ImGearARTPage)Display.ARTPage;

                        // Nine probes are made: the pointer itself, then 1 and 2 units left and
                        // right, then 1 and 2 units up and down. For a pointer at (100, 50) the
                        // order is (100,50), (99,50), (101,50), (98,50), (102,50), (100,49),
                        // (100,51), (100,48), (100,52).
                        ImGearDoublePoint[] pts = new ImGearDoublePoint[]{
                            new ImGearDoublePoint(pt.X, pt.Y)
                            ,new ImGearDoublePoint(pt.X - 1, pt.Y)
                            ,new ImGearDoublePoint(pt.X + 1, pt.Y)
                            ,new ImGearDoublePoint(pt.X - 2, pt.Y)
                            ,new ImGearDoublePoint(pt.X + 2, pt.Y)
                            ,new ImGearDoublePoint(pt.X, pt.Y - 1)
                            ,new ImGearDoublePoint(pt.X, pt.Y + 1)
                            ,new ImGearDoublePoint(pt.X, pt.Y - 2)
                            ,new ImGearDoublePoint(pt.X, pt.Y + 2)
                        };

                        // The first probe that returns a handle of 0 or more wins, so earlier
                        // points in the order above take precedence over later ones.
                        for (int i = 0; i < pts.Length; ++i)
                        {
                            handle = Display.HitTestCanvas(pts[i], this, Canvas, 0, 0);

                            if (handle >= 0)
                            {
                                break;
                            }
                        }

                        // If a mark is hit but annotations are unavailable, the page items are
                        // shown instead, as if nothing had been hit.
                        if (handle != -1 && AnnotationsAreAvailable())
                        {
                            SetupMenusItemsForMark(artPage, artPage.MarkGet(handle));
                        }
                        else
                        {
                            // PageItems may be null, in which case only the original menu's own
                            // items below are added.
                            if (((ImGearPageViewContextMenu)ContextMenu).PageItems != null)
                            {
                                for (int i = 0; i < ((ImGearPageViewContextMenu)ContextMenu).PageItems.Count; i++)
                                {
                                    int itemsCount = this.X.Items.Add(CloneItem(((ImGearPageViewContextMenu)ContextMenu).PageItems[i]));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without an ART page no hit test is done, and the page items are used.
                        if (((ImGearPageViewContextMenu)ContextMenu).PageItems != null)
                        {
                            for (int i = 0; i < ((ImGearPageViewContextMenu)ContextMenu).PageItems.Count; i++)
                            {
                                int itemsCount = this.X.Items.Add(CloneItem(((ImGearPageViewContextMenu)ContextMenu).PageItems[i]));
                            }
                        }
                    
                    }

                }
                
                // The original menu's own items are cloned and appended last, after the mark or
                // page items. This also runs for a plain ContextMenu that is not an
                // ImGearPageViewContextMenu, which then gets only these items.
                if (ContextMenu.Items != null)
                {
                    for (int i = 0; i < ContextMenu.Items.Count; i++)
                    {
                        int itemsCount = this.X.Items.Add(CloneItem(ContextMenu.Items[i]));
                    }
                }

                // The generated menu is put on the element that raised the event, and that
                // element's previous menu is kept in Y for BackupCurrentContextMenu to put back.
                // e.Source must be a FrameworkElement, because fe is used without a null check.
                FrameworkElement fe = e.Source as FrameworkElement;

                Y = fe.ContextMenu;
                fe.ContextMenu = X;
            }
            else
            {
                // Without a Display, the event is marked handled, which keeps the menu from
                // opening.
                e.Handled = true;
            }

            #endregion
        }

        /// <summary>
        /// Overridden function when a context menu is closing for the PageView.
        /// </summary>
        protected override void OnContextMenuClosing(ContextMenuEventArgs e)
        {
            // Restores the original menu before the base method runs, so Z and X are already
            // cleared and ContextMenuMark already returns null by then.
            BackupCurrentContextMenu();
            base.OnContextMenuClosing(e);
        }

        /// <summary>
        /// Clears Z and X and makes Y this control's ContextMenu again. It runs on closing and at
        /// the start of an opening when X is still installed. Y itself is not cleared.
        /// </summary>
        internal void BackupCurrentContextMenu()
        {
            Z = null;
            X = null;
            this.ContextMenu = Y;
        }
        #region workaround requirySuggested
        internal void PageDisplayContextMenu_CanExecute()
        {
            // AB is set to true before OnRequerySuggested is called with empty event data, so the
            // flag is already set when that call runs.
            AB = true;
            OnRequerySuggested(EventArgs.Empty);
        }
        #endregion

        #region clone context menu item
        internal void SetBindingContextMenuCheckedItem(ref MenuItem clonedMenuItem)
        {
            // Binds the item's CommandParameter two-way to the item's own IsChecked through a self
            // RelativeSource. The command therefore receives the item's current check state as a
            // bool, and setting IsChecked later also updates the parameter.
            Binding isCheckedCommand = new Binding();
            isCheckedCommand.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
            isCheckedCommand.Path = new PropertyPath(MenuItem.IsCheckedProperty);
            isCheckedCommand.Mode = BindingMode.TwoWay;
            BindingExpressionBase bindingExpression = clonedMenuItem.SetBinding(MenuItem.CommandParameterProperty, isCheckedCommand);
        }

        internal MenuItem CreateNewMenuItem(MenuItem sMenuItem)
        {
            // This changes the source item as well: its DataContext becomes this control, and that
            // value is then copied to the new item. Reference-type values such as Icon, ToolTip,
            // Style and the brushes are assigned, so both items share the same objects. Child
            // items are not copied here; CloneItem adds them.
            sMenuItem.DataContext = this;
            MenuItem newClonedMenuItem = new MenuItem();
            newClonedMenuItem.Header = sMenuItem.Header;
            newClonedMenuItem.Command = sMenuItem.Command;
            newClonedMenuItem.CommandParameter = sMenuItem.CommandParameter;
            newClonedMenuItem.AllowDrop = sMenuItem.AllowDrop;

            newClonedMenuItem.Background = sMenuItem.Background;            
            
            newClonedMenuItem.BorderBrush = sMenuItem.BorderBrush;
            newClonedMenuItem.BorderThickness = sMenuItem.BorderThickness;
            newClonedMenuItem.Clip = sMenuItem.Clip;
            newClonedMenuItem.Cursor = sMenuItem.Cursor;
            newClonedMenuItem.DataContext = sMenuItem.DataContext;
            newClonedMenuItem.DisplayMemberPath = sMenuItem.DisplayMemberPath;
    
            newClonedMenuItem.Effect = sMenuItem.Effect;
            newClonedMenuItem.FlowDirection = sMenuItem.FlowDirection;
            newClonedMenuItem.FontFamily = sMenuItem.FontFamily;
            newClonedMenuItem.FontSize = sMenuItem.FontSize;
            newClonedMenuItem.FontStretch = sMenuItem.FontStretch;
            newClonedMenuItem.FontStyle = sMenuItem.FontStyle;
            newClonedMenuItem.FontWeight = sMenuItem.FontWeight;
            // Foreground is copied only if the new item reports IsEnabled at this point, which is
            // after its Command has been assigned and before IsEnabled is copied from the source.
            if (newClonedMenuItem.IsEnabled == true)
            {
                newClonedMenuItem.Foreground = sMenuItem.Foreground;
            }          
            newClonedMenuItem.HeaderTemplate = sMenuItem.HeaderTemplate;
            newClonedMenuItem.Height = sMenuItem.Height;
            newClonedMenuItem.HorizontalAlignment = sMenuItem.HorizontalAlignment;
            newClonedMenuItem.HorizontalContentAlignment = sMenuItem.HorizontalContentAlignment;
            newClonedMenuItem.Icon = sMenuItem.Icon;
            newClonedMenuItem.IsEnabled = sMenuItem.IsEnabled;
            newClonedMenuItem.IsHitTestVisible = sMenuItem.IsHitTestVisible;
            newClonedMenuItem.ItemContainerStyle = sMenuItem.ItemContainerStyle;
            newClonedMenuItem.ItemsPanel = sMenuItem.ItemsPanel;
            newClonedMenuItem.ItemsSource = sMenuItem.ItemsSource;
            newClonedMenuItem.ItemTemplate = sMenuItem.ItemTemplate;
            newClonedMenuItem.Language = sMenuItem.Language;
            newClonedMenuItem.MaxHeight = sMenuItem.MaxHeight;
            newClonedMenuItem.MaxWidth = sMenuItem.MaxWidth;
            newClonedMenuItem.MinHeight = sMenuItem.MinHeight;
            newClonedMenuItem.MinWidth = sMenuItem.MinWidth;
            newClonedMenuItem.Opacity = sMenuItem.Opacity;
            newClonedMenuItem.OpacityMask = sMenuItem.OpacityMask;
            newClonedMenuItem.RenderTransform = sMenuItem.RenderTransform;
            newClonedMenuItem.RenderTransformOrigin = sMenuItem.RenderTransformOrigin;
            newClonedMenuItem.Style = sMenuItem.Style;
            newClonedMenuItem.TabIndex = sMenuItem.TabIndex;
            newClonedMenuItem.Tag = sMenuItem.Tag;
            // A null Template is skipped, so the new item keeps whatever template its style gives
            // it.
            if (sMenuItem.Template != null)
            {
                newClonedMenuItem.Template = sMenuItem.Template;
            }
            newClonedMenuItem.VerticalAlignment = sMenuItem.VerticalAlignment;
            newClonedMenuItem.VerticalContentAlignment = sMenuItem.VerticalContentAlignment;
            newClonedMenuItem.Visibility = sMenuItem.Visibility;          
            newClonedMenuItem.Width = sMenuItem.Width;
            // Padding is copied only when at least one side is non-zero; an all-zero Thickness
            // leaves the new item's default.
            if (sMenuItem.Padding.Bottom != 0 || sMenuItem.Padding.Left != 0 || sMenuItem.Padding.Right != 0 || sMenuItem.Padding.Top != 0) 
            {
                newClonedMenuItem.Padding = sMenuItem.Padding;
            }
            // The same non-zero rule applies to Margin.
            if (sMenuItem.Margin.Bottom != 0 || sMenuItem.Margin.Left != 0 || sMenuItem.Margin.Right != 0 || sMenuItem.Margin.Top != 0) 
            {
                newClonedMenuItem.Margin = sMenuItem.Margin;

            }
            
            newClonedMenuItem.IsCheckable = sMenuItem.IsCheckable;
            newClonedMenuItem.AlternationCount = sMenuItem.AlternationCount;
            newClonedMenuItem.BindingGroup = sMenuItem.BindingGroup;
            newClonedMenuItem.ClipToBounds = sMenuItem.ClipToBounds;
            newClonedMenuItem.CommandTarget = sMenuItem.CommandTarget;
            newClonedMenuItem.ContextMenu = sMenuItem.ContextMenu;
            newClonedMenuItem.Focusable = sMenuItem.Focusable;
            newClonedMenuItem.FocusVisualStyle = sMenuItem.FocusVisualStyle;
            newClonedMenuItem.ForceCursor = sMenuItem.ForceCursor;
            newClonedMenuItem.GroupStyleSelector = sMenuItem.GroupStyleSelector;
            newClonedMenuItem.HeaderStringFormat = sMenuItem.HeaderStringFormat;
            newClonedMenuItem.HeaderTemplateSelector = sMenuItem.HeaderTemplateSelector;
            newClonedMenuItem.InputGestureText = sMenuItem.InputGestureText;
            newClonedMenuItem.InputScope = sMenuItem.InputScope;
            // The clone starts with the source's IsChecked. SetBindingContextMenuCheckedItem may
            // later set it to true from the display state, but never sets it to false.
            newClonedMenuItem.IsChecked = sMenuItem.IsChecked;
            newClonedMenuItem.ItemBindingGroup = sMenuItem.ItemBindingGroup;
            newClonedMenuItem.ItemContainerStyleSelector = sMenuItem.ItemContainerStyleSelector;
            newClonedMenuItem.ItemStringFormat = sMenuItem.ItemStringFormat;
            newClonedMenuItem.ItemTemplateSelector = sMenuItem.ItemTemplateSelector;
            newClonedMenuItem.LayoutTransform = sMenuItem.LayoutTransform;
            newClonedMenuItem.OverridesDefaultStyle = sMenuItem.OverridesDefaultStyle;
            newClonedMenuItem.RenderSize = sMenuItem.RenderSize;
            newClonedMenuItem.SnapsToDevicePixels = sMenuItem.SnapsToDevicePixels;
            newClonedMenuItem.StaysOpenOnClick = sMenuItem.StaysOpenOnClick;
            newClonedMenuItem.ToolTip = sMenuItem.ToolTip;
            newClonedMenuItem.Uid = sMenuItem.Uid;

            return newClonedMenuItem;
        }

        internal Separator CreateNewSeparator(Separator sMenuItem)
        {
            // This mirrors CreateNewMenuItem, including setting the source's DataContext to this
            // control, for Separator elements.
            sMenuItem.DataContext = this;

            Separator newClonedMenuItem = new Separator();
            newClonedMenuItem.AllowDrop = sMenuItem.AllowDrop;

            // Background is copied only when it is non-null, so a separator without one keeps the
            // new element's default.
            if (sMenuItem.Background != null)
            {
                newClonedMenuItem.Background = sMenuItem.Background;
            }

            newClonedMenuItem.BorderBrush = sMenuItem.BorderBrush;
            newClonedMenuItem.BorderThickness = sMenuItem.BorderThickness;
            newClonedMenuItem.Clip = sMenuItem.Clip;
            newClonedMenuItem.Cursor = sMenuItem.Cursor;
            newClonedMenuItem.DataContext = sMenuItem.DataContext;
            
            newClonedMenuItem.Effect = sMenuItem.Effect;
            newClonedMenuItem.FlowDirection = sMenuItem.FlowDirection;
            newClonedMenuItem.FontFamily = sMenuItem.FontFamily;
            newClonedMenuItem.FontSize = sMenuItem.FontSize;
            newClonedMenuItem.FontStretch = sMenuItem.FontStretch;
            newClonedMenuItem.FontStyle = sMenuItem.FontStyle;
            newClonedMenuItem.FontWeight = sMenuItem.FontWeight;
            newClonedMenuItem.Foreground = sMenuItem.Foreground;
            newClonedMenuItem.Height = sMenuItem.Height;
            newClonedMenuItem.HorizontalAlignment = sMenuItem.HorizontalAlignment;
            newClonedMenuItem.HorizontalContentAlignment = sMenuItem.HorizontalContentAlignment;
            newClonedMenuItem.IsEnabled = sMenuItem.IsEnabled;
            newClonedMenuItem.IsHitTestVisible = sMenuItem.IsHitTestVisible;
            newClonedMenuItem.Language = sMenuItem.Language;
            newClonedMenuItem.MaxHeight = sMenuItem.MaxHeight;
            newClonedMenuItem.MaxWidth = sMenuItem.MaxWidth;
            newClonedMenuItem.MinHeight = sMenuItem.MinHeight;
            newClonedMenuItem.MinWidth = sMenuItem.MinWidth;
            newClonedMenuItem.Opacity = sMenuItem.Opacity;
            newClonedMenuItem.OpacityMask = sMenuItem.OpacityMask;
            newClonedMenuItem.RenderTransform = sMenuItem.RenderTransform;
            newClonedMenuItem.RenderTransformOrigin = sMenuItem.RenderTransformOrigin;
            newClonedMenuItem.Style = sMenuItem.Style;
            newClonedMenuItem.TabIndex = sMenuItem.TabIndex;
            newClonedMenuItem.Tag = sMenuItem.Tag;
            // A null Template is not copied.
            if (sMenuItem.Template != null)
            {
                newClonedMenuItem.Template = sMenuItem.Template;
            }          
            newClonedMenuItem.VerticalAlignment = sMenuItem.VerticalAlignment;
            newClonedMenuItem.VerticalContentAlignment = sMenuItem.VerticalContentAlignment;
            newClonedMenuItem.Visibility = sMenuItem.Visibility;
            newClonedMenuItem.Width = sMenuItem.Width;
            // Margin and Padding are copied only when at least one side is non-zero.
            if (sMenuItem.Margin.Bottom != 0 || sMenuItem.Margin.Left != 0 || sMenuItem.Margin.Right != 0 || sMenuItem.Margin.Top != 0)
            {
                newClonedMenuItem.Margin = sMenuItem.Margin;
            }
            if (sMenuItem.Padding.Bottom != 0 || sMenuItem.Padding.Left != 0 || sMenuItem.Padding.Right != 0 || sMenuItem.Padding.Top != 0)
            {
                newClonedMenuItem.Padding = sMenuItem.Padding;
            }

            newClonedMenuItem.BindingGroup = sMenuItem.BindingGroup;
            newClonedMenuItem.ClipToBounds = sMenuItem.ClipToBounds;
            newClonedMenuItem.ContextMenu = sMenuItem.ContextMenu;
            newClonedMenuItem.Focusable = sMenuItem.Focusable;
            newClonedMenuItem.FocusVisualStyle = sMenuItem.FocusVisualStyle;
            newClonedMenuItem.ForceCursor = sMenuItem.ForceCursor;
            newClonedMenuItem.InputScope = sMenuItem.InputScope;
            newClonedMenuItem.LayoutTransform = sMenuItem.LayoutTransform;
            newClonedMenuItem.OverridesDefaultStyle = sMenuItem.OverridesDefaultStyle;
            newClonedMenuItem.RenderSize = sMenuItem.RenderSize;
            newClonedMenuItem.SnapsToDevicePixels = sMenuItem.SnapsToDevicePixels;
            newClonedMenuItem.ToolTip = sMenuItem.ToolTip;
            newClonedMenuItem.Uid = sMenuItem.Uid;
                                                                    
            return newClonedMenuItem;
        }

        //Clone original passed menu/item and bind all the needed commands
        internal object CloneItem(object menuItem)
        {
            // A MenuItem is copied, given its check state, and then has its children copied
            // recursively, so nested submenus are reproduced at any depth.
            if (menuItem is MenuItem)
            {
                MenuItem newClonedMenuItem = CreateNewMenuItem((MenuItem)menuItem);
                
                // This calls the one-argument overload, which binds and checks only items whose
                // Command is one of the display commands it compares against.
                SetBindingContextMenuCheckedItem(newClonedMenuItem);                

                // Only MenuItem and Separator children are carried over; any other child object is
                // skipped without a placeholder, unlike at the top level.
                foreach (var item in ((MenuItem)menuItem).Items)
                {
                    if (item is MenuItem)
                    {
                        object newChildItem = CloneItem(item);
                        newClonedMenuItem.Items.Add(newChildItem);
                    }
                    else if (item is Separator)
                    {
                        newClonedMenuItem.Items.Add(CreateNewSeparator((Separator)item));
                    }
                }

                return newClonedMenuItem;
            }
            else if (menuItem is Separator)
            {
                // A top-level Separator is copied on its own.
                return CreateNewSeparator((Separator)menuItem);
            }
            else
            {
                // Any other top-level object, including null, becomes a MenuItem headed with the
                // PageViewInvalidElement string from StringRes, so each source item still produces
                // one entry.
                MenuItem invalidItem = new MenuItem();
                invalidItem.Header = StringRes.GetString(StringRes.PageViewInvalidElement);
                return invalidItem;
            }
        }
        #endregion
        /// <summary>
        /// Commands are matched by reference against this control's own command properties; items
        /// with other commands pass through unchanged. Only the antialias, resample and two scaling
        /// items get the IsChecked binding, while zoom and fit-mode items are only checked.
        /// </summary>
        internal void SetBindingContextMenuCheckedItem(MenuItem menuItem)
        {
            if (menuItem.Command == SetAntialiasCommand)
            {
                SetBindingContextMenuCheckedItem(ref menuItem);
                // The item is checked if either kind of antialiasing is on: SCALE_TO_GRAY for
                // AntiAliasing, or INTERPOLATE for ColorAntiAliasing.
                if (Display.AntiAliasing.Method == ImGearAliasModes.SCALE_TO_GRAY || Display.ColorAntiAliasing.Method == ImGearColorAliasModes.INTERPOLATE)
                {
                    menuItem.IsChecked = true;
                }
            }
            else if (menuItem.Command == SetResampleCommand)
            {
                SetBindingContextMenuCheckedItem(ref menuItem);
                // Only BILINEAR resampling checks the item; any other method leaves the copied
                // IsChecked as it was.
                if (Display.Resampling.Method == ImGearResampleModes.BILINEAR)
                {
                    menuItem.IsChecked = true;
                }
            }
            else if (menuItem.Command == ZoomCommand)
            {
                // A zoom item's parameter is a percentage, and a GetInt result of 0 or less skips
                // the check.
                int percent = GetInt(menuItem.CommandParameter);

                if (percent > 0)
                {
                    ImGearZoomInfo zoomInfo = Display.GetZoomInfo(this);

                    int iPercent = (int)(percent);
                    
                    // The item is checked only when horizontal zoom is fixed and its factor,
                    // rounded to the nearest percent, equals the parameter. A factor of 1.5 gives
                    // (int)(150 + 0.5) = 150 and matches 150; a factor of 0.333 gives (int)(33.3 +
                    // 0.5) = 33 and matches 33.
                    if (zoomInfo.Horizontal.Fixed && (int)(zoomInfo.Horizontal.Value * 100 + 0.5) == (int)(iPercent ))
                    {
                        menuItem.IsChecked = true;
                    }
                }
            }
            else if (menuItem.Command == SetFitModeCommand)
            {
                // A parameter that is not an ImGearFitModes value leaves the item unchecked by
                // this method.
                if (menuItem.CommandParameter is ImGearFitModes)
                {
                    ImGearFitModes fitMode = (ImGearFitModes)menuItem.CommandParameter;

                    ImGearZoomInfo zoomInfo = Display.GetZoomInfo(this);

                    // A fit mode counts as active only while horizontal zoom is not fixed, so
                    // under a fixed zoom no fit-mode item is checked, even if Layout.FitMode
                    // matches.
                    if (zoomInfo.Horizontal.Fixed == false)
                    {
                        if (Display.Layout.FitMode == fitMode)
                        {
                            menuItem.IsChecked = true;
                        }
                    }
                }


            }
            else if (menuItem.Command == SetImageGearScalingCommand)
            {
                SetBindingContextMenuCheckedItem(ref menuItem);
                // The item is checked by the runtime type of ImageScaleSettings:
                // ImGearNativeDisplayScaleSettings for this item, and
                // ImGearWpfDisplayScaleSettings for the next one.
                if (ImageScaleSettings is ImGearNativeDisplayScaleSettings)
                {
                    menuItem.IsChecked = true;
                }
            }
            else if (menuItem.Command == SetWPFScalingCommand)
            {
                SetBindingContextMenuCheckedItem(ref menuItem);
                if (ImageScaleSettings is ImGearWpfDisplayScaleSettings)
                {
                    menuItem.IsChecked = true;
                }
            }
        }

        #region control load

        private void InitializeManagedARTDisplay()
        {
            // P is built for this control first, because Q is constructed from P. N then gets a
            // new ImGearPresentationPageDisplay with a new ImGearARTPage. AnnotationsAreAvailable
            // calls this method at most once.
            P = new Annotations.ART.EAHandlerMGR(this);

            Q = new Annotations.ART.InputHandlerMGR(P);

            N = new ImGearPresentationPageDisplay();

            N.ARTPage = new ImGearARTPage();
        }

        /// <summary>
        /// Verifies that ImGear(R) ART(TM) is enabled and its
        /// datastructures are available.
        /// </summary>	
        public bool AnnotationsAreAvailable()
        {
            // S records that initialization was tried, and R records whether it succeeded. Only
            // the first call attempts initialization; every later call returns the cached R
            // without retrying, even after a failure.
            if (!S)
            {
                try
                {
                    InitializeManagedARTDisplay();
                    R = true;
                }
                catch
                {
                    // Any exception from initialization is swallowed and reported only as a false
                    // result.
                    R = false;
                }
                S = true;
            }

            return R;
        }

        #endregion
    }
}
