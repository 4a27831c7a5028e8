namespace ProcessingAndCleanup
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.reopenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.outToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rotateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.leftToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flipToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.horizontalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.verticalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rOIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectAreaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.processingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoLastOperationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scalingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.binarizeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.blackAndWhiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.grayscaleToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.invertBlackAndWhiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.brightnessAdjustToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contrastAdjustToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.morphologyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.erodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dilateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noiseReductionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.despeckleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.medianFilterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageCleanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DeskewStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoCropToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeHolesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeDotLinesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.borderRemovalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.colorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.binarizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.grayscaleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sepiaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filtersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.effectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.medianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.edgeDetectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.igPageViewDestination = new ImageGear.Windows.Forms.ImGearPageView();
            this.igPageViewSource = new ImageGear.Windows.Forms.ImGearPageView();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem1,
            this.viewToolStripMenuItem,
            this.rOIToolStripMenuItem,
            this.processingToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1052, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem1
            // 
            this.fileToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem1,
            this.saveAsToolStripMenuItem,
            this.toolStripSeparator1,
            this.reopenToolStripMenuItem});
            this.fileToolStripMenuItem1.Name = "fileToolStripMenuItem1";
            this.fileToolStripMenuItem1.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem1.Text = "File";
            // 
            // openToolStripMenuItem1
            // 
            this.openToolStripMenuItem1.Name = "openToolStripMenuItem1";
            this.openToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.openToolStripMenuItem1.Text = "Open Image...";
            this.openToolStripMenuItem1.Click += new System.EventHandler(this.OpenFileMenuItemClick);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Enabled = false;
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.saveAsToolStripMenuItem.Text = "Save As...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
            // 
            // reopenToolStripMenuItem
            // 
            this.reopenToolStripMenuItem.Enabled = false;
            this.reopenToolStripMenuItem.Name = "reopenToolStripMenuItem";
            this.reopenToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.reopenToolStripMenuItem.Text = "Reopen";
            this.reopenToolStripMenuItem.Click += new System.EventHandler(this.reopenToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zoomToolStripMenuItem,
            this.rotateToolStripMenuItem,
            this.flipToolStripMenuItem});
            this.viewToolStripMenuItem.Enabled = false;
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // zoomToolStripMenuItem
            // 
            this.zoomToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.inToolStripMenuItem,
            this.outToolStripMenuItem,
            this.resetToolStripMenuItem});
            this.zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
            this.zoomToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
            this.zoomToolStripMenuItem.Text = "Zoom";
            // 
            // inToolStripMenuItem
            // 
            this.inToolStripMenuItem.Name = "inToolStripMenuItem";
            this.inToolStripMenuItem.ShortcutKeyDisplayString = "CTRL +";
            this.inToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.inToolStripMenuItem.Text = "In";
            this.inToolStripMenuItem.Click += new System.EventHandler(this.ZoomInClick);
            // 
            // outToolStripMenuItem
            // 
            this.outToolStripMenuItem.Name = "outToolStripMenuItem";
            this.outToolStripMenuItem.ShortcutKeyDisplayString = "CTRL -";
            this.outToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.outToolStripMenuItem.Text = "Out";
            this.outToolStripMenuItem.Click += new System.EventHandler(this.ZoomOutClick);
            // 
            // resetToolStripMenuItem
            // 
            this.resetToolStripMenuItem.Name = "resetToolStripMenuItem";
            this.resetToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.resetToolStripMenuItem.Text = "Reset";
            this.resetToolStripMenuItem.Click += new System.EventHandler(this.ResetZoomClick);
            // 
            // rotateToolStripMenuItem
            // 
            this.rotateToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.leftToolStripMenuItem,
            this.rightToolStripMenuItem});
            this.rotateToolStripMenuItem.Name = "rotateToolStripMenuItem";
            this.rotateToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
            this.rotateToolStripMenuItem.Text = "Rotate";
            // 
            // leftToolStripMenuItem
            // 
            this.leftToolStripMenuItem.Name = "leftToolStripMenuItem";
            this.leftToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.leftToolStripMenuItem.Text = "Left";
            this.leftToolStripMenuItem.Click += new System.EventHandler(this.leftToolStripMenuItem_Click);
            // 
            // rightToolStripMenuItem
            // 
            this.rightToolStripMenuItem.Name = "rightToolStripMenuItem";
            this.rightToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.rightToolStripMenuItem.Text = "Right";
            this.rightToolStripMenuItem.Click += new System.EventHandler(this.rightToolStripMenuItem_Click);
            // 
            // flipToolStripMenuItem
            // 
            this.flipToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.horizontalToolStripMenuItem,
            this.verticalToolStripMenuItem});
            this.flipToolStripMenuItem.Name = "flipToolStripMenuItem";
            this.flipToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
            this.flipToolStripMenuItem.Text = "Flip";
            
            // 
            // horizontalToolStripMenuItem
            // 
            this.horizontalToolStripMenuItem.Name = "horizontalToolStripMenuItem";
            this.horizontalToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.horizontalToolStripMenuItem.Text = "Horizontal";
            this.horizontalToolStripMenuItem.Click += new System.EventHandler(this.horizontalToolStripMenuItem_Click);
            // 
            // verticalToolStripMenuItem
            // 
            this.verticalToolStripMenuItem.Name = "verticalToolStripMenuItem";
            this.verticalToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.verticalToolStripMenuItem.Text = "Vertical";
            this.verticalToolStripMenuItem.Click += new System.EventHandler(this.verticalToolStripMenuItem_Click);
            // 
            // rOIToolStripMenuItem
            // 
            this.rOIToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAreaToolStripMenuItem,
            this.clearSelectedToolStripMenuItem});
            this.rOIToolStripMenuItem.Enabled = false;
            this.rOIToolStripMenuItem.Name = "rOIToolStripMenuItem";
            this.rOIToolStripMenuItem.Size = new System.Drawing.Size(38, 20);
            this.rOIToolStripMenuItem.Text = "ROI";
            // 
            // selectAreaToolStripMenuItem
            // 
            this.selectAreaToolStripMenuItem.Name = "selectAreaToolStripMenuItem";
            this.selectAreaToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.selectAreaToolStripMenuItem.Text = "Select Area";
            this.selectAreaToolStripMenuItem.Click += new System.EventHandler(this.selectAreaToolStripMenuItem_Click);
            // 
            // clearSelectedToolStripMenuItem
            // 
            this.clearSelectedToolStripMenuItem.Name = "clearSelectedToolStripMenuItem";
            this.clearSelectedToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.clearSelectedToolStripMenuItem.Text = "Clear Selected";
            this.clearSelectedToolStripMenuItem.Click += new System.EventHandler(this.clearSelectedToolStripMenuItem_Click);
            // 
            // processingToolStripMenuItem
            // 
            this.processingToolStripMenuItem.AutoToolTip = true;
            this.processingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoLastOperationToolStripMenuItem,
            this.scalingToolStripMenuItem,
            this.binarizeToolStripMenuItem1,
            this.morphologyToolStripMenuItem,
            this.noiseReductionToolStripMenuItem,
            this.imageCleanToolStripMenuItem});
            this.processingToolStripMenuItem.Enabled = false;
            this.processingToolStripMenuItem.Name = "processingToolStripMenuItem";
            this.processingToolStripMenuItem.Size = new System.Drawing.Size(76, 20);
            this.processingToolStripMenuItem.Text = "Processing";
            this.processingToolStripMenuItem.ToolTipText = "Detects and inverts areas of white text on black background";
            // 
            // undoLastOperationToolStripMenuItem
            // 
            this.undoLastOperationToolStripMenuItem.Name = "undoLastOperationToolStripMenuItem";
            this.undoLastOperationToolStripMenuItem.ShortcutKeyDisplayString = "CTRL + Z";
            this.undoLastOperationToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Z | System.Windows.Forms.Keys.Control)));
            this.undoLastOperationToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
            this.undoLastOperationToolStripMenuItem.Text = "Undo Last Operation";
            this.undoLastOperationToolStripMenuItem.Click += new System.EventHandler(this.undoLastOperationToolStripMenuItem_Click);
            // 
            // scalingToolStripMenuItem
            // 
            this.scalingToolStripMenuItem.Name = "scalingToolStripMenuItem";
            this.scalingToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
            this.scalingToolStripMenuItem.Text = "Re-Size";
            this.scalingToolStripMenuItem.Click += new System.EventHandler(this.scalingToolStripMenuItem_Click);
            // 
            // binarizeToolStripMenuItem1
            // 
            this.binarizeToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.blackAndWhiteToolStripMenuItem,
            this.grayscaleToolStripMenuItem1,
            this.invertBlackAndWhiteToolStripMenuItem,
            this.brightnessAdjustToolStripMenuItem,
            this.contrastAdjustToolStripMenuItem});
            this.binarizeToolStripMenuItem1.Name = "binarizeToolStripMenuItem1";
            this.binarizeToolStripMenuItem1.Size = new System.Drawing.Size(239, 22);
            this.binarizeToolStripMenuItem1.Text = "Color";
            // 
            // blackAndWhiteToolStripMenuItem
            // 
            this.blackAndWhiteToolStripMenuItem.Name = "blackAndWhiteToolStripMenuItem";
            this.blackAndWhiteToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.blackAndWhiteToolStripMenuItem.Text = "Bitonal (Black and White)";
            this.blackAndWhiteToolStripMenuItem.Click += new System.EventHandler(this.blackAndWhiteToolStripMenuItem_Click);
            // 
            // grayscaleToolStripMenuItem1
            // 
            this.grayscaleToolStripMenuItem1.Name = "grayscaleToolStripMenuItem1";
            this.grayscaleToolStripMenuItem1.Size = new System.Drawing.Size(207, 22);
            this.grayscaleToolStripMenuItem1.Text = "Grayscale";
            this.grayscaleToolStripMenuItem1.Click += new System.EventHandler(this.grayscaleToolStripMenuItem1_Click);
            // 
            // invertBlackAndWhiteToolStripMenuItem
            // 
            this.invertBlackAndWhiteToolStripMenuItem.Name = "invertBlackAndWhiteToolStripMenuItem";
            this.invertBlackAndWhiteToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.invertBlackAndWhiteToolStripMenuItem.Text = "Invert";
            this.invertBlackAndWhiteToolStripMenuItem.Click += new System.EventHandler(this.invertBlackAndWhiteToolStripMenuItem_Click);
            // 
            // brightnessAdjustToolStripMenuItem
            // 
            this.brightnessAdjustToolStripMenuItem.Name = "brightnessAdjustToolStripMenuItem";
            this.brightnessAdjustToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.brightnessAdjustToolStripMenuItem.Text = "Brightness Adjust";
            this.brightnessAdjustToolStripMenuItem.Click += new System.EventHandler(this.brightnessAdjustToolStripMenuItem_Click);
            // 
            // contrastAdjustToolStripMenuItem
            // 
            this.contrastAdjustToolStripMenuItem.Name = "contrastAdjustToolStripMenuItem";
            this.contrastAdjustToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.contrastAdjustToolStripMenuItem.Text = "Contrast Adjust";
            this.contrastAdjustToolStripMenuItem.Click += new System.EventHandler(this.contrastAdjustToolStripMenuItem_Click);
            // 
            // morphologyToolStripMenuItem
            // 
            this.morphologyToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.erodeToolStripMenuItem,
            this.dilateToolStripMenuItem,
            this.openToolStripMenuItem,
            this.closeToolStripMenuItem});
            this.morphologyToolStripMenuItem.Enabled = false;
            this.morphologyToolStripMenuItem.Name = "morphologyToolStripMenuItem";
            this.morphologyToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
            this.morphologyToolStripMenuItem.Text = "Morphology (For Bitonal)";
            // 
            // erodeToolStripMenuItem
            // 
            this.erodeToolStripMenuItem.Name = "erodeToolStripMenuItem";
            this.erodeToolStripMenuItem.Size = new System.Drawing.Size(104, 22);
            this.erodeToolStripMenuItem.Text = "Erode";
            this.erodeToolStripMenuItem.ToolTipText = "Applies erosion effect to provided raster page using the specified structuring ele" +
    "ment.  ";
            this.erodeToolStripMenuItem.Click += new System.EventHandler(this.erodeToolStripMenuItem_Click);
            // 
            // dilateToolStripMenuItem
            // 
            this.dilateToolStripMenuItem.Name = "dilateToolStripMenuItem";
            this.dilateToolStripMenuItem.Size = new System.Drawing.Size(104, 22);
            this.dilateToolStripMenuItem.Text = "Dilate";
            this.dilateToolStripMenuItem.ToolTipText = "Applies dilation effect to provided raster page using the specified structuring e" +
    "lement.  ";
            this.dilateToolStripMenuItem.Click += new System.EventHandler(this.dilateToolStripMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(104, 22);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.ToolTipText = "Applies opening effect to provided raster page using the specified structuring el" +
    "ement.  ";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(104, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.ToolTipText = "Applies closing effect to provided raster page using the specified structuring ele" +
    "ment.  ";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // noiseReductionToolStripMenuItem
            // 
            this.noiseReductionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.despeckleToolStripMenuItem,
            this.medianFilterToolStripMenuItem});
            this.noiseReductionToolStripMenuItem.Name = "noiseReductionToolStripMenuItem";
            this.noiseReductionToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
            this.noiseReductionToolStripMenuItem.Text = "Noise Reduction";
            // 
            // despeckleToolStripMenuItem
            // 
            this.despeckleToolStripMenuItem.Name = "despeckleToolStripMenuItem";
            this.despeckleToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.despeckleToolStripMenuItem.Text = "Despeckle (For Bitonal)";
            this.despeckleToolStripMenuItem.Click += new System.EventHandler(this.despeckleToolStripMenuItem_Click);
            // 
            // medianFilterToolStripMenuItem
            // 
            this.medianFilterToolStripMenuItem.Name = "medianFilterToolStripMenuItem";
            this.medianFilterToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            this.medianFilterToolStripMenuItem.Text = "Median Filter";
            this.medianFilterToolStripMenuItem.Click += new System.EventHandler(this.medianFilterToolStripMenuItem_Click);
            // 
            // imageCleanToolStripMenuItem
            // 
            this.imageCleanToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.DeskewStripMenuItem,
            this.autoCropToolStripMenuItem,
            this.removeHolesToolStripMenuItem,
            this.removeDotLinesToolStripMenuItem,
            this.borderRemovalToolStripMenuItem});
            this.imageCleanToolStripMenuItem.Enabled = false;
            this.imageCleanToolStripMenuItem.Name = "imageCleanToolStripMenuItem";
            this.imageCleanToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
            this.imageCleanToolStripMenuItem.Text = "Document Clean (For Bitonal)";
            // 
            // DeskewStripMenuItem
            // 
            this.DeskewStripMenuItem.Name = "DeskewStripMenuItem";
            this.DeskewStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.DeskewStripMenuItem.Text = "Deskew";
            this.DeskewStripMenuItem.Click += new System.EventHandler(this.DeskewStripMenuItem_Click);
            // 
            // autoCropToolStripMenuItem
            // 
            this.autoCropToolStripMenuItem.Name = "autoCropToolStripMenuItem";
            this.autoCropToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.autoCropToolStripMenuItem.Text = "Auto Crop";
            this.autoCropToolStripMenuItem.Click += new System.EventHandler(this.autoCropToolStripMenuItem_Click);
            // 
            // removeHolesToolStripMenuItem
            // 
            this.removeHolesToolStripMenuItem.Name = "removeHolesToolStripMenuItem";
            this.removeHolesToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.removeHolesToolStripMenuItem.Text = "Hole Removal";
            this.removeHolesToolStripMenuItem.Click += new System.EventHandler(this.removeHolesToolStripMenuItem_Click);
            // 
            // removeDotLinesToolStripMenuItem
            // 
            this.removeDotLinesToolStripMenuItem.Name = "removeDotLinesToolStripMenuItem";
            this.removeDotLinesToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.removeDotLinesToolStripMenuItem.Text = "Dot Lines Removal";
            this.removeDotLinesToolStripMenuItem.Click += new System.EventHandler(this.removeDotLinesToolStripMenuItem_Click);
            // 
            // borderRemovalToolStripMenuItem
            // 
            this.borderRemovalToolStripMenuItem.Name = "borderRemovalToolStripMenuItem";
            this.borderRemovalToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.borderRemovalToolStripMenuItem.Text = "Border Removal";
            this.borderRemovalToolStripMenuItem.Click += new System.EventHandler(this.borderRemovalToolStripMenuItem_Click);
            // 
            // colorToolStripMenuItem
            // 
            this.colorToolStripMenuItem.Name = "colorToolStripMenuItem";
            this.colorToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // binarizeToolStripMenuItem
            // 
            this.binarizeToolStripMenuItem.Name = "binarizeToolStripMenuItem";
            this.binarizeToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // grayscaleToolStripMenuItem
            // 
            this.grayscaleToolStripMenuItem.Name = "grayscaleToolStripMenuItem";
            this.grayscaleToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // sepiaToolStripMenuItem
            // 
            this.sepiaToolStripMenuItem.Name = "sepiaToolStripMenuItem";
            this.sepiaToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // filtersToolStripMenuItem
            // 
            this.filtersToolStripMenuItem.Name = "filtersToolStripMenuItem";
            this.filtersToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // effectsToolStripMenuItem
            // 
            this.effectsToolStripMenuItem.Name = "effectsToolStripMenuItem";
            this.effectsToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // medianToolStripMenuItem
            // 
            this.medianToolStripMenuItem.Name = "medianToolStripMenuItem";
            this.medianToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // edgeDetectionToolStripMenuItem
            // 
            this.edgeDetectionToolStripMenuItem.Name = "edgeDetectionToolStripMenuItem";
            this.edgeDetectionToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 558);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1052, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(1037, 17);
            this.toolStripStatusLabel.Spring = true;
            this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.igPageViewDestination, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.igPageViewSource, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 24);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1052, 534);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // igPageViewDestination
            // 
            this.igPageViewDestination.BindArrowKeyScrolling = false;
            this.igPageViewDestination.Display = null;
            this.igPageViewDestination.Dock = System.Windows.Forms.DockStyle.Fill;
            this.igPageViewDestination.HorizontalArrowIncerment = 1;
            this.igPageViewDestination.Location = new System.Drawing.Point(529, 3);
            this.igPageViewDestination.Name = "igPageViewDestination";
            this.igPageViewDestination.NotifyPageDown = null;
            this.igPageViewDestination.NotifyPageUp = null;
            this.igPageViewDestination.Page = null;
            this.igPageViewDestination.Size = new System.Drawing.Size(520, 528);
            this.igPageViewDestination.TabIndex = 5;
            this.igPageViewDestination.UseConfiguredScrollbarIncrements = false;
            this.igPageViewDestination.VerticalArrowIncerment = 1;
            // 
            // igPageViewSource
            // 
            this.igPageViewSource.BindArrowKeyScrolling = false;
            this.igPageViewSource.Display = null;
            this.igPageViewSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.igPageViewSource.HorizontalArrowIncerment = 1;
            this.igPageViewSource.Location = new System.Drawing.Point(3, 3);
            this.igPageViewSource.Name = "igPageViewSource";
            this.igPageViewSource.NotifyPageDown = null;
            this.igPageViewSource.NotifyPageUp = null;
            this.igPageViewSource.Page = null;
            this.igPageViewSource.Size = new System.Drawing.Size(520, 528);
            this.igPageViewSource.TabIndex = 4;
            this.igPageViewSource.UseConfiguredScrollbarIncrements = false;
            this.igPageViewSource.VerticalArrowIncerment = 1;
            this.igPageViewSource.MouseDown += new System.Windows.Forms.MouseEventHandler(this.igPageViewSource_MouseDown);
            this.igPageViewSource.MouseMove += new System.Windows.Forms.MouseEventHandler(this.igPageViewSource_MouseMove);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(1052, 580);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "Image Cleanup and Image Processing Operations";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainFormKeyDown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem inToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem outToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetToolStripMenuItem;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private ImageGear.Windows.Forms.ImGearPageView igPageViewDestination;
        private ImageGear.Windows.Forms.ImGearPageView igPageViewSource;
        private System.Windows.Forms.ToolStripMenuItem colorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem binarizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem grayscaleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sepiaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem filtersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem medianToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem edgeDetectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem effectsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rOIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAreaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearSelectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem processingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoLastOperationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem binarizeToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem blackAndWhiteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem grayscaleToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rotateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem leftToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rightToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem flipToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem horizontalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem verticalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scalingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem invertBlackAndWhiteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem brightnessAdjustToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem contrastAdjustToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem morphologyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem erodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dilateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem noiseReductionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem despeckleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem medianFilterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem imageCleanToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DeskewStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem autoCropToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeHolesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeDotLinesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem borderRemovalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reopenToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
