using ImageGear.Core;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ImageGear.Windows.Forms
{
  /// <summary>
  /// The IGWarningInfoBox class is a type used to display the IGWarningInfoBox window. This window
  /// displays a list of warning codes, each identified by a human-readable warning code and a description.
  /// </summary>
  /// <remarks>
  /// With only three controls: the list view, the Clear button and the Close button, it should be easy to understand the purpose of the
  /// IGWarningInfoBox Windows form.
  /// </remarks>
  public class IGWarningInfoBox : System.Windows.Forms.Form
  {
    private System.Windows.Forms.ListView listViewWarnings;
    private System.Windows.Forms.Button buttonClose;
    private System.Windows.Forms.Button buttonClear;
    private System.Windows.Forms.ColumnHeader warningCode;
    private System.Windows.Forms.ColumnHeader warningDescription;
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Initializes a new instance of the IGWarningInfoBox class.
    /// </summary>
    public IGWarningInfoBox()
    {
      InitializeComponent();
      // Lays the controls out once before any Resize event, which overrides the designer
      // positions.
      UpdateOnStretch();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.listViewWarnings = new System.Windows.Forms.ListView();
      this.warningCode = new System.Windows.Forms.ColumnHeader();
      this.warningDescription = new System.Windows.Forms.ColumnHeader();
      this.buttonClose = new System.Windows.Forms.Button();
      this.buttonClear = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // listViewWarnings
      // 
      this.listViewWarnings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                        this.warningCode,
                                                                                        this.warningDescription});
      this.listViewWarnings.FullRowSelect = true;
      this.listViewWarnings.Location = new System.Drawing.Point(8, 8);
      this.listViewWarnings.Name = "listViewWarnings";
      this.listViewWarnings.Size = new System.Drawing.Size(496, 192);
      this.listViewWarnings.TabIndex = 0;
      this.listViewWarnings.UseCompatibleStateImageBehavior = false;
      this.listViewWarnings.View = System.Windows.Forms.View.Details;
      // 
      // warningCode
      // 
      this.warningCode.Text = "Code";
      this.warningCode.Width = 126;
      // 
      // warningDescription
      // 
      this.warningDescription.Text = "Description";
      this.warningDescription.Width = 362;
      // 
      // buttonClose
      // 
      this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonClose.Location = new System.Drawing.Point(425, 208);
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.Size = new System.Drawing.Size(75, 23);
      this.buttonClose.TabIndex = 2;
      this.buttonClose.Text = "Close";
      this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
      // 
      // buttonClear
      // 
      this.buttonClear.Location = new System.Drawing.Point(344, 208);
      this.buttonClear.Name = "buttonClear";
      this.buttonClear.Size = new System.Drawing.Size(75, 23);
      this.buttonClear.TabIndex = 1;
      this.buttonClear.Text = "Clear";
      this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
      // 
      // IGWarningInfoBox
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonClose;
      this.ClientSize = new System.Drawing.Size(512, 238);
      this.Controls.Add(this.buttonClear);
      this.Controls.Add(this.buttonClose);
      this.Controls.Add(this.listViewWarnings);
      this.MaximizeBox = false;
      this.Name = "IGWarningInfoBox";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Warning Information";
      this.Resize += new System.EventHandler(this.IGWarningInfoBox_Resize);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// The Close button's DialogResult closes only a modal form; the explicit Close also covers a
    /// form shown with Show.
    /// </summary>
    private void buttonClose_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }

    private void buttonClear_Click(object sender, System.EventArgs e)
    {
      ClearWarnings();
    }

    /// <summary>
    /// Adds a new warning to the warning codes list.
    /// </summary>
    /// <param name="warning"> ImGearWarning to be inserted in the warning codes list. </param>
    ///
    /// <seealso cref="ImageGear.Core.ImGearWarning" />
    public void AddWarning( ImGearWarning warning )
    {
      listViewWarnings.Items.Add( new ListViewItem( new string[] {warning.ErrorCode.ToString(), warning.Description} ) );
    }

    /// <summary>
    /// Removes all the warnings codes saved in the List View control of the IGWarningInfoBox type.
    /// </summary>
    /// 
    /// <seealso cref="ImageGear.Windows.Forms.IGWarningInfoBox.AddWarning(ImGearWarning)" />
    public void ClearWarnings()
    {
      listViewWarnings.Items.Clear();
    }

    private void IGWarningInfoBox_Resize(object sender, System.EventArgs e)
    {
      UpdateOnStretch();
    }

    /// <summary>
    /// The list's left and top are used as the margin. With margin 8 in a 512x238 client and 75x23
    /// buttons: list 496x191, Close at (429, 207), Clear at (346, 207).
    /// </summary>
    private void UpdateOnStretch()
    {
      int deltaX = listViewWarnings.Left;
      int deltaY = listViewWarnings.Top;

      listViewWarnings.Width = this.ClientSize.Width - 2 * deltaX;
      // Three margins: above the list, between the list and the buttons, and below the buttons.
      listViewWarnings.Height = this.ClientSize.Height - buttonClose.Height - 3 * deltaY;
      buttonClose.Left = this.ClientSize.Width - buttonClose.Width - deltaX;
      buttonClose.Top = this.ClientSize.Height - buttonClose.Height - deltaY;
      buttonClear.Left = buttonClose.Left - buttonClear.Width - deltaX;
      buttonClear.Top = this.ClientSize.Height - buttonClear.Height - deltaY;
    }
  }
}
