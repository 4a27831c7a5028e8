using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Controls.Annotations.ART
{
    /// <summary>
    /// The mark editor behind a mark's context menu: binds the menu's template items for the mark
    /// and applies the menu's commands to it. This plain editor serves marks without properties of
    /// their own (points, custom marks) and the common items; the editors of the other mark types
    /// derive from it and apply the properties their marks have. A property a mark lacks is left
    /// alone.
    /// </summary>
    internal class ClickHandlerMGR
    {
        protected readonly EAHandlerMGR Manager;
        private readonly ImGearARTMark mark;

        public ClickHandlerMGR(EAHandlerMGR manager)
            : this(manager, null)
        {
        }

        public ClickHandlerMGR(EAHandlerMGR manager, ImGearARTMark mark)
        {
            this.Manager = manager;
            this.mark = mark;
        }

        /// <summary>
        /// The mark the menu was opened on (null for the plain handler).
        /// </summary>
        public ImGearARTMark Mark
        {
            get { return mark; }
        }

        /// <summary>
        /// Returns a copy of a template menu item with its commands and checked states bound to the
        /// page view, ready to be added to the built menu.
        /// </summary>
        public object BindCommands(object item)
        {
            return Manager.View.CloneItem(item);
        }

        public virtual ImGearARTLineHeadType MarkStartHeadType { set { } }
        public virtual ImGearARTLineHeadType MarkEndHeadType { set { } }
        public virtual ImGearARTPenStyle MarkPenStyle { set { } }
        public virtual int MarkPrecision { set { } }
        public virtual ImGearOrientationModes MarkOrientation { set { } }
        public virtual ImGearFitModes MarkImageFitMode { set { } }
        public virtual bool MarkClosed { set { } }
        public virtual int MarkStartLength { set { } }
        public virtual int MarkEndLength { set { } }
        public virtual bool MarkTextBorderShading { set { } }
        public virtual ImGearARTPinAlignment MarkPinAlignment { set { } }

        /// <summary>
        /// Redraws the marks after the mark was changed.
        /// </summary>
        protected void Changed()
        {
            Manager.Refresh();
        }

        /// <summary>
        /// Gives a bordered mark's border the pen style.
        /// </summary>
        protected static ImGearARTBorder WithStyle(ImGearARTBorder border, ImGearARTPenStyle style)
        {
            border.Style = style;
            return border;
        }
    }
}
