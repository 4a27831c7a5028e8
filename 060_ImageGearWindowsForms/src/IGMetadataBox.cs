/*
 * Shows the node hierarchy of an ImGearMetadataHead in a tree view and, for the selected node, its
 * name, format, identifier and, for leaves, the native type, data and item count. Each tree node's
 * Tag holds its metadata node, and that Tag is how selection and update find the object to show or
 * change. Changing the type or the data text enables Update, which converts the text and writes
 * the result straight into the selected leaf. The constructor must call InitializeComponent before
 * FillControls, because FillControls fills controls that InitializeComponent creates.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;

namespace ImageGear.Windows.Forms 
{
	///  <summary>
	///  Dialog box containing tree views capability
	///  </summary>
	internal class IGMetadataBox : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;  //required designer variable
		
		private System.Windows.Forms.GroupBox attributesBox;
		private System.Windows.Forms.TreeView metadataTree;
		private System.Windows.Forms.TextBox ignoredOnSave;
		private System.Windows.Forms.TextBox formatName;
		private System.Windows.Forms.TextBox identifier;
		private System.Windows.Forms.TextBox tagName;
		private System.Windows.Forms.Label ignoredOnSaveHead;
		private System.Windows.Forms.Label identifierHead;
		private System.Windows.Forms.Label tagNameHead;
		private System.Windows.Forms.Label formatNameHead;
		private System.Windows.Forms.GroupBox valueBox;
		private System.Windows.Forms.TextBox valueData;
		private System.Windows.Forms.Label valueDataHead;
		private System.Windows.Forms.Label valueNativeTypeHead;
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.Button update;
		private System.Windows.Forms.ComboBox valueNativeTypes;
		private System.Windows.Forms.TextBox valueItemsCount;
		private System.Windows.Forms.Label valueItemsCountHead;

		/// <summary>
		/// Leaves reached from this head are changed in place by UpdateNodeValue.
		/// </summary>
		private ImGearMetadataHead imGearMetadataHead;
		
		public IGMetadataBox(ImGearMetadataHead metadata)
			: this(metadata, null)
		{
		}

		public IGMetadataBox(ImGearMetadataHead metadata, Font valueDataFont)
		{
			InitializeComponent();					//required for Windows Form Designer support
			imGearMetadataHead		= metadata;
			// A null font leaves the font set in InitializeComponent.
			if(valueDataFont != null)
			{
				valueData.Font		= valueDataFont;
			}
			FillControls();
		}
		
		///  <summary>
		///  Clean up any resources being used.
		///  </summary>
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			metadataTree			= new System.Windows.Forms.TreeView();
			close					= new System.Windows.Forms.Button();
			attributesBox			= new System.Windows.Forms.GroupBox();
			ignoredOnSave			= new System.Windows.Forms.TextBox();
			formatName				= new System.Windows.Forms.TextBox();
			identifier				= new System.Windows.Forms.TextBox();
			tagName					= new System.Windows.Forms.TextBox();
			ignoredOnSaveHead		= new System.Windows.Forms.Label();
			identifierHead			= new System.Windows.Forms.Label();
			tagNameHead				= new System.Windows.Forms.Label();
			formatNameHead			= new System.Windows.Forms.Label();
			update					= new System.Windows.Forms.Button();
			valueBox				= new System.Windows.Forms.GroupBox();
			valueItemsCount			= new System.Windows.Forms.TextBox();
			valueData				= new System.Windows.Forms.TextBox();
			valueNativeTypes		= new System.Windows.Forms.ComboBox();
			valueDataHead			= new System.Windows.Forms.Label();
			valueNativeTypeHead		= new System.Windows.Forms.Label();
			valueItemsCountHead		= new System.Windows.Forms.Label();
			attributesBox.SuspendLayout();
			valueBox.SuspendLayout();
			SuspendLayout();
			// 
			// metadataTree
			// 
			metadataTree.HideSelection	= false;
			metadataTree.Location		= new System.Drawing.Point(8, 8);
			metadataTree.Name			= "metadataTree";
			metadataTree.Size			= new System.Drawing.Size(240, 353);
			metadataTree.TabIndex		= 0;
			metadataTree.AfterSelect	+= new System.Windows.Forms.TreeViewEventHandler(UpdateNodeView);
			// 
			// close
			// 
			close.DialogResult			= System.Windows.Forms.DialogResult.Cancel;
			close.Location				= new System.Drawing.Point(512, 372);
			close.Name					= "close";
			close.Size					= new System.Drawing.Size(75, 24);
			close.TabIndex				= 3;
			close.Text					= "Close";
			// 
			// attributesBox
			// 
			attributesBox.Controls.Add(ignoredOnSave);
			attributesBox.Controls.Add(formatName);
			attributesBox.Controls.Add(identifier);
			attributesBox.Controls.Add(tagName);
			attributesBox.Controls.Add(ignoredOnSaveHead);
			attributesBox.Controls.Add(identifierHead);
			attributesBox.Controls.Add(tagNameHead);
			attributesBox.Controls.Add(formatNameHead);
			attributesBox.Location		= new System.Drawing.Point(253, 7);
			attributesBox.Name			= "attributesBox";
			attributesBox.Size			= new System.Drawing.Size(334, 96);
			attributesBox.TabIndex		= 1;
			attributesBox.TabStop		= false;
			attributesBox.Text			= "Attributes";
			// 
			// ignoredOnSave
			// 
			ignoredOnSave.BorderStyle	= System.Windows.Forms.BorderStyle.None;
			ignoredOnSave.Location		= new System.Drawing.Point(200, 64);
			ignoredOnSave.Name			= "ignoredOnSave";
			ignoredOnSave.ReadOnly		= true;
			ignoredOnSave.Size			= new System.Drawing.Size(120, 13);
			ignoredOnSave.TabIndex		= 7;
			ignoredOnSave.TextAlign		= System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// formatName
			// 
			formatName.BorderStyle		= System.Windows.Forms.BorderStyle.None;
			formatName.Location			= new System.Drawing.Point(184, 32);
			formatName.Name				= "formatName";
			formatName.ReadOnly			= true;
			formatName.Size				= new System.Drawing.Size(136, 13);
			formatName.TabIndex			= 3;
			formatName.TextAlign		= System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// identifier
			// 
			identifier.BorderStyle		= System.Windows.Forms.BorderStyle.None;
			identifier.Location			= new System.Drawing.Point(127, 48);
			identifier.Name				= "identifier";
			identifier.ReadOnly			= true;
			identifier.Size				= new System.Drawing.Size(193, 13);
			identifier.TabIndex			= 5;
			identifier.TextAlign		= System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// tagName
			// 
			tagName.BorderStyle			= System.Windows.Forms.BorderStyle.None;
			tagName.Location			= new System.Drawing.Point(152, 16);
			tagName.Name				= "tagName";
			tagName.ReadOnly			= true;
			tagName.Size				= new System.Drawing.Size(168, 13);
			tagName.TabIndex			= 1;
			tagName.TextAlign			= System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// ignoredOnSaveHead
			// 
			ignoredOnSaveHead.Location	= new System.Drawing.Point(13, 64);
			ignoredOnSaveHead.Name		= "ignoredOnSaveHead";
			ignoredOnSaveHead.Size		= new System.Drawing.Size(96, 16);
			ignoredOnSaveHead.TabIndex	= 6;
			ignoredOnSaveHead.Text		= "Ignored on save:";
			// 
			// identifierHead
			// 
			identifierHead.Location		= new System.Drawing.Point(13, 48);
			identifierHead.Name			= "identifierHead";
			identifierHead.Size			= new System.Drawing.Size(56, 16);
			identifierHead.TabIndex		= 4;
			identifierHead.Text			= "Identifier:";
			// 
			// tagNameHead
			// 
			tagNameHead.Location		= new System.Drawing.Point(13, 16);
			tagNameHead.Name			= "tagNameHead";
			tagNameHead.Size			= new System.Drawing.Size(49, 16);
			tagNameHead.TabIndex		= 0;
			tagNameHead.Text			= "Name:";
			// 
			// formatNameHead
			// 
			formatNameHead.Location		= new System.Drawing.Point(13, 32);
			formatNameHead.Name			= "formatNameHead";
			formatNameHead.Size			= new System.Drawing.Size(80, 16);
			formatNameHead.TabIndex		= 2;
			formatNameHead.Text			= "Format name:";
			// 
			// update
			// 
			update.Enabled				= false;
			update.Location				= new System.Drawing.Point(240, 215);
			update.Name					= "update";
			update.Size					= new System.Drawing.Size(80, 22);
			update.TabIndex				= 6;
			update.Text					= "&Update";
			update.Click				+= new System.EventHandler(UpdateNodeValue);
			// 
			// valueBox
			// 
			valueBox.Controls.Add(valueItemsCount);
			valueBox.Controls.Add(valueData);
			valueBox.Controls.Add(valueNativeTypes);
			valueBox.Controls.Add(valueDataHead);
			valueBox.Controls.Add(valueNativeTypeHead);
			valueBox.Controls.Add(update);
			valueBox.Controls.Add(valueItemsCountHead);
			valueBox.Location			= new System.Drawing.Point(253, 112);
			valueBox.Name				= "valueBox";
			valueBox.Size				= new System.Drawing.Size(334, 249);
			valueBox.TabIndex			= 2;
			valueBox.TabStop			= false;
			valueBox.Text				= "Value";
			// 
			// valueItemsCount
			// 
			valueItemsCount.Location	= new System.Drawing.Point(216, 90);
			valueItemsCount.Name		= "valueItemsCount";
			valueItemsCount.ReadOnly	= true;
			valueItemsCount.Size		= new System.Drawing.Size(104, 20);
			valueItemsCount.TabIndex	= 3;
			valueItemsCount.TextAlign	= System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// valueData
			// 
			valueData.Location			= new System.Drawing.Point(13, 139);
			valueData.Multiline			= true;
			valueData.Name				= "valueData";
			valueData.ScrollBars		= ScrollBars.Vertical;
			valueData.Size				= new System.Drawing.Size(307, 64);
			valueData.TabIndex			= 5;
			valueData.TextChanged		+= new System.EventHandler(NodeValueChanged);
			// 
			// valueNativeTypes
			// 
			valueNativeTypes.DropDownStyle	= System.Windows.Forms.ComboBoxStyle.DropDownList;
			valueNativeTypes.ItemHeight		= 13;
			valueNativeTypes.Location		= new System.Drawing.Point(13, 49);
			valueNativeTypes.Name			= "valueNativeTypes";
			valueNativeTypes.Size			= new System.Drawing.Size(307, 21);
			valueNativeTypes.TabIndex		= 1;
			valueNativeTypes.SelectedIndexChanged += new System.EventHandler(NodeValueChanged);
			// 
			// valueDataHead
			// 
			valueDataHead.Location		= new System.Drawing.Point(13, 111);
			valueDataHead.Name			= "valueDataHead";
			valueDataHead.Size			= new System.Drawing.Size(216, 16);
			valueDataHead.TabIndex		= 4;
			valueDataHead.Text			= "&Data:";
			// 
			// valueNativeTypeHead
			// 
			valueNativeTypeHead.Location	= new System.Drawing.Point(13, 21);
			valueNativeTypeHead.Name		= "valueNativeTypeHead";
			valueNativeTypeHead.Size		= new System.Drawing.Size(64, 15);
			valueNativeTypeHead.TabIndex	= 0;
			valueNativeTypeHead.Text		= "&Type:";
			// 
			// valueItemsCountHead
			// 
			valueItemsCountHead.Location	= new System.Drawing.Point(13, 90);
			valueItemsCountHead.Name		= "valueItemsCountHead";
			valueItemsCountHead.Size		= new System.Drawing.Size(160, 16);
			valueItemsCountHead.TabIndex	= 2;
			valueItemsCountHead.Text		= "Items &count (in case of array):";
			// 
			// IGMetadataBox
			// 
			AutoScaleBaseSize		= new System.Drawing.Size(5, 13);
			CancelButton			= close;
			ClientSize				= new System.Drawing.Size(596, 408);
			Controls.Add(valueBox);
			Controls.Add(attributesBox);
			Controls.Add(close);
			Controls.Add(metadataTree);
			FormBorderStyle			= System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox				= false;
			MinimizeBox				= false;
			Name					= "IGMetadataBox";
			ShowIcon				= false;
			ShowInTaskbar			= false;
			StartPosition			= System.Windows.Forms.FormStartPosition.CenterParent;
			Text					= "Metadata Tree";
			attributesBox.ResumeLayout(false);
			attributesBox.PerformLayout();
			valueBox.ResumeLayout(false);
			valueBox.PerformLayout();
			ResumeLayout(false);
		}
		#endregion

		#region Form controls updaters and filler methods
		private void FillControls()
		{
			// Each entry is "EnumName.Member". UpdateNodeView builds the same string to find a
			// leaf's type, and UpdateNodeValue splits it at the first '.'.
			string enumName						= typeof(ImGearNativeDataTypes).Name;
			foreach(Object item in Enum.GetValues(typeof(ImGearNativeDataTypes)))
			{
				valueNativeTypes.Items.Add(enumName + "." + item.ToString());
			}

			enumName							= typeof(ImGearDICOMValueRepresentations).Name;
			foreach(Object item in Enum.GetValues(typeof(ImGearDICOMValueRepresentations)))
			{
				valueNativeTypes.Items.Add(enumName + "." + item.ToString());
			}

			// With no child, a placeholder node with no Tag is added, so UpdateNodeView ignores
			// it, and both detail boxes stay disabled.
			if(imGearMetadataHead.Child != null)
			{
                FillControlWithMetadataTree(metadataTree.Nodes, imGearMetadataHead.Child);
			}
			else
			{
				metadataTree.Nodes.Add(new TreeNode("<Empty>"));
				valueBox.Enabled		= attributesBox.Enabled = false;
			}

			// Nodes[0] exists in both branches above, so the tree opens with a node selected.
			metadataTree.SelectedNode	= metadataTree.Nodes[0];
		}

		private void UpdateNodeView(object sender, TreeViewEventArgs args)
		{
			if(args.Node.Tag != null)
			{
				ImGearMetadataNode		node
										= (ImGearMetadataNode)args.Node.Tag;
				tagName.Text			= node.Name;
				formatName.Text			= node.FormatName;
				// For example, tag 256 is shown as "256 (0x00000100)".
				identifier.Text			= string.Format("{0} (0x{1})", node.Tag.ToString(), node.Tag.ToString("X8"));
				// The assignment inside the condition enables the value box only for leaves.
				// Branch nodes get their value fields cleared instead.
				if(!(valueBox.Enabled	= node is ImGearMetadataLeaf))
				{
					ignoredOnSave.Text			= "N/A";
					valueNativeTypes.SelectedIndex 
												= -1;
					valueData.Text			= string.Empty;
					valueItemsCount.Text	= string.Empty;
				}
				else
				{
					ImGearMetadataLeaf	leaf 
										= (ImGearMetadataLeaf)node;
                    // IndexOf gives -1 when the leaf's type is not in the list, which leaves no
                    // item selected.
                    valueNativeTypes.SelectedIndex = valueNativeTypes.Items.IndexOf(leaf.NativeType.GetType().Name + "." + leaf.NativeType.ToString());
					ignoredOnSave.Text	= leaf.IgnoredOnSave ? "Yes" : "No";
					// Array data is shown read-only with the type locked, and the item count is
					// the array length.
					bool arrayData      = leaf.Data is Array;
					valueNativeTypes.Enabled
										= !arrayData;
					valueData.ReadOnly	= arrayData;
					if(arrayData)
					{
						Array items		= (Array)leaf.Data;
						valueData.Text	= ArrayToString(items);
						valueItemsCount.Text
										= items.Length.ToString();
					}
					else
					{
						// A RATIONAL_INT32 value is shown as "numerator/denominator", with each
						// part cast to uint before printing.
						if (leaf.Data is ImGearRationalInt &&
							leaf.NativeType is ImGearNativeDataTypes &&
							(ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.RATIONAL_INT32)
						{
							ImGearRationalInt rationalInt
								= (ImGearRationalInt)leaf.Data;
							valueData.Text = ((uint)rationalInt.Numerator).ToString() + "/" + ((uint)rationalInt.Denominator).ToString();
						}
						else
						{
							valueData.Text
								= leaf.Data.ToString();
						}
                        valueItemsCount.Text 
										= 1.ToString();
					}
					// This must come last: the programmatic changes to the selection and text
					// above raise NodeValueChanged, which enables Update.
					update.Enabled		= false;
				}
			}
		}

		private void UpdateNodeValue(object sender, EventArgs args)
		{
			// The placeholder node and branch nodes fail these checks and are left untouched.
			if(metadataTree.SelectedNode != null &&
				metadataTree.SelectedNode.Tag != null &&
				metadataTree.SelectedNode.Tag is ImGearMetadataLeaf)
			{
				ImGearMetadataLeaf		leaf
										= (ImGearMetadataLeaf)metadataTree.SelectedNode.Tag;
				// With no type selected (the leaf's type is not in the list), the leaf keeps its
				// native type.
				if(valueNativeTypes.SelectedItem != null)
				{
					string type				= valueNativeTypes.SelectedItem.ToString();
					// For example, "ImGearNativeDataTypes.VARIABLE_UINT" splits into
					// "ImGearNativeDataTypes" and "VARIABLE_UINT".
					int index               = type.IndexOf('.');
					string typeName         = type.Substring(0, index);
					string typeValue        = type.Substring(index + 1);
					
					string nameSpace		= typeof(ImGearNativeDataTypes).Namespace.ToString();
					string assembly			= typeof(ImGearNativeDataTypes).Assembly.ToString();
					// Both enums are looked up in the namespace and assembly of ImGearNativeDataTypes;
					// a name not found there gives null and falls back to VARIABLE_UINT.
					Type enumType           = Type.GetType(nameSpace + "." + typeName + "," + assembly);
					if(enumType != null)
					{
						// The enum's converter parses the member name into the enum value.
						object val = TypeDescriptor.GetConverter(enumType).ConvertFrom(typeValue);
						leaf.NativeType     = val;
					}
					else
					{
						leaf.NativeType		= ImGearNativeDataTypes.VARIABLE_UINT;
					}
				}
				try
				{
					// The text is converted with the type just set, so a type change stays even if
					// this conversion throws. On failure leaf.Data keeps its old value and the
					// text box is cleared.
					leaf.Data			= IGConverter.TextToData(valueData.Text, leaf.NativeType);
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
					valueData.Text		= string.Empty;
				}
				update.Enabled			= false;
			}
		}

		private void NodeValueChanged(object sender, EventArgs args)
		{
			update.Enabled				= true;
		}
		#endregion

		#region Static methods
		/// <summary>
		/// Adds the nodes depth-first and recurses only into ImGearMetadataTree children, so leaves
		/// end up as tree nodes with no children.
		/// </summary>
		private static void FillControlWithMetadataTree(TreeNodeCollection nodes, ImGearMetadataNode metaNode)
		{
			TreeNode	newNode			= new TreeNode(metaNode.Name);
			newNode.Tag					= metaNode;
			nodes.Add(newNode);
			if(metaNode is ImGearMetadataTree)
			{
				foreach(ImGearMetadataNode node in ((ImGearMetadataTree)metaNode).Children)
				{
					FillControlWithMetadataTree(newNode.Nodes, node);
				}
			}
		}

		/// <summary>
		/// For example, {1, 2, 3} gives "1, 2, 3", and an empty array gives an empty string.
		/// </summary>
		private static string ArrayToString(Array items)
		{
			StringBuilder sb			= new StringBuilder();
			for(int i = 0; i < items.Length; i++)
			{
				if(i != 0)
				{
					sb.Append(", ");
				}
				sb.Append(items.GetValue(i));
			}
			return sb.ToString();
		}
		#endregion
	}
}
