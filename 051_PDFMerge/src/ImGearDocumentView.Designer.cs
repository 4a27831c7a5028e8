namespace PDFMerge
{
  partial class ImGearDocumentView
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.buttonFirstPage = new System.Windows.Forms.Button();
      this.buttonPreviousPage = new System.Windows.Forms.Button();
      this.buttonNextPage = new System.Windows.Forms.Button();
      this.buttonLastPage = new System.Windows.Forms.Button();
      this.labelTitle = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.igPageView = new ImageGear.Windows.Forms.ImGearPageView();
      this.SuspendLayout();
      // 
      // buttonFirstPage
      // 
      this.buttonFirstPage.Enabled = false;
      this.buttonFirstPage.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonFirstPage.Location = new System.Drawing.Point(0, 0);
      this.buttonFirstPage.Name = "buttonFirstPage";
      this.buttonFirstPage.Size = new System.Drawing.Size(23, 23);
      this.buttonFirstPage.TabIndex = 0;
      this.buttonFirstPage.Text = "<<";
      this.toolTip.SetToolTip(this.buttonFirstPage, "First Page");
      this.buttonFirstPage.UseVisualStyleBackColor = true;
      this.buttonFirstPage.Click += new System.EventHandler(this.buttonFirstPage_Click);
      // 
      // buttonPreviousPage
      // 
      this.buttonPreviousPage.Enabled = false;
      this.buttonPreviousPage.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonPreviousPage.Location = new System.Drawing.Point(29, 0);
      this.buttonPreviousPage.Name = "buttonPreviousPage";
      this.buttonPreviousPage.Size = new System.Drawing.Size(23, 23);
      this.buttonPreviousPage.TabIndex = 1;
      this.buttonPreviousPage.Text = "<";
      this.toolTip.SetToolTip(this.buttonPreviousPage, "Previous Page");
      this.buttonPreviousPage.UseVisualStyleBackColor = true;
      this.buttonPreviousPage.Click += new System.EventHandler(this.buttonPreviousPage_Click);
      // 
      // buttonNextPage
      // 
      this.buttonNextPage.Enabled = false;
      this.buttonNextPage.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonNextPage.Location = new System.Drawing.Point(58, 0);
      this.buttonNextPage.Name = "buttonNextPage";
      this.buttonNextPage.Size = new System.Drawing.Size(23, 23);
      this.buttonNextPage.TabIndex = 2;
      this.buttonNextPage.Text = ">";
      this.toolTip.SetToolTip(this.buttonNextPage, "Next Page");
      this.buttonNextPage.UseVisualStyleBackColor = true;
      this.buttonNextPage.Click += new System.EventHandler(this.buttonNextPage_Click);
      // 
      // buttonLastPage
      // 
      this.buttonLastPage.Enabled = false;
      this.buttonLastPage.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonLastPage.Location = new System.Drawing.Point(87, 0);
      this.buttonLastPage.Name = "buttonLastPage";
      this.buttonLastPage.Size = new System.Drawing.Size(23, 23);
      this.buttonLastPage.TabIndex = 3;
      this.buttonLastPage.Text = ">>";
      this.toolTip.SetToolTip(this.buttonLastPage, "Last Page");
      this.buttonLastPage.UseVisualStyleBackColor = true;
      this.buttonLastPage.Click += new System.EventHandler(this.buttonLastPage_Click);
      // 
      // labelTitle
      // 
      this.labelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.labelTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.labelTitle.Location = new System.Drawing.Point(127, 4);
      this.labelTitle.Name = "labelTitle";
      this.labelTitle.Size = new System.Drawing.Size(120, 16);
      this.labelTitle.TabIndex = 4;
      this.labelTitle.Text = "Title";
      // 
      // igPageView
      // 
      this.igPageView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.igPageView.BindArrowKeyScrolling = false;
      this.igPageView.Display = null;
      this.igPageView.HorizontalArrowIncerment = 1;
      this.igPageView.Location = new System.Drawing.Point(0, 24);
      this.igPageView.Name = "igPageView";
      this.igPageView.NotifyPageDown = null;
      this.igPageView.NotifyPageUp = null;
      this.igPageView.Page = null;
      this.igPageView.Size = new System.Drawing.Size(250, 183);
      this.igPageView.TabIndex = 5;
      this.igPageView.UseConfiguredScrollbarIncrements = false;
      this.igPageView.VerticalArrowIncerment = 1;
      // 
      // ImGearDocumentView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.labelTitle);
      this.Controls.Add(this.buttonLastPage);
      this.Controls.Add(this.buttonNextPage);
      this.Controls.Add(this.buttonPreviousPage);
      this.Controls.Add(this.buttonFirstPage);
      this.Controls.Add(this.igPageView);
      this.MinimumSize = new System.Drawing.Size(240, 180);
      this.Name = "ImGearDocumentView";
      this.Size = new System.Drawing.Size(250, 207);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Button buttonFirstPage;
    private System.Windows.Forms.Button buttonPreviousPage;
    private System.Windows.Forms.Button buttonNextPage;
    private System.Windows.Forms.Button buttonLastPage;
    private System.Windows.Forms.Label labelTitle;
    private System.Windows.Forms.ToolTip toolTip;
    private ImageGear.Windows.Forms.ImGearPageView igPageView;

  }
}
