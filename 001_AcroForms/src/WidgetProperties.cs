/*
 * Shows and edits one PDF widget annotation in two tabs, Location for its rectangle and Appearance
 * for its fill color, border color, thickness and style. Assigning Widget loads the widget's
 * values into the inputs and enables them, or clears and disables them for null. Each edit reruns
 * a check that compares the inputs with the widget, colors a hint label gray (unchanged), green
 * (ready) or red (invalid), and enables Apply only for green. Apply writes the values back, resets
 * the display cache of the parent MainForm's page view and refreshes it, then reruns the check.
 * Tab switches are passed on through SelectedTabIndexChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Windows.Forms;

namespace AcroForms
{
  public class WidgetProperties : UserControl
  {
    /// <summary>
    /// Null while nothing is selected. The change handlers and Apply handlers below compare against
    /// or write to this widget.
    /// </summary>
    private WidgetAnnotation igWidget; // pointer to a widget being selected
    private IContainer components;

    public WidgetProperties()
    {
      this.InitializeComponent();
    }

    public WidgetAnnotation Widget
    {
      get
      {
        return igWidget;
      }
      set
      {
        // Assigning the same widget again does nothing, so edits not yet applied stay in the
        // inputs.
        if (value != igWidget)
        {
          // Stored before the inputs are filled, because filling them fires the TextChanged and
          // ValueChanged handlers, which compare against this field.
          igWidget = value;

          this.SuspendLayout();
          if (igWidget != null)
          {
            foreach (Control child in tabPageLocation.Controls)
              child.Enabled = true;

            foreach (Control child in tabPageAppearance.Controls)
              child.Enabled = true;

            // The rectangle is in fixed-point units and is converted to doubles. Width is Right
            // minus Left and height is Top minus Bottom. For example, Left 100, Top 700, Right
            // 250, Bottom 650 shows width 150 and height 50.
            ImGearPDFFixedRect rect = igWidget.Rect;

            textBoxLeft.Text = ImGearPDF.FixedToDouble(rect.Left).ToString();
            textBoxTop.Text = ImGearPDF.FixedToDouble(rect.Top).ToString();
            textBoxWidth.Text = ImGearPDF.FixedToDouble(rect.Right - rect.Left).ToString();
            textBoxHeight.Text = ImGearPDF.FixedToDouble(rect.Top - rect.Bottom).ToString();

            Color col = igWidget.FillColor;
            buttonFill.BackColor = Color.FromArgb(col.A, col.R, col.G, col.B);

            col = igWidget.BorderColor;
            buttonBorder.BackColor = Color.FromArgb(col.A, col.R, col.G, col.B);

            // NumericUpDown throws if the value is outside its Minimum and Maximum. The designer
            // leaves these at their defaults, 0 and 100.
            numericUpDownThickness.Value = igWidget.BorderWidth;

            // The list is rebuilt from every AnnotationBorderStyle value, and the widget's style
            // is then selected. That selection fires the appearance check.
            comboBoxStyle.Items.Clear();
            foreach (AnnotationBorderStyle style in Enum.GetValues(typeof(AnnotationBorderStyle)))
              comboBoxStyle.Items.Add(style);

            comboBoxStyle.SelectedItem = igWidget.BorderStyle;
          }
          else
          { // Widget == null
            textBoxLeft.Text = string.Empty;
            textBoxTop.Text = string.Empty;
            textBoxWidth.Text = string.Empty;
            textBoxHeight.Text = string.Empty;

            buttonFill.BackColor = SystemColors.Control;
            buttonBorder.BackColor = SystemColors.Control;
            // Clears only the displayed text. The control's Value is not changed.
            numericUpDownThickness.Text = string.Empty;
            comboBoxStyle.Items.Clear();

            foreach (Control child in tabPageLocation.Controls)
              child.Enabled = false;

            foreach (Control child in tabPageAppearance.Controls)
              child.Enabled = false;
          }
          // Both Apply buttons end up disabled after a load, whatever the handlers fired during
          // filling set them to.
          buttonLocation.Enabled = false;
          buttonAppearance.Enabled = false;
          this.ResumeLayout();
        }
      }
    }

    /// <summary>
    /// Only 0 through TabPages.Count − 1 is accepted, so 0 or 1 with the two pages. Setting the
    /// current index is skipped and raises no event.
    /// </summary>
    public int SelectedTabIndex
    {
      get
      {
        return tabControlMain.SelectedIndex;
      }
      set
      {
        if (value < 0)
          throw new ArgumentOutOfRangeException("value", "Index of selected tab is negative.");
        if (value >= tabControlMain.TabPages.Count)
          throw new ArgumentOutOfRangeException("value", "Index of selected tab cannot be greater than tab count.");
        if (value != tabControlMain.SelectedIndex)
          tabControlMain.SelectedIndex = value;
      }
    }

    public event EventHandler SelectedTabIndexChanged;
    protected virtual void OnSelectedTabIndexChanged(EventArgs args)
    {
      if (SelectedTabIndexChanged != null)
        SelectedTabIndexChanged(this, args);
    }

    /// <summary>
    /// Passes the inner tab control's change on as this control's own event.
    /// </summary>
    private void tabControlMain_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.OnSelectedTabIndexChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Thickness must be above zero, or the hint turns red and Apply stays disabled. Otherwise, if
    /// all four values match the widget, the hint is gray, and if any one differs, it turns green
    /// and Apply is enabled.
    /// </summary>
    private void ValidateAppearanceApplyButton()
    {
      tabPageAppearance.SuspendLayout();

      buttonAppearance.Enabled = false;
      if (numericUpDownThickness.Value > 0.0M)
      {
        if (Program.ColorEquals(buttonFill.BackColor, igWidget.FillColor) &&
            Program.ColorEquals(buttonBorder.BackColor, igWidget.BorderColor) &&
            numericUpDownThickness.Value == igWidget.BorderWidth &&
            comboBoxStyle.SelectedItem != null && (AnnotationBorderStyle)comboBoxStyle.SelectedItem == igWidget.BorderStyle)
        {
          toolTip.SetToolTip(labelAppearanceHint, "Nothing is changed.");
          labelAppearanceHint.BackColor = Color.Gray;
        }
        else
        {
          toolTip.SetToolTip(labelAppearanceHint, "Ready for application.");
          labelAppearanceHint.BackColor = Color.LightGreen;
          buttonAppearance.Enabled = true;
        }
      }
      else
      {
        toolTip.SetToolTip(labelAppearanceHint, "The value of Border Thickness parameter is not valid.");
        labelAppearanceHint.BackColor = Color.Red;
      }

      tabPageAppearance.ResumeLayout();
    }

    /// <summary>
    /// Shared by all four location boxes. It parses Left, Top, Width and Height in that order, and
    /// the first box that fails to parse names the red hint.
    /// </summary>
    private void textBox_TextChanged(object sender, EventArgs e)
    {
      tabPageLocation.SuspendLayout();

      buttonLocation.Enabled = false;
      double val;
      if (Program.DoubleTryParse(textBoxLeft.Text, out val))
      {
        double top;
        if (Program.DoubleTryParse(textBoxTop.Text, out top))
        {
          double width;
          if (Program.DoubleTryParse(textBoxWidth.Text, out width))
          {
            double height;
            if (Program.DoubleTryParse(textBoxHeight.Text, out height))
            {
              ImGearPDFFixedRect rect = igWidget.Rect;
              // The comparison runs in fixed-point units after converting Left+Width and
              // Top−Height. A difference too small to survive DoubleToFixed counts as unchanged.
              if (ImGearPDF.DoubleToFixed(val) == rect.Left && ImGearPDF.DoubleToFixed(top) == rect.Top &&
                  ImGearPDF.DoubleToFixed(val + width) == rect.Right && ImGearPDF.DoubleToFixed(top - height) == rect.Bottom)
              {
                toolTip.SetToolTip(labelLocationHint, "Nothing is changed.");
                labelLocationHint.BackColor = Color.Gray;
              }
              else
              {
                toolTip.SetToolTip(labelLocationHint, "Ready for application.");
                labelLocationHint.BackColor = Color.LightGreen;
                buttonLocation.Enabled = true;
              }
            }
            else
            {
              toolTip.SetToolTip(labelLocationHint, "The value of Height parameter is not valid.");
              labelLocationHint.BackColor = Color.Red;
            }
          }
          else
          {
            toolTip.SetToolTip(labelLocationHint, "The value of Width parameter is not valid.");
            labelLocationHint.BackColor = Color.Red;
          }
        }
        else
        {
          toolTip.SetToolTip(labelLocationHint, "The value of Top parameter is not valid.");
          labelLocationHint.BackColor = Color.Red;
        }
      }
      else
      {
        toolTip.SetToolTip(labelLocationHint, "The value of Left parameter is not valid.");
        labelLocationHint.BackColor = Color.Red;
      }

      tabPageLocation.ResumeLayout();
    }

    /// <summary>
    /// Builds the rectangle from the boxes: Right = Left + Width and Bottom = Top − Height. For
    /// example, 100, 700, 150, 50 gives Right 250 and Bottom 650. A parse or assignment failure is
    /// shown in a message box and in the status bar.
    /// </summary>
    private void buttonLocation_Click(object sender, EventArgs e)
    {
      try
      {
        ImGearPDFFixedRect rect = new ImGearPDFFixedRect();
        rect.Left = ImGearPDF.DoubleToFixed(Program.DoubleParse(textBoxLeft.Text));
        rect.Top = ImGearPDF.DoubleToFixed(Program.DoubleParse(textBoxTop.Text));
        rect.Right = rect.Left + ImGearPDF.DoubleToFixed(Program.DoubleParse(textBoxWidth.Text));
        rect.Bottom = rect.Top - ImGearPDF.DoubleToFixed(Program.DoubleParse(textBoxHeight.Text));
        igWidget.Rect = rect;

        // ParentForm must be a MainForm for this cast. Resetting the page's display cache before
        // Refresh makes the view redraw the changed widget.
        ImGearPageView igPageView = ((MainForm)this.ParentForm).igPageView;
        ((ImGearPDFPage)igPageView.Page).ResetDisplayCache();
        igPageView.Refresh();
        // Reruns the location check so the hint turns gray and Apply becomes disabled again.
        textBox_TextChanged(null, EventArgs.Empty);

        ((MainForm)this.ParentForm).toolStripStatusLabel.Text = "Widget location is successfully changed";
      }
      catch (Exception exception)
      {
        MessageBox.Show(this, exception.Message, "Widget Location Change Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        ((MainForm)this.ParentForm).toolStripStatusLabel.Text = "Widget Location Change Error: " + exception.Message;
      }
    }

    private void textBoxLocation_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Enter applies only while Apply is enabled, that is, while the input is valid and changed.
      if (buttonLocation.Enabled && e.KeyChar == '\r')
        this.buttonLocation_Click(buttonLocation, EventArgs.Empty);
    }

    /// <summary>
    /// Shared by the fill and border buttons. The sender tells which one was clicked, and its
    /// BackColor holds the chosen color.
    /// </summary>
    private void buttonColor_Click(object sender, EventArgs e)
    {
      using (ColorDialog dialog = new ColorDialog())
      {
        // A fully transparent color is not passed to the dialog, so it opens with its default
        // color.
        if (((Control)sender).BackColor.A != 0)
          dialog.Color = ((Control)sender).BackColor;

        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
          ((Control)sender).BackColor = dialog.Color;
          this.ValidateAppearanceApplyButton();
        }
      }
    }

    /// <summary>
    /// Wired to both the style combo box and the thickness control.
    /// </summary>
    private void someControl_SomethingChanged(object sender, EventArgs e)
    {
      ValidateAppearanceApplyButton();
    }

    private void buttonAppearance_Click(object sender, EventArgs e)
    {
      try
      {
        igWidget.FillColor = buttonFill.BackColor;
        igWidget.BorderColor = buttonBorder.BackColor;
        igWidget.BorderStyle = (AnnotationBorderStyle)comboBoxStyle.SelectedItem;
        // The decimal is truncated to int. The thickness control shows no decimal places by
        // default.
        igWidget.BorderWidth = (int)numericUpDownThickness.Value;

        ImGearPageView igPageView = ((MainForm)this.ParentForm).igPageView;
        ((ImGearPDFPage)igPageView.Page).ResetDisplayCache();
        igPageView.Refresh();
        // Reruns the check so the hint turns gray and Apply becomes disabled.
        ValidateAppearanceApplyButton();

        ((MainForm)this.ParentForm).toolStripStatusLabel.Text = "Widget appearance is successfully changed";
      }
      catch (Exception exception)
      {
        MessageBox.Show(this, exception.Message, "Widget Appearance Change Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        ((MainForm)this.ParentForm).toolStripStatusLabel.Text = "Widget Appearance Change Error: " + exception.Message;
      }
    }

    private void textBoxThickness_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Enter in the thickness control applies the appearance only while Apply is enabled.
      if (buttonAppearance.Enabled && e.KeyChar == '\r')
        this.buttonAppearance_Click(buttonAppearance, EventArgs.Empty);
    }

    protected override void Dispose(bool disposing)
    {
      // components owns the tooltip created in InitializeComponent.
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.labelLeft = new System.Windows.Forms.Label();
      this.textBoxLeft = new System.Windows.Forms.TextBox();
      this.labelTop = new System.Windows.Forms.Label();
      this.textBoxTop = new System.Windows.Forms.TextBox();
      this.labelWidth = new System.Windows.Forms.Label();
      this.textBoxWidth = new System.Windows.Forms.TextBox();
      this.labelHeight = new System.Windows.Forms.Label();
      this.textBoxHeight = new System.Windows.Forms.TextBox();
      this.buttonLocation = new System.Windows.Forms.Button();
      this.labelBorder = new System.Windows.Forms.Label();
      this.buttonBorder = new System.Windows.Forms.Button();
      this.labelFill = new System.Windows.Forms.Label();
      this.buttonFill = new System.Windows.Forms.Button();
      this.labelThickness = new System.Windows.Forms.Label();
      this.labelStyle = new System.Windows.Forms.Label();
      this.comboBoxStyle = new System.Windows.Forms.ComboBox();
      this.buttonAppearance = new System.Windows.Forms.Button();
      this.tabControlMain = new System.Windows.Forms.TabControl();
      this.tabPageLocation = new System.Windows.Forms.TabPage();
      this.labelLocationHint = new System.Windows.Forms.Label();
      this.tabPageAppearance = new System.Windows.Forms.TabPage();
      this.numericUpDownThickness = new System.Windows.Forms.NumericUpDown();
      this.labelAppearanceHint = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.tabControlMain.SuspendLayout();
      this.tabPageLocation.SuspendLayout();
      this.tabPageAppearance.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownThickness)).BeginInit();
      this.SuspendLayout();
      // 
      // labelLeft
      // 
      this.labelLeft.AutoSize = true;
      this.labelLeft.Location = new System.Drawing.Point(6, 12);
      this.labelLeft.Name = "labelLeft";
      this.labelLeft.Size = new System.Drawing.Size(28, 13);
      this.labelLeft.TabIndex = 0;
      this.labelLeft.Text = "Left:";
      // 
      // textBoxLeft
      // 
      this.textBoxLeft.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxLeft.Location = new System.Drawing.Point(53, 9);
      this.textBoxLeft.Name = "textBoxLeft";
      this.textBoxLeft.Size = new System.Drawing.Size(169, 20);
      this.textBoxLeft.TabIndex = 1;
      this.textBoxLeft.TextChanged += new System.EventHandler(this.textBox_TextChanged);
      this.textBoxLeft.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxLocation_KeyPress);
      // 
      // labelTop
      // 
      this.labelTop.AutoSize = true;
      this.labelTop.Enabled = false;
      this.labelTop.Location = new System.Drawing.Point(6, 38);
      this.labelTop.Name = "labelTop";
      this.labelTop.Size = new System.Drawing.Size(29, 13);
      this.labelTop.TabIndex = 2;
      this.labelTop.Text = "Top:";
      // 
      // textBoxTop
      // 
      this.textBoxTop.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxTop.Enabled = false;
      this.textBoxTop.Location = new System.Drawing.Point(53, 35);
      this.textBoxTop.Name = "textBoxTop";
      this.textBoxTop.Size = new System.Drawing.Size(169, 20);
      this.textBoxTop.TabIndex = 3;
      this.textBoxTop.TextChanged += new System.EventHandler(this.textBox_TextChanged);
      this.textBoxTop.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxLocation_KeyPress);
      // 
      // labelWidth
      // 
      this.labelWidth.AutoSize = true;
      this.labelWidth.Enabled = false;
      this.labelWidth.Location = new System.Drawing.Point(4, 64);
      this.labelWidth.Name = "labelWidth";
      this.labelWidth.Size = new System.Drawing.Size(38, 13);
      this.labelWidth.TabIndex = 4;
      this.labelWidth.Text = "Width:";
      // 
      // textBoxWidth
      // 
      this.textBoxWidth.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxWidth.Enabled = false;
      this.textBoxWidth.Location = new System.Drawing.Point(53, 61);
      this.textBoxWidth.Name = "textBoxWidth";
      this.textBoxWidth.Size = new System.Drawing.Size(169, 20);
      this.textBoxWidth.TabIndex = 5;
      this.textBoxWidth.TextChanged += new System.EventHandler(this.textBox_TextChanged);
      this.textBoxWidth.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxLocation_KeyPress);
      // 
      // labelHeight
      // 
      this.labelHeight.AutoSize = true;
      this.labelHeight.Enabled = false;
      this.labelHeight.Location = new System.Drawing.Point(4, 90);
      this.labelHeight.Name = "labelHeight";
      this.labelHeight.Size = new System.Drawing.Size(41, 13);
      this.labelHeight.TabIndex = 6;
      this.labelHeight.Text = "Height:";
      // 
      // textBoxHeight
      // 
      this.textBoxHeight.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxHeight.Enabled = false;
      this.textBoxHeight.Location = new System.Drawing.Point(53, 87);
      this.textBoxHeight.Name = "textBoxHeight";
      this.textBoxHeight.Size = new System.Drawing.Size(169, 20);
      this.textBoxHeight.TabIndex = 7;
      this.textBoxHeight.TextChanged += new System.EventHandler(this.textBox_TextChanged);
      this.textBoxHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxLocation_KeyPress);
      // 
      // buttonLocation
      // 
      this.buttonLocation.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      this.buttonLocation.Enabled = false;
      this.buttonLocation.Location = new System.Drawing.Point(146, 116);
      this.buttonLocation.Name = "buttonLocation";
      this.buttonLocation.Size = new System.Drawing.Size(75, 23);
      this.buttonLocation.TabIndex = 8;
      this.buttonLocation.Text = "Apply";
      this.buttonLocation.UseVisualStyleBackColor = true;
      this.buttonLocation.Click += new System.EventHandler(this.buttonLocation_Click);
      // 
      // labelBorder
      // 
      this.labelBorder.AutoSize = true;
      this.labelBorder.Enabled = false;
      this.labelBorder.Location = new System.Drawing.Point(2, 40);
      this.labelBorder.Name = "labelBorder";
      this.labelBorder.Size = new System.Drawing.Size(68, 13);
      this.labelBorder.TabIndex = 0;
      this.labelBorder.Text = "Border Color:";
      // 
      // buttonBorder
      // 
      this.buttonBorder.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.buttonBorder.BackColor = SystemColors.Control;
      this.buttonBorder.Enabled = false;
      this.buttonBorder.Location = new System.Drawing.Point(107, 35);
      this.buttonBorder.Name = "buttonBorder";
      this.buttonBorder.Size = new System.Drawing.Size(114, 23);
      this.buttonBorder.TabIndex = 1;
      this.buttonBorder.Text = "...";
      this.buttonBorder.UseVisualStyleBackColor = false;
      this.buttonBorder.Click += new System.EventHandler(this.buttonColor_Click);
      // 
      // labelFill
      // 
      this.labelFill.AutoSize = true;
      this.labelFill.Enabled = false;
      this.labelFill.Location = new System.Drawing.Point(2, 11);
      this.labelFill.Name = "labelFill";
      this.labelFill.Size = new System.Drawing.Size(49, 13);
      this.labelFill.TabIndex = 2;
      this.labelFill.Text = "Fill Color:";
      // 
      // buttonFill
      // 
      this.buttonFill.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.buttonFill.Enabled = false;
      this.buttonFill.Location = new System.Drawing.Point(107, 6);
      this.buttonFill.Name = "buttonFill";
      this.buttonFill.Size = new System.Drawing.Size(114, 23);
      this.buttonFill.TabIndex = 0;
      this.buttonFill.Text = "...";
      this.buttonFill.UseVisualStyleBackColor = true;
      this.buttonFill.Click += new System.EventHandler(this.buttonColor_Click);
      // 
      // labelThickness
      // 
      this.labelThickness.AutoSize = true;
      this.labelThickness.Enabled = false;
      this.labelThickness.Location = new System.Drawing.Point(2, 69);
      this.labelThickness.Name = "labelThickness";
      this.labelThickness.Size = new System.Drawing.Size(93, 13);
      this.labelThickness.TabIndex = 4;
      this.labelThickness.Text = "Border Thickness:";
      // 
      // labelStyle
      // 
      this.labelStyle.AutoSize = true;
      this.labelStyle.Enabled = false;
      this.labelStyle.Location = new System.Drawing.Point(3, 95);
      this.labelStyle.Name = "labelStyle";
      this.labelStyle.Size = new System.Drawing.Size(67, 13);
      this.labelStyle.TabIndex = 6;
      this.labelStyle.Text = "Border Style:";
      // 
      // comboBoxStyle
      // 
      this.comboBoxStyle.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.comboBoxStyle.Enabled = false;
      this.comboBoxStyle.FormattingEnabled = true;
      this.comboBoxStyle.Location = new System.Drawing.Point(107, 92);
      this.comboBoxStyle.Name = "comboBoxStyle";
      this.comboBoxStyle.Size = new System.Drawing.Size(114, 21);
      this.comboBoxStyle.TabIndex = 3;
      this.comboBoxStyle.SelectedIndexChanged += new System.EventHandler(this.someControl_SomethingChanged);
      // 
      // buttonAppearance
      // 
      this.buttonAppearance.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      this.buttonAppearance.Enabled = false;
      this.buttonAppearance.Location = new System.Drawing.Point(146, 122);
      this.buttonAppearance.Name = "buttonAppearance";
      this.buttonAppearance.Size = new System.Drawing.Size(75, 23);
      this.buttonAppearance.TabIndex = 4;
      this.buttonAppearance.Text = "Apply";
      this.buttonAppearance.UseVisualStyleBackColor = true;
      this.buttonAppearance.Click += new System.EventHandler(this.buttonAppearance_Click);
      // 
      // tabControlMain
      // 
      this.tabControlMain.Controls.Add(this.tabPageLocation);
      this.tabControlMain.Controls.Add(this.tabPageAppearance);
      this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabControlMain.Location = new System.Drawing.Point(0, 0);
      this.tabControlMain.Name = "tabControlMain";
      this.tabControlMain.SelectedIndex = 0;
      this.tabControlMain.Size = new System.Drawing.Size(235, 188);
      this.tabControlMain.TabIndex = 2;
      this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.tabControlMain_SelectedIndexChanged);
      // 
      // tabPageLocation
      // 
      this.tabPageLocation.Controls.Add(this.labelLocationHint);
      this.tabPageLocation.Controls.Add(this.buttonLocation);
      this.tabPageLocation.Controls.Add(this.textBoxHeight);
      this.tabPageLocation.Controls.Add(this.labelLeft);
      this.tabPageLocation.Controls.Add(this.labelHeight);
      this.tabPageLocation.Controls.Add(this.textBoxLeft);
      this.tabPageLocation.Controls.Add(this.textBoxWidth);
      this.tabPageLocation.Controls.Add(this.labelTop);
      this.tabPageLocation.Controls.Add(this.labelWidth);
      this.tabPageLocation.Controls.Add(this.textBoxTop);
      this.tabPageLocation.Location = new System.Drawing.Point(4, 22);
      this.tabPageLocation.Name = "tabPageLocation";
      this.tabPageLocation.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageLocation.Size = new System.Drawing.Size(227, 162);
      this.tabPageLocation.TabIndex = 0;
      this.tabPageLocation.Text = "Location";
      this.tabPageLocation.UseVisualStyleBackColor = true;
      // 
      // labelLocationHint
      // 
      this.labelLocationHint.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      this.labelLocationHint.AutoSize = true;
      this.labelLocationHint.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.labelLocationHint.Location = new System.Drawing.Point(125, 121);
      this.labelLocationHint.Name = "labelLocationHint";
      this.labelLocationHint.Size = new System.Drawing.Size(15, 15);
      this.labelLocationHint.TabIndex = 10;
      this.labelLocationHint.Text = "?";
      // 
      // tabPageAppearance
      // 
      this.tabPageAppearance.Controls.Add(this.numericUpDownThickness);
      this.tabPageAppearance.Controls.Add(this.labelAppearanceHint);
      this.tabPageAppearance.Controls.Add(this.buttonAppearance);
      this.tabPageAppearance.Controls.Add(this.buttonFill);
      this.tabPageAppearance.Controls.Add(this.comboBoxStyle);
      this.tabPageAppearance.Controls.Add(this.labelBorder);
      this.tabPageAppearance.Controls.Add(this.labelStyle);
      this.tabPageAppearance.Controls.Add(this.buttonBorder);
      this.tabPageAppearance.Controls.Add(this.labelFill);
      this.tabPageAppearance.Controls.Add(this.labelThickness);
      this.tabPageAppearance.Location = new System.Drawing.Point(4, 22);
      this.tabPageAppearance.Name = "tabPageAppearance";
      this.tabPageAppearance.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageAppearance.Size = new System.Drawing.Size(227, 162);
      this.tabPageAppearance.TabIndex = 1;
      this.tabPageAppearance.Text = "Appearance";
      this.tabPageAppearance.UseVisualStyleBackColor = true;
      // 
      // numericUpDownThickness
      // 
      this.numericUpDownThickness.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.numericUpDownThickness.Enabled = false;
      this.numericUpDownThickness.Location = new System.Drawing.Point(107, 64);
      this.numericUpDownThickness.Name = "numericUpDownThickness";
      this.numericUpDownThickness.Size = new System.Drawing.Size(114, 20);
      this.numericUpDownThickness.TabIndex = 2;
      this.numericUpDownThickness.ValueChanged += new System.EventHandler(this.someControl_SomethingChanged);
      this.numericUpDownThickness.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxThickness_KeyPress);
      // 
      // labelAppearanceHint
      // 
      this.labelAppearanceHint.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
      this.labelAppearanceHint.AutoSize = true;
      this.labelAppearanceHint.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.labelAppearanceHint.Location = new System.Drawing.Point(125, 127);
      this.labelAppearanceHint.Name = "labelAppearanceHint";
      this.labelAppearanceHint.Size = new System.Drawing.Size(15, 15);
      this.labelAppearanceHint.TabIndex = 9;
      this.labelAppearanceHint.Text = "?";
      // 
      // toolTip
      // 
      this.toolTip.AutomaticDelay = 100;
      this.toolTip.AutoPopDelay = 5000;
      this.toolTip.InitialDelay = 100;
      this.toolTip.ReshowDelay = 20;
      this.toolTip.ShowAlways = true;
      // 
      // WidgetProperties
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tabControlMain);
      this.Name = "WidgetProperties";
      this.Size = new System.Drawing.Size(235, 188);
      this.tabControlMain.ResumeLayout(false);
      this.tabPageLocation.ResumeLayout(false);
      this.tabPageLocation.PerformLayout();
      this.tabPageAppearance.ResumeLayout(false);
      this.tabPageAppearance.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownThickness)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion
    /// <summary>
    /// Created in InitializeComponent. The Widget setter and the handlers above read and write them
    /// directly.
    /// </summary>
    private Label labelLeft;
    private TextBox textBoxLeft;
    private Label labelTop;
    private TextBox textBoxTop;
    private Label labelWidth;
    private TextBox textBoxWidth;
    private Label labelHeight;
    private TextBox textBoxHeight;
    private Button buttonLocation;
    private Label labelBorder;
    private Button buttonBorder;
    private Label labelFill;
    private Button buttonFill;
    private Label labelThickness;
    private Button buttonAppearance;
    private ComboBox comboBoxStyle;
    private Label labelStyle;
    private TabControl tabControlMain;
    private TabPage tabPageLocation;
    private TabPage tabPageAppearance;
    private ToolTip toolTip;
    private Label labelAppearanceHint;
    private Label labelLocationHint;
    private NumericUpDown numericUpDownThickness;
  }
}
