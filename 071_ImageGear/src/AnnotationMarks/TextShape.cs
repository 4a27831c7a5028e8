/*
 * Wraps an ImGearARTTextXML record as an editable text annotation mark, exposing its bounds,
 * alignment, text, colours, font, border, pin and callout through accessors that read and write
 * that record in place. Getters pass Validate with read access, and setters pass it with edit,
 * style or layout access. Most setters then compare, capture the old value, write, call a flag
 * method on the mark's InternalData when it implements IFlagSet, and report through
 * OnAttributeChanged. FillData and the FileHeader constructor convert to and from the header form.
 * MoveTo, Rotate, Flip and Scale rework the geometry through the same setters.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using ImageGear.ART.XML;
using ImageGear.Core;
using Annotations;
using Annotations.Attributes;
using AnnotationCollections;
using App.ByteConversion;
using HistoryActions;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationMarks
{
    /// <summary>
    /// The mark's persistent state lives in textXml; displayText and updateState are the only other
    /// fields, and the accessors below write through to textXml rather than keeping their own
    /// copies.
    /// </summary>
    internal class TextShape : Mark, IStyleProperties
    {
        /// <summary>
        /// Two-state value kept in updateState; within this class it is only stored and returned,
        /// never branched on.
        /// </summary>
        internal enum UpdateState2
        {
            Idle = 0,
            Busy = 1
        }

        /// <summary>
        /// Cached text used when TextType is Direction.a. LoadDisplayText fills it with either the
        /// contents of the file named by Text or Text itself, and the DisplayText getter returns it
        /// in that mode.
        /// </summary>
        private string displayText;

        /// <summary>
        /// Written only through UpdateState and read only through GetZOrder, with no access
        /// validation on either.
        /// </summary>
        private UpdateState2 updateState;

        /// <summary>
        /// The backing record. The initializer gives the FileHeader and public constructors a fresh
        /// record to fill, while the ImGearARTTextXML constructor replaces it with the record it is
        /// given.
        /// </summary>
        private ImGearARTTextXML textXml = ArtPageConverter.CreateTextXml();

        /// <summary>
        /// Checks read access and then reports a fixed DataFormat.A; the result does not depend on
        /// the record.
        /// </summary>
        public override DataFormat State()
        {
                this.Validate(AccessFlags.ReadAccess());
                return DataFormat.A;
        }

        /// <summary>
        /// Returns updateState without calling Validate, unlike the public getters.
        /// </summary>
        internal UpdateState2 GetZOrder()
        {
            return this.updateState;
        }

        internal void UpdateState(UpdateState2 state)
        {
            this.updateState = state;
        }

        /// <summary>
        /// Returns the left edge, Bounds.X. Rotate and Flip use it with GetValueText to turn the
        /// callout's offset into an absolute point.
        /// </summary>
        public int GetUserData()
        {
            this.Validate(AccessFlags.ReadAccess());
            return this.textXml.Bounds.X;
        }

        /// <summary>
        /// Sets Bounds.X after a style-access check. An equal value returns early, so no flag is
        /// set and no event is raised. The old value is read before the write so that
        /// OnAttributeChanged receives both ends of the change.
        /// </summary>
        public void SetZOrder(int left)
        {
            this.Validate(AccessFlags.StyleAccess());
            if (this.textXml.Bounds.X != left)
            {
                int oldLeft = this.GetUserData();
                this.textXml.Bounds.X = left;
                // The flag call happens only when the mark's InternalData implements IFlagSet;
                // otherwise the change is still stored and reported, just not flagged.
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ac(true);
                }
                this.OnAttributeChanged(ResourceStrings.Re(), oldLeft, left);
            }
        }

        /// <summary>
        /// Returns the top edge, Bounds.Y.
        /// </summary>
        public int GetValueText()
        {
            this.Validate(AccessFlags.ReadAccess());
            return this.textXml.Bounds.Y;
        }

        /// <summary>
        /// Same compare, write, flag and notify sequence as SetZOrder, applied to Bounds.Y and
        /// using the same ac flag call.
        /// </summary>
        public void Top(int top)
        {
            this.Validate(AccessFlags.StyleAccess());
            if (this.textXml.Bounds.Y != top)
            {
                int oldTop = this.GetValueText();
                this.textXml.Bounds.Y = top;
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ac(true);
                }
                this.OnAttributeChanged(ResourceStrings.DV(), oldTop, top);
            }
        }

        /// <summary>
        /// Returns Bounds.Width.
        /// </summary>
        public int HasHistory()
        {
            this.Validate(AccessFlags.ReadAccess());
            return this.textXml.Bounds.Width;
        }

        /// <summary>
        /// Requires layout access. While AutoSize is on, the call is ignored entirely, so a width
        /// passed in by Rotate, Flip or Scale does not take effect. A changed width calls aD(true),
        /// the same call the Text and TextType setters make when AutoSize is on.
        /// </summary>
        public void Width(int width)
        {
            this.Validate(AccessFlags.LayoutAccess());
            if (!this.textXml.AutoSize && this.textXml.Bounds.Width != width)
            {
                int oldWidth = this.HasHistory();
                this.textXml.Bounds.Width = width;
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.aD(true);
                }
                this.OnAttributeChanged(ResourceStrings.Ep(), oldWidth, width);
            }
        }

        /// <summary>
        /// Returns Bounds.Height.
        /// </summary>
        public int HasFuture()
        {
            this.Validate(AccessFlags.ReadAccess());
            return this.textXml.Bounds.Height;
        }

        /// <summary>
        /// Mirrors Width, including the AutoSize guard, but checks style access instead of layout
        /// access.
        /// </summary>
        public void Height(int height)
        {
            this.Validate(AccessFlags.StyleAccess());
            if (!this.textXml.AutoSize && this.textXml.Bounds.Height != height)
            {
                int oldHeight = this.HasFuture();
                this.textXml.Bounds.Height = height;
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.aD(true);
                }
                this.OnAttributeChanged(ResourceStrings.EQ(), oldHeight, height);
            }
        }

        /// <summary>
        /// Visibility is stored on the Mark sub-record, not on the text record itself.
        /// </summary>
        public override bool IsVisible()
        {
            this.Validate(AccessFlags.ReadAccess());
            return this.textXml.Mark.Visible;
        }

        /// <summary>
        /// Changing visibility requires edit access, and an unchanged value raises nothing.
        /// </summary>
        public override void SetVisible(bool visible)
        {
            this.Validate(AccessFlags.EditAccess());
            if (this.textXml.Mark.Visible != visible)
            {
                bool oldVisible = this.IsVisible();
                this.textXml.Mark.Visible = visible;
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ad(true);
                }
                this.OnAttributeChanged(ResourceStrings.EI(), oldVisible, visible);
            }
        }

        /// <summary>
        /// Casts the mark's stored Type integer straight to ConversionCode with no range check, so
        /// whatever SetKind wrote comes back as is.
        /// </summary>
        public override ConversionCode GetKind()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (ConversionCode)this.textXml.Mark.Type;
        }

        /// <summary>
        /// Returns the stored Orientation integer cast to ImGearOrientationModes. Rotate and Flip
        /// read the same field directly before computing a new orientation.
        /// </summary>
        public ImGearOrientationModes TryUndo()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (ImGearOrientationModes)this.textXml.Orientation;
        }

        /// <summary>
        /// Stores the orientation as its integer value and calls aE(true) when it changes.
        /// </summary>
        public void Orientation(ImGearOrientationModes orientation)
        {
            this.Validate(AccessFlags.EditAccess());
            if (this.textXml.Orientation != (int)orientation)
            {
                ImGearOrientationModes oldOrientation = this.TryUndo();
                this.textXml.Orientation = (int)orientation;
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.aE(true);
                }
                this.OnAttributeChanged(ResourceStrings.GF(), oldOrientation, orientation);
            }
        }

        /// <summary>
        /// Alignment packs two values into one integer. Bits 4 to 7 (mask 240) hold the ToolFlags
        /// part returned here, and bits 0 to 3 (mask 15) hold the AnchorPoint part returned by
        /// GetContext. For a stored Alignment of 33, this returns 32 and GetContext returns 1.
        /// </summary>
        public ToolFlags TryRedo()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (ToolFlags)(this.textXml.Alignment & 240);
        }

        /// <summary>
        /// Rebuilds Alignment by OR-ing the current low part from GetContext with the new value, so
        /// the vertical part is kept. For example, a stored 33 with alignment 16 becomes 1 | 16 =
        /// 17.
        /// </summary>
        public void HorizontalAlignment(ToolFlags alignment)
        {
            this.Validate(AccessFlags.EditAccess());
            if (this.textXml.Alignment != (int)alignment)
            {
                ToolFlags oldAlignment = this.TryRedo();
                this.textXml.Alignment = (int)this.GetContext() | (int)alignment;
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ae(true);
                }
                this.OnAttributeChanged(ResourceStrings.Vt(), oldAlignment, alignment);
            }
        }

        /// <summary>
        /// Returns the low four bits of Alignment.
        /// </summary>
        public AnchorPoint GetContext()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (AnchorPoint)(this.textXml.Alignment & 15);
        }

        /// <summary>
        /// Keeps the high part from TryRedo and ORs in the new low part. For example, a stored 33
        /// with alignment 2 becomes 32 | 2 = 34.
        /// </summary>
        public void VerticalAlignment(AnchorPoint alignment)
        {
            this.Validate(AccessFlags.EditAccess());
            if (this.textXml.Alignment != (int)alignment)
            {
                AnchorPoint oldAlignment = this.GetContext();
                this.textXml.Alignment = (int)this.TryRedo() | (int)alignment;
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ae(true);
                }
                this.OnAttributeChanged(ResourceStrings.VU(), oldAlignment, alignment);
            }
        }

        /// <summary>
        /// Returns the AutoSize flag. The Text and TextType setters use it to decide whether a
        /// change also calls aD(true), and Width and Height refuse changes while it is true.
        /// </summary>
        public bool IsLicensed()
        {
            this.Validate(AccessFlags.ReadAccess());
            return this.textXml.AutoSize;
        }

        /// <summary>
        /// Unlike most setters, this writes and raises OnAttributeChanged even when the value is
        /// unchanged, and it calls no flag method on the mark's InternalData.
        /// </summary>
        public void AutoSize(bool autoSize)
        {
            this.Validate(AccessFlags.EditAccess());
            bool oldAutoSize = this.IsLicensed();
            this.textXml.AutoSize = autoSize;
            this.OnAttributeChanged(ResourceStrings.vh(), oldAutoSize, autoSize);
        }

        /// <summary>
        /// Returns a LayoutKey built from Padding in Left, Top, Right, Bottom order, or the default
        /// LayoutKey when no padding record exists yet.
        /// </summary>
        public LayoutKey GetData()
        {
            this.Validate(AccessFlags.ReadAccess());
            if (this.textXml.Padding != null)
            {
                return new LayoutKey(this.textXml.Padding.Left, this.textXml.Padding.Top, this.textXml.Padding.Right, this.textXml.Padding.Bottom);
            }
            return default(LayoutKey);
        }

        /// <summary>
        /// Captures the old padding through GetData before creating a padding record on first use,
        /// so the first call reports the default LayoutKey as the old value. It writes all four
        /// sides and raises the event unconditionally, with no flag call.
        /// </summary>
        public void Padding(LayoutKey padding)
        {
            this.Validate(AccessFlags.EditAccess());
            LayoutKey oldPadding = this.GetData();
            if (this.textXml.Padding == null)
            {
                this.textXml.Padding = new ImGearARTXMLthickness();
            }
            this.textXml.Padding.Left = padding.Second;
            this.textXml.Padding.Top = padding.Fourth;
            this.textXml.Padding.Right = padding.Third;
            this.textXml.Padding.Bottom = padding.First;
            this.OnAttributeChanged(ResourceStrings.Oh(), oldPadding, padding);
        }

        /// <summary>
        /// Raw text of the annotation. The setter writes the record first and only then reloads
        /// display text, because LoadDisplayText reads this.Text; in the other order the cache
        /// would hold the previous value.
        /// </summary>
        public string Text
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return this.textXml.Text;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                if (this.textXml.Text != value)
                {
                    string oldText = this.Text;
                    this.textXml.Text = value;
                    // In Direction.a mode, display text is recomputed from the new Text, which
                    // LoadDisplayText tries to open as a file path.
                    if (this.TextType == Direction.a)
                    {
                        this.LoadDisplayText();
                    }
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.aF(true);
                        // With AutoSize on, a text change also calls aD(true), the same call Width
                        // and Height make when they change the size.
                        if (this.IsLicensed())
                        {
                            flags.aD(true);
                        }
                    }
                    this.OnAttributeChanged(ResourceStrings.nB(), oldText, value);
                }
            }
        }

        /// <summary>
        /// In Direction.a mode the getter returns the cached displayText; in any other mode it
        /// returns Text.
        /// </summary>
        public string DisplayText
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                if (this.TextType == Direction.a)
                {
                    return this.displayText;
                }
                return this.Text;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                // The early-out compares the value against Text. In Direction.a mode only the
                // cache changes and Text is left alone. Otherwise the value goes through the Text
                // setter, which raises its own event before this setter raises a second one.
                if (this.Text != value)
                {
                    string oldText = this.DisplayText;
                    if (this.TextType == Direction.a)
                    {
                        this.displayText = value;
                    }
                    else
                    {
                        this.Text = value;
                    }
                    this.OnAttributeChanged(ResourceStrings.vI(), oldText, value);
                }
            }
        }

        /// <summary>
        /// TextType is stored as an integer on the record. The setter writes it before testing for
        /// Direction.a, so switching into that mode loads display text from the current Text. It
        /// makes the same flag calls as the Text setter.
        /// </summary>
        public Direction TextType
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return (Direction)this.textXml.TextType;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                if (this.textXml.TextType != (int)value)
                {
                    Direction oldType = this.TextType;
                    this.textXml.TextType = (int)value;
                    if (this.TextType == Direction.a)
                    {
                        this.LoadDisplayText();
                    }
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.aF(true);
                        if (this.IsLicensed())
                        {
                            flags.aD(true);
                        }
                    }
                    this.OnAttributeChanged(ResourceStrings.vi(), oldType, value);
                }
            }
        }

        /// <summary>
        /// Converts between the record's ImGearARTXMLrgb and IImGearRGBQuad through
        /// ArtPageConverter on every get and set.
        /// </summary>
        public IImGearRGBQuad TextColor
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return ArtPageConverter.ToRgbQuad(this.textXml.TextColor);
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                ImGearARTXMLrgb color = ArtPageConverter.ToRgbXml(value);
                // The object casts make this a reference comparison between the converted colour
                // and the stored one, not a comparison of channel values.
                if ((object)this.textXml.TextColor != (object)color)
                {
                    IImGearRGBQuad oldColor = this.TextColor;
                    this.textXml.TextColor = color;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.af(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.VJ(), oldColor, value);
                }
            }
        }

        /// <summary>
        /// Converts the stored Bounds record to an ImGearRectangle.
        /// </summary>
        public override ImGearRectangle GetBounds()
        {
            this.Validate(AccessFlags.ReadAccess());
            return ArtPageConverter.ToRectangle(this.textXml.Bounds);
        }

        /// <summary>
        /// Grows the rectangle to include the callout point, which is stored as an offset from the
        /// top-left corner. For example, bounds 100,50 to 200,120 with a callout of 150,90 give
        /// Left 100, Top 50, Right max(200, 250) = 250 and Bottom max(120, 140) = 140.
        /// </summary>
        public override ImGearRectangle GetDisplayBounds()
        {
            this.Validate(AccessFlags.ReadAccess());
            ImGearRectangle bounds = this.GetBounds();
            if (this.Callout != null)
            {
                bounds.Left = Math.Min(bounds.Left, bounds.Left + this.Callout.X);
                bounds.Top = Math.Min(bounds.Top, bounds.Top + this.Callout.Y);
                bounds.Right = Math.Max(bounds.Right, bounds.Left + this.Callout.X);
                bounds.Bottom = Math.Max(bounds.Bottom, bounds.Top + this.Callout.Y);
            }
            return bounds;
        }

        /// <summary>
        /// Same conversion and reference comparison as TextColor, applied to FillColor, with
        /// aG(true) as its flag call.
        /// </summary>
        public IImGearRGBQuad FillColor
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return ArtPageConverter.ToRgbQuad(this.textXml.FillColor);
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                ImGearARTXMLrgb color = ArtPageConverter.ToRgbXml(value);
                if ((object)this.textXml.FillColor != (object)color)
                {
                    IImGearRGBQuad oldColor = this.FillColor;
                    this.textXml.FillColor = color;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.aG(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.Vi(), oldColor, value);
                }
            }
        }

        /// <summary>
        /// Each get wraps the stored border line via WrapLine and subscribes this mark's two
        /// handlers to the result, so events raised by the returned wrapper reach
        /// OnBorderPropertyChanged and OnBorderChanged.
        /// </summary>
        public LineAnnotation Border
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                LineAnnotation border = ArtPageConverter.WrapLine(this.textXml.Border);
                if (border != null)
                {
                    border.PropertyChanged += new PropertyChangedEventHandler(this.OnBorderPropertyChanged);
                    border.AddChangeHandler(new GroupChangedHandler(this.OnBorderChanged));
                }
                return border;
            }
            // A non-null value replaces the border only if its underlying line is a different
            // object, and null clears an existing border. Both branches capture the old border
            // through the getter and call ag(true).
            set
            {
                this.Validate(AccessFlags.EditAccess());
                if (value != null)
                {
                    if ((object)this.textXml.Border != (object)value.line)
                    {
                        LineAnnotation oldBorder = this.Border;
                        this.textXml.Border = value.line;
                        IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                        if (flags != null)
                        {
                            flags.ag(true);
                        }
                        this.OnAttributeChanged(ResourceStrings.Vp(), oldBorder, value);
                    }
                }
                else if (this.textXml.Border != null)
                {
                    LineAnnotation oldBorder = this.Border;
                    this.textXml.Border = null;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.ag(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.Vp(), oldBorder, value);
                }
            }
        }

        /// <summary>
        /// Acts only when the sender still wraps the current border line, so a wrapper whose line
        /// has since been replaced or cleared changes nothing here.
        /// </summary>
        private void OnBorderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((object)((LineAnnotation)sender).line == (object)this.textXml.Border)
            {
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ag(true);
                }
                this.RaisePropertyChanged(ResourceStrings.Vp());
            }
        }

        /// <summary>
        /// Forwards a nested border change under a compound attribute name, the prefix from
        /// ResourceStrings.VQ() followed by the inner property name. The inner event's Key and
        /// Value are passed as the old and new values.
        /// </summary>
        private void OnBorderChanged(object sender, PropertyChangeArgs e)
        {
            if ((object)((LineAnnotation)sender).line == (object)this.textXml.Border)
            {
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ag(true);
                }
                this.OnAttributeChanged(ResourceStrings.VQ() + e.PropertyName, e.Key, e.Value);
            }
        }

        /// <summary>
        /// Wraps the stored pin and subscribes OnPinPropertyChanged and OnPinChanged to the
        /// wrapper. It returns null when WrapPin does.
        /// </summary>
        public PinViewModel Pin()
        {
            this.Validate(AccessFlags.ReadAccess());
            PinViewModel pin = ArtPageConverter.WrapPin(this.textXml.Pin);
            if (pin != null)
            {
                pin.PropertyChanged += new PropertyChangedEventHandler(this.OnPinPropertyChanged);
                pin.AddChangeHandler(new GroupChangedHandler(this.OnPinChanged));
            }
            return pin;
        }

        /// <summary>
        /// Follows the same reference check and null-clearing rule as the Border setter, with
        /// ai(true) as the flag call. The constructors pass their pin argument through here.
        /// </summary>
        public void ApplyState(PinViewModel pin)
        {
            this.Validate(AccessFlags.EditAccess());
            if (pin != null)
            {
                if ((object)this.textXml.Pin != (object)pin.pin)
                {
                    PinViewModel oldPin = this.Pin();
                    this.textXml.Pin = pin.pin;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.ai(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.vM(), oldPin, pin);
                }
            }
            else if (this.textXml.Pin != null)
            {
                PinViewModel oldPin = this.Pin();
                this.textXml.Pin = null;
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ai(true);
                }
                this.OnAttributeChanged(ResourceStrings.vM(), oldPin, pin);
            }
        }

		// IStyleProperties reads the pin through Pin() and sets it through ApplyState.
		PinViewModel IStyleProperties.Pin { get { return Pin(); } set { ApplyState(value); } }

        /// <summary>
        /// Applies the same stale-wrapper filter as the border handlers, this time to the pin.
        /// </summary>
        private void OnPinPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((object)((PinViewModel)sender).pin == (object)this.textXml.Pin)
            {
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ai(true);
                }
                this.RaisePropertyChanged(ResourceStrings.vM());
            }
        }

        /// <summary>
        /// Forwards nested pin changes with the prefix from ResourceStrings.vm(), mirroring
        /// OnBorderChanged.
        /// </summary>
        private void OnPinChanged(object sender, PropertyChangeArgs e)
        {
            if ((object)((PinViewModel)sender).pin == (object)this.textXml.Pin)
            {
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ai(true);
                }
                this.OnAttributeChanged(ResourceStrings.vm() + e.PropertyName, e.Key, e.Value);
            }
        }

        /// <summary>
        /// Callout follows the Border pattern, using AddChanged in place of AddChangeHandler and
        /// aJ(true) as the flag call. Its X and Y are offsets from the bounds' top-left corner,
        /// which is how GetDisplayBounds, Rotate and Flip treat them.
        /// </summary>
        public CalloutViewModel Callout
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                CalloutViewModel callout = ArtPageConverter.WrapCallout(this.textXml.Callout);
                if (callout != null)
                {
                    callout.PropertyChanged += new PropertyChangedEventHandler(this.OnCalloutPropertyChanged);
                    callout.AddChanged(new GroupChangedHandler(this.OnCalloutChanged));
                }
                return callout;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                if (value != null)
                {
                    if ((object)this.textXml.Callout != (object)value.Callout)
                    {
                        CalloutViewModel oldCallout = this.Callout;
                        this.textXml.Callout = value.Callout;
                        IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                        if (flags != null)
                        {
                            flags.aJ(true);
                        }
                        this.OnAttributeChanged(ResourceStrings.Vl(), oldCallout, value);
                    }
                }
                else if (this.textXml.Callout != null)
                {
                    CalloutViewModel oldCallout = this.Callout;
                    this.textXml.Callout = null;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.aJ(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.Vl(), oldCallout, value);
                }
            }
        }

        /// <summary>
        /// Ignores events from wrappers that no longer wrap the current callout.
        /// </summary>
        private void OnCalloutPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((object)((CalloutViewModel)sender).Callout == (object)this.textXml.Callout)
            {
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.aJ(true);
                }
                this.RaisePropertyChanged(ResourceStrings.Vl());
            }
        }

        /// <summary>
        /// Forwards nested callout changes with the prefix from ResourceStrings.VM().
        /// </summary>
        private void OnCalloutChanged(object sender, PropertyChangeArgs e)
        {
            if ((object)((CalloutViewModel)sender).Callout == (object)this.textXml.Callout)
            {
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.aJ(true);
                }
                this.OnAttributeChanged(ResourceStrings.VM() + e.PropertyName, e.Key, e.Value);
            }
        }

        /// <summary>
        /// Opacity is stored as an integer. FillData sets the header's ValueA to 1 for any value
        /// below 255.
        /// </summary>
        public int Opacity
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return this.textXml.Opacity;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                if (this.textXml.Opacity != value)
                {
                    int oldOpacity = this.Opacity;
                    this.textXml.Opacity = value;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.aH(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.lZ(), oldOpacity, value);
                }
            }
        }

        /// <summary>
        /// A negative stored TextOpacity makes the getter fall back to Opacity, so a stored -1 with
        /// Opacity 200 reads as 200.
        /// </summary>
        public int TextOpacity
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                if (this.textXml.TextOpacity >= 0)
                {
                    return this.textXml.TextOpacity;
                }
                return this.Opacity;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                // The setter compares and reports the raw stored value, so the old value in the
                // event can be negative even when the getter returned the Opacity fallback.
                if (this.textXml.TextOpacity != value)
                {
                    int oldOpacity = this.textXml.TextOpacity;
                    this.textXml.TextOpacity = value;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.ah(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.vJ(), oldOpacity, value);
                }
            }
        }

        /// <summary>
        /// Kept on the record as a byte that the setter writes as 0 or 1; any non-zero byte already
        /// stored reads as true.
        /// </summary>
        public bool BorderShading
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return this.textXml.BorderShading != 0;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                byte shading = (byte)(value ? 1 : 0);
                // A stored non-zero byte other than 1 differs from 1, so setting true rewrites it
                // to 1 and raises an event even though the getter already returned true.
                if (this.textXml.BorderShading != shading)
                {
                    bool oldShading = this.BorderShading;
                    this.textXml.BorderShading = shading;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.ag(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.vN(), oldShading, value);
                }
            }
        }

        /// <summary>
        /// The font properties read and write the record's Font sub-record directly and share the
        /// aI(true) flag call.
        /// </summary>
        public string FontName
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return this.textXml.Font.Name;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                if (this.textXml.Font.Name != value)
                {
                    string oldName = this.FontName;
                    this.textXml.Font.Name = value;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.aI(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.Vj(), oldName, value);
                }
            }
        }

        /// <summary>
        /// Uses exact float comparison, so any difference counts as a change. Scale also writes
        /// through this setter.
        /// </summary>
        public float FontSize
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return this.textXml.Font.Size;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                if (this.textXml.Font.Size != value)
                {
                    float oldSize = this.FontSize;
                    this.textXml.Font.Size = value;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.aI(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.VK(), oldSize, value);
                }
            }
        }

        /// <summary>
        /// Font style is held as an integer and cast to Capabilities without validation.
        /// </summary>
        public Capabilities FontStyle
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return (Capabilities)this.textXml.Font.Style;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                if (this.textXml.Font.Style != (int)value)
                {
                    Capabilities oldStyle = this.FontStyle;
                    this.textXml.Font.Style = (int)value;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.aI(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.Vk(), oldStyle, value);
                }
            }
        }

        public bool FontDisablePpm
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return this.textXml.Font.DisablePPM;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                if (this.textXml.Font.DisablePPM != value)
                {
                    bool oldValue = this.FontDisablePpm;
                    this.textXml.Font.DisablePPM = value;
                    IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                    if (flags != null)
                    {
                        flags.aI(true);
                    }
                    this.OnAttributeChanged(ResourceStrings.VL(), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Stores the trimming mode as an integer. Unlike the other edit setters, it makes no flag
        /// call on the mark's InternalData.
        /// </summary>
        public Orientation TextTrimming
        {
            get
            {
                this.Validate(AccessFlags.ReadAccess());
                return (Orientation)this.textXml.TextTrimming;
            }
            set
            {
                this.Validate(AccessFlags.EditAccess());
                if (this.textXml.TextTrimming != (int)value)
                {
                    Orientation oldTrimming = this.TextTrimming;
                    this.textXml.TextTrimming = (int)value;
                    this.OnAttributeChanged(ResourceStrings.vj(), oldTrimming, value);
                }
            }
        }

        /// <summary>
        /// Wraps an existing record as is, replacing the initializer's record. Only the display
        /// text cache is computed and no setter runs, so no change events are raised here.
        /// </summary>
        internal TextShape(ImGearARTTextXML textXml)
            : base(ConversionCode.q)
        {
            this.textXml = textXml;
            if (this.TextType == Direction.a)
            {
                this.LoadDisplayText();
            }
        }

        /// <summary>
        /// Writes this mark into a FileHeader: bounds, the text colour as the primary palette,
        /// border width and style in ValueC and ValueD, the font, the text as a NameRecord, and the
        /// callout point as a one-point PointArrayRecord.
        /// </summary>
        internal override void FillData(FileHeader header)
        {
            header.Bounds = ArtPageConverter.ToRectangle(this.textXml.Bounds);
            header.Palette = new ImGearRGBQuad(this.TextColor);
            if (this.Border != null)
            {
                header.ValueC = this.Border.Width;
                header.ValueD = (int)this.Border.Style;
            }
            // Palette choice: with no pin, or a pin without a colour, a non-null fill colour moves
            // into Palette and the text colour into SecondPalette. Otherwise the pin colour goes
            // to SecondPalette and Palette keeps the text colour.
            if (this.Pin() == null || this.Pin().Color == null)
            {
                if (this.FillColor != null)
                {
                    header.Palette = new ImGearRGBQuad(this.FillColor);
                    header.SecondPalette = new ImGearRGBQuad(this.TextColor);
                }
            }
            else
            {
                header.SecondPalette = new ImGearRGBQuad(this.Pin().Color);
            }
            // Only a marker is written: any opacity below 255 becomes ValueA = 1, so the exact
            // level is not carried in the header.
            if (this.Opacity < 255)
            {
                header.ValueA = 1;
            }
            ArtPageConverter.ApplyFontXml(this.textXml.Font, header);
            NameRecord nameRecord = new NameRecord();
            nameRecord.Text = this.Text;
            header.AddEntry(ResourceStrings.RC(), nameRecord);
            // A callout line width overwrites the border width already written to ValueC, since
            // both share that slot.
            if (this.textXml.Callout != null)
            {
                if (this.Callout.Line != null)
                {
                    header.ValueC = this.Callout.Line.Width;
                }
                // The stored point is the raw callout offset, not an absolute position.
                PointArrayRecord pointRecord = new PointArrayRecord(1);
                pointRecord.Points[0].X = this.textXml.Callout.X;
                pointRecord.Points[0].Y = this.textXml.Callout.Y;
                header.AddEntry(ResourceStrings.Rb(), pointRecord);
            }
        }

        /// <summary>
        /// Rebuilds a mark from a FileHeader, mirroring FillData: bounds first, then colours chosen
        /// by header.Kind, then font, opacity, text and callout. Most properties go through their
        /// public setters, so each runs Validate and raises its change event during construction.
        /// </summary>
        internal TextShape(FileHeader header)
            : base(ConversionCode.q)
        {
            this.textXml.Bounds = ArtPageConverter.ToRectXml(header.Bounds);
            ConversionCode kind = (ConversionCode)header.Kind;
            // Most listed kinds take Palette as the text colour. Kinds not listed leave the
            // colours as the record was created.
            switch (kind)
            {
                case ConversionCode.Stamp:
                    this.TextColor = header.Palette;
                    break;
                case ConversionCode.Text2:
                    this.TextColor = header.Palette;
                    break;
                case ConversionCode.Freeform:
                    this.TextColor = header.Palette;
                    break;
                // Kind F: Palette becomes the fill, SecondPalette the text, and a black border is
                // built from ValueC and ValueD. A zero width becomes 1, and the bounds shrink by
                // the border width, so a 100 by 50 header with width 0 yields a 99 by 49 box with
                // border width 1.
                case ConversionCode.F:
                    this.FillColor = header.Palette;
                    this.TextColor = header.SecondPalette;
                    this.textXml.Border = ArtPageConverter.CreateLineXmlWithStyle(header.ValueC, header.ValueD, new ImGearRGBQuad(0, 0, 0));
                    this.BorderShading = true;
                    if (this.textXml.Border.Width == 0)
                    {
                        this.textXml.Border.Width = 1;
                    }
                    this.textXml.Bounds.Width -= this.textXml.Border.Width;
                    this.textXml.Bounds.Height -= this.textXml.Border.Width;
                    break;
                // Kind M: SecondPalette becomes the colour of a newly created pin.
                case ConversionCode.M:
                    this.TextColor = header.Palette;
                    this.textXml.Pin = ArtPageConverter.CreatePinXmlWithColor(0, header.SecondPalette);
                    break;
                case ConversionCode.o:
                    this.TextColor = header.Palette;
                    break;
            }
            this.textXml.Font = ArtPageConverter.ToFontXml(header);
            // Any non-zero ValueA sets Opacity to FileHeader.MaxEntries, which is the only level
            // this path can restore.
            if (header.ValueA != 0)
            {
                this.Opacity = FileHeader.MaxEntries;
            }
            // Records are applied in order, so a later NameRecord overwrites an earlier one's text
            // and a later point array replaces the callout. Only the first point of each array is
            // used.
            foreach (NamedRecord record in header.dns)
            {
                NameRecord nameRecord = record.Record as NameRecord;
                if (nameRecord != null)
                {
                    this.Text = nameRecord.Text;
                }
                PointArrayRecord pointRecord = record.Record as PointArrayRecord;
                if (pointRecord != null)
                {
                    // The callout line reuses the header's Palette, ValueC width and ValueD style,
                    // which are the slots FillData fills.
                    this.textXml.Callout = ArtPageConverter.CreateCalloutXmlWithLine(0, pointRecord.Points[0].X, pointRecord.Points[0].Y, new LineAnnotation(header.Palette, header.ValueC, (PaperSize)header.ValueD));
                }
            }
            // Loaded after Text is set, because in Direction.a mode the header's text is tried as
            // a file path.
            if (this.TextType == Direction.a)
            {
                this.LoadDisplayText();
            }
        }

        /// <summary>
        /// Starts from the initializer's record and sets only bounds, text colour and text through
        /// their setters. Every other property keeps the record's initial value.
        /// </summary>
        public TextShape(IImGearRectangle bounds, string text, IImGearRGBQuad textColor)
            : base(ConversionCode.q)
        {
            this.textXml.Bounds = ArtPageConverter.ToRectXml(bounds);
            this.TextColor = textColor;
            this.Text = text;
            if (this.TextType == Direction.a)
            {
                this.LoadDisplayText();
            }
        }

        /// <summary>
        /// Applies each argument through its setter, so each raises its own change event. TextType
        /// is set after Text, so switching into Direction.a loads display text from the new Text.
        /// </summary>
        public TextShape(IImGearRectangle bounds, string text, IImGearRGBQuad textColor, Direction textType, int textOpacity, IImGearRGBQuad fillColor, LineAnnotation border, bool borderShading, int opacity, string fontName, float fontSize, Capabilities fontStyle, PinViewModel pin, CalloutViewModel callout)
            : base(ConversionCode.q)
        {
            this.textXml.Bounds = ArtPageConverter.ToRectXml(bounds);
            this.TextColor = textColor;
            this.Text = text;
            this.TextType = textType;
            this.TextOpacity = textOpacity;
            this.FillColor = fillColor;
            this.Border = border;
            this.BorderShading = borderShading;
            this.Opacity = opacity;
            this.FontName = fontName;
            this.FontSize = fontSize;
            this.FontStyle = fontStyle;
            this.ApplyState(pin);
            this.Callout = callout;
            if (this.TextType == Direction.a)
            {
                this.LoadDisplayText();
            }
        }

        /// <summary>
        /// Returns the live record rather than a copy; changes made through it bypass Validate, the
        /// flag calls and the change events.
        /// </summary>
        internal ImGearARTTextXML GetCategory()
        {
            return this.textXml;
        }

        /// <summary>
        /// Gives the base class access to the same live record.
        /// </summary>
        internal override object GetValueObject()
        {
            return this.GetCategory();
        }

        /// <summary>
        /// Treats Text as a possible file path. If a file exists there, its whole contents decoded
        /// as UTF-8 become the display text; otherwise, or if anything throws, Text itself is used.
        /// A null Text makes File.Exists return false, which leaves displayText null.
        /// </summary>
        private void LoadDisplayText()
        {
            try
            {
                if (File.Exists(this.Text))
                {
                    using (FileStream fileStream = File.OpenRead(this.Text))
                    {
                        byte[] array = new byte[fileStream.Length];
                        UTF8Encoding uTF8Encoding = new UTF8Encoding(true);
                        fileStream.Read(array, 0, array.Length);
                        this.displayText = uTF8Encoding.GetString(array);
                        return;
                    }
                }
                this.displayText = this.Text;
            }
            catch (Exception)
            {
                this.displayText = this.Text;
            }
        }

        /// <summary>
        /// Writes the kind straight into the Mark sub-record without Validate, a flag call or an
        /// event. GetKind reads it back.
        /// </summary>
        internal override void SetKind(ConversionCode kind)
        {
            this.textXml.Mark.Type = (int)kind;
        }

        /// <summary>
        /// Copies the base class's text form into the mark's UserData and then passes the mark to
        /// SaveUserData, so ApplyState(ViewerEventHolder) can later restore from it.
        /// </summary>
        internal override void Reset()
        {
            if (this.textXml != null && this.textXml.Mark != null)
            {
                this.textXml.Mark.UserData = base.GetValueText();
                this.SaveUserData(this.textXml.Mark);
            }
        }

        /// <summary>
        /// Clears dit, then restores only when the mark holds non-empty UserData: the text goes to
        /// SetValueFromText before LoadUserData reads the mark. Null or empty UserData leaves
        /// everything but dit untouched.
        /// </summary>
        internal override void ApplyState(ViewerEventHolder holder)
        {
            this.dit = null;
            if (this.textXml != null && this.textXml.Mark != null && this.textXml.Mark.UserData != null && this.textXml.Mark.UserData.Length > 0)
            {
                this.SetValueFromText(this.textXml.Mark.UserData);
                this.LoadUserData(this.textXml.Mark);
            }
        }

        /// <summary>
        /// Writes all four bounds directly, skipping Validate, the flag calls and the events, and
        /// ignoring AutoSize. The per-field comparisons only avoid writing identical values.
        /// </summary>
        internal void SetBounds(int left, int top, int width, int height)
        {
            if (this.textXml.Bounds.X != left)
            {
                this.textXml.Bounds.X = left;
            }
            if (this.textXml.Bounds.Y != top)
            {
                this.textXml.Bounds.Y = top;
            }
            if (this.textXml.Bounds.Width != width)
            {
                this.textXml.Bounds.Width = width;
            }
            if (this.textXml.Bounds.Height != height)
            {
                this.textXml.Bounds.Height = height;
            }
        }

        /// <summary>
        /// Offsets the position by dx and dy rather than moving to absolute coordinates. Each axis
        /// raises a property change only when its delta is non-zero, ac(true) is called once if
        /// either delta is, and OnPositionChanged runs even for a zero move.
        /// </summary>
        public override void MoveTo(int dx, int dy)
        {
            this.Validate(AccessFlags.StyleAccess());
            this.textXml.Bounds.X += dx;
            this.textXml.Bounds.Y += dy;
            if (dx != 0)
            {
                this.RaisePropertyChanged(ResourceStrings.Re());
            }
            if (dy != 0)
            {
                this.RaisePropertyChanged(ResourceStrings.DV());
            }
            if (dx != 0 || dy != 0)
            {
                IFlagSet flags = this.textXml.Mark.InternalData as IFlagSet;
                if (flags != null)
                {
                    flags.ac(true);
                }
            }
            this.OnPositionChanged(dx, dy);
        }

        /// <summary>
        /// The callout offset is made absolute using the old left and top, transformed with the
        /// rectangle, then stored relative to the new corner. For example, bounds at 100,50 with
        /// offset 30,20 give the point 130,70; if rotation moves it to 200,90 and the new rectangle
        /// starts at 180,40, the stored offset becomes 20,50.
        /// </summary>
        public override void Rotate(ImGearPoint origin, ImGearRotationValues rotation)
        {
            ImGearRectangle a = ArtPageConverter.ToRectangle(this.textXml.Bounds);
            a = Mark.RotateRectangle(origin, a, rotation);
            if (this.textXml.Callout != null)
            {
                ImGearPoint point = ArtPageConverter.CreatePoint(this.GetUserData() + this.textXml.Callout.X, this.GetValueText() + this.textXml.Callout.Y);
                point = Mark.RotatePoint(origin, point, rotation);
                this.textXml.Callout.X = point.X - a.Left;
                this.textXml.Callout.Y = point.Y - a.Top;
            }
            // The setters below run between base.HasHistory() and base.HasFuture(), after the
            // callout offset has already been written directly. Width and Height still ignore the
            // new size while AutoSize is on.
            base.HasHistory();
            this.SetZOrder(a.Left);
            this.Top(a.Top);
            this.Width(a.Width);
            this.Height(a.Height);
            // The new orientation comes from RotateOrientation applied to the stored value and
            // goes through the Orientation setter, so it is flagged and reported.
            this.Orientation(Mark.RotateOrientation((ImGearOrientationModes)this.textXml.Orientation, rotation));
            base.HasFuture();
            this.OnRotated(origin, rotation);
        }

        /// <summary>
        /// Follows the same steps as Rotate using the flip helpers: the callout point is made
        /// absolute, flipped, and stored relative to the flipped rectangle's corner before the
        /// bound and orientation setters run.
        /// </summary>
        public override void Flip(ImGearPoint origin, ImGearFlipModes flip)
        {
            ImGearRectangle a = ArtPageConverter.ToRectangle(this.textXml.Bounds);
            a = Mark.FlipRectangle(origin, a, flip);
            if (this.textXml.Callout != null)
            {
                ImGearPoint point = ArtPageConverter.CreatePoint(this.GetUserData() + this.textXml.Callout.X, this.GetValueText() + this.textXml.Callout.Y);
                point = Mark.FlipPoint(origin, point, flip);
                this.textXml.Callout.X = point.X - a.Left;
                this.textXml.Callout.Y = point.Y - a.Top;
            }
            base.HasHistory();
            this.SetZOrder(a.Left);
            this.Top(a.Top);
            this.Width(a.Width);
            this.Height(a.Height);
            this.Orientation(Mark.FlipOrientation((ImGearOrientationModes)this.textXml.Orientation, flip));
            base.HasFuture();
            this.OnFlipped(origin, flip);
        }

        /// <summary>
        /// Scales the bounds, font size, padding, border width, and the callout's offset and line
        /// width by dx and dy.
        /// </summary>
        public override void Scale(double dx, double dy)
        {
            // base.TryUndo() is read before any change, and base.TryRedo() is called at the end
            // only when that value was true.
            bool useEvenSize = base.TryUndo();
            ImGearRectangle a = ArtPageConverter.ToRectangle(this.textXml.Bounds);
            a = Mark.ScaleRectangle(a, dx, dy);
            this.SetZOrder(a.Left);
            this.Top(a.Top);
            this.Width(a.Width);
            this.Height(a.Height);
            // Font size goes through the FontSize setter, so it is flagged and reported like any
            // other edit.
            this.FontSize = Mark.ScaleValue(this.textXml.Font.Size, dx, dy);
            if (this.textXml.Padding != null)
            {
                this.Padding(new LayoutKey(Mark.ScaleLength((float)this.textXml.Padding.Left, dx, dy), Mark.ScaleLength((float)this.textXml.Padding.Top, dx, dy), Mark.ScaleLength((float)this.textXml.Padding.Right, dx, dy), Mark.ScaleLength((float)this.textXml.Padding.Bottom, dx, dy)));
            }
            if (this.textXml.Border != null)
            {
                // The border width and the callout values are written through wrappers returned by
                // the Border and Callout getters, not on the record directly.
                this.Border.Width = Mark.ScaleLength((float)this.textXml.Border.Width, dx, dy);
            }
            if (this.textXml.Callout != null)
            {
                // The callout offset is scaled as a vector on its own; unlike in Rotate and Flip,
                // it is not made absolute first.
                ImGearPoint point = new ImGearPoint(this.textXml.Callout.X, this.textXml.Callout.Y);
                point = Mark.ScalePoint(point, dx, dy);
                this.Callout.X = point.X;
                this.Callout.Y = point.Y;
                if (this.textXml.Callout.Line != null)
                {
                    this.Callout.Line.Width = Mark.ScaleLength((float)this.textXml.Callout.Line.Width, dx, dy);
                }
            }
            if (useEvenSize)
            {
                base.TryRedo();
            }
            this.OnScaled(dx, dy);
        }
    }
}
