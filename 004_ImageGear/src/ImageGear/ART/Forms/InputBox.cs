using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Represents the Windows InputBox class.
    /// </summary>
    public class InputBox : Form
    {
        /// <summary>
        /// The find constructor puts this text on the OK button. The click handler compares against
        /// it to detect find mode, so both places must use this one constant.
        /// </summary>
        private const string FindButtonText = "Find";

        ///<overloads>
        /// Initializes a new instance of the InputBox class.
        ///</overloads>

        ///<summary>
        /// Initialies a new instance of the InputBox class.
        ///</summary>
        ///<param name="title">The title of the input box.</param>
        ///<param name="caption">
        /// String expression that is displayed as the message in the input box. 
        /// This parameter is required.
        ///</param>
        ///<param name="text">
        /// String expression that is displayed in the edit box as default input field. 
        /// If you omit this parameter, the edit box is empty when it is displayed.
        ///</param>
        ///<param name="isPassword">Specifies whether the character will be used as a mask for input.</param>
        public InputBox(string title, string caption, string text, bool isPassword)
            : base()
        {
            InitializeComponent();

            this.Text = title;
            this.label1.Text = caption;
            this.textBox1.Text = text;
            // Masking applies only to display; DlgText still returns the plain typed text.
            if (isPassword)
                textBox1.PasswordChar = '*';
        }

        ///<summary>
        /// Initializes a new instance of the InputBox class used as a find dialog.
        ///</summary>
        ///<param name="title">The title of the input box.</param>
        ///<param name="caption">String expression that is displayed as the message in the input box.</param>
        ///<param name="findText">The text to search for that is displayed in the edit box.</param>
        ///<param name="findCallback">The method called each time the find button is pressed.</param>
        ///<param name="startPosition">The position the search starts from.</param>
        public InputBox(string title, string caption, string findText, FindProc findCallback, int startPosition)
            : base()
        {
            InitializeComponent();

            this.Text = title;
            this.label1.Text = caption;
            this.textBox1.Text = findText;
            // The button keeps DialogResult.OK from InitializeComponent. The click handler resets
            // it so Find does not close the dialog.
            this.button1.Text = FindButtonText;
            this.findCallback = findCallback;
            // The first search starts here. Later searches start from whatever the callback
            // returned.
            this.findPosition = startPosition;
        }

        private Button button1;
        private Button button2;
        private TextBox textBox1;
        private Label label1;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Null in the plain input-box constructor, so the click handler falls back to normal OK
        /// behaviour.
        /// </summary>
        private FindProc findCallback;
        private int findPosition;

        /// <summary>
        /// Represents the method that searches for the text of the dialog.
        /// </summary>
        public delegate int FindProc(InputBox dialog, int startPosition);

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(InputBox));
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(304, 64);
            this.label1.TabIndex = 0;
            this.label1.Text = "";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(8, 88);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(384, 20);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "";
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(320, 8);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 24);
            this.button1.TabIndex = 2;
            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(320, 40);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(72, 24);
            this.button2.TabIndex = 3;
            this.button2.Text = "Cancel";
            // 
            // InputBox
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(402, 120);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "";
            this.ResumeLayout(false);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Find mode needs both the Find caption and a callback. Without a callback the button
            // just closes the dialog with OK.
            if (this.button1.Text == FindButtonText && findCallback != null)
            {
                // This cancels the OK result the button would otherwise set, so the dialog stays
                // open for repeated searches.
                this.DialogResult = DialogResult.None;
                // The callback's return value becomes the start of the next search. It can read
                // the search text through the dialog argument.
                findPosition = findCallback(this, findPosition);
            }
        }

        ///<summary>
        /// Returns the value of the edit box.
        ///</summary>
        public string DlgText
        {
            get
            {
                return this.textBox1.Text;
            }
        }
    }
}
