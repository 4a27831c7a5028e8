using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Floating toolbar of the annotation editor: a select button and one button per mark type.
    /// Picking a type makes it the mark the next drag or clicks create (Button); the edit mode sets
    /// it back to select after each mark. It also carries the notifications the edit mode raises
    /// when marks are created, changed or deleted.
    /// </summary>
    public class ImGearARTToolBar : Form
    {
        public delegate void DelegateSelect(ImGearARTMarkType markType);

        public delegate void DelegateMarkNotify(ImGearARTPage page, ImGearARTMark mark);

        public delegate void DelegateModifyMarkNotify(ImGearARTPage page, ImGearARTMark mark, ImGearARTModifyReason reason);

        /// <summary>
        /// Called when a mark type is picked.
        /// </summary>
        public DelegateSelect NotifySelect;

        public DelegateMarkNotify NotifyPreCreateMark;

        public DelegateMarkNotify NotifyCreateMark;

        public DelegateMarkNotify NotifyDeleteMark;

        public DelegateModifyMarkNotify NotifyModifyMark;

        internal Button btnSelect;

        /// <summary>
        /// When checked, a freehand stroke is made into a poly mark.
        /// </summary>
        internal CheckBox chbECold;

        private FlowLayoutPanel panel;

        private ImGearARTMarkType button = ImGearARTMarkType.SELECT;

        private string userType = string.Empty;

        public ImGearARTToolBar(ImGearARTToolBarModes mode)
        {
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = mode.ToString();
            ClientSize = new Size(200, 420);

            panel = new FlowLayoutPanel();
            panel.Dock = DockStyle.Fill;
            panel.FlowDirection = FlowDirection.TopDown;
            panel.WrapContents = false;
            panel.AutoScroll = true;
            Controls.Add(panel);

            btnSelect = AddButton(ImGearARTMarkType.SELECT);
            foreach (ImGearARTMarkType markType in Enum.GetValues(typeof(ImGearARTMarkType)).Cast<ImGearARTMarkType>().Distinct())
            {
                if (markType == ImGearARTMarkType.SELECT || markType == ImGearARTMarkType.CUSTOM)
                {
                    continue;
                }
                // the ART 2.0 toolbar has the mark types below 600, the ART 3.0 one all of them
                if (mode == ImGearARTToolBarModes.ART20 && (int)markType >= 600)
                {
                    continue;
                }
                AddButton(markType);
            }

            chbECold = new CheckBox();
            chbECold.Text = "Poly";
            chbECold.AutoSize = true;
            panel.Controls.Add(chbECold);
        }

        /// <summary>
        /// The mark type the next gesture creates; SELECT when none.
        /// </summary>
        public ImGearARTMarkType Button
        {
            get { return button; }
            set { button = value; }
        }

        /// <summary>
        /// The user type of a custom mark to create; empty for the built-in types.
        /// </summary>
        public string UserType
        {
            get { return userType; }
            set { userType = value; }
        }

        private Button AddButton(ImGearARTMarkType markType)
        {
            Button markButton = new Button();
            markButton.Text = markType.ToString();
            markButton.Tag = markType;
            markButton.Width = 170;
            markButton.Click += new EventHandler(MarkButton_Click);
            panel.Controls.Add(markButton);
            return markButton;
        }

        private void MarkButton_Click(object sender, EventArgs e)
        {
            Button = (ImGearARTMarkType)((Button)sender).Tag;
            UserType = string.Empty;
            if (NotifySelect != null)
            {
                NotifySelect(Button);
            }
        }
    }
}
