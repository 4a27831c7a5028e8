/*
 * Shows a PDF preflight report as a tree in a modal-style dialog whose title names the checked
 * profile. The constructor builds the window, loads five status bitmaps from embedded resources
 * into an image list and then fills the tree recursively from the report. Each tree node shows a
 * report item's description, uses its Status as the image index and keeps the report item in its
 * Tag. A resize handler keeps the Close button and the tree placed against the bottom-right edge.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

using ImageGear.Formats.PDF;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// System.Windows.Forms.Form that shows the result of the preflight as a tree.
	/// </summary>
	internal class IGPreflightReportBox : System.Windows.Forms.Form
	{
		private ImageList imageList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.TreeView treeViewReport;

		public IGPreflightReportBox(ImGearPDFPreflightProfile profile, ImGearPDFPreflightReport report)
		{
			String title = "Preflight Report";
			// Profiles other than the three listed keep the plain "Preflight Report" title.
			switch (profile)
			{
				case ImGearPDFPreflightProfile.PDFA_1A_2005:
					title += ": Compliance with PDF/A-1a";
					break;
				case ImGearPDFPreflightProfile.PDFA_1B_2005:
					title += ": Compliance with PDF/A-1b";
					break;
				case ImGearPDFPreflightProfile.PDFX3:
					title += ": Compliance with PDF/X-3";
					break;
			}
			InitializeComponent();
			// Set after InitializeComponent, because the designer code assigns its own default
			// Text.
			this.Text = title;
			imageList = new ImageList();
			imageList.TransparentColor = System.Drawing.Color.Magenta;
			Assembly assem = Assembly.GetExecutingAssembly();
			Stream stream = 
				assem.GetManifestResourceStream("ImageGear.Windows.Forms.Resource.preflight_fixed.bmp");
			// A node's image index is its Status cast to int, so the order of these Add calls
			// decides which bitmap each status value shows.
			imageList.Images.Add(Image.FromStream(stream));
			stream = assem.GetManifestResourceStream("ImageGear.Windows.Forms.Resource.preflight_warning.bmp");
			imageList.Images.Add(Image.FromStream(stream));
			stream = assem.GetManifestResourceStream("ImageGear.Windows.Forms.Resource.preflight_fixable.bmp");
			imageList.Images.Add(Image.FromStream(stream));
			stream = assem.GetManifestResourceStream("ImageGear.Windows.Forms.Resource.preflight_failed.bmp");
			imageList.Images.Add(Image.FromStream(stream));
			stream = assem.GetManifestResourceStream("ImageGear.Windows.Forms.Resource.preflight_unfixable.bmp");
			imageList.Images.Add(Image.FromStream(stream));
			treeViewReport.ImageList = imageList;
			fillTree(treeViewReport.Nodes, report, true);
		}

		/// <summary>
		/// Adds one node per report item and recurses into Records depth-first; only the root is
		/// passed expand = true, so nested levels start collapsed. A null item adds nothing, and a
		/// null Records list ends that branch.
		/// </summary>
		private void fillTree(TreeNodeCollection nodes, ImGearPDFPreflightReport reportNode, bool expand)
		{
			if (reportNode == null)
			{
				return;
			}
			TreeNode newNode = new TreeNode(reportNode.Description, (int)reportNode.Status, (int)reportNode.Status);
			newNode.Tag = reportNode;
			nodes.Add(newNode);
			if (expand)
			{
				newNode.Expand();
			}
			if (reportNode.Records == null)
			{
				return;
			}

			foreach (ImGearPDFPreflightReport node in reportNode.Records)
			{
				fillTree(newNode.Nodes, node, false);
			}
		}

		private void IGPreflightReportBox_Resize(object sender, System.EventArgs e)
		{
			// The offsets match the designer layout: with a client size of 669 x 451 this gives a
			// button at 593, 415, and a tree 645 wide and 415 - 18 = 397 high.
			btnClose.Left = this.ClientSize.Width - 76;
			btnClose.Top = this.ClientSize.Height - 36;
			treeViewReport.Width = this.ClientSize.Width - 24;
			treeViewReport.Height = btnClose.Top - 18;
		}



		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
			this.btnClose = new System.Windows.Forms.Button();
			this.treeViewReport = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(593, 415);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(64, 24);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;

			this.treeViewReport.Location = new System.Drawing.Point(12, 12);
			this.treeViewReport.Name = "treeViewReport";
			this.treeViewReport.Size = new System.Drawing.Size(645, 397);
			this.treeViewReport.TabIndex = 2;

			this.ClientSize = new System.Drawing.Size(669, 451);
			this.Controls.Add(this.treeViewReport);
			this.Controls.Add(this.btnClose);

			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGPreflightReportBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Preflight Report";
			this.Resize += new System.EventHandler(this.IGPreflightReportBox_Resize);
			this.ResumeLayout(false);
		}
	}
}
