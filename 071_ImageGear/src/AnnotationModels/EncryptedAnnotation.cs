using System;

namespace AnnotationModels
{
    #region EncryptedAnnotation

    /// <summary>
    /// Represents an encryption mark in an image.
    /// </summary>
    internal class EncryptedAnnotation : HistoryActions.Mark
    {
        #region Data Declarations
        //---------------------------------------------------------
        private ImageGear.ART.XML.ImGearARTEncryptionXML encryptionXml = Palettes.ArtPageConverter.CreateEncryptionMarkXml();

        /// <summary>
        /// A non-null value means encryption is currently applied. GetZOrder reports this, and
        /// GetContext uses it to decrypt. It holds the page, region and password captured when the
        /// mark was applied.
        /// </summary>
        private PageDecryptionState decryptionState = null;
        //---------------------------------------------------------
        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Creates or initializes an encryption mark object using the information in an
        /// ImGearARTEncryptionXML structure.
        /// </summary>
        /// <param name="xml">An encryption mark XML structure.</param>
        internal EncryptedAnnotation(ImageGear.ART.XML.ImGearARTEncryptionXML xml) :
            base(Palettes.ConversionCode.Encryption)
        {
            // The XML built by the field initializer is discarded. The caller's instance is used
            // directly, so later changes through this mark show up in the caller's object too.
            this.encryptionXml = xml;
        }

        /// <summary>
        /// Creates or initializes an encryption mark from stored file data.
        /// </summary>
        /// <param name="header">The stored mark data.</param>
        internal EncryptedAnnotation(AnnotationCollections.FileHeader header) :
            base(Palettes.ConversionCode.Encryption)
        {
            // This relies on the field initializer having already created the XML. Bounds are set
            // before the entries are read because the region built below comes from these bounds.
            this.encryptionXml.Bounds = Palettes.ArtPageConverter.ToRectXml(header.Bounds);

            // Every entry is scanned. If the header holds more than one MaskedBlockRecord, the
            // last one's password and method win.
            foreach (AnnotationCollections.NamedRecord entry in header.Entries)
            {
                if (entry.Record is Annotations.MaskedBlockRecord)
                {
                    Annotations.MaskedBlockRecord record = (Annotations.MaskedBlockRecord)entry.Record;
                    // The payload is kept as raw bytes. TryUndo decodes it as ASCII and trims it
                    // whenever the password is read.
                    this.encryptionXml.Data.Password = record.Payload;
                    this.encryptionXml.Data.Method = record.Header;

                    // The mark is treated as already applied only when the header carries a raster
                    // page. The region is the mark's current bounds, and the password is the one
                    // just decoded from the record.
                    if (header.RasterPage != null)
                        this.decryptionState = new PageDecryptionState(header.RasterPage, new ImageGear.Core.ImGearROIRectangle(this.GetUserData(), this.GetValueText(),
                            this.HasHistory(), this.HasFuture()), this.TryUndo());
                }
            }
        }

        /// <summary>
        /// Creates or initializes an encryption mark instance.
        /// </summary>
        /// <param name="bounds">The bounds and location of the encryption mark.</param>
        /// <param name="password">The password.</param>
        public EncryptedAnnotation(ImageGear.Core.IImGearRectangle bounds, string password) :
            base(Palettes.ConversionCode.Encryption)
        {
            // The Data object is replaced before the password is set, because RaisePropertyChanged
            // writes into Data.Password.
            this.encryptionXml.Bounds = Palettes.ArtPageConverter.ToRectXml(bounds);
            this.encryptionXml.Data = Palettes.ArtPageConverter.CreateEncryptionXml();

            // A null password is rejected here, so construction fails. A valid one raises an
            // attribute change while the object is still being built.
            this.RaisePropertyChanged(password);
        }
        //---------------------------------------------------------
        #endregion

        #region Methods

        internal ImageGear.ART.XML.ImGearARTEncryptionXML TryRedo()
        {
            // This returns the live XML object, not a copy. Changing it changes this mark.
            return this.encryptionXml;
        }

        internal override object GetValueObject()
        {
            // The stored value of this mark is its encryption XML.
            return this.TryRedo();
        }

        /// <summary>
        /// This writes the bounds, then one MaskedBlockRecord holding the raw password bytes and
        /// the method. This is the record the file-header constructor reads back.
        /// </summary>
        internal override void FillData(AnnotationCollections.FileHeader header)
        {
            header.Bounds = Palettes.ArtPageConverter.ToRectangle(this.encryptionXml.Bounds);

            Annotations.MaskedBlockRecord record = new Annotations.MaskedBlockRecord();
            record.Payload = this.encryptionXml.Data.Password;
            record.Header = this.encryptionXml.Data.Method;
            header.AddEntry(Resources.ResourceStrings.Rb(), record);
        }

        /// <summary>
        /// Gets the data format of an encryption mark.
        /// </summary>
        public override Palettes.DataFormat State()
        {
            // The format is always Default. Access is still checked first, so reading without read
            // access fails.
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return Palettes.DataFormat.Default;
        }

        /// <summary>
        /// Gets whether encryption is currently applied to an image.
        /// </summary>
        public bool GetZOrder()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            // This is true from ApplyToPage, or from loading a header with a raster page, until
            // GetContext runs.
            return this.decryptionState != null;
        }

        /// <summary>
        /// Applies encryption to the image associated with an encryption mark.
        /// </summary>
        /// <param name="page">The image from which to create an encryption mark.</param>
        public void ApplyToPage(ImageGear.Core.ImGearPage page)
        {
            // Pages that are not raster pages are ignored without error, and no state is recorded.
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            if (page is ImageGear.Core.ImGearRasterPage)
            {
                ImageGear.Core.ImGearRasterPage samplePage = (ImageGear.Core.ImGearRasterPage)page;
                // Any region applied earlier is decrypted first and the state cleared, so a second
                // apply does not stack encryption on top of the first.
                this.GetContext();

                // The caller's region of interest is saved here and put back after encryption, so
                // the page's ROI is unchanged once this returns.
                ImageGear.Core.ImGearROI oldRoi = samplePage.ROI;
                samplePage.ROI = new ImageGear.Core.ImGearROIRectangle(this.GetUserData(), this.GetValueText(),
                    this.HasHistory(), this.HasFuture());

                // With a null or empty password, Encrypt is skipped. State is still recorded
                // below, so GetZOrder then reports true even though no pixels changed.
                string password = this.TryUndo();

                if ((password != null) && (password.Length > 0))
                    ImageGear.Processing.ImGearRasterProcessing.Encrypt(samplePage,
                        this.TryUndo());

                // The ROI and password are captured now. Later moves or password changes do not
                // alter what GetContext decrypts.
                this.decryptionState = new PageDecryptionState(samplePage, samplePage.ROI, this.TryUndo());
                samplePage.ROI = oldRoi;
            }
        }

        /// <summary>
        /// Decrypts the image associated with an encryption mark.
        /// </summary>
        public void GetContext()
        {
            // This needs edit access even when nothing is applied and the call does nothing.
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            if (this.decryptionState != null)
            {
                // The region used at encryption time is set back on the page, and it stays set
                // after decryption.
                this.decryptionState.page.ROI = this.decryptionState.roi;

                string password = this.decryptionState.password;

                // The empty check and Decrypt both use the password captured when the mark was
                // applied.
                if ((password != null) && (password.Length > 0))
                    ImageGear.Processing.ImGearRasterProcessing.Decrypt(this.decryptionState.page,
                        this.decryptionState.password);

                // The state is cleared whether or not Decrypt ran, so GetZOrder now reports false.
                this.decryptionState = null;
            }
        }

        internal override void SetKind(Palettes.ConversionCode kind)
        {
            // The kind is stored as its integer value. GetKind casts it back.
            this.encryptionXml.Mark.Type = (int)kind;
        }

        /// <summary>
        /// Moves an encryption mark position its contents horizontally and/or vertically
        /// by a certain number of coordinate units.
        /// </summary>
        /// <param name="dx">The number of units by which to shift the
        /// encryption mark horizontally.</param>
        /// <param name="dy">The number of units by which to shift the
        /// encryption mark vertically.</param>
        public override void MoveTo(int dx, int dy)
        {
            this.Validate(Annotations.Attributes.AccessFlags.StyleAccess());

            // The left and top updates run between the base HasHistory and HasFuture calls.
            base.HasHistory();
            // Each setter raises its own attribute change only when its value differs. A move of
            // (0, 5) raises only the top change.
            this.SetZOrder(this.GetUserData() + dx);
            this.SetTop(this.GetValueText() + dy);
            base.HasFuture();

            // The position event fires even when both offsets are zero.
            this.OnPositionChanged(dx, dy);
        }

        /// <summary>
        /// Rotates an encryption mark around a point.
        /// </summary>
        /// <param name="point">The rotation point.</param>
        /// <param name="values">Rotation direction and angle.</param>
        public override void Rotate(ImageGear.Core.ImGearPoint point, ImageGear.Core.ImGearRotationValues values)
        {
            // The rotated rectangle is worked out on a copy. It is then pushed through the setters
            // so each changed edge raises its own change.
            ImageGear.Core.ImGearRectangle m = Palettes.ArtPageConverter.ToRectangle(this.encryptionXml.Bounds);
            m = HistoryActions.Mark.RotateRectangle(point, m, values);

            base.HasHistory();
            this.SetZOrder(m.Left);
            this.SetTop(m.Top);
            this.SetWidth(m.Width);
            this.SetHeight(m.Height);
            base.HasFuture();

            this.OnRotated(point, values);
        }

        /// <summary>
        /// Flips an encryption mark around a line.
        /// </summary>
        /// <param name="point">A point on the flip line.</param> 
        /// <param name="flipMode">The flip direction.</param> 
        public override void Flip(ImageGear.Core.ImGearPoint point, ImageGear.Core.ImGearFlipModes flipMode)
        {
            // Flipping follows the same copy-then-set pattern as Rotate.
            ImageGear.Core.ImGearRectangle m = Palettes.ArtPageConverter.ToRectangle(this.encryptionXml.Bounds);
            m = HistoryActions.Mark.FlipRectangle(point, m, flipMode);

            base.HasHistory();
            this.SetZOrder(m.Left);
            this.SetTop(m.Top);
            this.SetWidth(m.Width);
            this.SetHeight(m.Height);
            base.HasFuture();

            this.OnFlipped(point, flipMode);
        }

        /// <summary>
        /// Resizes an encryption mark by a specified amount in the horizontal and
        /// vertical directions.
        /// </summary>
        /// <param name="width">The horizontal resize factor.</param> 
        /// <param name="height">The vertical resize factor.</param> 
        public override void Scale(double width, double height)
        {
            // The result of base.TryUndo decides whether base.TryRedo runs after the bounds are
            // replaced.
            bool reapply = base.TryUndo();
            ImageGear.Core.ImGearRectangle newRect = Palettes.ArtPageConverter.ToRectangle(this.encryptionXml.Bounds);
            // The scale factors apply to the rectangle as a whole. The four setters below then
            // raise a change only for each edge that actually differs.
            newRect = HistoryActions.Mark.ScaleRectangle(newRect, width, height);

            this.SetZOrder(newRect.Left);
            this.SetTop(newRect.Top);
            this.SetWidth(newRect.Width);
            this.SetHeight(newRect.Height);

            if (reapply)
                base.TryRedo();

            this.OnScaled(width, height);
        }

        /// <summary>
        /// Sets the status of the bounds of an encryption mark to Visible or Hidden.
        /// </summary>
        /// <param name="visible">Encryption mark bounds visibility status: true for visible, false for hidden.</param>
        public override void SetVisible(bool visible)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            // Setting the same visibility again is a no-op and raises no event.
            if (this.encryptionXml.Mark.Visible != visible)
            {
                // The previous value is read before it is overwritten, because the change event
                // needs both values.
                bool prevVisible = this.IsVisible();
                this.encryptionXml.Mark.Visible = visible;
                this.OnAttributeChanged(Resources.ResourceStrings.EI(), prevVisible, visible);
            }
        }

        /// <summary>
        /// Gets the status of the bounds of an encryption mark: Visible or Hidden.
        /// </summary>
        /// <value>The bounds visibility status.</value>
        public override bool IsVisible()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return this.encryptionXml.Mark.Visible;
        }

        internal override void Reset()
        {
            // Marks without XML or a Mark element are skipped, leaving no user data saved.
            if ((this.encryptionXml != null) && (this.encryptionXml.Mark != null))
            {
                // The text from base GetValueText is copied into the XML before SaveUserData
                // stores it.
                this.encryptionXml.Mark.UserData = base.GetValueText();
                this.SaveUserData(this.encryptionXml.Mark);
            }
        }

        internal override void ApplyState(AnnotationCollections.ViewerEventHolder holder)
        {
            // The cached value is cleared every time, even when no user data exists to restore.
            this.cachedValue = null;

            // Null or empty user data leaves the value unset and skips LoadUserData.
            if ((this.encryptionXml != null) && (this.encryptionXml.Mark != null) && (this.encryptionXml.Mark.UserData != null) &&
                (this.encryptionXml.Mark.UserData.Length > 0))
            {
                this.SetValueFromText(this.encryptionXml.Mark.UserData);
                this.LoadUserData(this.encryptionXml.Mark);
            }
        }

        /// <summary>
        /// Gets the left edge of the rectangle that represents the bounds of an
        /// encryption mark.
        /// </summary>
        /// <value>The left edge of the rectangle that represents the bounds.</value>
        public int GetUserData()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // This getter returns the left edge (X).
            return this.encryptionXml.Bounds.X;
        }

        /// <summary>
        /// Sets the left edge of the rectangle that represents the bounds of an
        /// encryption mark.
        /// </summary>
        /// <param name="left">The left edge of the rectangle that represents the bounds.</param>
        public void SetZOrder(int left)
        {
            this.Validate(Annotations.Attributes.AccessFlags.StyleAccess());

            // An unchanged value raises no event.
            if (this.encryptionXml.Bounds.X != left)
            {
                int prevLeft = this.GetUserData();
                this.encryptionXml.Bounds.X = left;
                this.OnAttributeChanged(Resources.ResourceStrings.Re(), prevLeft, left);
            }
        }

        /// <summary>
        /// Gets the top edge of the rectangle that represents the bounds of an
        /// encryption mark.
        /// </summary>
        /// <value>The top edge of the rectangle that represents the bounds.</value>
        public int GetValueText()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // This getter returns the top edge (Y).
            return this.encryptionXml.Bounds.Y;
        }

        /// <summary>
        /// Sets the top edge of the rectangle that represents the bounds of an
        /// encryption mark.
        /// </summary>
        /// <param name="top">The top edge of the rectangle that represents the bounds.</param>
        public void SetTop(int top)
        {
            this.Validate(Annotations.Attributes.AccessFlags.StyleAccess());

            if (this.encryptionXml.Bounds.Y != top)
            {
                int prevTop = this.GetValueText();
                this.encryptionXml.Bounds.Y = top;
                this.OnAttributeChanged(Resources.ResourceStrings.DV(), prevTop, top);
            }
        }

        /// <summary>
        /// Gets the width of the rectangle that represents the bounds of an
        /// encryption mark.
        /// </summary>
        /// <value>The width of the rectangle that represents the bounds.</value>
        public int HasHistory()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // This getter returns the width.
            return this.encryptionXml.Bounds.Width;
        }

        /// <summary>
        /// Sets the width of the rectangle that represents the bounds of an
        /// encryption mark.
        /// </summary>
        /// <param name="width">The width of the rectangle that represents the bounds.</param>
        public void SetWidth(int width)
        {
            this.Validate(Annotations.Attributes.AccessFlags.LayoutAccess());

            if (this.encryptionXml.Bounds.Width != width)
            {
                int prevWidth = this.HasHistory();
                this.encryptionXml.Bounds.Width = width;
                this.OnAttributeChanged(Resources.ResourceStrings.Ep(), prevWidth, width);
            }
        }

        /// <summary>
        /// Gets the height of the rectangle that represents the bounds of an
        /// encryption mark.
        /// </summary>
        /// <value>The height of the rectangle that represents the bounds.</value>
        public int HasFuture()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // This getter returns the height.
            return this.encryptionXml.Bounds.Height;
        }

        /// <summary>
        /// Sets the height of the rectangle that represents the bounds of an
        /// encryption mark.
        /// </summary>
        /// <param name="height">The height of the rectangle that represents the bounds.</param>
        public void SetHeight(int height)
        {
            this.Validate(Annotations.Attributes.AccessFlags.LayoutAccess());

            if (this.encryptionXml.Bounds.Height != height)
            {
                int prevHeight = this.HasFuture();
                this.encryptionXml.Bounds.Height = height;
                this.OnAttributeChanged(Resources.ResourceStrings.EQ(), prevHeight, height);
            }
        }

        /// <summary>
        /// Gets the rectangle that represents the bounds of an encryption mark.
        /// </summary>
        public override ImageGear.Core.ImGearRectangle GetBounds()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // A new rectangle is built on each call, so changing it does not move the mark.
            return new ImageGear.Core.ImGearRectangle(this.GetUserData(), this.GetValueText(), this.HasHistory(), this.HasFuture());
        }

        /// <summary>
        /// Gets the type of mark that represents an encryption mark.
        /// </summary>
        public override Palettes.ConversionCode GetKind()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // The stored integer is cast back without any range check.
            return (Palettes.ConversionCode)this.encryptionXml.Mark.Type;
        }

        /// <summary>
        /// Gets the password used to decrypt an image.
        /// </summary>
        /// <value>The decryption password.</value>
        public string TryUndo()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // This is the password returned when no password bytes are stored.
            string password = Resources.ResourceStrings.j();

            if (this.encryptionXml.Data.Password != null)
            {
                password = System.Text.Encoding.ASCII.GetString(this.encryptionXml.Data.Password);
                // Characters from the qZ resource string are trimmed from both ends of the decoded
                // text.
                password = password.Trim(Resources.ResourceStrings.qZ().ToCharArray());
            }

            return password;
        }

        /// <summary>
        /// Sets the password used to encrypt an image.
        /// </summary>
        /// <param name="password">The encryption password.</param>
        public void RaisePropertyChanged(string password)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            // A null password raises PARAMETER_HAS_INVALID_VALUE. An empty string is accepted and
            // later makes Encrypt and Decrypt be skipped.
            if(password == null)
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
                    Resources.ResourceStrings.Vq());

            // ASCII encoding turns each non-ASCII character into '?', so "pässword" is stored as
            // "p?ssword".
            byte[] encodedPassword = System.Text.Encoding.ASCII.GetBytes(password);

            // GetBytes returns a new array, so this reference comparison always sees a difference.
            // The change event fires on every call, even for the same password.
            if (this.encryptionXml.Data.Password != encodedPassword)
            {
                // The previous password is decoded before the bytes are replaced, so the event
                // carries both old and new text.
                string prevPassword = this.TryUndo();
                this.encryptionXml.Data.Password = encodedPassword;
                this.OnAttributeChanged(Resources.ResourceStrings.VR(), prevPassword, password);
            }
        }

        /// <summary>
        /// Stores encrypted image information.
        /// </summary>
        private class PageDecryptionState
        {
            /// <summary>
            /// These fields are set once by the constructor and read only by GetContext.
            /// </summary>
            public ImageGear.Core.ImGearRasterPage page = null;
            public ImageGear.Core.ImGearROI roi = null;
            public string password = Resources.ResourceStrings.j();

            public PageDecryptionState(ImageGear.Core.ImGearRasterPage page, ImageGear.Core.ImGearROI roi, string password)
            {
                this.page = page;
                this.roi = roi;
                this.password = password;
            }
        }
        //---------------------------------------------------------
        #endregion
    }
    #endregion
}
