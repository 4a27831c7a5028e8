using ImageGear.Core;
using System.Drawing;

namespace ImageGear.Windows.Forms
{
    using System.Windows.Forms;
    using System.ComponentModel;

  /// <summary>
  /// This class is used as a type to set the amount of a scrolling.
  /// </summary>
  /// 
  /// <remarks>
  /// <para>
  /// By default it is set to move
  /// the scrollbar one pixel forward. However, it can be used to set the Value
  /// property and a relative value number for e.g. moving 10 pixels forward.
  /// </para>
  /// <para>
  /// The way the position is moved is defined by <see cref="ImGearScrollBarIncrement.ValueType"/> property, which can be
  /// in pixels or percents. For example, the actual relative position after 10% scrolling of a scrollbar with a
  /// maximum value of 1000 will be 10% of 1000 = 100 pixels. On the other hand, if the ValueType is Absolute,
  /// that same 10% will result in 10 pixels of the position move.
  /// </para>
  /// </remarks>
  /// 
  /// <seealso cref="ImageGear.Windows.Forms.ImGearScrollBarIncrementType"/>
  /// <seealso cref="ImageGear.Windows.Forms.ImGearScrollableImageBox.ScrollIncrement"/>
  /// <seealso cref="ImageGear.Windows.Forms.ImGearScrollableImageBox.KeyboardScrollIncrement"/>
  /// 
  /// <example>
  /// <para>
  /// To set the ImGearScrollableImageBox ScrollIncrement to 10%:
  /// <code language="C#">
  /// ImGearScrollBarIncrement scrollIncrement = new ImGearScrollBarIncrement(
  ///   10.0, ImGearScrollBarIncrementType.Relative );
  /// 
  /// // can be used in the ImGearScrollableImageBox
  /// myImageBox.ScrollIncrement = scrollIncrement;
  /// </code>
  /// </para>
  /// </example>
  public class ImGearScrollBarIncrement
  {
    /// <summary>
    /// Initializes a new instance of the ImGearScrollBarIncrement class.
    /// Sets Value and ValueType to 1.0 and ImGearScrollBarIncrementType.Absolute.
    /// </summary>
    public ImGearScrollBarIncrement() : this( 1.0, ImGearScrollBarIncrementType.Absolute ) { }

    /// <summary>
    /// Initializes a new instance of the ImGearScrollBarIncrement class
    /// with specified value and value type.
    /// </summary>
    /// <param name="value"> The incremental value. </param>
    /// <param name="valueType"> Type of the value. </param>
    public ImGearScrollBarIncrement( double value, ImGearScrollBarIncrementType valueType )
    {
      this.Value     = value;
      this.ValueType = valueType;
    }

    /// <summary>
    /// Gets or sets the incremental value.
    /// </summary>
    public double Value
    {
      get { return m_value; }
      set { m_value = value; }
    }

    /// <summary>
    /// Gets or sets the value type.
    /// </summary>
    public ImGearScrollBarIncrementType ValueType
    {
      get { return m_valueType; }
      set { m_valueType = value; }
    }

    #region Internals

    /// <summary>
    /// Gets the value which should be added to current scroll position.
    /// </summary>
    /// <param name="viewPortSize">
    /// Current view port size. Used only for calculation in relative increments mode.
    /// </param>
    /// <returns>Increment value of scroll position.</returns>
    public double GetScrollValue( double viewPortSize )
    {
      // Absolute mode returns Value as is and ignores viewPortSize.
      if( m_valueType == ImGearScrollBarIncrementType.Absolute )
        return m_value;

      // In any other mode Value is used as a multiplier of viewPortSize, so 0.25 with a view port
      // of 400 gives 100.
      return m_value * viewPortSize;
    }

    /// <summary>
    /// Incremental value.
    /// </summary>
    double m_value;

    /// <summary>
    /// Incremental value type.
    /// </summary>
    ImGearScrollBarIncrementType m_valueType;
    #endregion
  }

  /// <summary>
  /// Summary description for ImGearSpotColorsMissingBox.
  /// </summary>
  public class ImGearSpotColorsMissingBox : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label labelWarning;
    private System.Windows.Forms.Button browseBtn;
    private System.Windows.Forms.Button defineColorsBtn;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.CheckBox chkIgnoreUnknownSpotColors;
    private System.Windows.Forms.Label lblBrowse;
    private System.Windows.Forms.Label lblDefine;
    private System.Windows.Forms.Button btnOK;
    /// <summary>
    /// Each element must be an ImGearColorBookSettings.SpotColor, since defineColorsBtn_Click casts
    /// every item to that type in its foreach.
    /// </summary>
    protected System.Collections.ArrayList m_spotColors;

    public ImGearSpotColorsMissingBox(System.Collections.ArrayList spotColors)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    
      m_spotColors = spotColors;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The check box state is saved before base.Dispose, which disposes the child controls, so
        // Checked is still readable here.
        IGSpotColorProfiler.SaveIgnoreState(chkIgnoreUnknownSpotColors.Checked);
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.labelWarning = new System.Windows.Forms.Label();
      this.browseBtn = new System.Windows.Forms.Button();
      this.defineColorsBtn = new System.Windows.Forms.Button();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.chkIgnoreUnknownSpotColors = new System.Windows.Forms.CheckBox();
      this.lblBrowse = new System.Windows.Forms.Label();
      this.lblDefine = new System.Windows.Forms.Label();
      this.btnOK = new System.Windows.Forms.Button();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelWarning
      // 
      this.labelWarning.Location = new System.Drawing.Point(8, 24);
      this.labelWarning.Name = "labelWarning";
      this.labelWarning.Size = new System.Drawing.Size(312, 56);
      this.labelWarning.TabIndex = 0;
      this.labelWarning.Text = "The image file contains spot colors not defined in the currently available color " +
        "books. Please choose how you want to handle those spot colors.";
      // 
      // browseBtn
      // 
      this.browseBtn.Location = new System.Drawing.Point(216, 80);
      this.browseBtn.Name = "browseBtn";
      this.browseBtn.Size = new System.Drawing.Size(24, 23);
      this.browseBtn.TabIndex = 1;
      this.browseBtn.Text = "...";
      this.browseBtn.Click += new System.EventHandler(this.browseBtn_Click);
      // 
      // defineColorsBtn
      // 
      this.defineColorsBtn.Location = new System.Drawing.Point(216, 104);
      this.defineColorsBtn.Name = "defineColorsBtn";
      this.defineColorsBtn.Size = new System.Drawing.Size(24, 23);
      this.defineColorsBtn.TabIndex = 2;
      this.defineColorsBtn.Text = "...";
      this.defineColorsBtn.Click += new System.EventHandler(this.defineColorsBtn_Click);
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.lblDefine);
      this.groupBox1.Controls.Add(this.lblBrowse);
      this.groupBox1.Controls.Add(this.chkIgnoreUnknownSpotColors);
      this.groupBox1.Controls.Add(this.labelWarning);
      this.groupBox1.Controls.Add(this.browseBtn);
      this.groupBox1.Controls.Add(this.defineColorsBtn);
      this.groupBox1.Location = new System.Drawing.Point(8, 8);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(328, 184);
      this.groupBox1.TabIndex = 4;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Spot Colors";
      // 
      // chkIgnoreUnknownSpotColors
      // 
      this.chkIgnoreUnknownSpotColors.Location = new System.Drawing.Point(16, 144);
      this.chkIgnoreUnknownSpotColors.Name = "chkIgnoreUnknownSpotColors";
      this.chkIgnoreUnknownSpotColors.Size = new System.Drawing.Size(296, 27);
      this.chkIgnoreUnknownSpotColors.TabIndex = 7;
      this.chkIgnoreUnknownSpotColors.Text = "Ignore unknown Spot Colors.";
      // 
      // lblBrowse
      // 
      this.lblBrowse.Location = new System.Drawing.Point(56, 88);
      this.lblBrowse.Name = "lblBrowse";
      this.lblBrowse.Size = new System.Drawing.Size(160, 24);
      this.lblBrowse.TabIndex = 8;
      this.lblBrowse.Text = "Browse for Color Books";
      // 
      // lblDefine
      // 
      this.lblDefine.Location = new System.Drawing.Point(56, 112);
      this.lblDefine.Name = "lblDefine";
      this.lblDefine.Size = new System.Drawing.Size(152, 24);
      this.lblDefine.TabIndex = 9;
      this.lblDefine.Text = "Define custom colors";
      // 
      // btnOK
      // 
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Location = new System.Drawing.Point(272, 200);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(64, 24);
      this.btnOK.TabIndex = 5;
      this.btnOK.Text = "OK";
      // 
      // ImGearSpotColorsMissingBox
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(346, 232);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.groupBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.Name = "ImGearSpotColorsMissingBox";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Spot Colors Missing";
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    private void browseBtn_Click(object sender, System.EventArgs e)
    {
      // The settings dialog is disposed right after it closes, and this box then closes with OK
      // whatever was done in it.
      ImGearColorBookSettings imGearColorBookSettings = new ImGearColorBookSettings(null);
      imGearColorBookSettings.ShowDialog(this);
      imGearColorBookSettings.Dispose();
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void defineColorsBtn_Click(object sender, System.EventArgs e)
    {
      // The custom colours book is reused if it exists, so colours picked in earlier sessions stay
      // in it and new ones are added alongside.
      ImGearColorBook imGearColorBook = ImGearColorBooks.Get(ImGearSpotColorVendorID.CustomColors);

      if( imGearColorBook == null)
      {
          imGearColorBook = ImGearColorBook.Create(ImGearSpotColorVendorID.CustomColors, "My Color Book", ImGearColorSpaceIDs.RGB);
      }

      // One message box and one colour dialog are shown per missing spot colour; with an empty
      // list the box just closes with OK.
      foreach( ImGearColorBookSettings.SpotColor sp in m_spotColors )
      {
        string message, caption;

        message = "Choose spot color value for spot color with Vendor ID " + sp.VendorID.ToString() + " and Color ID " + sp.ColorID.ToString();
        caption = "Spot color missing";
        MessageBox.Show(message, caption, MessageBoxButtons.OK);

        ColorDialog pickup = new ColorDialog();
        pickup.ShowDialog();
        Color newColor = pickup.Color;
        // Three 8-bit channels, filled in R, G, B order to match the RGB colour space passed to
        // the new book entry.
        ImGearPixel colorPixel = new ImGearPixel(3, 8);
        colorPixel[0] = newColor.R;
        colorPixel[1] = newColor.G;
        colorPixel[2] = newColor.B;
        // The entry keeps the missing spot colour's ColorID, and its name is built from it, so
        // ColorID 12 gives "User Color 12".
        imGearColorBook.Add( new ImGearColorBookColor("User Color " + sp.ColorID.ToString(), sp.ColorID, colorPixel, ImGearColorSpaceIDs.RGB ));
      }

      this.DialogResult = DialogResult.OK;
      this.Close();
    }
  }
}
