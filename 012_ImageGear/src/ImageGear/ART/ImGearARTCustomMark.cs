using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

using ImageGear.ART.XML;
using ImageGear.Core;

namespace ImageGear.ART
{
  /// <summary>
  /// Class to create custom marks.
  /// </summary>
  public abstract class ImGearARTCustomMark : ImGearARTMark
  {
    /// <summary>
    /// Gets user type of the custom mark.
    /// </summary>
    /// <remarks>
    /// <p><b>UserType</b> property must be overriden in all derivatives.</p>
    /// </remarks>
    public abstract string UserType { get; }

    /// <summary>
    /// Gets the boundaries of the custom mark.
    /// </summary>
    public abstract override ImGearRectangle Bounds { get; }

    /// <summary>
    /// Method to save custom mark's user data.
    /// </summary>
    protected abstract void SavePropertiesToUserData();

    /// <summary>
    /// Holds the XML form of the mark. Visibility, type and user data are read from and written to
    /// this object, not kept in separate fields.
    /// </summary>
    private ImGearARTCustomMarkXML m_customMark = new ImGearARTCustomMarkXML();

    /// <summary>
    /// Initializes a new instance of the <see cref="ImGearARTCustomMark" /> class.
    /// </summary>
    /// <param name="userDataAttributes">
    /// Custom mark's user data.
    /// </param>
    public ImGearARTCustomMark(IDictionary<string, string> userDataAttributes) : base(ImGearARTMarkType.CUSTOM)
    {
      // A null dictionary leaves the user data empty. Entries are copied by key, so a key already
      // present is overwritten, not duplicated.
      if (userDataAttributes != null)
      {
        foreach (KeyValuePair<string, string> pair in userDataAttributes)
        {
          this.UserDataAttributes[pair.Key] = pair.Value;
        }
      }
    }

    /// <summary>
    /// Uses the given XML object as-is, so changes to this mark show up in that object.
    /// </summary>
    internal ImGearARTCustomMark(ImGearARTCustomMarkXML customMark) : base(ImGearARTMarkType.CUSTOM)
    {
      this.m_customMark = customMark;
    }

    /// <summary>
    /// Gets or sets the mark's visibility.
    /// </summary>
    public override bool Visible
    {
      get
      {
        // Reading the visibility requires that View is not denied.
        VerifyDenyRights(ImGearARTAccessRights.View);

        return m_customMark.Mark.Visible;
      }
      set
      {
        VerifyDenyRights(ImGearARTAccessRights.Edit);

        // The old value is read through the getter, so setting also needs View not to be denied,
        // in addition to Edit.
        bool oldValue = this.Visible;
        m_customMark.Mark.Visible = value;

        // Listeners get both the old and the new value, even when they are the same.
        OnPropertyChanged("Visible", oldValue, value);
      }
    }

    /// <summary>
    /// Gets the type of the mark.
    /// </summary>
    public override ImGearARTMarkType Type
    {
      get
      {
        VerifyDenyRights(ImGearARTAccessRights.View);

        // The stored integer is cast straight to the enum; SetType writes it the same way.
        return (ImGearARTMarkType)m_customMark.Mark.Type;
      }
    }

    /// <summary>
    /// Gets the selection type of the mark.
    /// </summary>
    /// <remarks>
    /// <p>
    /// The method returns <see cref="ImGearARTSelectionType.Rectangle" /> when not overloaded.
    /// </p>
    /// </remarks>
    public override ImGearARTSelectionType SelectionType
    {
      get
      {
        VerifyDenyRights(ImGearARTAccessRights.View);

        // Derived marks that do not override this are selected as a rectangle.
        return ImGearARTSelectionType.Rectangle;
      }
    }

    /// <summary>
    /// Moves the mark by offset on both X and Y axes.
    /// </summary>
    /// <param name="offsetX">Offset on X axis.</param>
    /// <param name="offsetY">Offset on Y axis.</param>
    public override void Move(int offsetX, int offsetY)
    {
      throw new NotImplementedException("Not Implemented");
    }

    #region Serialization

    /// <summary>
    /// Nothing is written unless both the XML object and its Mark exist.
    /// </summary>
    internal override void ResetState()
    {
      if (m_customMark != null)
      {
        if (m_customMark.Mark != null)
        {
          // The user data attributes are stored as Base64 text in the mark's UserData.
          m_customMark.Mark.UserData = GetUserData();

          this.SavePropertiesToUserData();
          // The user type is stored so that the drawing controller can be found again by that name
          // after loading.
          m_customMark.UserType = this.UserType;

          WriteUserDataAttributes(m_customMark.Mark);
        }
      }
    }

    /// <summary>
    /// The user data is always cleared after loading, whatever the XML content is.
    /// </summary>
    internal override void ApplyState(A.NB context)
    {
      m_UserData = null;
      if (m_customMark != null)
      {
        if (m_customMark.Mark != null)
        {
          if (m_customMark.Mark.UserData != null)
          {
            // Attributes and mark properties are restored only when UserData is present and
            // non-empty. Otherwise the values already in place are kept.
            if (m_customMark.Mark.UserData.Length > 0)
            {
              SetUserData(m_customMark.Mark.UserData);

              SetUserDataAttributes(m_customMark.Mark);
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the XML object related to the custom mark.
    /// </summary>
    internal ImGearARTCustomMarkXML GetCustomMarkXML()
    {
      return this.m_customMark;
    }

    internal override object GetState()
    {
      return GetCustomMarkXML();
    }
    #endregion

    #region Painting code

    /// <summary>
    /// This device overload draws nothing; drawing goes through the controller overload below.
    /// </summary>
    internal override void Draw(A.MB device, Graphics hdc)
    {
    }

    internal override void Draw(A.IMarkRenderer controller, A.K graphics, A.G device)
    {
      // With no controller, nothing is drawn.
      if (controller != null)
      {
        controller.Draw(this, graphics, device);
      }
    }

    internal override ImGearARTMarkHitTest HitTest(ImGearPoint point, A.MB device, bool forSelectionLocate)
    {
      // The controller is looked up by UserType. Each custom user type therefore decides its own
      // hit testing.
      ImGearARTCustomDrawingController drawingController = ImGearARTCustomDrawingController.GetCustomController(UserType);

      if (drawingController != null)
        return drawingController.HitTest(this, device, point, forSelectionLocate);

      // A mark with no registered controller can never be hit in device coordinates.
      return ImGearARTMarkHitTest.OUTSIDE;
    }

    internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint point, A.K controller, A.G graphics, bool forSelectionLocate)
    {
      // Hit tests in page coordinates go through the page-wide default drawing controller. They
      // report OUTSIDE when that controller is not set.
      if (ImGearARTPage.MarkRenderer != null)
        return ImGearARTPage.MarkRenderer.HitTest(this, point, controller, graphics, forSelectionLocate);
      return ImGearARTMarkHitTest.OUTSIDE;
    }

    internal override void VersionInitialize(ImGearARTMarkType type)
    {
      // This requires the XML Mark to exist.
      m_customMark.Mark.Type = (int)type;
    }

    /// <summary>
    /// Loads the mark properties from mark's user data.
    /// </summary>
    /// <remarks>
    /// <p>Try not to use this method directly.</p>
    /// </remarks>
    protected internal virtual void LoadPropertiesFromUserData()
    {
    }
    #endregion
  }
}
