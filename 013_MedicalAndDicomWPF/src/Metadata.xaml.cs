using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
using System.Text.RegularExpressions;


namespace MedicalAndDicom_WPF
{
    public partial class Metadata : Window
    {
        /// <summary>
        /// Update_Executed reads and writes Rows by the grid's SelectedIndex, so rows must stay in
        /// the order FillDataTable added them.
        /// </summary>
        DataTable metadataTable;
        // Holds the leaf behind each row, in the same order as the rows of metadataTable.
        List<ImGearMetadataLeaf> metadataLeaves = new List<ImGearMetadataLeaf>();
        ImGearMetadataTree metadataTree;
        MainWindow parentWindow;

        public Metadata(MainWindow parent, ImGearMetadataTree tree)
        {
            InitializeComponent();
            metadataTable = new DataTable();
            metadataTree = tree;
            parentWindow = parent;

            //Constructing the columns of the DataBank to be used as an ItemSource for displaying the attribute meta data in the MetaData window.
            metadataTable.Columns.Add("Tag ID");
            // These columns are untyped, so they hold strings, and the int Length is stored as
            // text. Update_Executed uses fixed positions: Description at 4, VR at 1 and Value at
            // 5. Adding or reordering a column here shifts those indices.
            metadataTable.Columns.Add("VR");
            metadataTable.Columns.Add("VM");
            metadataTable.Columns.Add("Length");
            metadataTable.Columns.Add("Description");
            metadataTable.Columns.Add("Value");

            //Fills the DataTable in the Metadata window with the attribute metadata by traversing the entire tree
            //and only adding information about the ImGearMetadataLeafs which are the containers of the information (Tag ID, VR, Value, etc)
            FillDataTable(metadataTree);

            //Sets the DataTable as the ItemsSource of the Grid displaying the Metadata information
            metadataAttributes.ItemsSource = metadataTable.DefaultView;
            // Preselects the first row so Update acts on a row without needing a click first.
            metadataAttributes.SelectedIndex = 0;
        }

        /// <summary>
        /// Walks the tree depth-first and adds one row per leaf, in child order, so nested trees
        /// come out flattened. A child that is neither a leaf nor a tree adds nothing.
        /// </summary>
        private void FillDataTable(ImGearMetadataTree treeNode)
        {
            for(int i=0; i< treeNode.Children.Count; ++i)
            {
                //If the child is an ImGearMetadataLeaf, retrieve all the attributes and their values to be added to the DataTable
                if (treeNode.Children[i] is ImGearMetadataLeaf)
                {
                    ImGearMetadataLeaf metadataLeaf = (ImGearMetadataLeaf)treeNode.Children[i];
                    ImGearMetadataNode node = (ImGearMetadataNode)metadataLeaf;

                    //Preparing the entries of the DataTable
                    string tagID = string.Format("{0} (0x{1})", node.Tag.ToString(), node.Tag.ToString("X8"));
                    string vr = metadataLeaf.NativeType.ToString();
                    // A scalar value has multiplicity 1. Arrays overwrite this with their element
                    // count.
                    string vm = "1";
                    string description = node.Name;
                    string value = string.Empty;
                    int length = 0;

                    //If the value of the metadata is an array, then parse it using a seperate function.
                    if (metadataLeaf.Data is Array)
                    {
                        Array arrayValues = ((Array)metadataLeaf.Data);
                        // For arrays, Length is the sum of the cleaned element lengths without the
                        // ", " separators. For example, {12, 3} shows "12, 3" with length 3.
                        value = ArrayToString(arrayValues, out length);
                        vm = arrayValues.Length.ToString();
                    }
                    else
                    {
                        //If the value is an ImGearRationalInt, display it in the form of 'Numerator/Denominator'
                        //Else, display it as-is without converting into strings
                        if (metadataLeaf.Data is ImGearRationalInt && metadataLeaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)metadataLeaf.NativeType == ImGearNativeDataTypes.RATIONAL_INT32)
                        {
                            ImGearRationalInt rational = (ImGearRationalInt)metadataLeaf.Data;
                            // Both parts are printed as uint, so a rational 1 over 2 shows as
                            // "1/2".
                            value = ((uint)rational.Numerator).ToString() + "/" + ((uint)rational.Denominator).ToString();
                        }
                        else
                        {
                            value = metadataLeaf.Data.ToString();
                        }

                        //The length of the value is determined after converting the value (stored in Int to string.)
                        length = value.Length;
                        // Cleaning comes after measuring, so characters that CleanInput strips
                        // still count in a scalar's Length.
                        value = CleanInput(value);
                    }
                    // Every displayed text goes through CleanInput, including the description.
                    tagID = CleanInput(tagID);
                    vr = CleanInput(vr);
                    vm = CleanInput(vm);
                    description = CleanInput(description);

                    //Adds the value into the Metadata's DataTable
                    metadataLeaves.Add(metadataLeaf);
                    metadataTable.Rows.Add(new object[] { tagID, vr, vm, length, description, value });
                }

                //Else, continue to traverse the tree until the end is reached (all child nodes without children are found.)
                else if (treeNode.Children[i] is ImGearMetadataTree)
                {
                    ImGearMetadataTree treeChild = (ImGearMetadataTree)treeNode.Children[i];
                    // Recurses into subtrees. Rows from a subtree land between the rows of its
                    // siblings.
                    this.FillDataTable(treeChild);
                }
            }
        }

        /// <summary>
        /// Joins the elements with ", " and returns the joined length without separators through
        /// length. An empty array gives "" and 0.
        /// </summary>
        private string ArrayToString(Array items, out int length)
        {
            int lengthTemp = 0;
            StringBuilder arrayString = new StringBuilder();
            for (int i = 0; i < items.Length; ++i)
            {
                if (i != 0)
                    arrayString.Append(", ");

                string arrayValue = items.GetValue(i).ToString();
                arrayValue = CleanInput(arrayValue);

                arrayString.Append(arrayValue);

                lengthTemp += arrayValue.Length;
            }

            length = lengthTemp;
            return arrayString.ToString();
        }

        #region Update_Executed
        void Update_Executed(object sender, RoutedEventArgs e)
        {
            // The lookup is by row, so the leaf edited is the one shown in the selected row.
            string description = metadataTable.Rows[metadataAttributes.SelectedIndex][4].ToString();
            ImGearMetadataNode findtagtomodify = metadataLeaves[metadataAttributes.SelectedIndex];

            if (findtagtomodify != null)
            {
                //Creates an instance of the ModifyMetadata window to display and interact with the metadata element.
                ModifyMetadata modifyWindow = new ModifyMetadata(findtagtomodify);
                // The dialog's CenterOwner placement needs Owner set before ShowDialog.
                modifyWindow.Owner = this;
                // ShowDialog blocks until the dialog closes, so Modified below is already final.
                modifyWindow.ShowDialog();

                //Updates the index value of the item selected in the metadata window to the updated value of the complete leaf (Data Type and Data)
                if (modifyWindow.Modified)
                {
                    // Only the VR and Value cells are rewritten. The Value is formatted as in
                    // FillDataTable, and Length keeps its old number.
                    metadataTable.Rows[metadataAttributes.SelectedIndex][1] = ((ImGearMetadataLeaf)modifyWindow.MetadataNode).NativeType.ToString();
                    metadataTable.Rows[metadataAttributes.SelectedIndex][5] = LeafValueToString((ImGearMetadataLeaf)modifyWindow.MetadataNode);

                    int index = metadataAttributes.SelectedIndex;   ///Stores index before changing ItemsSource.  Changing ItemsSource to DataTable.DefaultView changes SelectedIndex to -1.
                    metadataAttributes.ItemsSource = metadataTable.DefaultView; ///Updates the DataTable's Index display values.
                    metadataAttributes.Items.Refresh(); ///Refreshes the items display to display the new values (Since the DefaultView binding is the same, it is not automatically updated.)
                    metadataAttributes.SelectedIndex = index;

                    //Re-calls AddAnnotations so the metadata updated is re-reflected in the DICOM image to make sure the annotations/text match.
                    parentWindow.AddDefaultAnnotations();
                }
            }
            else
                MessageBox.Show("Unable to load.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Formats a leaf's data for the Value cell: arrays joined, rationals as
        /// 'Numerator/Denominator', other values cleaned.
        /// </summary>
        private string LeafValueToString(ImGearMetadataLeaf leaf)
        {
            int length;
            if (leaf.Data is Array)
                return ArrayToString((Array)leaf.Data, out length);
            if (leaf.Data is ImGearRationalInt && leaf.NativeType is ImGearNativeDataTypes && (ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.RATIONAL_INT32)
            {
                ImGearRationalInt rational = (ImGearRationalInt)leaf.Data;
                return ((uint)rational.Numerator).ToString() + "/" + ((uint)rational.Denominator).ToString();
            }
            return CleanInput(leaf.Data.ToString());
        }

        /// <summary>
        /// Depth-first search that returns the first leaf whose Name equals description, or null
        /// when none does.
        /// </summary>
        private ImGearMetadataNode FindNodeInMetadataTree(ImGearMetadataTree treeNode, string description)
        {
            for(int i = 0; i < treeNode.Children.Count; ++i)
            {
                //If the child is a ImGearMetadataLeaf that contains the data of the value, check if the name matches the description of the tag that is contained on the Datatable.
                //If so, return it as an ImageGearMetadataNode
                if (treeNode.Children[i] is ImGearMetadataLeaf)
                {
                    ImGearMetadataLeaf metadataLeaf = (ImGearMetadataLeaf)treeNode.Children[i];
                    ImGearMetadataNode node = metadataLeaf as ImGearMetadataNode;

                    // == is an exact, case-sensitive ordinal comparison against the raw Name.
                    if (node.Name == description)
                        return node;
                }

                //Else, continue to traverse the tree until the end is reached (all child nodes without children are found.)  
                //If you can find the description before reaching the last iterations, return the ImGearMetadataNode that contains the description.
                else if(treeNode.Children[i] is ImGearMetadataTree)
                {
                    ImGearMetadataTree treeChild = (ImGearMetadataTree)treeNode.Children[i];
                    ImGearMetadataNode result = FindNodeInMetadataTree(treeChild, description);

                    if (result != null)
                        return result;
                }
            }
            return null;
        }
        #endregion
        #region Close_Executed
        void Close_Executed(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Command Config
        /// <summary>
        /// One static command is shared by every Metadata window. The XAML binds it to
        /// Update_Executed.
        /// </summary>
        public static RoutedCommand update = new RoutedCommand();
        #endregion

        #region String input 'sanitation'
        #region CleanInput
        /// <summary>
        /// Keeps only the printable ASCII characters from space to '~', so tabs, newlines and
        /// non-ASCII letters are removed. For example, "Müller^Hans" becomes "Mller Hans".
        /// </summary>
        String CleanInput(String strIn)
        {
            // Replace invalid characters with empty strings.
            try
            {
                Regex regexpobj = new Regex(@"[^ !""#$%&'()*+,-./0-9:;<=>?@A-Z\[\\\]^_`a-z{|}~]");
                // '^' is inside the kept set, so it survives the filter and is then turned into a
                // space.
                strIn = regexpobj.Replace(strIn, "").Replace('^', ' ');  //DICOM person names use '^' characters to separate their components
            }
            // If replacing invalid characters fails, 
            // we should return Empty.
            catch (Exception) { strIn = String.Empty; }
            // A null input makes Replace throw, and the catch returns an empty string instead.
            return strIn;
        }
        #endregion
        #endregion

    }
}
