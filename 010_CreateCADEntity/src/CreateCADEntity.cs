/*
 * A Windows Forms window shows an ImageGear DWG page and lets the user add preset CAD entities
 * from a menu and remove them again. The constructor sets up evaluation mode, registers the common
 * and CAD file formats, and then builds a page view showing one DWG page. Each menu handler asks
 * that page for a new entity, fills in fixed coordinates and an RGB colour, and passes it to
 * addEntity. addEntity records it in the entities list and redraws. The list is what the Remove
 * Entities handler walks to erase them, and mouse movement over the view is turned into world
 * coordinates in the status bar.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ImageGear.Evaluation;
using ImageGear.Formats.CAD;
using ImageGear.Formats;

namespace CreateCADEntity
{
   /* This example demonstrates how to create a CAD Entity and add it to a CAD page.
    */
   public class CreateCADEntity : Form
   {
      #region private fields

      ImageGear.Windows.Forms.ImGearPageView pageView;
      ImageGear.Formats.CAD.ImGearDWGPage dwgPage; //ON-SCREEN PAGE FOR CREATING CAD ENTITIES
      /// <summary>
      /// Tracks every entity added through addEntity, so that Remove Entities can erase exactly
      /// those from dwgPage.
      /// </summary>
      List<CADEntity> entities = new List<CADEntity>(); //HOLDER TO KEEP CAD ENTITIES CREATED
      private System.ComponentModel.IContainer components;
	private System.Windows.Forms.MenuStrip menuStrip1;
	private System.Windows.Forms.ToolStripMenuItem entitiesMenu;
	private System.Windows.Forms.ToolStripMenuItem createCircle;
	private System.Windows.Forms.ToolStripMenuItem createRuler;
	private System.Windows.Forms.ToolStripMenuItem deleteAllToolStripMenuItem;
	private System.Windows.Forms.Panel container;
	private System.Windows.Forms.StatusStrip statusStrip1;
	private System.Windows.Forms.ToolStripStatusLabel mouseCoordsLabel;
	private System.Windows.Forms.ToolStripMenuItem createText;
	private System.Windows.Forms.ToolStripMenuItem createFace;
   private System.Windows.Forms.ToolStripMenuItem createLine;
   private System.Windows.Forms.ToolStripMenuItem createRectangle;
      
      #endregion

      #region constructor/destructor

      /* Constructor
      */
      public CreateCADEntity()
      {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();

         // Evaluation Mode is to be used for evaluation.
         // In production mode, this line should be removed.
         ImGearEvaluationManager.Initialize();
         ImGearEvaluationManager.Mode = ImGearEvaluationMode.Demo;

         // Enable file format support
         ImageGear.Formats.ImGearCommonFormats.Initialize();

	 // Add CAD file formats to ImGearFileFormats.Filters list
         // With support for CAD formats (DWG and DXF), the ImGearFileFormats
         // class allows the user to load, modify and save them from
         // an ImGearCanvas with an ImGearCADPage loaded onto it.
	 ImGearFileFormats.Filters.Add(ImGearCAD.CreateDWGFormat());
	 ImGearFileFormats.Filters.Add(ImGearCAD.CreateDXFFormat());
    // After these three calls, ImGearFileFormats also handles DWG, DXF and DGN files, on top of
    // the formats registered just above.
    ImGearFileFormats.Filters.Add(ImGearCAD.CreateDGNFormat());

	 // Create PageView Control
	 pageView = new ImageGear.Windows.Forms.ImGearPageView();
	 pageView.Dock = DockStyle.Fill;
	 // The view fills the container panel, which InitializeComponent docks between the menu strip
	 // and the status strip.
	 container.Controls.Add(pageView);
    /* To use the ImGearCADPage class, which inherits from ImGearPage, it is
     * initialized and added to the canvas. Then the ImGearFileFormats static
     * methods can be used to open and save different CAD formats with
     * no additional code for each.
	  */
    dwgPage = new ImGearDWGPage();
    // The view draws the page through this display object, so the entities created on dwgPage show
    // up in pageView.
    pageView.Display = new ImageGear.Display.ImGearPageDisplay(dwgPage);
    
    // Subscribed on pageView rather than the panel, so e.X and e.Y in the handler are relative to
    // the page view.
    pageView.MouseMove += new MouseEventHandler(container_MouseMove);
      }

      #endregion
      #region event handlers
      private void deleteAllToolStripMenuItem_Click(object sender, EventArgs e)
      {
         //Erase all the entities
         foreach (CADEntity entity in entities)
         {
            dwgPage.EraseEntity(entity);
         }
         
         // Cleared only after the loop, because changing a List while a foreach is walking it
         // throws InvalidOperationException.
         entities.Clear();

         pageView.Invalidate();
      }
      private void createCircle_Click(object sender, EventArgs e)
      {
         //Create a blue circle and add it to the page
         CADCircle entity = dwgPage.CreateCircle();
         // Centred at the origin with radius 5, the circle spans x from -5 to 5.
         entity.Center = new double[3] { 0, 0, 0 };
         entity.Radius = 5;
         entity.Color = new byte[] { 0, 0, 255 };
         entity.LineWeight = LineWeight.lineWeight211;
         addEntity(entity);
      }
      private void createRuler_Click(object sender, EventArgs e)
      {
         //Create a yellow ruler and add it to the page
         CADLinearRuler entity = dwgPage.CreateLinearRuler();
         // These points also lie at -5 and 5, so the ruler measures the circle's 10-unit diameter.
         // The dimension line is placed 2 units above it.
         entity.Point0 = new double[3] { -5, 0, 0 };
         entity.Point1 = new double[3] { 5, 0, 0 };
         entity.DimensionLine = new double[3] { 0, 2, 0 };
         entity.Color = new byte[] { 255, 255, 0 };
         addEntity(entity);
      }

      private void createText_Click(object sender, EventArgs e)
      {
         //Create a green text and add it to the page
         CADSingleLineText entity = dwgPage.CreateSingleLineText();
         // Placed at (-5, -1), the label starts at the circle's left edge, just below the centre
         // line.
         entity.Text = "Circle";
         entity.Position = new double[3] { -5, -1, 0 };
         entity.HeightFactor = 2;
         entity.Color = new byte[] { 0, 255, 0 };
         addEntity(entity);
      }
      private void createFace_Click(object sender, EventArgs e)
      {
         //Create a light green quadrilateral polygon
         CADFace entity = dwgPage.CreateFace();
         entity.Point0 = new double[3] { -10, -5, 0 };
         entity.Point1 = new double[3] { -8, -10, 0 };
         entity.Point2 = new double[3] { -5, -12, 0 };
         entity.Point3 = new double[3] { 0, -4, 0 };
         entity.Color = new byte[] { 0x4B, 0xFF, 0x80 };
         addEntity(entity);
      }

      private void createLine_Click(object sender, EventArgs e)
      {
        //Create a teal line
        CADLine entity = dwgPage.CreateLine();
        // The line runs along the same diameter as the circle and the ruler.
        entity.Point0 = new double[3] { -5, 0, 0 };
        entity.Point1 = new double[3] { 5, 0, 0 };
        entity.Color = new byte[] { 0, 255, 128 };
        addEntity(entity);
      }
      
      private void createRectangle_Click(object sender, EventArgs e)
      {
        //Create a violet rectangle
        CADRectangle entity = dwgPage.CreateRectangle();
        entity.Position = new double[3] { -10, -5, 0 };
        entity.Length = 3;
        entity.Width = 6;
        entity.Color = new byte[] { 0x4B, 0x00, 0x80 };
        addEntity(entity);
      }
      #endregion

      #region helper methods

      //add entity to page
      private void addEntity(CADEntity entity)
      {
         // Callers pass an entity they got from one of dwgPage's Create methods and then set up;
         // this method is the one place it is recorded and shown.
         entities.Add(entity);
         dwgPage.UpdateEntity(entity);
         // Zooms the camera to the drawing's extents, so the newest entity is in view however far
         // out it lies.
         dwgPage.Camera.ZoomExtents();
         pageView.Invalidate();
      }
      #endregion

      void container_MouseMove(object sender, MouseEventArgs e)
      {
         // Mouse events can arrive before the page exists, so the handler returns until one is
         // there.
         if (dwgPage == null)
            return;

         double[] coords = dwgPage.Camera.GetWorldCoordinateByScreen(e.X, e.Y);
         // Only x and y are shown, rounded to two decimals; for example, 3.14159 shows as 3.14.
         mouseCoordsLabel.Text = string.Format("WorldCoords: [x:{0:0.00}, y:{1:0.00}]", coords[0], coords[1]);
      }
      
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            // The InitializeComponent shown here never assigns components, so this check is what
            // keeps the call from throwing on null.
            if(components != null)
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
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateCADEntity));
         this.menuStrip1 = new System.Windows.Forms.MenuStrip();
         this.entitiesMenu = new System.Windows.Forms.ToolStripMenuItem();
         this.createCircle = new System.Windows.Forms.ToolStripMenuItem();
         this.createRuler = new System.Windows.Forms.ToolStripMenuItem();
         this.createText = new System.Windows.Forms.ToolStripMenuItem();
         this.createFace = new System.Windows.Forms.ToolStripMenuItem();
         this.createLine = new System.Windows.Forms.ToolStripMenuItem();
         this.createRectangle = new System.Windows.Forms.ToolStripMenuItem();
         this.deleteAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.container = new System.Windows.Forms.Panel();
         this.statusStrip1 = new System.Windows.Forms.StatusStrip();
         this.mouseCoordsLabel = new System.Windows.Forms.ToolStripStatusLabel();
         this.menuStrip1.SuspendLayout();
         this.statusStrip1.SuspendLayout();
         this.SuspendLayout();
         // 
         // menuStrip1
         // 
         this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.entitiesMenu,
            this.deleteAllToolStripMenuItem});
         this.menuStrip1.Location = new System.Drawing.Point(0, 0);
         this.menuStrip1.Name = "menuStrip1";
         this.menuStrip1.Size = new System.Drawing.Size(760, 24);
         this.menuStrip1.TabIndex = 0;
         this.menuStrip1.Text = "menuStrip1";
         // 
         // entitiesMenu
         // 
         this.entitiesMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createCircle,
            this.createRuler,
            this.createText,
            this.createFace,
            this.createLine,
            this.createRectangle});
         this.entitiesMenu.Name = "entitiesMenu";
         this.entitiesMenu.Size = new System.Drawing.Size(74, 20);
         this.entitiesMenu.Text = "Add Entity";
         // 
         // createCircle
         // 
         this.createCircle.Name = "createCircle";
         this.createCircle.Size = new System.Drawing.Size(157, 22);
         this.createCircle.Text = "CADCircle";
         this.createCircle.Click += new System.EventHandler(this.createCircle_Click);
         // 
         // createRuler
         // 
         this.createRuler.Name = "createRuler";
         this.createRuler.Size = new System.Drawing.Size(157, 22);
         this.createRuler.Text = "CADLinearRuler";
         this.createRuler.Click += new System.EventHandler(this.createRuler_Click);
         // 
         // createText
         // 
         this.createText.Name = "createText";
         this.createText.Size = new System.Drawing.Size(157, 22);
         this.createText.Text = "CADText";
         this.createText.Click += new System.EventHandler(this.createText_Click);
         // 
         // createFace
         // 
         this.createFace.Name = "createFace";
         this.createFace.Size = new System.Drawing.Size(157, 22);
         this.createFace.Text = "CADFace";
         this.createFace.Click += new System.EventHandler(this.createFace_Click);
         // 
         // createLine
         // 
         this.createLine.Name = "createLine";
         this.createLine.Size = new System.Drawing.Size(157, 22);
         this.createLine.Text = "CADLine";
         this.createLine.Click += new System.EventHandler(this.createLine_Click);
         // 
         // createRectangle
         // 
         this.createRectangle.Name = "createRectangle";
         this.createRectangle.Size = new System.Drawing.Size(157, 22);
         this.createRectangle.Text = "CADRectangle";
         this.createRectangle.Click += new System.EventHandler(this.createRectangle_Click);
         // 
         // deleteAllToolStripMenuItem
         // 
         this.deleteAllToolStripMenuItem.Name = "deleteAllToolStripMenuItem";
         this.deleteAllToolStripMenuItem.Size = new System.Drawing.Size(103, 20);
         this.deleteAllToolStripMenuItem.Text = "Remove Entities";
         this.deleteAllToolStripMenuItem.Click += new System.EventHandler(this.deleteAllToolStripMenuItem_Click);
         // 
         // container
         // 
         this.container.Dock = System.Windows.Forms.DockStyle.Fill;
         this.container.Location = new System.Drawing.Point(0, 24);
         this.container.Name = "container";
         this.container.Size = new System.Drawing.Size(760, 506);
         this.container.TabIndex = 1;
         // 
         // statusStrip1
         // 
         this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mouseCoordsLabel});
         this.statusStrip1.Location = new System.Drawing.Point(0, 530);
         this.statusStrip1.Name = "statusStrip1";
         this.statusStrip1.Size = new System.Drawing.Size(760, 22);
         this.statusStrip1.TabIndex = 2;
         this.statusStrip1.Text = "statusStrip1";
         // 
         // mouseCoordsLabel
         // 
         this.mouseCoordsLabel.Name = "mouseCoordsLabel";
         this.mouseCoordsLabel.Size = new System.Drawing.Size(0, 17);
         // 
         // CreateCADEntity
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(760, 552);
         this.Controls.Add(this.container);
         this.Controls.Add(this.menuStrip1);
         this.Controls.Add(this.statusStrip1);
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.MainMenuStrip = this.menuStrip1;
         this.Name = "CreateCADEntity";
         this.Text = "CreateCADEntity";
         this.menuStrip1.ResumeLayout(false);
         this.menuStrip1.PerformLayout();
         this.statusStrip1.ResumeLayout(false);
         this.statusStrip1.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();

      }
		#endregion
   }
}
