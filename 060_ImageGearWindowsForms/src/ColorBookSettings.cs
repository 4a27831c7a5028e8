/*
 * Manages which color books are loaded, through a modal dialog, and keeps that list in an INI file
 * beside the executing assembly. ImGearColorBookSettings shows the books from ImGearColorBooks,
 * adds books picked in a file dialog, deletes selected ones and opens a properties dialog for one.
 * When the form is disposed, IGSpotColorProfiler saves the list or clears the INI file, depending
 * on the checkbox. At startup, InitializeColorBooks reloads the saved list; CheckForSpotColors
 * reports a page's spot colors that no loaded book holds, and ImGearColorProfileActivationCheck is
 * a Yes/No dialog that also records a remember flag.
 */
namespace ImageGear.Windows.Forms
{
    #region Using directives

    using System;
    using System.Collections;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Drawing.Design;
    using ImageGear.Core;

    #endregion

    /// <summary>
    /// Summary description for ImGearColorBookSettings.
    /// </summary>
    public class ImGearColorBookSettings : System.Windows.Forms.Form
    {
        #region Fields

        /// <summary>
        /// Multi-select list whose item positions are used directly as ImGearColorBooks indices, so
        /// its order must stay the order returned by GetAllBooks.
        /// </summary>
        private System.Windows.Forms.ListBox listBoxColorBooks;
        private System.Windows.Forms.Button buttonBrowse;		
        private System.ComponentModel.Container components;
        /// <summary>
        /// Page view to refresh after books are added; it may be null, in which case no refresh
        /// happens.
        /// </summary>
        private ImGearPageView m_PageView;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonDone;
        /// <summary>
        /// Read only at disposal: checked saves the book list for the next session, unchecked
        /// deletes the INI file.
        /// </summary>
        private System.Windows.Forms.CheckBox chkRememberColorBooks;
        private System.Windows.Forms.Button buttonColorBookProperties;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ImGearColorBookSettings(ImGearPageView pageView)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.buttonColorBookProperties.Enabled = false;
            m_PageView = pageView;
            // Fills the list and disables Properties and Delete until the user selects something.
            UpdateColorBookList();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Saving happens here rather than on the Done button, so the INI file is written
                // however the dialog is closed, as long as the form is disposed.
                IGSpotColorProfiler.SaveColorBooks(this.chkRememberColorBooks.Checked);
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.listBoxColorBooks = new System.Windows.Forms.ListBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonColorBookProperties = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkRememberColorBooks = new System.Windows.Forms.CheckBox();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonDone = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBoxColorBooks
            // 
            this.listBoxColorBooks.Location = new System.Drawing.Point(8, 24);
            this.listBoxColorBooks.Name = "listBoxColorBooks";
            this.listBoxColorBooks.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxColorBooks.Size = new System.Drawing.Size(361, 147);
            this.listBoxColorBooks.TabIndex = 0;
            this.listBoxColorBooks.SelectedIndexChanged += new System.EventHandler(this.listBoxColorBooks_SelectedIndexChanged);
            this.listBoxColorBooks.DoubleClick += new System.EventHandler(this.listBoxColorBooks_DoubleClick);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(179, 232);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(64, 24);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "Add ...";
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonColorBookProperties
            // 
            this.buttonColorBookProperties.Location = new System.Drawing.Point(12, 232);
            this.buttonColorBookProperties.Name = "buttonColorBookProperties";
            this.buttonColorBookProperties.Size = new System.Drawing.Size(92, 24);
            this.buttonColorBookProperties.TabIndex = 1;
            this.buttonColorBookProperties.Text = "Properties ...";
            this.buttonColorBookProperties.Click += new System.EventHandler(this.buttonColorBookProperties_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkRememberColorBooks);
            this.groupBox1.Controls.Add(this.listBoxColorBooks);
            this.groupBox1.Location = new System.Drawing.Point(12, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(375, 216);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Available Color Books";
            // 
            // chkRememberColorBooks
            // 
            this.chkRememberColorBooks.Checked = true;
            this.chkRememberColorBooks.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkRememberColorBooks.Location = new System.Drawing.Point(8, 176);
            this.chkRememberColorBooks.Name = "chkRememberColorBooks";
            this.chkRememberColorBooks.Size = new System.Drawing.Size(328, 34);
            this.chkRememberColorBooks.TabIndex = 6;
            this.chkRememberColorBooks.Text = "Remember spot color and color books settings for next session.";
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(251, 232);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(64, 24);
            this.buttonDelete.TabIndex = 3;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonDone
            // 
            this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonDone.Location = new System.Drawing.Point(323, 232);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(64, 24);
            this.buttonDone.TabIndex = 5;
            this.buttonDone.Text = "Done";
            // 
            // ImGearColorBookSettings
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(399, 264);
            this.Controls.Add(this.buttonDone);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonColorBookProperties);
            this.Controls.Add(this.buttonBrowse);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ImGearColorBookSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Color Books";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Private methods

        /// <summary>
        /// Update color books list
        /// </summary>
        private void UpdateColorBookList()
        {
            // Clearing and refilling from GetAllBooks keeps list index i matched to book index i,
            // which the properties and delete handlers rely on.
            ImGearColorBook[] colorBooks = ImGearColorBooks.GetAllBooks();
            this.listBoxColorBooks.Items.Clear();

            foreach (ImGearColorBook book in colorBooks)
            {
                this.listBoxColorBooks.Items.Add(book.Title);
            }
            // Refilling drops the selection, so both selection-dependent buttons are reset to
            // match.
            this.buttonColorBookProperties.Enabled = false;
			this.buttonDelete.Enabled = false;
		}

		#endregion

        #region Private Event Handlers

        private void buttonBrowse_Click(object sender, System.EventArgs e)
        {
            // Several .acb files can be added in one pass; each is added separately and all
            // results are gathered into one message.
            OpenFileDialog OpenFileDialog1 = new OpenFileDialog();
            OpenFileDialog1.Filter = "Color Books (*.acb)|*.acb|All files (*.*)|*.*";
            OpenFileDialog1.FilterIndex = 0;
            OpenFileDialog1.Multiselect = true;

            if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string message = string.Empty;
                string caption = "Color book adding";

                foreach (string fileName in OpenFileDialog1.FileNames)
                {
                    // Only a result of -2 counts as failure; any other value is reported as added.
                    int result = ImGearColorBooks.AddBookFromFile(fileName);

                    if (result == -2)
                    {
                        message += fileName + " Error during color book adding. Please make sure you have selected correct file.\n";
                    }
                    else
                    {
                        message += fileName + " The specified color book has been added.\n";
                    }
                }

                // One summary box for all chosen files, e.g. two files give two lines, each
                // prefixed with its file name.
                MessageBox.Show(message, caption, MessageBoxButtons.OK);
                UpdateColorBookList();
                // The view is updated once after all files are added, because newly loaded books
                // can change how spot colors are rendered.
                if (m_PageView != null)
                {
                    m_PageView.Update();
                }
            }
        }//buttonBrowse_Click

        /// <summary>
        /// Buttons click handlers.
        /// </summary>
        private void buttonColorBookProperties_Click(object sender, System.EventArgs e)
        {
            if (this.listBoxColorBooks.SelectedItem != null)
            {
                // Looks the book up by list position, which matches the book index because the
                // list is rebuilt from GetAllBooks.
                ImGearColorBook selectedColorBook = ImGearColorBooks.GetByIndex(this.listBoxColorBooks.SelectedIndex);
                if (selectedColorBook != null)
                {
                    using (ImGearColorBookProperties colorBookProperties = new ImGearColorBookProperties(selectedColorBook))
                    {
                        colorBookProperties.ShowDialog(this);
                    }
                }
            }
        }//buttonColorBookProperties_Click

        /// <summary>
        /// Double-clicking acts like the Properties button, including its check that something is
        /// selected.
        /// </summary>
        private void listBoxColorBooks_DoubleClick(object sender, System.EventArgs e)
        {
            this.buttonColorBookProperties_Click(sender, e);
        }//listBoxColorBooks_DoubleClick

        private void listBoxColorBooks_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Properties needs exactly one selected book, while Delete works for any number, e.g.
            // two selected enables Delete only.
            this.buttonColorBookProperties.Enabled = (this.listBoxColorBooks.SelectedItems.Count == 1);
            this.buttonDelete.Enabled = (this.listBoxColorBooks.SelectedItems.Count > 0);
        }//listBoxColorBooks_SelectedIndexChanged

        #endregion // Private Event Handlers

        #region Public Class Members

        #region SpotColor Structure

        /// <summary>
        /// Spot color structure.
        /// </summary>
        internal struct SpotColor
        {
            /// <summary>
            /// Vendor and color ID of a spot channel with no match, collected for the
            /// missing-colors dialog.
            /// </summary>
            public ImGearSpotColorVendorID VendorID;
            public long ColorID;

            /// <summary>
            /// Constructor
            /// </summary>
            public SpotColor(ImGearSpotColorVendorID vendorID, long colorID)
            {
                this.ColorID = colorID;
                this.VendorID = vendorID;
            }
        }

        #endregion

        /// <summary>
        /// Initialize color books. 
        /// </summary>
        public static void InitializeColorBooks()
        {
            // Loads the book files saved by SaveColorBooks; with no INI file the array is empty.
            ImGearColorBooks.Initialize(IGSpotColorProfiler.ReadColorBooks());
        }
        
        /// <summary>
        /// Check for spot colors missing from loaded color books.
        /// </summary>
        public static void CheckForSpotColors(ImGearPage page)
        {
            // A positive "Ignore Unknown Spot Colors" value in the INI file skips the whole check.
            if (IGSpotColorProfiler.IgnoreUnknownSpotColors())
            {
                return;
            }

            ImGearExtraChannelInfo[] extraChannelInfos = page.DIB.ExtraChannelInfo;

            if (extraChannelInfos == null)
            {
                return;
            }

            // Collects each spot channel whose color was not found, in channel order.
            ArrayList alSpotColors = new ArrayList();


            foreach (ImGearExtraChannelInfo extraChannelInfo in extraChannelInfos)
            {
                // Only spot channels are checked; other extra channels are skipped.
                if (extraChannelInfo is ImGearSpotChannelInfo)
                {
                    ImGearSpotColorVendorID newVendorID = ((ImGearSpotChannelInfo)extraChannelInfo).VendorID;
                    long newColorID = ((ImGearSpotChannelInfo)extraChannelInfo).ColorID;
                    ImGearColorBook colorBook = ImGearColorBooks.Get(newVendorID);
                    ImGearColorBookColor bookColor = null;
                    if (colorBook == null)
                    {
                        // With no book for the vendor itself, the first synonym that has a loaded
                        // book is used, and only that book is searched, even if it lacks the
                        // color.
                        ImGearSpotColorVendorID[] synonyms = ImGearColorBooks.GetSynonyms(newVendorID);
                        foreach (ImGearSpotColorVendorID synonym in synonyms)
                        {
                            colorBook = ImGearColorBooks.Get(synonym);
                            if (colorBook != null)
                            {
                                bookColor = colorBook.Get(newColorID);
                                break;
                            }
                        }
                    }
                    else
                    {
                        bookColor = colorBook.Get(newColorID);
                    }

                    // A channel counts as missing both when no book is found and when the found
                    // book has no such color ID.
                    if (bookColor == null)
                    {
                        alSpotColors.Add(new ImGearColorBookSettings.SpotColor(newVendorID, newColorID));
                    }
                }
            }

            // The dialog opens only when at least one spot color is missing.
            if (alSpotColors.Count > 0)
            {
                using (ImGearSpotColorsMissingBox form = new ImGearSpotColorsMissingBox(alSpotColors))
                {
                    form.ShowDialog();
                }
            }
        }//CheckForSpotColors

        /// <summary>
        /// Delete selected records.
        /// </summary>
        private void buttonDelete_Click(object sender, System.EventArgs e)
        {
            // Remove all entries now.
            for (int i = this.listBoxColorBooks.SelectedIndices.Count - 1; i >= 0; i--)
            {
                // Goes from the last selected index to the first, so removing a book never shifts
                // the indices still to be removed.
                ImGearColorBooks.RemoveAt(this.listBoxColorBooks.SelectedIndices[i]);
            }

            // The selection still reflects the old list here, so the list is rebuilt only when
            // something was actually removed.
            if (this.listBoxColorBooks.SelectedItems.Count > 0)
            {
                UpdateColorBookList();
            }
        }

        #endregion
    }

    /// <summary>
    /// This class presents lightweight color management profile.
    /// </summary>
    internal class IGSpotColorProfiler
    {
        #region Win32 Class

        /// <summary>
        /// Win32 - specific functions to access initialization files.
        /// </summary>
        // Unicode, what Auto means on Windows: only the wide calls get the string passed as the buffer
        // itself, so the value written into it reaches ReadColorBooks (Auto is 8-bit, a copy, under Mono).
        internal class Win32
        {
            [DllImport("Kernel32.dll", CharSet=CharSet.Unicode)]
            public static extern int GetPrivateProfileString(string sSection, string sKey, string sDefault, string sString, int iSize, string sFile);

            [DllImport("Kernel32.dll", CharSet=CharSet.Unicode)]
            public static extern bool WritePrivateProfileString(string sSection, string sKey, string sString, string sFile);

            [DllImport("Kernel32.dll", CharSet=CharSet.Unicode)]
            public static extern int GetPrivateProfileInt(string sSection, string sKey, int sDefault, string sFile);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get INI file name.
        /// </summary>
        public static string GetINIFileName()
        {
            // The INI path is the assembly path with its extension replaced, e.g. "C:\app\Lib.dll"
            // becomes "C:\app\Lib.ini"; the Remove call drops exactly three characters after the
            // last dot.
            string strAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            int nDotPos = strAssemblyPath.LastIndexOf(".");

            return strAssemblyPath.Remove(nDotPos + 1, 3) + "ini";
        }

        public static bool IgnoreUnknownSpotColors()
        {
            String strINIFilePath = GetINIFileName();
            // Missing key or file yields the default 0, which means unknown spot colors are not
            // ignored.
            return (Win32.GetPrivateProfileInt("Color Book Files", "Ignore Unknown Spot Colors", 0, strINIFilePath) > 0);
        }//IgnoreUnknownSpotColors

        /// <summary>
        /// Read list of last used color books from INI file.
        /// </summary>
        public static string[] ReadColorBooks()
        {
            string strINIFilePath = GetINIFileName();

            int nCount = 0;

            // Without the file the count stays 0, so an empty array is returned.
            if (File.Exists(strINIFilePath))
            {
                nCount = Win32.GetPrivateProfileInt("Color Book Files", "Count", 0, strINIFilePath);
            }

            string[] sRet = new string[nCount];

            for (int i=0; i<nCount; i++)
            {
                // A 255-character buffer, matching the size passed to the profile call, into which
                // the value for key "File" + i is read.
                sRet[i] = new String(' ', 255);
                Win32.GetPrivateProfileString("Color Book Files", "File" + i.ToString(), "", sRet[i], 255, strINIFilePath);

                // terminating NUL
                int nNul = sRet[i].IndexOf('\0');
                // Cuts the string at the first NUL, e.g. an 8-character path with NUL at index 8
                // gives Remove(8, 247) and leaves the 8-character path.
                sRet[i] = sRet[i].Remove(nNul, sRet[i].Length - nNul);
            }

            return sRet;
        }//ReadColorBooks

        /// <summary>
        /// Save or delete list of last used color books to INI file.
        /// </summary>
        /// <param name="bRememberSettings"> if this parameter is true then current list of color books
        /// will be saved to INI file, otherwise it will be deleted from INI file.
        /// </param>
        public static void SaveColorBooks(bool bRememberSettings)
        {
            string strINIFilePath = GetINIFileName();
            // The ignore flag is read before the file is deleted so it can be written back when
            // settings are remembered.
            int nIgnore = Win32.GetPrivateProfileInt("Color Book Files", "Ignore Unknown Spot Colors", 0, strINIFilePath);

            // The whole file is rewritten each time, so books removed in this session leave no
            // stale "FileN" keys.
            File.Delete(strINIFilePath);

            // When not remembering, the file stays deleted and the ignore flag is lost along with
            // the book list.
            if (bRememberSettings)
            {
                Win32.WritePrivateProfileString("Color Book Files", "Ignore Unknown Spot Colors", nIgnore.ToString(), strINIFilePath);

                // save current list
                ImGearColorBook[] colorBooks = ImGearColorBooks.GetAllBooks();
                // "Count" tells ReadColorBooks how many keys "File0" through "File" + (Count - 1)
                // to read back.
                Win32.WritePrivateProfileString("Color Book Files", "Count", colorBooks.Length.ToString(), strINIFilePath);

                for (int i=0; i<colorBooks.Length; i++)
                {
                    // Each book's file name is stored in GetAllBooks order, so the next
                    // InitializeColorBooks loads them in the same order.
                    Win32.WritePrivateProfileString("Color Book Files", "File" + i.ToString(), colorBooks[i].FileName, strINIFilePath);
                }
            }
        }//SaveColorBooks

        public static void SaveIgnoreState(bool bIgnoreUnknownSpotColors)
        {
            String strINIFilePath = GetINIFileName();
            // Writes "1" or "0"; IgnoreUnknownSpotColors treats any value above 0 as set.
            Win32.WritePrivateProfileString("Color Book Files", "Ignore Unknown Spot Colors", (bIgnoreUnknownSpotColors ? "1" : "0"), strINIFilePath);
        }//SaveIgnoreState

        #endregion
    }

    /// <summary>
    /// Summary description for ImGearColorProfileActivationCheck.
    /// </summary>
    internal class ImGearColorProfileActivationCheck : System.Windows.Forms.Form
    {
        #region Fields

        private System.Windows.Forms.Label label1;
        private System.ComponentModel.Container components;
        private System.Windows.Forms.Button btnYes;
        private System.Windows.Forms.Button btnNo;
        private System.Windows.Forms.CheckBox chkRemember;
        /// <summary>
        /// Set from the checkbox when either button is clicked; callers read it after the dialog
        /// closes, together with its Yes or No DialogResult.
        /// </summary>
        public bool RememberChoice;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ImGearColorProfileActivationCheck()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
       }
        #endregion

        #region Dispose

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
        #endregion

        #region Methods

        #region InitializeComponent
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImGearColorProfileActivationCheck));
            this.label1 = new System.Windows.Forms.Label();
            this.btnYes = new System.Windows.Forms.Button();
            this.btnNo = new System.Windows.Forms.Button();
            this.chkRemember = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(13, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(427, 48);
            this.label1.TabIndex = 0;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // btnYes
            // 
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnYes.Location = new System.Drawing.Point(133, 90);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(87, 28);
            this.btnYes.TabIndex = 1;
            this.btnYes.Text = "Yes";
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            // 
            // btnNo
            // 
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnNo.Location = new System.Drawing.Point(233, 90);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(87, 28);
            this.btnNo.TabIndex = 2;
            this.btnNo.Text = "No";
            this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
            // 
            // chkRemember
            // 
            this.chkRemember.Location = new System.Drawing.Point(13, 146);
            this.chkRemember.Name = "chkRemember";
            this.chkRemember.Size = new System.Drawing.Size(427, 34);
            this.chkRemember.TabIndex = 3;
            this.chkRemember.Text = "Remember this choice. You can reset it using Settings\\Color Profiles menu.";
            // 
            // ImGearColorProfileActivationCheck
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(451, 190);
            this.Controls.Add(this.chkRemember);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImGearColorProfileActivationCheck";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Color Profile Activation Check";
            this.ResumeLayout(false);

        }
        #endregion

        #region Buttons

        /// <summary>
        /// Buttons click handlers.
        /// </summary>
        private void btnYes_Click(object sender, System.EventArgs e)
        {
            // The button's DialogResult closes the modal form, and this handler records the
            // checkbox state before that happens.
            RememberChoice = chkRemember.Checked;
        }

        /// <summary>
        /// Same recording as Yes, so RememberChoice applies to either answer.
        /// </summary>
        private void btnNo_Click(object sender, System.EventArgs e)
        {
            RememberChoice = chkRemember.Checked;
        }

        #endregion

        #endregion
    }
}
