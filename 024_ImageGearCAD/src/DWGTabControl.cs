/*
 * Shows the layouts of a DWG or DXF page, the views of its active layout and its layers, and
 * writes every choice straight back to the page before redrawing the page view. Layouts are set up
 * before views because the view count is read from the page after a layout has been made active. A
 * layout change repeats that step and then calls ZoomExtents on the camera. Layers sit on a second
 * tab, where a search box rebuilds the layer checklist from the page on every text change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using ImageGear.Windows.Forms;
using ImageGear.Formats.CAD;

namespace ImageGear.CAD
{
    /* Control to enable or disable layers in a DWG or DXF image */
    public class DWGTabControl : TabControl
    {
        public ImGearDWGPage page;
        public ImGearPageView pageView;

        public DWGTabControl(ImGearCADPage page, ImGearPageView pageView)
        {
            InitializeComponent();
            this.page = (ImGearDWGPage)page;
            this.pageView = pageView;
            SetupLayouts();
            SetupViews();
            SetupLayers();
        }

        public void SetupLayouts()
        {
            string[] layouts = page.GetLayouts();
            activeLayoutListBox.Items.Clear();
            activeLayoutListBox.Items.AddRange(layouts);
            activeLayoutListBox.SelectedIndex = 0;
            page.SetActiveLayout(activeLayoutListBox.SelectedItem.ToString());
        }

        public void SetupLayers()
        {
            List<DWGLayer> layers = page.GetLayers();
            layersChecklist.Items.Clear();
            for (int i = 0; i < layers.Count; ++i)
            {
                // An item starts checked when its layer is not off.
                layersChecklist.Items.Add(layers[i].Name, layers[i].IsOff == false);
            }
        }

        public void SetupViews()
        {
            viewsChecklist.Items.Clear();
            int iterations = page.GetNumViews();
            // Views are listed as "View 0", "View 1" and so on, and each one is switched on both
            // in the checklist and in the page. Choosing a layout therefore makes all of its views
            // visible again.
            for (int i = 0; i < iterations; ++i)
            {
                viewsChecklist.Items.Add("View " + i);
                viewsChecklist.SetItemChecked(i, true);
                page.ToggleView(i, true);
            }
        }

        void ActiveLayoutListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            page.SetActiveLayout(activeLayoutListBox.SelectedItem.ToString());
            SetupViews();
            pageView.Invalidate();
            // ZoomExtents runs only after SetActiveLayout, so it acts on the newly active layout.
            page.Camera.ZoomExtents();
        }

        void LayersChecklist_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the box changes its own check state, so e.NewValue is the
            // state to apply. The layer is found by its item text rather than by index, because
            // the search filter changes which layer sits at each index.
            string layerName = layersChecklist.Items[e.Index].ToString();
            page.ToggleLayer(layerName, e.NewValue == CheckState.Checked);
            pageView.Invalidate();
        }

        void ViewsChecklist_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            page.ToggleView(e.Index, e.NewValue == CheckState.Checked);
            pageView.Invalidate();
        }

        void LayerFiIterTxtbox_TextChanged(object sender, EventArgs e)
        {
            List<DWGLayer> layers = page.GetLayers();
            layersChecklist.Items.Clear();
            foreach (DWGLayer layer in layers)
            {
                // The match is a case-sensitive substring test, so "WALL" keeps "WALL-EXT" but
                // drops "wall"; an empty box shows every layer. Check states are read again from
                // IsOff rather than carried over from the previous list.
                if (layer.Name.Contains(layerFiIterTxtbox.Text) || layerFiIterTxtbox.Text == "")
                {
                    layersChecklist.Items.Add(layer.Name, layer.IsOff == false);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private IContainer components;
        public CheckedListBox viewsChecklist;
        public ListBox activeLayoutListBox;
        public CheckedListBox layersChecklist;
        public TextBox layerFiIterTxtbox;
        public TabPage tabPage1;
        public TabPage tabPage2;
        public Label label1;
        public Label label2;
        public Label label3;
        public Label label4;

        private void InitializeComponent()
        {
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.viewsChecklist = new System.Windows.Forms.CheckedListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.activeLayoutListBox = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.layerFiIterTxtbox = new System.Windows.Forms.TextBox();
            this.layersChecklist = new System.Windows.Forms.CheckedListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.viewsChecklist);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.activeLayoutListBox);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(209, 509);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Layouts";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // viewsChecklist
            // 
            this.viewsChecklist.CheckOnClick = true;
            this.viewsChecklist.FormattingEnabled = true;
            this.viewsChecklist.Location = new System.Drawing.Point(6, 228);
            this.viewsChecklist.Name = "viewsChecklist";
            this.viewsChecklist.Size = new System.Drawing.Size(194, 124);
            this.viewsChecklist.TabIndex = 4;
            this.viewsChecklist.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ViewsChecklist_ItemCheck);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 212);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Layout views:";
            // 
            // activeLayoutListBox
            // 
            this.activeLayoutListBox.FormattingEnabled = true;
            this.activeLayoutListBox.Location = new System.Drawing.Point(6, 23);
            this.activeLayoutListBox.Name = "activeLayoutListBox";
            this.activeLayoutListBox.Size = new System.Drawing.Size(191, 186);
            this.activeLayoutListBox.TabIndex = 2;
            this.activeLayoutListBox.SelectedIndexChanged += new System.EventHandler(this.ActiveLayoutListBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Active layout:";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.layerFiIterTxtbox);
            this.tabPage2.Controls.Add(this.layersChecklist);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(209, 509);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Layers";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 27);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(44, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Search:";
            // 
            // layerFiIterTxtbox
            // 
            this.layerFiIterTxtbox.Location = new System.Drawing.Point(56, 24);
            this.layerFiIterTxtbox.Name = "layerFiIterTxtbox";
            this.layerFiIterTxtbox.Size = new System.Drawing.Size(145, 20);
            this.layerFiIterTxtbox.TabIndex = 2;
            this.layerFiIterTxtbox.TextChanged += new System.EventHandler(this.LayerFiIterTxtbox_TextChanged);
            // 
            // layersChecklist
            // 
            this.layersChecklist.CheckOnClick = true;
            this.layersChecklist.FormattingEnabled = true;
            this.layersChecklist.Location = new System.Drawing.Point(7, 50);
            this.layersChecklist.Name = "layersChecklist";
            this.layersChecklist.Size = new System.Drawing.Size(194, 379);
            this.layersChecklist.TabIndex = 1;
            this.layersChecklist.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.LayersChecklist_ItemCheck);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(79, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Enabled layers:";
            // 
            // tabControl1
            // 
            this.Controls.Add(this.tabPage1);
            this.Controls.Add(this.tabPage2);
            this.Name = "tabControl1";
            this.SelectedIndex = 0;
            this.ShowToolTips = true;
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
