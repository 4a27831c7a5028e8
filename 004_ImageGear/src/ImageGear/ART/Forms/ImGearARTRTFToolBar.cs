/*
 * Shows a small tool window that edits the rich text control of an ImageGear rich text annotation
 * through a File/Edit/Format menu, font and size combo boxes and a row of 20-pixel buttons. Each
 * handler acts on the control's current selection (font, style, color, alignment, indent, bullets,
 * character offset) or on its whole content (open, save, clipboard, undo, find), and most then
 * call SetCurrentFormatting. SetCurrentFormatting also runs on every SelectionChanged event of the
 * control. It reads the selection back and redraws the widgets, with active states shown as flat
 * blue buttons. The m_settingFormatting flag keeps that redraw from feeding back into the combo
 * box handlers. The constructor hooks SelectionChanged and turns HideSelection off, and only
 * Dispose undoes both, so the hookup survives a Close that merely hides the form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Resources;

using ImageGear.ART;
using ImageGear.Windows.Forms;

namespace ImageGear.ART.Forms
{
	/// <summary>
	/// Fixed tool window that never owns the text itself; every edit goes straight to the shared
	/// rich text control held in m_imageGearRichTextControl.
	/// </summary>
	public class ImGearARTRTFToolBar : Form
	{
		/// <summary>
		/// Designer container, disposed in Dispose when disposing is true and it is not null.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private MenuItem menuItem3;
		private MenuItem menuItem4;
		private MenuItem menuItem5;
		private MenuItem menuItem6;
		private MenuItem menuItem7;
		private MenuItem menuItem8;
		private MenuItem menuItem9;
		private MenuItem menuItem10;
		private MenuItem menuItem11;
		private MenuItem menuItem12;
		private MenuItem menuItem13;
		private MenuItem menuItem14;
		private MenuItem menuItem15;
		private MenuItem menuItem16;
		private MenuItem menuItem17;
		private MenuItem menuItem18;
		private MenuItem menuItem19;
		private MenuItem menuItem20;
		private MenuItem menuItem21;
		private MenuItem menuItem22;
		private MenuItem menuItem23;
		private MenuItem menuItem24;
		private MenuItem menuItem25;
		private MenuItem menuItem26;
		private MenuItem menuItem29;
		private MenuItem menuItem31;
		private System.Windows.Forms.ComboBox fontComboBox;
		private System.Windows.Forms.ComboBox sizeComboBox;
		private System.Windows.Forms.Button boldButton;
		private System.Windows.Forms.Button italicButton;
		private System.Windows.Forms.Button strikeoutButton;
		private System.Windows.Forms.Button underlineButton;
		private System.Windows.Forms.Button colorButton;
		private System.Windows.Forms.Button bulletButton;
		private System.Windows.Forms.Button leftButton;
		private System.Windows.Forms.Button centerButton;
		private System.Windows.Forms.Button rightButton;
		private System.Windows.Forms.Button superButton;
		private System.Windows.Forms.Button subButton;
		private MenuItem menuItem27;
		private MenuItem menuItem28;
		private MenuItem menuItem30;
		/// <summary>
		/// Control being edited; it is supplied by the caller and shared with the annotation, and
		/// this form only subscribes to it and changes its selection and content.
		/// </summary>
		private ImGearARTRichTextControl m_imageGearRichTextControl;
		/// <summary>
		/// Character offset applied by OnSuperscript, raising the selected text 6 units above the
		/// baseline.
		/// </summary>
		private const int INDENTATION = 6;
		private System.Windows.Forms.Button toolBarButton1;
		private System.Windows.Forms.Button toolBarButton2;
		/// <summary>
		/// Negative character offset applied by OnSubscript, lowering the selected text 6 units
		/// below the baseline.
		/// </summary>
		private const int SUBSUPERSCRIPT = -6;
		/// <summary>
		/// True only while SetCurrentFormatting assigns the combo box indices, so OnFontChanging
		/// and OnFontSizeChanging return without rewriting the selection font.
		/// </summary>
		private bool m_settingFormatting;

		/// <summary>
		/// Builds the widgets, links the form to the page view's form, attaches to the annotation's
		/// control, fills both combo boxes and shows the current selection's formatting.
		/// </summary>
		public ImGearARTRTFToolBar( ImGearPageView pageView, ImGearARTRichText richText )
		{
			InitializeComponent();

			// An owned form stays above its owner and is minimized with it, so the toolbar does
			// not fall behind the viewer window.
			if( pageView.Parent is Form)
			{
				Owner = (Form)pageView.Parent;
			}
			m_imageGearRichTextControl = richText.Control;
            // Keeps the selection highlighted while focus sits in this toolbar, so the user can
            // see which text the buttons will change.
            m_imageGearRichTextControl.HideSelection = false; 
			m_imageGearRichTextControl.SelectionChanged += new EventHandler(OnSelectionChanged);

			// Fills the font list with each installed family's name for the neutral language
			// (GetName(0)); SetCurrentFormatting later finds the selection's font by matching
			// these strings.
			InstalledFontCollection ifc = new InstalledFontCollection();
			foreach(FontFamily ff in ifc.Families)
			{
				fontComboBox.Items.Add(ff.GetName(0));
			}
      		// Sizes are added as boxed ints, so lookups must also pass an int;
      		// SetCurrentFormatting casts the rounded size for that reason.
      		int[] PointSizes = new int[] {8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72};
      		foreach(int size in PointSizes)
			{
				sizeComboBox.Items.Add((Object)size);
			}
            // Must run after both lists are filled, or the index lookups would find nothing.
            SetCurrentFormatting();
		} /* ImGearARTRTFToolBar constructor */

		/// <summary>
		/// This overload is deprecated. Use ImGearARTRTFToolBar(ImGearPageView, ImGearARTRichText) instead.
		/// </summary>
        [Obsolete("Use ImGearARTRTFToolBar(ImGearPageView, ImGearARTRichText) instead.")]
        public ImGearARTRTFToolBar( ImGearPageView pageView, ImGearARTRichTextControl control )
		{
			// Same setup as the other constructor, but it takes the control directly instead of
			// reading it from the annotation's Control property.
			InitializeComponent();

			if( pageView.Parent is Form)
			{
				Owner = (Form)pageView.Parent;
			}
			m_imageGearRichTextControl = control;
            m_imageGearRichTextControl.HideSelection = false; 
			m_imageGearRichTextControl.SelectionChanged += new EventHandler(OnSelectionChanged);

			InstalledFontCollection ifc = new InstalledFontCollection();
			foreach(FontFamily ff in ifc.Families)
			{
				fontComboBox.Items.Add(ff.GetName(0));
			}
      		int[] PointSizes = new int[] {8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72};
      		foreach(int size in PointSizes)
			{
				sizeComboBox.Items.Add((Object)size);
			}
            SetCurrentFormatting();
		} /* ImGearARTRTFToolBar constructor */


		/// <summary>
		/// Shrinks a size to two thirds for raised or lowered text, for example 12 points gives 8.
		/// </summary>
		static float ConvertPointsToSubscriptSuperScriptSize(float points)
		{
			return points * 2/3;
		}
		/// <summary>
		/// Inverse of the shrink: multiplies by three halves, so 8 points returns to 12 and a
		/// super- or subscript toggle round-trips the size.
		/// </summary>
		static float ConvertToSubscriptSuperSize(float points)
		{
			return points * 3/2;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Restores the control's default selection hiding and detaches the handler before base
			// disposal, whatever the disposing flag; removing a new delegate works because
			// delegates for the same method and target compare equal.
			m_imageGearRichTextControl.HideSelection = true;
			m_imageGearRichTextControl.SelectionChanged -= new EventHandler(OnSelectionChanged);
			if( disposing )
			{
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ImGearARTRTFToolBar));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItem19 = new System.Windows.Forms.MenuItem();
            this.menuItem20 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem21 = new System.Windows.Forms.MenuItem();
            this.menuItem22 = new System.Windows.Forms.MenuItem();
            this.menuItem23 = new System.Windows.Forms.MenuItem();
            this.menuItem24 = new System.Windows.Forms.MenuItem();
            this.menuItem25 = new System.Windows.Forms.MenuItem();
            this.menuItem31 = new System.Windows.Forms.MenuItem();
            this.menuItem26 = new System.Windows.Forms.MenuItem();
            this.menuItem29 = new System.Windows.Forms.MenuItem();
            this.fontComboBox = new System.Windows.Forms.ComboBox();
            this.sizeComboBox = new System.Windows.Forms.ComboBox();
            this.boldButton = new System.Windows.Forms.Button();
            this.italicButton = new System.Windows.Forms.Button();
            this.strikeoutButton = new System.Windows.Forms.Button();
            this.underlineButton = new System.Windows.Forms.Button();
            this.colorButton = new System.Windows.Forms.Button();
            this.bulletButton = new System.Windows.Forms.Button();
            this.leftButton = new System.Windows.Forms.Button();
            this.rightButton = new System.Windows.Forms.Button();
            this.centerButton = new System.Windows.Forms.Button();
            this.subButton = new System.Windows.Forms.Button();
            this.superButton = new System.Windows.Forms.Button();
            this.menuItem27 = new System.Windows.Forms.MenuItem();
            this.menuItem28 = new System.Windows.Forms.MenuItem();
            this.menuItem30 = new System.Windows.Forms.MenuItem();
            this.toolBarButton1 = new System.Windows.Forms.Button();
            this.toolBarButton2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem10,
            this.menuItem8});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem5,
            this.menuItem3,
            this.menuItem4});
            this.menuItem1.Text = "File";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "Open...";
            this.menuItem2.Click += new System.EventHandler(this.OnOpen);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem6,
            this.menuItem7});
            this.menuItem5.Text = "Save As";
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 0;
            this.menuItem6.Text = "RTF File...";
            this.menuItem6.Click += new System.EventHandler(this.OnSaveAsRTF);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 1;
            this.menuItem7.Text = "Text File...";
            this.menuItem7.Click += new System.EventHandler(this.OnSaveAsText);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.Text = "-";
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 3;
            this.menuItem4.Text = "Close";
            this.menuItem4.Click += new System.EventHandler(this.OnClose);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 1;
            this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem11,
            this.menuItem12,
            this.menuItem13,
            this.menuItem14,
            this.menuItem15,
            this.menuItem16,
            this.menuItem17,
            this.menuItem18,
            this.menuItem19,
            this.menuItem20});
            this.menuItem10.Text = "Edit";
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 0;
            this.menuItem11.Text = "Undo";
            this.menuItem11.Click += new System.EventHandler(this.OnUndo);
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 1;
            this.menuItem12.Text = "Redo";
            this.menuItem12.Click += new System.EventHandler(this.OnRedo);
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 2;
            this.menuItem13.Text = "-";
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 3;
            this.menuItem14.Text = "Cut";
            this.menuItem14.Click += new System.EventHandler(this.OnCut);
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 4;
            this.menuItem15.Text = "Copy";
            this.menuItem15.Click += new System.EventHandler(this.OnCopy);
            // 
            // menuItem16
            // 
            this.menuItem16.Index = 5;
            this.menuItem16.Text = "Paste";
            this.menuItem16.Click += new System.EventHandler(this.OnPaste);
            // 
            // menuItem17
            // 
            this.menuItem17.Index = 6;
            this.menuItem17.Text = "Delete";
            this.menuItem17.Click += new System.EventHandler(this.OnDelete);
            // 
            // menuItem18
            // 
            this.menuItem18.Index = 7;
            this.menuItem18.Text = "Select All";
            this.menuItem18.Click += new System.EventHandler(this.OnSelectAll);
            // 
            // menuItem19
            // 
            this.menuItem19.Index = 8;
            this.menuItem19.Text = "-";
            // 
            // menuItem20
            // 
            this.menuItem20.Index = 9;
            this.menuItem20.Text = "Find";
            this.menuItem20.Click += new System.EventHandler(this.OnFind);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 2;
            this.menuItem8.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem9,
            this.menuItem21,
            this.menuItem28,
            this.menuItem30,
            this.menuItem25,
            this.menuItem22,
            this.menuItem23,
            this.menuItem24,
            this.menuItem27,
            this.menuItem31,
            this.menuItem26,
            this.menuItem29});
            this.menuItem8.Text = "Format";
            this.menuItem8.Popup += new System.EventHandler(this.OnMenuPopup);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 0;
            this.menuItem9.Text = "Font";
            this.menuItem9.Click += new System.EventHandler(this.OnChooseFont);
            // 
            // menuItem21
            // 
            this.menuItem21.Index = 1;
            this.menuItem21.Text = "-";
            // 
            // menuItem22
            // 
            this.menuItem22.Index = 5;
            this.menuItem22.Text = "Left";
            this.menuItem22.Click += new System.EventHandler(this.OnLeft);
            // 
            // menuItem23
            // 
            this.menuItem23.Index = 6;
            this.menuItem23.Text = "Center";
            this.menuItem23.Click += new System.EventHandler(this.OnCenter);
            // 
            // menuItem24
            // 
            this.menuItem24.Index = 7;
            this.menuItem24.Text = "Right";
            this.menuItem24.Click += new System.EventHandler(this.OnRight);
            // 
            // menuItem25
            // 
            this.menuItem25.Index = 4;
            this.menuItem25.Text = "-";
            // 
            // menuItem31
            // 
            this.menuItem31.Index = 9;
            this.menuItem31.Text = "Bullet";
            this.menuItem31.Click += new System.EventHandler(this.OnSetBullet);
            // 
            // menuItem26
            // 
            this.menuItem26.Index = 10;
            this.menuItem26.Text = "Indent";
            this.menuItem26.Click += new System.EventHandler(this.OnIndent);
            // 
            // menuItem29
            // 
            this.menuItem29.Index = 11;
            this.menuItem29.Text = "Unindent";
            this.menuItem29.Click += new System.EventHandler(this.OnUnindent);
            // 
            // fontComboBox
            // 
            this.fontComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fontComboBox.Location = new System.Drawing.Point(0, 0);
            this.fontComboBox.Name = "fontComboBox";
            this.fontComboBox.Size = new System.Drawing.Size(136, 21);
            this.fontComboBox.TabIndex = 0;
            this.fontComboBox.SelectedIndexChanged += new System.EventHandler(this.OnFontChanging);
            // 
            // sizeComboBox
            // 
            this.sizeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sizeComboBox.Location = new System.Drawing.Point(136, 0);
            this.sizeComboBox.Name = "sizeComboBox";
            this.sizeComboBox.Size = new System.Drawing.Size(56, 21);
            this.sizeComboBox.TabIndex = 1;
            this.sizeComboBox.SelectedIndexChanged += new System.EventHandler(this.OnFontSizeChanging);
            // 
            // boldButton
            // 
            this.boldButton.BackColor = System.Drawing.SystemColors.Control;
            this.boldButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.boldButton.Image = ((System.Drawing.Image)(resources.GetObject("boldButton.Image")));
            this.boldButton.Location = new System.Drawing.Point(192, 0);
            this.boldButton.Name = "boldButton";
            this.boldButton.Size = new System.Drawing.Size(20, 20);
            this.boldButton.TabIndex = 2;
            this.boldButton.TabStop = false;
            this.boldButton.Click += new System.EventHandler(this.OnBold);
            // 
            // italicButton
            // 
            this.italicButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic), System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.italicButton.Image = ((System.Drawing.Image)(resources.GetObject("italicButton.Image")));
            this.italicButton.Location = new System.Drawing.Point(212, 0);
            this.italicButton.Name = "italicButton";
            this.italicButton.Size = new System.Drawing.Size(20, 20);
            this.italicButton.TabIndex = 3;
            this.italicButton.TabStop = false;
            this.italicButton.Click += new System.EventHandler(this.OnItalic);
            // 
            // strikeoutButton
            // 
            this.strikeoutButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Strikeout), System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.strikeoutButton.Image = ((System.Drawing.Image)(resources.GetObject("strikeoutButton.Image")));
            this.strikeoutButton.Location = new System.Drawing.Point(232, 0);
            this.strikeoutButton.Name = "strikeoutButton";
            this.strikeoutButton.Size = new System.Drawing.Size(20, 20);
            this.strikeoutButton.TabIndex = 4;
            this.strikeoutButton.TabStop = false;
            this.strikeoutButton.Click += new System.EventHandler(this.OnStrikeout);
            // 
            // underlineButton
            // 
            this.underlineButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline), System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.underlineButton.Image = ((System.Drawing.Image)(resources.GetObject("underlineButton.Image")));
            this.underlineButton.Location = new System.Drawing.Point(252, 0);
            this.underlineButton.Name = "underlineButton";
            this.underlineButton.Size = new System.Drawing.Size(20, 20);
            this.underlineButton.TabIndex = 5;
            this.underlineButton.TabStop = false;
            this.underlineButton.Click += new System.EventHandler(this.OnUnderline);
            // 
            // colorButton
            // 
            this.colorButton.Location = new System.Drawing.Point(272, 0);
            this.colorButton.Name = "colorButton";
            this.colorButton.Size = new System.Drawing.Size(20, 20);
            this.colorButton.TabIndex = 6;
            this.colorButton.TabStop = false;
            this.colorButton.Click += new System.EventHandler(this.OnColor);
            // 
            // bulletButton
            // 
            this.bulletButton.Image = ((System.Drawing.Image)(resources.GetObject("bulletButton.Image")));
            this.bulletButton.Location = new System.Drawing.Point(292, 0);
            this.bulletButton.Name = "bulletButton";
            this.bulletButton.Size = new System.Drawing.Size(20, 20);
            this.bulletButton.TabIndex = 7;
            this.bulletButton.TabStop = false;
            this.bulletButton.Click += new System.EventHandler(this.toolBarSetBullet_Click);
            // 
            // leftButton
            // 
            this.leftButton.BackColor = System.Drawing.Color.Silver;
            this.leftButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.leftButton.Location = new System.Drawing.Point(312, 0);
            this.leftButton.Name = "leftButton";
            this.leftButton.Size = new System.Drawing.Size(20, 20);
            this.leftButton.TabIndex = 8;
            this.leftButton.TabStop = false;
            this.leftButton.Text = "L";
            this.leftButton.Click += new System.EventHandler(this.toolBarAlignLeft_Click);
            // 
            // rightButton
            // 
            this.rightButton.BackColor = System.Drawing.Color.Silver;
            this.rightButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.rightButton.Location = new System.Drawing.Point(332, 0);
            this.rightButton.Name = "rightButton";
            this.rightButton.Size = new System.Drawing.Size(20, 20);
            this.rightButton.TabIndex = 9;
            this.rightButton.TabStop = false;
            this.rightButton.Text = "R";
            this.rightButton.Click += new System.EventHandler(this.toolBarIndent_Click);
            // 
            // centerButton
            // 
            this.centerButton.BackColor = System.Drawing.SystemColors.Control;
            this.centerButton.Image = ((System.Drawing.Image)(resources.GetObject("centerButton.Image")));
            this.centerButton.Location = new System.Drawing.Point(352, 0);
            this.centerButton.Name = "centerButton";
            this.centerButton.Size = new System.Drawing.Size(20, 20);
            this.centerButton.TabIndex = 10;
            this.centerButton.TabStop = false;
            this.centerButton.Click += new System.EventHandler(this.toolBarAlightRight_Click);
            // 
            // subButton
            // 
            this.subButton.Image = ((System.Drawing.Image)(resources.GetObject("subButton.Image")));
            this.subButton.Location = new System.Drawing.Point(372, 0);
            this.subButton.Name = "subButton";
            this.subButton.Size = new System.Drawing.Size(20, 20);
            this.subButton.TabIndex = 11;
            this.subButton.TabStop = false;
            this.subButton.Click += new System.EventHandler(this.toolBarAlignCenter_Click);
            // 
            // superButton
            // 
            this.superButton.Image = ((System.Drawing.Image)(resources.GetObject("superButton.Image")));
            this.superButton.Location = new System.Drawing.Point(392, 0);
            this.superButton.Name = "superButton";
            this.superButton.Size = new System.Drawing.Size(20, 20);
            this.superButton.TabIndex = 12;
            this.superButton.TabStop = false;
            this.superButton.Click += new System.EventHandler(this.toolBarAlignRight_Click);
            // 
            // menuItem27
            // 
            this.menuItem27.Index = 8;
            this.menuItem27.Text = "-";
            // 
            // menuItem28
            // 
            this.menuItem28.Index = 2;
            this.menuItem28.Text = "Superscript";
            this.menuItem28.Click += new System.EventHandler(this.OnSuperscript);
            // 
            // menuItem30
            // 
            this.menuItem30.Index = 3;
            this.menuItem30.Text = "Subscript";
            this.menuItem30.Click += new System.EventHandler(this.OnSubscript);
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolBarButton1.Image")));
            this.toolBarButton1.Location = new System.Drawing.Point(412, 0);
            this.toolBarButton1.Name = "toolBarButton1";
            this.toolBarButton1.Size = new System.Drawing.Size(20, 20);
            this.toolBarButton1.TabIndex = 13;
            this.toolBarButton1.TabStop = false;
            this.toolBarButton1.Click += new System.EventHandler(this.toolBarSuperscript_Click);
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolBarButton2.Image")));
            this.toolBarButton2.Location = new System.Drawing.Point(432, 0);
            this.toolBarButton2.Name = "toolBarButton2";
            this.toolBarButton2.Size = new System.Drawing.Size(20, 20);
            this.toolBarButton2.TabIndex = 14;
            this.toolBarButton2.TabStop = false;
            this.toolBarButton2.Click += new System.EventHandler(this.toolBarSubscript_Click);
            // 
            // ImGearARTRTFToolBar
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(452, 19);
            this.Controls.Add(this.toolBarButton2);
            this.Controls.Add(this.toolBarButton1);
            this.Controls.Add(this.superButton);
            this.Controls.Add(this.subButton);
            this.Controls.Add(this.centerButton);
            this.Controls.Add(this.rightButton);
            this.Controls.Add(this.leftButton);
            this.Controls.Add(this.bulletButton);
            this.Controls.Add(this.colorButton);
            this.Controls.Add(this.underlineButton);
            this.Controls.Add(this.strikeoutButton);
            this.Controls.Add(this.italicButton);
            this.Controls.Add(this.boldButton);
            this.Controls.Add(this.sizeComboBox);
            this.Controls.Add(this.fontComboBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "ImGearARTRTFToolBar";
            this.ShowInTaskbar = false;
            this.Text = "Formatting";
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Replaces the control's whole content with the chosen file, read as UTF-8 text in
		/// 1024-byte chunks and assigned to the Rtf property.
		/// </summary>
		private void OnOpen(object sender, EventArgs e)
		{
			OpenFileDialog fileOpenDlg = new OpenFileDialog();
			fileOpenDlg.Filter = "All files (*.*)|*.*|RTF Files (*.rtf)|*.rtf";
			fileOpenDlg.DefaultExt = "rtf";
			fileOpenDlg.FilterIndex = 1;
			fileOpenDlg.RestoreDirectory = true;
			if(fileOpenDlg.ShowDialog() == DialogResult.OK)
			{
				string rtfString ="";
				try
				{
					// A missing file, or any exception while reading, such as another process
					// holding the file open under FileShare.None, is swallowed, and whatever text
					// was gathered before the failure is still assigned below.
					if(File.Exists(fileOpenDlg.FileName))
					{
						using(FileStream fs = File.Open(fileOpenDlg.FileName,
							FileMode.Open, FileAccess.Read, FileShare.None))
						{
							byte[] bytes = new byte[1024];
							UTF8Encoding UTF8 = new UTF8Encoding(true);
							int bytesRead;
							// Read returns 0 only at end of stream, which ends the loop; each
							// chunk is decoded and appended in order.
							while((bytesRead = fs.Read(bytes,0,bytes.Length))>0)
							{
								rtfString += UTF8.GetString(bytes, 0, bytesRead);
							}
						}
					}
				}
				catch(Exception)
				{
				}
				m_imageGearRichTextControl.Rtf = rtfString;
				// Setting Rtf moves the selection, so the widgets are refreshed for it.
				OnSelectionChanged(sender, e);
			}
		}/* OnOpen() */

		/// <summary>
		/// Only hides the form; the control subscription and HideSelection setting stay in place
		/// until Dispose.
		/// </summary>
		private void OnClose(object sender, EventArgs e)
		{
			Hide();
		}/* OnClose() */

		/// <summary>
		/// Writes the control's content as RTF to the chosen path; an empty file name is skipped.
		/// </summary>
		private void OnSaveAsRTF(object sender, EventArgs e)
		{
			SaveFileDialog fileSaveDlg = new SaveFileDialog();
			fileSaveDlg.DefaultExt = "rtf";
			fileSaveDlg.Filter = "RTF Files (*.rtf)|*.rtf|All files (*.*)|*.*";
			if(fileSaveDlg.ShowDialog() == DialogResult.OK)
			{
				if(fileSaveDlg.FileName.Length>0)
				{
                    m_imageGearRichTextControl.SaveFile(fileSaveDlg.FileName, RichTextBoxStreamType.RichText/* all else defaults */);
				}
			}
		}/* OnSaveAsRTF() */

		/// <summary>
		/// Same as OnSaveAsRTF but writes plain text, dropping all formatting.
		/// </summary>
		private void OnSaveAsText(object sender, EventArgs e)
		{
			SaveFileDialog fileSaveDlg = new SaveFileDialog();
			fileSaveDlg.DefaultExt = "txt";
			fileSaveDlg.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*";
			if(fileSaveDlg.ShowDialog() == DialogResult.OK)
			{
				if(fileSaveDlg.FileName.Length>0)
				{
                    m_imageGearRichTextControl.SaveFile(fileSaveDlg.FileName, RichTextBoxStreamType.PlainText/* all else defaults */);
				}
			}
		}/* OnSaveAsText() */

		/// <summary>
		/// Opens the standard font dialog seeded with the selection's font in regular style, and
		/// applies the chosen font only on OK; the widgets are refreshed either way.
		/// </summary>
		private void OnChooseFont(object sender, EventArgs e)
		{
			FontDialog fontDlg = new FontDialog();
			fontDlg.Font = new Font(m_imageGearRichTextControl.SelectionFont, FontStyle.Regular);
			if(fontDlg.ShowDialog() == DialogResult.OK)
			{
				m_imageGearRichTextControl.SelectionFont = fontDlg.Font;
			}
			SetCurrentFormatting();
		}/* OnChooseFont() */

		private void OnUndo(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.Undo();
		}/* OnUndo() */

		private void OnRedo(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.Redo();
		}/* OnRedo() */

		private void OnCut(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.Cut();
		}/* OnCut() */

		private void OnCopy(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.Copy();
		}/* OnCopy() */

		private void OnPaste(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.Paste();
		}/* OnPaste() */

		/// <summary>
		/// Removes the selection by cutting it, so the removed text also lands on the clipboard,
		/// and then clears the undo history.
		/// </summary>
		private void OnDelete(object sender, EventArgs e)
		{
            m_imageGearRichTextControl.Cut();
            m_imageGearRichTextControl.ClearUndo();
		}/* OnDelete() */

		private void OnSelectAll(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.SelectAll();
		}/* OnSelectAll() */

		/// <summary>
		/// Search callback handed to InputBox; starting one character past startPosition lets
		/// repeated finds move past a match at the current position, and the return value is the
		/// control's Find result.
		/// </summary>
		private int DoFind(InputBox sender, int startPosition)
		{
			return m_imageGearRichTextControl.Find(sender.DlgText, startPosition+1, RichTextBoxFinds.None);
		}
		/// <summary>
		/// Opens a modal find box seeded with the selected text and the caret position; searching
		/// runs through DoFind while the box is open, and the box is disposed once it closes.
		/// </summary>
		private void OnFind(object sender, EventArgs e)
		{
			int SelStart = m_imageGearRichTextControl.SelectionStart;
			InputBox findDlg = new InputBox("Find", "Text to find:", m_imageGearRichTextControl.SelectedText, new InputBox.FindProc(DoFind), SelStart);
			findDlg.ShowDialog();
			findDlg.Dispose();
		}/* OnFind() */

		private void OnLeft(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.SelectionAlignment = HorizontalAlignment.Left;
			SetCurrentFormatting();
		}/* OnLeft() */

		private void OnRight(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.SelectionAlignment = HorizontalAlignment.Right;
			SetCurrentFormatting();
		}/* OnRight() */

		private void OnCenter(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.SelectionAlignment = HorizontalAlignment.Center;
			SetCurrentFormatting();
		}/* OnCenter() */

		/// <summary>
		/// Increases the selected paragraphs' left indent by 20; OnUnindent subtracts the same
		/// step, so the two cancel out.
		/// </summary>
		private void OnIndent(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.SelectionIndent += 20;
		}/* OnIndent() */

		private void OnUnindent(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.SelectionIndent -= 20;
		}/* OnUnindent() */

		/// <summary>
		/// Flips bullets for the selection based on the control's current SelectionBullet value.
		/// </summary>
		private void OnSetBullet(object sender, EventArgs e)
		{
			m_imageGearRichTextControl.SelectionBullet = !m_imageGearRichTextControl.SelectionBullet;
			SetCurrentFormatting();
		}/* OnSetBullet() */

		/// <summary>
		/// Sets the Format menu check marks just before it opens: bullet, the one matching
		/// alignment, Superscript for a positive character offset and Subscript for a negative one.
		/// </summary>
		private void OnMenuPopup(object sender, EventArgs e)
		{
			menuItem31.Checked = m_imageGearRichTextControl.SelectionBullet;
			menuItem22.Checked = m_imageGearRichTextControl.SelectionAlignment == HorizontalAlignment.Left;
			menuItem24.Checked = m_imageGearRichTextControl.SelectionAlignment == HorizontalAlignment.Right;
			menuItem23.Checked = m_imageGearRichTextControl.SelectionAlignment == HorizontalAlignment.Center;
			menuItem28.Checked = m_imageGearRichTextControl.SelectionCharOffset > 0;
			menuItem30.Checked = m_imageGearRichTextControl.SelectionCharOffset < 0;
		}/* OnMenuPopup() */ 

		/// <summary>
		/// Mirrors the selection into the widgets; it is called after every formatting change and
		/// on each selection change, and it never modifies the text.
		/// </summary>
		private void SetCurrentFormatting()
		{
            // SelectionFont is null when the selection mixes fonts, so the combo boxes and style
            // buttons keep their previous state in that case.
            if (m_imageGearRichTextControl.SelectionFont != null)
            {
                // The combo boxes only show the selection's font here; the flag keeps their change
                // handlers from applying it back to the selection.
                m_settingFormatting = true;
                fontComboBox.SelectedIndex = fontComboBox.Items.IndexOf(m_imageGearRichTextControl.SelectionFont.Name);
                // Rounds to the nearest whole point, for example 11.6 gives 12. A size or name not
                // in the list yields index -1, which leaves the combo box with no selection.
                sizeComboBox.SelectedIndex = sizeComboBox.Items.IndexOf((int)(m_imageGearRichTextControl.SelectionFont.Size + .5));
                m_settingFormatting = false;
                if (m_imageGearRichTextControl.SelectionFont.Bold)
                {
                    boldButton.FlatStyle = FlatStyle.Flat;
                    boldButton.BackColor = Color.Blue;
                }
                else
                {
                    boldButton.FlatStyle = FlatStyle.Standard;
                    boldButton.BackColor = Color.LightGray;
                }
                if (m_imageGearRichTextControl.SelectionFont.Italic)
                {
                    italicButton.FlatStyle = FlatStyle.Flat;
                    italicButton.BackColor = Color.Blue;
                }
                else
                {
                    italicButton.FlatStyle = FlatStyle.Standard;
                    italicButton.BackColor = Color.LightGray;
                }
                if (m_imageGearRichTextControl.SelectionFont.Strikeout)
                {
                    strikeoutButton.FlatStyle = FlatStyle.Flat;
                    strikeoutButton.BackColor = Color.Blue;
                }
                else
                {
                    strikeoutButton.FlatStyle = FlatStyle.Standard;
                    strikeoutButton.BackColor = Color.LightGray;
                }
                if (m_imageGearRichTextControl.SelectionFont.Underline)
                {
                    underlineButton.FlatStyle = FlatStyle.Flat;
                    underlineButton.BackColor = Color.Blue;
                }
                else
                {
                    underlineButton.FlatStyle = FlatStyle.Standard;
                    underlineButton.BackColor = Color.LightGray;
                }
            }
            // OnColor later uses this back color as the dialog's starting color.
            colorButton.BackColor = m_imageGearRichTextControl.SelectionColor;
            if (m_imageGearRichTextControl.SelectionBullet)
            {
                bulletButton.FlatStyle = FlatStyle.Flat;
                bulletButton.BackColor = Color.Blue;
            }
            else
            {
                bulletButton.FlatStyle = FlatStyle.Standard;
                bulletButton.BackColor = Color.LightGray;
            }
            // The three alignment states are shown on centerButton (left), subButton (center) and
            // superButton (right), the same buttons whose clicks call OnLeft, OnCenter and
            // OnRight.
            if (m_imageGearRichTextControl.SelectionAlignment == HorizontalAlignment.Left)
            {
                centerButton.FlatStyle = FlatStyle.Flat;
                centerButton.BackColor = Color.Blue;
            }
            else
            {
                centerButton.FlatStyle = FlatStyle.Standard;
                centerButton.BackColor = Color.LightGray;
            }
            if (m_imageGearRichTextControl.SelectionAlignment == HorizontalAlignment.Center)
            {
                subButton.FlatStyle = FlatStyle.Flat;
                subButton.BackColor = Color.Blue;
            }
            else
            {
                subButton.FlatStyle = FlatStyle.Standard;
                subButton.BackColor = Color.LightGray;
            }
            if (m_imageGearRichTextControl.SelectionAlignment == HorizontalAlignment.Right)
            {
                superButton.FlatStyle = FlatStyle.Flat;
                superButton.BackColor = Color.Blue;
            }
            else
            {
                superButton.FlatStyle = FlatStyle.Standard;
                superButton.BackColor = Color.LightGray;
            }
            // A positive offset lights toolBarButton1 (superscript), a negative one lights
            // toolBarButton2 (subscript), and zero lights neither.
            if (m_imageGearRichTextControl.SelectionCharOffset > 0)
            {
				toolBarButton1.FlatStyle = FlatStyle.Flat;
				toolBarButton1.BackColor = Color.Blue;
			}
			else
			{
				toolBarButton1.FlatStyle = FlatStyle.Standard;
				toolBarButton1.BackColor = Color.LightGray;
			}
			if(m_imageGearRichTextControl.SelectionCharOffset < 0)
			{
				toolBarButton2.FlatStyle = FlatStyle.Flat;
				toolBarButton2.BackColor = Color.Blue;
			}
			else
			{
				toolBarButton2.FlatStyle = FlatStyle.Standard;
				toolBarButton2.BackColor = Color.LightGray;
			}
		}/* SetCurrentFormatting() */

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			SetCurrentFormatting();
		}/* OnSelectionChanged() */

		/// <summary>
		/// Applies the picked family to the selection, keeping its style and either the size box
		/// value or, when that box is blank, the selection's size (10 for a mixed selection).
		/// </summary>
		private void OnFontChanging(object sender, EventArgs e)
		{
			if (m_settingFormatting)
				return;
            float size = (m_imageGearRichTextControl.SelectionFont == null) ? 10 : m_imageGearRichTextControl.SelectionFont.Size;
			FontStyle style = (m_imageGearRichTextControl.SelectionFont == null)? FontStyle.Regular: m_imageGearRichTextControl.SelectionFont.Style;
			try
			{
				// The Font constructor throws ArgumentException when the family cannot draw the
				// requested style.
				m_imageGearRichTextControl.SelectionFont = new Font(fontComboBox.Text, sizeComboBox.Text=="" ? size: int.Parse(sizeComboBox.Text), style);
			}
			catch(ArgumentException)
			{
				// In that case it retries once with italic added, which covers families that only
				// come in italic; if italic was already requested, the selection font is left
				// unchanged.
				if((style & FontStyle.Italic) != FontStyle.Italic)
				{
					m_imageGearRichTextControl.SelectionFont = new Font(fontComboBox.Text, sizeComboBox.Text=="" ? size: int.Parse(sizeComboBox.Text), style|FontStyle.Italic);
				}
			}
			SetCurrentFormatting();
		}/* OnFontChanging() */

		/// <summary>
		/// Applies the picked size with the family named in the font box and the selection's style,
		/// or regular style for a mixed selection.
		/// </summary>
		private void OnFontSizeChanging(object sender, EventArgs e)
		{
			if (m_settingFormatting)
				return;
            float size = (m_imageGearRichTextControl.SelectionFont == null) ? 10 : m_imageGearRichTextControl.SelectionFont.Size;
            FontStyle style = (m_imageGearRichTextControl.SelectionFont == null) ? FontStyle.Regular : m_imageGearRichTextControl.SelectionFont.Style;
			m_imageGearRichTextControl.SelectionFont = new Font(fontComboBox.Text, sizeComboBox.Text=="" ? size: int.Parse(sizeComboBox.Text), style);
			SetCurrentFormatting();
		}/* OnFontSizeChanging() */

		/// <summary>
		/// Toggles bold on the selection and rebuilds the font from the family and size boxes,
		/// falling back to the selection's size if the size box is blank.
		/// </summary>
		private void OnBold(object sender, EventArgs e)
		{
			FontStyle fontStyle = m_imageGearRichTextControl.SelectionFont.Style;
			if(m_imageGearRichTextControl.SelectionFont.Bold)
			{
				// Bold is known to be set here, so subtracting its bit clears only that bit; for
				// example Bold|Italic (3) minus Bold (1) leaves Italic (2).
				fontStyle -=(int)FontStyle.Bold;
			}
			else
			{
				fontStyle |= FontStyle.Bold;
			}
			m_imageGearRichTextControl.SelectionFont = new Font(fontComboBox.Text, sizeComboBox.Text=="" ? m_imageGearRichTextControl.SelectionFont.Size: int.Parse(sizeComboBox.Text), fontStyle);
			SetCurrentFormatting();
		}/* OnBold() */

		/// <summary>
		/// Toggles italic the same way as OnBold, but uses fallbacks when the selection font is
		/// null and handles families that reject the new style.
		/// </summary>
		private void OnItalic(object sender, EventArgs e)
		{
            float size = (m_imageGearRichTextControl.SelectionFont == null) ? 10 : m_imageGearRichTextControl.SelectionFont.Size;
            FontStyle style = (m_imageGearRichTextControl.SelectionFont == null) ? FontStyle.Regular : m_imageGearRichTextControl.SelectionFont.Style;
            // The size and style fallbacks above are for a null font, so a mixed selection takes
            // the fallback style here too.
            if ((style & FontStyle.Italic) == FontStyle.Italic)
			{
				style -=(int)FontStyle.Italic;
			}
			else
			{
				style |= FontStyle.Italic;
			}
			try
			{
				m_imageGearRichTextControl.SelectionFont = new Font(fontComboBox.Text, sizeComboBox.Text=="" ? size: int.Parse(sizeComboBox.Text), style);
			}
			catch(ArgumentException)
			{
				// Reached only when the family refused the toggled style; if italic was being
				// removed it is put back, so italic-only families keep their italic, otherwise
				// nothing changes.
				if((style & FontStyle.Italic) != FontStyle.Italic)
				{
					m_imageGearRichTextControl.SelectionFont = new Font(fontComboBox.Text, sizeComboBox.Text=="" ? size: int.Parse(sizeComboBox.Text), style|FontStyle.Italic);
				}
			}
			SetCurrentFormatting();
		}/* OnItalic() */

		private void OnStrikeout(object sender, EventArgs e)
		{
			FontStyle fontStyle = m_imageGearRichTextControl.SelectionFont.Style;
			if(m_imageGearRichTextControl.SelectionFont.Strikeout)
			{
				fontStyle -=(int)FontStyle.Strikeout;
			}
			else
			{
				fontStyle |= FontStyle.Strikeout;
			}
			m_imageGearRichTextControl.SelectionFont = new Font(fontComboBox.Text, sizeComboBox.Text=="" ? m_imageGearRichTextControl.SelectionFont.Size: int.Parse(sizeComboBox.Text), fontStyle);
			SetCurrentFormatting();
		}/* OnStrikeout() */

		private void OnUnderline(object sender, EventArgs e)
		{
			FontStyle fontStyle = m_imageGearRichTextControl.SelectionFont.Style;
			if(m_imageGearRichTextControl.SelectionFont.Underline)
			{
				fontStyle -=(int)FontStyle.Underline;
			}
			else
			{
				fontStyle |= FontStyle.Underline;
			}
			m_imageGearRichTextControl.SelectionFont = new Font(fontComboBox.Text, sizeComboBox.Text=="" ? m_imageGearRichTextControl.SelectionFont.Size: int.Parse(sizeComboBox.Text), fontStyle);
			SetCurrentFormatting();
		}/* OnUnderline() */

		/// <summary>
		/// Lets the user pick a text color for the selection, starting from the color currently
		/// shown on colorButton.
		/// </summary>
		private void OnColor(object sender, EventArgs e)
		{
			ColorDialog colorDlg = new ColorDialog();
			colorDlg.Color = colorButton.BackColor;
			if(colorDlg.ShowDialog() == DialogResult.OK)
			{
				m_imageGearRichTextControl.SelectionColor = colorDlg.Color;
			}
			SetCurrentFormatting();
		}/* OnColor() */

		/// <summary>
		/// Toolbar click handlers below forward to the menu handlers: bulletButton toggles bullets,
		/// the L button unindents, the R button indents, and centerButton, subButton and
		/// superButton align left, center and right.
		/// </summary>
		private void toolBarSetBullet_Click(object sender, EventArgs e)
		{
			OnSetBullet(sender, e);
		}

		private void toolBarAlignLeft_Click(object sender, EventArgs e)
		{
			OnUnindent(sender, e);
		}

		private void toolBarIndent_Click(object sender, EventArgs e)
		{
			OnIndent(sender, e);
		}

		private void toolBarAlightRight_Click(object sender, EventArgs e)
		{
			OnLeft(sender, e);
		}

		private void toolBarAlignCenter_Click(object sender, EventArgs e)
		{
			OnCenter(sender, e);
		}

		private void toolBarAlignRight_Click(object sender, EventArgs e)
		{
			OnRight(sender, e);
		}

		/// <summary>
		/// Toggles raised text: from offset zero it sets INDENTATION and shrinks the font to two
		/// thirds; from any nonzero offset, including a subscript, it resets the offset to zero and
		/// enlarges by three halves.
		/// </summary>
		private void OnSuperscript(object sender, EventArgs e)
		{
			if( m_imageGearRichTextControl.SelectionCharOffset == 0 )
			{
				// The font is rebuilt from the selection's own name, size and style, not from the
				// combo boxes, so only the size changes here.
				m_imageGearRichTextControl.SelectionCharOffset = INDENTATION;
				m_imageGearRichTextControl.SelectionFont = new Font(m_imageGearRichTextControl.SelectionFont.Name, ConvertPointsToSubscriptSuperScriptSize(m_imageGearRichTextControl.SelectionFont.Size), m_imageGearRichTextControl.SelectionFont.Style);
			}
			else
			{
				// The enlarge step assumes the text was shrunk when its offset was set, so 8
				// points returns to 12.
				m_imageGearRichTextControl.SelectionCharOffset = 0;
				m_imageGearRichTextControl.SelectionFont = new Font(m_imageGearRichTextControl.SelectionFont.Name, ConvertToSubscriptSuperSize(m_imageGearRichTextControl.SelectionFont.Size), m_imageGearRichTextControl.SelectionFont.Style);
			}
			SetCurrentFormatting();
		}

		/// <summary>
		/// Mirror of OnSuperscript with SUBSUPERSCRIPT as the offset; pressing it on superscript
		/// text likewise returns the text to the baseline and its larger size.
		/// </summary>
		private void OnSubscript(object sender, EventArgs e)
		{
			if( m_imageGearRichTextControl.SelectionCharOffset == 0 )
			{
				m_imageGearRichTextControl.SelectionCharOffset = SUBSUPERSCRIPT;
				m_imageGearRichTextControl.SelectionFont = new Font(m_imageGearRichTextControl.SelectionFont.Name, ConvertPointsToSubscriptSuperScriptSize(m_imageGearRichTextControl.SelectionFont.Size), m_imageGearRichTextControl.SelectionFont.Style);
			}
			else
			{
				m_imageGearRichTextControl.SelectionCharOffset = 0;
				m_imageGearRichTextControl.SelectionFont = new Font(m_imageGearRichTextControl.SelectionFont.Name, ConvertToSubscriptSuperSize(m_imageGearRichTextControl.SelectionFont.Size), m_imageGearRichTextControl.SelectionFont.Style);
			}
			SetCurrentFormatting();
		}

		/// <summary>
		/// toolBarButton1 and toolBarButton2 forward to the superscript and subscript toggles,
		/// matching the state SetCurrentFormatting draws on them.
		/// </summary>
		private void toolBarSuperscript_Click(object sender, EventArgs e)
		{
			OnSuperscript(sender, e);
		}

		private void toolBarSubscript_Click(object sender, EventArgs e)
		{
			OnSubscript(sender, e);
		}
	}/* class ImGearARTRTFToolBar */
}/* namespace */
