/*
 * A small tool window for moving between the views of a vector page's data and steering the active
 * view with the mouse. The constructor requires the mark to be an image over a vector page that
 * has vector data, then fills the view list and sets the cull-face box to match. Checking the
 * rotate, translate, zoom or ambient mode clears the other three. The host must call OnMouseDown,
 * then OnMouseMove, then OnMouseUp, because the matrix snapshot taken on mouse down is what lets
 * drags through. Every change targets the view chosen by ActiveViewIndex.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ImageGear.Windows.Forms;
using ImageGear.Vector;
using ImageGear.Core;


namespace ImageGear.ART.Forms
{
    public class ImGearART3DToolBar : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private ImGearPageView PageView;
        private ImGearVectPage _vector_page;
        /// <summary>
        /// Width and height of the mark's bounds, used to turn mouse deltas into fractions of the
        /// mark size.
        /// </summary>
        private Size _size;
        /// <summary>
        /// Holds the views; its ActiveViewIndex picks the one every handler reads and changes.
        /// </summary>
        private ImGearVectorData _window_storage;

        private CheckBox btnRotate;
        private CheckBox btnTranslate;
        private CheckBox btnZoom;
        private CheckBox btnAmbient;
        private CheckBox btnBkGnd;
        private CheckBox btnCullFace;
        private ToolTip _tool_tip;
        private ComboBox _cmb_views;

        /// <summary>
        /// Last mouse position handled; OnMouseMove measures deltas from it.
        /// </summary>
        private int prev_x;
        private int prev_y;
        /// <summary>
        /// Null means no drag is in progress, so OnMouseMove does nothing.
        /// </summary>
        private float[] _matrix;
        private float[] _ambient;

        public ImGearART3DToolBar(ImGearPageView pageView, ImGearARTMark imageMark) : base()
        {
            InitializeComponent();
            PageView = pageView;

            // Making the page view's parent form the owner keeps this window above that form.
            if (PageView.Parent is Form)
                Owner = (Form)(PageView.Parent);

            _size.Width = imageMark.Bounds.Width;
            _size.Height = imageMark.Bounds.Height;

            // Each check throws if the chain from mark to page to vector data breaks, so later
            // code can use _window_storage directly.
            ImGearARTImage image = imageMark as ImGearARTImage;
            if (image == null)
                throw new Exception("<ImGearART3DToolBar.ImGearART3DToolBar> " +
                    "Expecting ImGearARTImage");

            _vector_page = image.Page as ImGearVectPage;
            if (_vector_page == null)
                throw new Exception("<ImGearART3DToolBar.ImGearART3DToolBar> " +
                    "Expecting ImGearVectPage");

            _window_storage = _vector_page.VectorData;
            if (_window_storage == null)
                throw new Exception("<ImGearART3DToolBar.ImGearART3DToolBar> " +
                    "Expecting ImGearVectorData");

            // Filling the list selects index 0, which fires _cmb_views_SelectedIndexChanged and
            // makes view 0 active before its cull state is read below.
            AddViews();

            ImGearVectorView view = _window_storage.GetView(_window_storage.ActiveViewIndex);
            // The box is checked when culling is off; the handler is attached afterwards so this
            // first sync does not toggle culling.
            btnCullFace.Checked = (view.CullFace == ImGearVectCullFace.NONE) ? true : false;
            btnCullFace.CheckedChanged += new EventHandler(btnCullFace_CheckedChanged);
            _tool_tip.SetToolTip(btnCullFace, "Toggle CULL_FACE");
        }

        private void AddViews()
        {
            // Without this guard, selecting index 0 in an empty list would throw.
            if (_window_storage.ViewCount == 0)
                return;

            for (int i = 0; i < _window_storage.ViewCount; i++)
            {
                ImGearVectorView view = _window_storage.GetView(i);
                // Views are added in order, so a list index equals a view index.
                int index = _cmb_views.Items.Add(view.GetName());
            }

            _cmb_views.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && ((components != null)))
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager res =
                new System.ComponentModel.ComponentResourceManager(typeof(ImGearART3DToolBar));
            this._cmb_views = new ComboBox();
            this.btnRotate = new CheckBox();
            this.btnTranslate = new CheckBox();
            this.btnZoom = new CheckBox();
            this.btnAmbient = new CheckBox();
            this.btnBkGnd = new CheckBox();
            this.btnCullFace = new CheckBox();
            this._tool_tip = new ToolTip(components);
            this.SuspendLayout();

            this._cmb_views.DropDownStyle = ComboBoxStyle.DropDownList;
            this._cmb_views.Location = new System.Drawing.Point(134, 7);
            this._cmb_views.Name = "_cmb_views";
            this._cmb_views.Size = new System.Drawing.Size(136, 21);
            this._cmb_views.TabIndex = 0;
            this._cmb_views.SelectedIndexChanged += new EventHandler(_cmb_views_SelectedIndexChanged);

            this.btnRotate.Appearance = Appearance.Button;
            this.btnRotate.AutoSize = true;
            this.btnRotate.Checked = true;
            this.btnRotate.CheckState = CheckState.Checked;
            this.btnRotate.Image = ((Image)(res.GetObject("btnRotate.Image")));
            this.btnRotate.Location = new System.Drawing.Point(3, 7);
            this.btnRotate.Name = "btnRotate";
            this.btnRotate.Size = new System.Drawing.Size(22, 21);
            this.btnRotate.TabIndex = 7;
            this.btnRotate.UseVisualStyleBackColor = true;
            this.btnRotate.CheckedChanged += new EventHandler(btnRotate_CheckedChanged);

            this.btnTranslate.Appearance = Appearance.Button;
            this.btnTranslate.AutoSize = true;
            this.btnTranslate.Image = ((Image)(res.GetObject("btnTranslate.Image")));
            this.btnTranslate.Location = new System.Drawing.Point(26, 7);
            this.btnTranslate.Name = "btnTranslate";
            this.btnTranslate.Size = new System.Drawing.Size(22, 21);
            this.btnTranslate.TabIndex = 8;
            this.btnTranslate.UseVisualStyleBackColor = true;
            this.btnTranslate.CheckedChanged += new EventHandler(btnTranslate_CheckedChanged);

            this.btnZoom.Appearance = Appearance.Button;
            this.btnZoom.AutoSize = true;
            this.btnZoom.Image = ((Image)(res.GetObject("btnZoom.Image")));
            this.btnZoom.Location = new System.Drawing.Point(49, 7);
            this.btnZoom.Name = "btnZoom";
            this.btnZoom.Size = new System.Drawing.Size(22, 21);
            this.btnZoom.TabIndex = 9;
            this.btnZoom.UseVisualStyleBackColor = true;
            this.btnZoom.CheckedChanged += new EventHandler(btnZoom_CheckedChanged);

            this.btnAmbient.Appearance = Appearance.Button;
            this.btnAmbient.AutoSize = true;
            this.btnAmbient.Image = ((Image)(res.GetObject("btnAmbient.Image")));
            this.btnAmbient.Location = new System.Drawing.Point(80, 7);
            this.btnAmbient.Name = "btnAmbient";
            this.btnAmbient.Size = new System.Drawing.Size(22, 21);
            this.btnAmbient.TabIndex = 10;
            this.btnAmbient.UseVisualStyleBackColor = true;
            this.btnAmbient.CheckedChanged += new EventHandler(btnAmbient_CheckedChanged);

            this.btnBkGnd.Appearance = Appearance.Button;
            this.btnBkGnd.AutoSize = true;
            this.btnBkGnd.Image = ((Image)(res.GetObject("btnBkGnd.Image")));
            this.btnBkGnd.Location = new System.Drawing.Point(102, 7);
            this.btnBkGnd.Name = "btnBkGnd";
            this.btnBkGnd.Size = new System.Drawing.Size(22, 21);
            this.btnBkGnd.TabIndex = 11;
            this.btnBkGnd.UseVisualStyleBackColor = true;
            this.btnBkGnd.CheckedChanged += new EventHandler(btnBkGnd_CheckedChanged);

            this.btnCullFace.AutoSize = true;
            this.btnCullFace.Location = new System.Drawing.Point(279, 10);
            this.btnCullFace.Name = "btnCullFace";
            this.btnCullFace.Size = new System.Drawing.Size(15, 14);
            this.btnCullFace.TabIndex = 12;
            this.btnCullFace.UseVisualStyleBackColor = true;

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(302, 32);
            this.Controls.Add(this.btnCullFace);
            this.Controls.Add(this.btnBkGnd);
            this.Controls.Add(this.btnAmbient);
            this.Controls.Add(this.btnZoom);
            this.Controls.Add(this.btnTranslate);
            this.Controls.Add(this.btnRotate);
            this.Controls.Add(this._cmb_views);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImGearART3DToolBar";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "3D Toolbar";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void _cmb_views_SelectedIndexChanged(object sender, EventArgs e)
        {
            _window_storage.ActiveViewIndex = _cmb_views.SelectedIndex;
            // The page view is repainted so it shows the newly active view.
            PageView.Update();
        }

        private void btnRotate_CheckedChanged(object sender, EventArgs e)
        {
            // Only checking acts; clearing the others runs their handlers, which see Checked false
            // and stop, so nothing cascades. Unchecking the current mode leaves no mode selected.
            if (btnRotate.Checked)
            {
                btnTranslate.Checked = false;
                btnZoom.Checked = false;
                btnAmbient.Checked = false;
            }
        }

        private void btnTranslate_CheckedChanged(object sender, EventArgs e)
        {
            if (btnTranslate.Checked)
            {
                btnRotate.Checked = false;
                btnZoom.Checked = false;
                btnAmbient.Checked = false;
            }
        }

        private void btnZoom_CheckedChanged(object sender, EventArgs e)
        {
            if (btnZoom.Checked)
            {
                btnRotate.Checked = false;
                btnTranslate.Checked = false;
                btnAmbient.Checked = false;
            }
        }
        private void btnAmbient_CheckedChanged(object sender, EventArgs e)
        {
            if (btnAmbient.Checked)
            {
                btnRotate.Checked = false;
                btnTranslate.Checked = false;
                btnZoom.Checked = false;
            }
        }

        private void btnBkGnd_CheckedChanged(object sender, EventArgs e)
        {
            // The reset at the end of this method re-enters it and stops here.
            if (!btnBkGnd.Checked)
                return;

            ImGearVectorView view = _window_storage.GetView(_window_storage.ActiveViewIndex);
            ImGearVectorColor bkgnd = view.GetBkGnd();
            ColorDialog color_dialog = new ColorDialog();
            color_dialog.SolidColorOnly = true;
            // The dialog opens on the view's current background colour.
            color_dialog.Color = Color.FromArgb(bkgnd.m_a, bkgnd.m_r, bkgnd.m_g, bkgnd.m_b);

            if (color_dialog.ShowDialog() == DialogResult.OK)
            {
                bkgnd.m_r = (byte)color_dialog.Color.R;
                bkgnd.m_g = (byte)color_dialog.Color.G;
                bkgnd.m_b = (byte)color_dialog.Color.B;
                bkgnd.m_a = (byte)color_dialog.Color.A;
                view.SetBkGnd(bkgnd);
                PageView.Update();
            }
            // Cleared whether or not the dialog was accepted, so the button pops back up.
            btnBkGnd.Checked = false;
        }

        public void OnMouseDown(MouseEventArgs e)
        {
            ImGearVectorView view = _window_storage.GetView(_window_storage.ActiveViewIndex);
            // Taking the snapshot starts a drag.
            _matrix = view.GetMatrix();
            _ambient = view.AmbientColor;

            prev_x = e.X;
            prev_y = e.Y;
        }

        public void OnMouseUp()
        {
            _matrix = null;
        }

        private double SQ(double x)
        {
            return x * x;
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            if (_matrix == null)
                return;

            if (btnBkGnd.Checked)
                return;

            int dx = e.X - prev_x;
            int dy = e.Y - prev_y;

            // prev_x and prev_y advance only on real movement, so each delta is measured from the
            // last handled position.
            if ((dx == 0) && (dy == 0))
                return;
            else
            {
                prev_x = e.X;
                prev_y = e.Y;
            }

            if (_size.Width == 0 || _size.Height == 0)
                return;

            ImGearVectorView view = _window_storage.GetView(_window_storage.ActiveViewIndex);
            // The matrix is read again on every step, so zoom scales the current value rather than
            // the one taken on mouse down.
            _matrix = view.GetMatrix();
            // Magnitude of matrix elements 12, 13 and 14, with element 14 divided by view.Focus;
            // it scales the pan distances below.
            float z = (float)System.Math.Sqrt(SQ(_matrix[12]) + SQ(_matrix[13]) + SQ(_matrix[14]/view.Focus));

            // Deltas become fractions of twice the mark size plus one. For example, dx = 20 with
            // width 100 gives idx = 20 / 201 ≈ 0.0995.
            float idx = (float)dx / (1 + 2 * _size.Width);
            float idy = (float)dy / (1 + 2 * _size.Height);

            float ddx = idx * z;
            float ddy = idy * z;

            // Each RGB channel drops by 3 * idy and is clamped to [0, 1], so dragging up
            // brightens. For example, 0.5 with idy = -0.05 becomes 0.65. The new array's fourth
            // element stays 0.
            if (btnAmbient.Checked)
            {
                _ambient = view.AmbientColor;

                float[] ambient = new float[4];

                for (int i = 0; i < 3; i++)
                {
                    ambient[i] = _ambient[i] - 3 * idy;
                    if (ambient[i] > 1.0f)
                        ambient[i] = 1.0f;
                    if (ambient[i] < 0.0f)
                        ambient[i] = 0.0f;
                }

                view.AmbientColor = ambient;
                return;
            }

            if (btnRotate.Checked)
            {
                // A horizontal drag rotates about the Y axis and a vertical drag about the X axis,
                // each by 10 times the fractional delta.
                view.Rotate(10*idx, 0, 1, 0, true);
                view.Rotate(10*idy, 1, 0, 0, true);
            }
            else if (btnTranslate.Checked)
            {
                // The pan is scaled by z, with the x sign flipped.
                view.Move(-ddx, ddy, 0);
            }
            else if (btnZoom.Checked)
            {
                // Zoom ignores drag length: element 14 is multiplied or divided by 1.3 depending
                // on the sign of ddy. For example, 10 becomes 13 moving down and about 7.69 moving
                // up; a zero ddy counts as up.
                if (ddy > 0)
                    _matrix[14] *= 1.3f;
                else
                    _matrix[14] /= 1.3f;

                view.SetMatrix(_matrix);
            }
        }

        private void btnCullFace_CheckedChanged(object sender, EventArgs e)
        {
            if (_window_storage == null)
                return;

            ImGearVectorView view = _window_storage.GetView(_window_storage.ActiveViewIndex);
            // Switches only between NONE and BACK; any other mode stays as it is, but the page is
            // still repainted.
            switch (view.CullFace)
            {
                case ImGearVectCullFace.NONE:
                    view.CullFace = ImGearVectCullFace.BACK;
                    break;
                case ImGearVectCullFace.BACK:
                    view.CullFace = ImGearVectCullFace.NONE;
                    break;
                default:
                    break;
            }
            PageView.Update();
        }
    }
}
