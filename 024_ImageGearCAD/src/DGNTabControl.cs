/*
 * Lists the models, view groups and views of a DGN page in three list boxes and writes each
 * selection back to the page, then redraws the page view. The constructor fills the boxes in the
 * order models, view groups, views. A change of view group rebuilds the views box, so the list of
 * views is read again after the new group has been set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using ImageGear.Windows.Forms;
using ImageGear.Formats.CAD;

namespace ImageGear.CAD
{
    /* Control to select the model, view group and view in a DGN image */
    public class DGNTabControl : TabControl
    {
        public ImGearDGNPage page;
        public ImGearPageView pageView;

        /// <summary>
        /// The page must be a DGN page, or the cast throws. InitializeComponent runs first so that
        /// the list boxes exist before the Setup methods fill them.
        /// </summary>
        public DGNTabControl(ImGearCADPage page, ImGearPageView pageView)
        {
            InitializeComponent();
            this.page = (ImGearDGNPage)page;
            this.pageView = pageView;
            SetupModels();
            SetupViewGroups();
            SetupViewsDGN();
        }

        public void SetupModels()
        {
            string[] models = page.GetModels();
            modelsListBox.Items.Clear();
            modelsListBox.Items.AddRange(models);
            // The page must have at least one model, because setting index 0 on an empty list
            // throws.
            modelsListBox.SelectedIndex = 0;
            page.SetActiveModel(modelsListBox.SelectedItem.ToString());
        }

        public void SetupViewGroups()
        {
            string[] viewGroups = page.GetViewGroups();
            viewGroupListBox.Items.Clear();
            viewGroupListBox.Items.AddRange(viewGroups);
            viewGroupListBox.SelectedIndex = 0;
            page.SetActiveViewGroup(viewGroupListBox.SelectedItem.ToString());
        }

        public void SetupViewsDGN()
        {
            string[] views = page.GetViews();
            viewsListBox.Items.Clear();
            for(int i = 0; i < views.Length; i++)
            {
                // Unnamed views are listed by their index. For example, names {"Top", "", ""}
                // become "Top", "1", "2", and the selection handler can turn those labels back
                // into an index.
                viewsListBox.Items.Add((views[i] == "") ? i.ToString() : views[i]);
            }
            viewsListBox.SelectedIndex = 0;
            page.SetActiveView(viewsListBox.SelectedIndex);
        }

        void ModelsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            page.SetActiveModel(modelsListBox.SelectedItem.ToString());
            pageView.Invalidate();
        }

        void ViewGroupListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            page.SetActiveViewGroup(viewGroupListBox.SelectedItem.ToString());
            // The views box is rebuilt after the group is set, so it shows the views the page
            // returns for the newly active group.
            SetupViewsDGN();
            pageView.Invalidate();
        }

        void ViewsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int number;
            // Text that parses as a number is passed as a view index, which is the label given to
            // an unnamed view. Any other text is passed as a view name, so a view whose name is
            // itself numeric also goes down the index path.
            if(Int32.TryParse(viewsListBox.SelectedItem.ToString(), out number))
            {
                page.SetActiveView(number);
            }
            else
            {
                page.SetActiveView(viewsListBox.SelectedItem.ToString());
            }
            pageView.Invalidate();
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
        public ListBox modelsListBox;
        public ListBox viewsListBox;
        public ListBox viewGroupListBox;
        public TabPage tabPage1;
        public Label label3;
        public Label label1;
        public Label label2;

        private void InitializeComponent()
        {
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.viewsListBox = new System.Windows.Forms.ListBox();
            this.modelsListBox = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.viewGroupListBox = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.viewsListBox);
            this.tabPage1.Controls.Add(this.modelsListBox);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.viewGroupListBox);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(209, 509);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Layouts";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // viewsListBox
            // 
            this.viewsListBox.FormattingEnabled = true;
            this.viewsListBox.Location = new System.Drawing.Point(6, 247);
            this.viewsListBox.Name = "viewsListBox";
            this.viewsListBox.Size = new System.Drawing.Size(197, 108);
            this.viewsListBox.TabIndex = 9;
            this.viewsListBox.SelectedIndexChanged += new System.EventHandler(this.ViewsListBox_SelectedIndexChanged);
            // 
            // modelsListBox
            // 
            this.modelsListBox.FormattingEnabled = true;
            this.modelsListBox.Location = new System.Drawing.Point(6, 19);
            this.modelsListBox.Name = "modelsListBox";
            this.modelsListBox.Size = new System.Drawing.Size(197, 95);
            this.modelsListBox.TabIndex = 8;
            this.modelsListBox.SelectedIndexChanged += new System.EventHandler(this.ModelsListBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Model:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 231);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Active view:";
            // 
            // viewGroupListBox
            // 
            this.viewGroupListBox.FormattingEnabled = true;
            this.viewGroupListBox.Location = new System.Drawing.Point(6, 133);
            this.viewGroupListBox.Name = "viewGroupListBox";
            this.viewGroupListBox.Size = new System.Drawing.Size(197, 95);
            this.viewGroupListBox.TabIndex = 2;
            this.viewGroupListBox.SelectedIndexChanged += new System.EventHandler(this.ViewGroupListBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 117);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "View Group:";
            // 
            // tabControl1
            // 
            this.Controls.Add(this.tabPage1);
            this.Name = "tabControl1";
            this.SelectedIndex = 0;
            this.ShowToolTips = true;
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
