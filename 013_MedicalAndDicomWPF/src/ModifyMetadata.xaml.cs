using System;
using Microsoft.Win32;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
using ImageGear.Windows.Forms;
using System.Text.RegularExpressions;


namespace MedicalAndDicom_WPF
{
    /// <summary>
    /// Interaction logic for ModifyMetadata.xaml
    /// </summary>
    public partial class ModifyMetadata : Window
    {
        //This public variable serves as a global node that is accessed by other class objects.
        //Also holds the metadata node that had been displayed in the Metadata Window when the Update button is selected
        public ImGearMetadataNode MetadataNode { get; set; }

        //This boolean value indicates whether the value has been changed and sent to the Metadata window.
        public bool Modified { get; set; }

        /// <summary>
        /// Stays true until PopulateElements sets it. While true, OK_Executed writes nothing to the
        /// node.
        /// </summary>
        private bool isArray = true;

        /// <summary>
        /// node must be an ImGearMetadataLeaf, because PopulateElements and OK_Executed cast it and
        /// throw otherwise. Metadata passes only leaves found by FindNodeInMetadataTree.
        /// </summary>
        public ModifyMetadata(ImGearMetadataNode node)
        {
            InitializeComponent();
            MetadataNode = node;
            Modified = false;
            // Runs after InitializeComponent because it fills the named controls.
            PopulateElements();
        }
        /// <summary>
        /// Creates a window that allows a user to modify the MetadataNode and store it when the OK button is pressed, or discard
        /// modification when the Cancel button is pressed.
        /// PopulateElements sets the information about the node into the ModifyMetadata window.
        /// Only the 'Value' tag will have an ability to be changed to represent different data types.
        /// The combo box will allow you to select the different value types available for the node's format.  
        /// </summary>
        /// <returns>None</returns>
        #region PopulateElements
        private void PopulateElements()
        {
            //Casting as Leaf will allow us to use the NativeType member that is contained in the IMGearMetadataLeaf container class.
            ImGearMetadataLeaf metadataLeaf = (ImGearMetadataLeaf)MetadataNode;

            //Preparing the entries of the DataTable
            string tagID = string.Format("{0} (0x{1})", MetadataNode.Tag.ToString(), MetadataNode.Tag.ToString("X8"));
            string vm = "1";
            string description = MetadataNode.Name;
            string value = string.Empty;
            // FormatName picks the type list here and the enum in OK_Executed. The two "DICOM"
            // checks must stay the same or the lookup fails.
            string format = MetadataNode.FormatName;

            //If the value of the metadata is an array, then parse it using a seperate function.
            isArray = metadataLeaf.Data is Array;
            if (isArray)
            {
                Array arrayValues = ((Array)metadataLeaf.Data);
                value = ArrayToString(arrayValues);
                int length = arrayValues.Length;
                vm = length.ToString();
            }
            else
            {
                //If the value is an ImGearRationalInt, display it in the form of 'Numerator/Denominator'
                //Else, display it as-is without converting into strings
                value = metadataLeaf.Data is ImGearRationalInt && metadataLeaf.NativeType is ImGearNativeDataTypes &&
                    (ImGearNativeDataTypes)metadataLeaf.NativeType == ImGearNativeDataTypes.RATIONAL_INT32
                    ? ((uint)((ImGearRationalInt)metadataLeaf.Data).Numerator).ToString() + "/" + ((uint)((ImGearRationalInt)metadataLeaf.Data).Denominator).ToString()
                    : metadataLeaf.Data.ToString();
            }

            // Get the Nametype enum for appropriate dictionary for the list the user sees.
            string enumDict = typeof(ImGearDICOMValueRepresentations).Name;
            if (String.Equals(format.ToUpper(), "DICOM", StringComparison.CurrentCulture))
            {
                foreach (var vr in Enum.GetValues(typeof(ImGearDICOMValueRepresentations)))
                {
                    // Each item has the form "EnumName.Member". OK_Executed splits at the first
                    // '.' to get the enum and member back, so this format must not change.
                    comboBoxValueType.Items.Add((enumDict + "." + vr.ToString()));
                }
            }
            else
            {
                enumDict = typeof(ImGearNativeDataTypes).Name;
                foreach (var vr in Enum.GetValues(typeof(ImGearNativeDataTypes)))
                {
                    comboBoxValueType.Items.Add((enumDict + "." + vr.ToString()));
                }
            }
           

            //Sets the fields with the appropriate information
            tagID = CleanInput(tagID);
            vm = CleanInput(vm);
            description = CleanInput(description);

            //Sets VR, VM, description and value fields enabled or disabled
            //If it is an array, disable editing in that tag.  Else, enable editing of the field
            comboBoxValueType.IsEnabled = !isArray;
            textBoxValueData.IsEnabled = !isArray;


            //Sets the Content of the labels in the form as strings of the information prepared above.
            labelDescription.Content = description;
            labelTagID.Content = tagID;
            labelFormat.Content = format;

            // The numeric value of NativeType is used as the list position. This picks the
            // matching entry only while the enum's values run 0, 1, 2 and so on, because
            // Enum.GetValues lists them by value.
            comboBoxValueType.SelectedIndex = (int)metadataLeaf.NativeType;
            labelValueMultiplicity.Content = vm;

            textBoxValueData.Text = value;
        }
        #endregion

        /// <summary>
        /// Converts an array into a string to be configured for use in displaying it in the ModifyMetadata window.
        /// Since the Value fields can be arrays, they cannot be displayed natively and thus require a conversion.
        /// </summary>
        /// <param name="items"></param>
        /// <returns>string</returns>
        private string ArrayToString(Array items)
        {
            // Unlike the grid's version, elements are not cleaned here, and the length is not
            // returned.
            StringBuilder arrayString = new StringBuilder();
            for (int i = 0; i < items.Length; ++i)
            {
                    if (i != 0)
                       arrayString.Append(", ");

                    string arrayValue = items.GetValue(i).ToString();
                    arrayString.Append(arrayValue);
            }

            return arrayString.ToString();
        }

        /// <summary>
        /// When OK_Executed is called, it sets the metadata node ImGearDICOMValueRepresentation to the one that is selected in the combo box
        /// to be re-parsed and re-stored into the Metadata's DataTable.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OK_Executed(object sender, RoutedEventArgs e)
        {
            //The only values users are able to modify are those where the Metadata does not contain an array.  
            //If there are any arrays, the textbox and combo box are disabled so objects cannot be modified.
            if (!isArray)
            {
                ImGearMetadataLeaf metadataLeaf = (ImGearMetadataLeaf)MetadataNode;
                // Modified is set before the conversion. A failed parse still reports a change,
                // and the type from the combo box is still applied below.
                Modified = true;

                try
                {
                    // The text is parsed with the current NativeType, before the combo box choice
                    // replaces it. Changing the type therefore does not reparse the value.
                    metadataLeaf.Data = TextToData(textBoxValueData.Text, metadataLeaf.NativeType);
                }
                catch (Exception first)
                {
                    MessageBox.Show(first.Message);
                    // After a failed conversion, Data keeps its previous value.
                    textBoxValueData.Text = string.Empty; // To reset entry when data cannot be converted correctly.
                }

                string input = comboBoxValueType.SelectedItem.ToString();
                // For example, "ImGearNativeDataTypes.Double" splits into dictname
                // "ImGearNativeDataTypes" and vr "Double".
                int separator = input.IndexOf('.'); //Finds the '.' that is between the two values and stores the segments seperately
                string dictname = input.Substring(0, separator);
                string vr = input.Substring(separator + 1);

                // This will search the appropriate namespace for the enum.
                string enumLoc = string.Empty;
                string assemblyLoc = string.Empty;
                if (String.Equals(MetadataNode.FormatName.ToUpper(), "DICOM", StringComparison.CurrentCulture))
                {
                    enumLoc = typeof(ImGearDICOMValueRepresentations).Namespace.ToString();
                    assemblyLoc = typeof(ImGearDICOMValueRepresentations).Assembly.ToString(); 
                }

                else
                {
                    enumLoc = typeof(ImGearNativeDataTypes).Namespace.ToString();
                    assemblyLoc = typeof(ImGearNativeDataTypes).Assembly.ToString(); 
                }

                // Builds an assembly-qualified name, "Namespace.Type,AssemblyFullName". If the
                // type is not found, GetType returns null and the leaf becomes Unrecognized.
                System.Type nameType = System.Type.GetType(enumLoc + "." + dictname + "," + assemblyLoc);
                if (nameType != null)
                {
                    // The enum converter parses the member name, so vr must be a member of
                    // nameType.
                    var nameObj = System.ComponentModel.TypeDescriptor.GetConverter(nameType).ConvertFrom(vr);
                    metadataLeaf.NativeType = nameObj; 
                }
                else
                    metadataLeaf.NativeType = ImGearNativeDataTypes.UNKNOWN; 
            }

            // The dialog closes on OK in every case, including for arrays, where nothing was
            // written.
            this.Close();
        }

        /// <summary>
        /// A function used to determine the most proper format to convert the value to be modified by the users when the OK button is pressed.
        /// Converts the Value in the datatable to be in the proper format stated by the node's current data type.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="dataType"></param>
        /// <returns>Object of the node's data type</returns>
        object TextToData(string text, object dataType)
        {
            //Only ImGearNativeDataTypes are converted; other value types keep the text as it is.
            if (dataType is ImGearNativeDataTypes)
            {
                // Convert uses the current culture and throws FormatException or
                // OverflowException, which OK_Executed shows in a message. For example, Byte "300"
                // overflows, Char needs exactly one character, and Double "1,5" or "1.5" depends
                // on culture. Both rational types read "numerator/denominator" into an ImGearRationalInt,
                // the form the metadata keeps unsigned rationals in as well.
                switch ((ImGearNativeDataTypes)dataType)
                {
                    case ImGearNativeDataTypes.UNKNOWN:
                        return text;
                    case ImGearNativeDataTypes.Char:
                        return Convert.ToChar(text);
                    case ImGearNativeDataTypes.Byte:
                        return Convert.ToByte(text);
                    case ImGearNativeDataTypes.INT16:
                        return Convert.ToInt16(text);
                    case ImGearNativeDataTypes.UShort:
                        return Convert.ToUInt16(text);
                    case ImGearNativeDataTypes.INT32:
                        return Convert.ToInt32(text);
                    case ImGearNativeDataTypes.ULong:
                        return Convert.ToUInt32(text);
                    case ImGearNativeDataTypes.Boolean:
                        return Convert.ToBoolean(text);
                    case ImGearNativeDataTypes.RAW_DATA:
                        return text;
                    case ImGearNativeDataTypes.RATIONAL_INT32:
                    case ImGearNativeDataTypes.RATIONAL_UINT32:
                        return ImGearRationalInt.FromString(text);
                    case ImGearNativeDataTypes.Float:
                        return Convert.ToSingle(text);
                    case ImGearNativeDataTypes.Double:
                        return Convert.ToDouble(text);
                    case ImGearNativeDataTypes.SByte:
                        return Convert.ToSByte(text);
                    case ImGearNativeDataTypes.INT64:
                        return Convert.ToInt64(text);
                    case ImGearNativeDataTypes.UINT64:
                        return Convert.ToUInt64(text);
                    default:
                        return text;
                }
            }
            return text;
        }

        /// <summary>
        /// Closes the form and does not pass value over to the Metadata window.  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Cancel_Executed(object sender, RoutedEventArgs e)
        {
            // Leaving Modified false makes Metadata skip refreshing the grid and the annotations.
            Modified = false;
            this.Close();
        }

        /// <summary>
        /// Sets the OK button as a command for handling OK_Executed
        /// </summary>
        public static RoutedCommand ok = new RoutedCommand();

        /// <summary>
        /// Ensures the strings being displayed do no contain illegal characters.
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        String CleanInput(String strIn)
        {
            // Replace invalid characters with empty strings.
            try
            {
                // Same filter as Metadata.CleanInput: only printable ASCII is kept, '^' becomes a
                // space, and null input returns an empty string.
                Regex regexpobj = new Regex(@"[^ !""#$%&'()*+,-./0-9:;<=>?@A-Z\[\\\]^_`a-z{|}~]");
                strIn = regexpobj.Replace(strIn, "").Replace('^', ' ');  //DICOM person names use '^' characters to separate their components
            }
            // If replacing invalid characters fails, 
            // we should return Empty.
            catch (Exception) { strIn = String.Empty; }
            return strIn;
        }
    }
    
}
