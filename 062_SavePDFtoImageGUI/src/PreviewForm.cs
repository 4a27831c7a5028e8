/*
 * A modal window that shows one ImageGear page. The caller sets the public igPageView's Page and
 * zoom before ShowDialog. The Close button, which is also the accept button, ends the dialog with
 * OK.
 */
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Windows.Forms;

namespace SavePDFtoImageGUI
{
    public class PreviewForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonExit;
        public ImGearPageView igPageView;

		public PreviewForm()
		{
            InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
            this.igPageView = new ImageGear.Windows.Forms.ImGearPageView();
            this.buttonExit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // igPageView
            // 
            this.igPageView.Anchor = ((System.Windows.Forms.AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.igPageView.BindArrowKeyScrolling = false;
            this.igPageView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.igPageView.Display = null;
            this.igPageView.HorizontalArrowIncerment = 1;
            this.igPageView.Location = new System.Drawing.Point(0, 2);
            this.igPageView.Name = "igPageView";
            this.igPageView.NotifyPageDown = null;
            this.igPageView.NotifyPageUp = null;
            this.igPageView.Page = null;
            this.igPageView.Size = new System.Drawing.Size(713, 409);
            this.igPageView.TabIndex = 2;
            this.igPageView.UseConfiguredScrollbarIncrements = false;
            this.igPageView.VerticalArrowIncerment = 1;
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonExit.Location = new System.Drawing.Point(627, 426);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(75, 23);
            this.buttonExit.TabIndex = 3;
            this.buttonExit.Text = "Close";
            this.buttonExit.UseVisualStyleBackColor = true;
            // 
            // PreviewForm
            // 
            this.AcceptButton = this.buttonExit;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(714, 459);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.igPageView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreviewForm";
            this.Text = "Preview";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
