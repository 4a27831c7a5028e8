/*
 * Models a rectangular encryption annotation whose bounds, password bytes and method live in an
 * encryption XML object. Encrypt runs ImGearRasterProcessing.Encrypt over that rectangle of a
 * raster page and records the page, region and password in a private EncryptionInfo. Decrypt uses
 * that record to undo the change and then discards it, and Applied reports whether such a record
 * exists. Encrypt always calls Decrypt first, so an earlier encryption is undone before the new
 * one is applied. Getters check View rights, and setters check Move, Resize or Edit rights. The
 * mark draws nothing itself and is hit only inside its bounds.
 */
using System;
using System.Text;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Processing;
using ImageGear.ART;
using ImageGear.ART.XML;
namespace ImageGear.ART
{
    /// <summary>
    /// Represents the IImGearARTEncryption object.
    /// </summary>
    public class ImGearARTEncryption : ImGearARTMark
    {
        /// <summary>
        /// Snapshot taken when encryption is applied: the page, the region and the password used,
        /// so Decrypt still works after the mark's Password or bounds change.
        /// </summary>
        class EncryptionInfo
        {
            public ImGearRasterPage RasterPage;
            public ImGearROI ROI;
            public string Password = "";

            public EncryptionInfo(ImGearRasterPage _rasterPage, ImGearROI _rasterROI,
                string _password)
            {
                RasterPage = _rasterPage;
                ROI = _rasterROI;
                Password = _password;
            }
        }

        /// <summary>
        /// Non-null exactly while an encryption is applied: Encrypt sets it, Decrypt clears it, and
        /// the mark-info constructor may set it on load.
        /// </summary>
        EncryptionInfo m_EncryptionInfo;
        ImGearARTEncryptionXML m_encryptionXML = A.F.CreateXMLencryptionMark();

        /// <summary>
        /// Adopts the given XML as the mark's state; a mark built this way starts unapplied because
        /// no EncryptionInfo is made.
        /// </summary>
        internal ImGearARTEncryption(ImGearARTEncryptionXML ann)
            : base(ImGearARTMarkType.ENCRYPTION)
        {
            m_encryptionXML = ann;
        }

        internal ImGearARTEncryption(ImGearARTMarkInfo ann)
            : base(ImGearARTMarkType.ENCRYPTION)
        {
            // The bounds are stored first because the EncryptionInfo below builds its region from
            // X, Y, Width and Height, which read them.
            m_encryptionXML.Bounds = A.F.CreateXMLRect(ann.Bounds);
            // Each ImResEncryptionData holder overwrites the password and method, so with several
            // holders the last one wins; holders of other types are ignored.
            foreach (WSXML.ImGearWSXMLdataholder pair in ann.dataHolders)
            {
                if (pair.data is ImResEncryptionData)
                {
                    ImResEncryptionData data = (ImResEncryptionData)pair.data;
                    m_encryptionXML.Data.Password = data.Password;
                    m_encryptionXML.Data.Method = data.EncryptionMethod;
                    // When EB is set, the mark starts out as applied and records the password just
                    // stored, so a later Decrypt runs on that page.
                    if (ann.EB != null)
                    {
                        m_EncryptionInfo = new EncryptionInfo(ann.EB,
                            new ImGearROIRectangle(this.X, this.Y, this.Width, this.Height), this.Password);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new ART encryption.
        /// </summary>
        /// <param name="rect">A rectangle.</param>
        /// <param name="password">The password to use to
        /// encrypt or decrypt the area defined by the rectangle.</param>

        public ImGearARTEncryption(IImGearRectangle rect, string password)
            : base(ImGearARTMarkType.ENCRYPTION)
        {
            m_encryptionXML.Bounds = A.F.CreateXMLRect(rect);
            // Data is replaced with a fresh object before Password is assigned, because the setter
            // writes into Data.
            m_encryptionXML.Data = A.F.CreateXMLencryption();
            // The password goes through the setter, so a null password throws ERR_INVALIDPARAM and
            // a change event is raised.
            Password = password;
        }

        /// <summary>
        /// Gets the selection type of the ART mark.
        /// </summary>
        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);
                return ImGearARTSelectionType.Rectangle;
            }
        }
        /// <summary>
        /// Gets whether this ART rectangle is applied.
        /// </summary>
        public bool Applied
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);
                // True only between Encrypt and Decrypt, or after loading from mark info with EB
                // set; changing Password does not affect it.
                return (m_EncryptionInfo != null);
            }
        }

        /// <summary>
        /// Gets and sets the x dimension of the upper left
        /// corner of this ART encryption area.
        /// </summary>
        public int X
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return m_encryptionXML.Bounds.X;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Move);
                // Unlike the ellipse, these setters record no change-tracker flags and only raise
                // the event. Moving the bounds after Encrypt does not move the applied region.
                if (m_encryptionXML.Bounds.X != value)
                {
                    int nOld = this.X;
                    m_encryptionXML.Bounds.X = value;
                    OnPropertyChanged("X", nOld, value);
                }
            }
        }

        /// <summary>
        /// Gets and sets the y dimension of the upper left
        /// corner of this ART encryption area.
        /// </summary>
        public int Y
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return m_encryptionXML.Bounds.Y;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Move);
                if (m_encryptionXML.Bounds.Y != value)
                {
                    int nOld = this.Y;
                    m_encryptionXML.Bounds.Y = value;
                    OnPropertyChanged("Y", nOld, value);
                }
            }
        }
        /// <summary>
        /// Gets or sets the width of this ART encryption area.
        /// </summary>
        public int Width
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return m_encryptionXML.Bounds.Width;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Resize);
                if (m_encryptionXML.Bounds.Width != value)
                {
                    int nOld = this.Width;
                    m_encryptionXML.Bounds.Width = value;
                    OnPropertyChanged("Width", nOld, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of this ART encryption area.
        /// </summary>
        public int Height
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return m_encryptionXML.Bounds.Height;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Resize);
                if (m_encryptionXML.Bounds.Height != value)
                {
                    int nOld = this.Height;
                    m_encryptionXML.Bounds.Height = value;
                    OnPropertyChanged("Height", nOld, value);
                }
            }
        }

        /// <summary>
        /// Gets and sets whether this ART rectangle
        /// is visible.
        /// </summary>
        public override bool Visible
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return m_encryptionXML.Mark.Visible;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Edit);
                if (m_encryptionXML.Mark.Visible != value)
                {
                    bool nOld = this.Visible;
                    m_encryptionXML.Mark.Visible = value;
                    OnPropertyChanged("Visible", nOld, value);
                }
            }
        }
        /// <summary>
        /// Gets the type of this ART mark.
        /// </summary>
        public override ImGearARTMarkType Type
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return (ImGearARTMarkType)m_encryptionXML.Mark.Type;
            }
        }

        /// <summary>
        /// Gets the bounds of this ART mark.
        /// </summary>
        public override ImGearRectangle Bounds
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);
                return new ImGearRectangle(this.X, this.Y, this.Width, this.Height);
            }
        }

        /// <summary>
        /// Gets and sets the password used to encrypt the area enclosed by this ART rectangle.
        /// </summary>
        public string Password
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);
                // The stored bytes are decoded as UTF-8 and trailing or leading NUL padding is
                // trimmed. Missing data gives an empty string.
                string password = "";
                // For example, stored bytes for abc followed by two zero bytes decode to abc plus
                // two NUL characters and come back as abc.
                if (m_encryptionXML.Data.Password != null)
                {
                    password = System.Text.Encoding.UTF8.GetString(m_encryptionXML.Data.Password);
                    password = password.Trim("\0".ToCharArray());
                }
                return password;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Edit);
                if (value == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.ERR_INVALIDPARAM, "Password may not be null");
                }
                // UTF-8 keeps every character distinct; ASCII passwords keep one byte per character.
                byte[] valueBytes = System.Text.Encoding.UTF8.GetBytes(value);
                // The old password is read through the getter before the bytes are replaced, so
                // the event carries the previous text.
                if (m_encryptionXML.Data.Password != valueBytes)
                {
                    string nOld = this.Password;
                    m_encryptionXML.Data.Password = valueBytes;
                    OnPropertyChanged("Password", nOld, value);
                }
            }
        }

        internal override void WriteToXml(ImGearARTMarkInfo pageInfo)
        {
            // Writes the bounds, password bytes and method back to page mark info as
            // ImResEncryptionData, the same type the mark-info constructor reads; the applied
            // state is not written.
            pageInfo.Bounds = A.F.CreateRect(m_encryptionXML.Bounds);
            ImResEncryptionData resImData = new ImResEncryptionData();
            resImData.Password = m_encryptionXML.Data.Password;
            resImData.EncryptionMethod = m_encryptionXML.Data.Method;
            pageInfo.Add("PNG-ImGterm", resImData);
        }
        internal ImGearARTEncryptionXML GetImGearARTEncryptionXML()
        {
            return m_encryptionXML;
        }

        internal override object GetState()
        {
            // Hands out the live XML object, not a copy.
            return GetImGearARTEncryptionXML();
        }

        public void Encrypt(ImGearPage page)
        {
            EntryPoint(ImGearARTAccessRights.Edit);

            // Only raster pages are processed; any other page returns with no change and leaves
            // Applied as it was.
            if ((page as ImGearRasterPage) != null)
            {
                ImGearRasterPage rasterPage = (ImGearRasterPage)page;
                // An earlier applied encryption is undone first, on the page and region it
                // recorded.
                Decrypt();
                // The page's ROI is set to the mark's rectangle only for the length of this call
                // and restored afterwards.
                ImGearROI oldROI = rasterPage.ROI;
                rasterPage.ROI = new ImGearROIRectangle(X, Y, Width, Height);
                string sPassword = Password;
                // An empty password skips the processing step, yet the record below is still made,
                // so Applied still becomes true.
                if (sPassword != null && sPassword.Length > 0)
                {
                    ImGearRasterProcessing.Encrypt(rasterPage, Password);
                }
                // The recorded region is the new rectangle ROI, read back before the old ROI is
                // restored.
                m_EncryptionInfo = new EncryptionInfo(rasterPage, rasterPage.ROI, Password);
                rasterPage.ROI = oldROI;
            }
        }

        public void Decrypt()
        {
            EntryPoint(ImGearARTAccessRights.Edit);

            if (m_EncryptionInfo != null)
            {
                // The recorded region is set on the recorded page before decrypting, so Decrypt
                // does not depend on the mark's current bounds.
                m_EncryptionInfo.RasterPage.ROI = m_EncryptionInfo.ROI;
                string sPassword = m_EncryptionInfo.Password;
                // The empty-password check and decryption both use the password stored at
                // encryption time.
                if (sPassword != null && sPassword.Length > 0)
                {
                    ImGearRasterProcessing.Decrypt(m_EncryptionInfo.RasterPage, m_EncryptionInfo.Password);
                }
                // Clearing the record makes a second Decrypt call do nothing.
                m_EncryptionInfo = null;
            }
        }

        internal override void Draw(A.MB handler,
            System.Drawing.Graphics graphics)
        {
            // Nothing todo
        }

        internal override ImGearARTMarkHitTest HitTest(ImGearPoint point,
            A.MB handler, bool isSelected)
        {
            // The view point is converted with ViewToImage and tested against the bounds; any
            // point inside is ONMARK, and no handle results are returned.
            ImGearPoint realPoint = handler.Context.ViewToImage(point);
            if (this.Bounds.Contains(realPoint))
            {
                return ImGearARTMarkHitTest.ONMARK;
            }
            return ImGearARTMarkHitTest.OUTSIDE;
        }

        internal override void VersionInitialize(ImGearARTMarkType type)
        {
            m_encryptionXML.Mark.Type = (int)type;
        }

        public override void Move(int offsetX, int offsetY)
        {
            EntryPoint(ImGearARTAccessRights.Move);
            // Both setters run between BeginChange and EndChange and check Move rights;
            // OnMarkMoved follows.
            BeginChange();
            X = X + offsetX;
            Y = Y + offsetY;
            EndChange();

            OnMarkMoved(offsetX, offsetY);
        }

        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            // The new bounds come from the stored XML rectangle before any setter runs; Flip below
            // keeps the same order.
            ImGearRectangle bounds = A.F.CreateRect(m_encryptionXML.Bounds);
            bounds = RotateRectangleCounterClockwise(center, bounds, rotationAngle);
            BeginChange();
            X = bounds.Left;
            Y = bounds.Top;
            Width = bounds.Width;
            Height = bounds.Height;
            EndChange();
            OnMarkRotated(center, rotationAngle);
        }

        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            ImGearRectangle bounds = A.F.CreateRect(m_encryptionXML.Bounds);
            bounds = FlipRectangle(center, bounds, flipMode);
            BeginChange();
            X = bounds.Left;
            Y = bounds.Top;
            Width = bounds.Width;
            Height = bounds.Height;
            EndChange();
            OnMarkFlipped(center, flipMode);
        }

        public override void Scale(double scaleX, double scaleY)
        {
            // EndChange runs only when BeginChange returned true, and OnMarkScaled is raised
            // either way; there is no border to rescale.
            bool hasBorder = BeginChange();
            ImGearRectangle bounds = A.F.CreateRect(m_encryptionXML.Bounds);
            bounds = ScaleRectangle(bounds, scaleX, scaleY);
            X = bounds.Left;
            Y = bounds.Top;
            Width = bounds.Width;
            Height = bounds.Height;
            if (hasBorder)
            {
                EndChange();
            }
            OnMarkScaled(scaleX, scaleY);
        }
        public override ImGearRectangle GetRenderBounds(ImageGear.Display.IImGearPageDisplay pageDisplay)
        {
            A.N p =
                new A.N(pageDisplay);

            p.I(new ImGearPoint(X, Y));
            p.I(new ImGearPoint(X + Width,
                Y + Height));
            p.H(this.SelectionType, this.SelectionPoints,
                4, this.Bounds,
                4);
            return p.C();
        }

        internal override void ResetState()
        {
            if (m_encryptionXML != null && m_encryptionXML.Mark != null)
            {
                // Stores RC's result in the XML mark's UserData, so it goes with the state
                // returned by GetState.
                m_encryptionXML.Mark.UserData = RC();
                XC(m_encryptionXML.Mark);
            }
        }

        internal override void ApplyState(A.NB annotatorWrapper)
        {
            // m_UserData is cleared first and restored only from non-empty saved UserData, so a
            // mark with nothing saved ends up with no user data.
            m_UserData = null;
            if (m_encryptionXML != null)
            {
                if (m_encryptionXML.Mark != null && m_encryptionXML.Mark.UserData != null)
                {
                    if (m_encryptionXML.Mark.UserData.Length > 0)
                    {
                        TC(m_encryptionXML.Mark.UserData);
                        VC(m_encryptionXML.Mark);
                    }
                }
            }
        }
    }
}
