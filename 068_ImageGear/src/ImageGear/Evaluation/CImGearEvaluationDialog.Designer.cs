using System;

namespace ImageGear.Evaluation
{
    partial class CImGearEvaluationDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.PictureBox m_oImageDialogTitle;
        private System.Windows.Forms.Button m_oButtonEvaluateImageGear;
        private System.Windows.Forms.Button m_oButtonPurchaseImageGear;
        private System.Windows.Forms.Button m_oButtonRegisterImageGear;
        private System.Windows.Forms.LinkLabel linkLabelEvaluationServicesGuide;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel linkLabelPhoneSales;
        private System.Windows.Forms.LinkLabel linkLabelEmailSales;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.linkLabelEvaluationServicesGuide = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.linkLabelPhoneSales = new System.Windows.Forms.LinkLabel();
            this.linkLabelEmailSales = new System.Windows.Forms.LinkLabel();
            this.m_oButtonRegisterImageGear = new System.Windows.Forms.Button();
            this.m_oButtonPurchaseImageGear = new System.Windows.Forms.Button();
            this.m_oButtonEvaluateImageGear = new System.Windows.Forms.Button();
            this.m_oImageDialogTitle = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_oImageDialogTitle)).BeginInit();
            this.SuspendLayout();
            // 
            // linkLabelEvaluationServicesGuide
            // 
            this.linkLabelEvaluationServicesGuide.AutoSize = true;
            this.linkLabelEvaluationServicesGuide.Location = new System.Drawing.Point(281, 441);
            this.linkLabelEvaluationServicesGuide.Name = "linkLabelEvaluationServicesGuide";
            this.linkLabelEvaluationServicesGuide.Size = new System.Drawing.Size(98, 13);
            this.linkLabelEvaluationServicesGuide.TabIndex = 4;
            this.linkLabelEvaluationServicesGuide.TabStop = true;
            this.linkLabelEvaluationServicesGuide.Text = "EvaluationServices";
            this.linkLabelEvaluationServicesGuide.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelEvaluationServicesGuide_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(138, 441);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Need help";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(138, 469);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Questions? Call:";
            // 
            // linkLabelPhoneSales
            // 
            this.linkLabelPhoneSales.AutoSize = true;
            this.linkLabelPhoneSales.Location = new System.Drawing.Point(281, 469);
            this.linkLabelPhoneSales.Name = "linkLabelPhoneSales";
            this.linkLabelPhoneSales.Size = new System.Drawing.Size(106, 13);
            this.linkLabelPhoneSales.TabIndex = 7;
            this.linkLabelPhoneSales.TabStop = true;
            this.linkLabelPhoneSales.Text = "+1 (555) 010-0100";
            this.linkLabelPhoneSales.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkLabelPhoneSales_LinkClicked);
            // 
            // linkLabelEmailSales
            // 
            this.linkLabelEmailSales.Location = new System.Drawing.Point(281, 495);
            this.linkLabelEmailSales.Name = "linkLabelEmailSales";
            this.linkLabelEmailSales.Size = new System.Drawing.Size(123, 12);
            this.linkLabelEmailSales.TabIndex = 8;
            this.linkLabelEmailSales.TabStop = true;
            this.linkLabelEmailSales.Text = "sales@imaging-vendor.example";
            this.linkLabelEmailSales.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkLabelEmailSales_LinkClicked);
            // 
            // m_oButtonRegisterImageGear
            // 
            this.m_oButtonRegisterImageGear.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_oButtonRegisterImageGear.Image = global::ImageGear.Evaluation.Properties.Resources.RegisterButton;
            this.m_oButtonRegisterImageGear.Location = new System.Drawing.Point(48, 350);
            this.m_oButtonRegisterImageGear.Name = "m_oButtonRegisterImageGear";
            this.m_oButtonRegisterImageGear.Size = new System.Drawing.Size(400, 50);
            this.m_oButtonRegisterImageGear.TabIndex = 3;
            this.m_oButtonRegisterImageGear.TabStop = false;
            this.m_oButtonRegisterImageGear.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_oButtonRegisterImageGear.UseVisualStyleBackColor = true;
            this.m_oButtonRegisterImageGear.Click += new System.EventHandler(m_oButtonRegisterImageGear_Click);
            // 
            // m_oButtonPurchaseImageGear
            // 
            this.m_oButtonPurchaseImageGear.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_oButtonPurchaseImageGear.Image = global::ImageGear.Evaluation.Properties.Resources.PurchaseButton;
            this.m_oButtonPurchaseImageGear.Location = new System.Drawing.Point(48, 284);
            this.m_oButtonPurchaseImageGear.Name = "m_oButtonPurchaseImageGear";
            this.m_oButtonPurchaseImageGear.Size = new System.Drawing.Size(400, 50);
            this.m_oButtonPurchaseImageGear.TabIndex = 2;
            this.m_oButtonPurchaseImageGear.TabStop = false;
            this.m_oButtonPurchaseImageGear.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_oButtonPurchaseImageGear.UseVisualStyleBackColor = true;
            this.m_oButtonPurchaseImageGear.Click += new System.EventHandler(m_oButtonPurchaseImageGear_Click);
            // 
            // m_oButtonEvaluateImageGear
            // 
            this.m_oButtonEvaluateImageGear.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_oButtonEvaluateImageGear.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_oButtonEvaluateImageGear.Image = global::ImageGear.Evaluation.Properties.Resources.EvaluateButton;
            this.m_oButtonEvaluateImageGear.Location = new System.Drawing.Point(48, 218);
            this.m_oButtonEvaluateImageGear.Name = "m_oButtonEvaluateImageGear";
            this.m_oButtonEvaluateImageGear.Size = new System.Drawing.Size(400, 50);
            this.m_oButtonEvaluateImageGear.TabIndex = 1;
            this.m_oButtonEvaluateImageGear.TabStop = false;
            this.m_oButtonEvaluateImageGear.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_oButtonEvaluateImageGear.UseVisualStyleBackColor = true;
            // 
            // m_oImageDialogTitle
            // 
            this.m_oImageDialogTitle.Image = global::ImageGear.Evaluation.Properties.Resources.DialogTitle;
            this.m_oImageDialogTitle.Location = new System.Drawing.Point(100, 36);
            this.m_oImageDialogTitle.Name = "m_oImageDialogTitle";
            this.m_oImageDialogTitle.Size = new System.Drawing.Size(279, 148);
            this.m_oImageDialogTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.m_oImageDialogTitle.TabIndex = 0;
            this.m_oImageDialogTitle.TabStop = false;
            // 
            // CImGearEvaluationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(487, 528);
            this.ControlBox = false;
            this.Controls.Add(this.linkLabelEmailSales);
            this.Controls.Add(this.linkLabelPhoneSales);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.linkLabelEvaluationServicesGuide);
            this.Controls.Add(this.m_oButtonRegisterImageGear);
            this.Controls.Add(this.m_oButtonPurchaseImageGear);
            this.Controls.Add(this.m_oButtonEvaluateImageGear);
            this.Controls.Add(this.m_oImageDialogTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "CImGearEvaluationDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Evaluation Dialog";
            ((System.ComponentModel.ISupportInitialize)(this.m_oImageDialogTitle)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
