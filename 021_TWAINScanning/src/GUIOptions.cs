using System;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.TWAIN;

namespace TWAINScanning
{
	/// <summary>
	/// Options for a scan without the scanner's own dialog: the pixel type and resolution the open
	/// source offers. Scan sets them on the source and has the main form scan.
	/// </summary>
	public partial class GUIOptions : Form
	{
		MainForm mainForm;

		public GUIOptions(MainForm mainForm)
		{
			InitializeComponent();
			this.mainForm = mainForm;
		}

		void GUIOptions_Load(object sender, EventArgs e)
		{
			FillChoices(this.pixelTypeComboBox, ImGearCapabilities.ICAP_PIXELTYPE);
			FillChoices(this.resolutionComboBox, ImGearCapabilities.ICAP_XRESOLUTION);
		}

		/// <summary>
		/// Lists the values the source offers for a capability and selects its current one. A
		/// capability the source does not answer leaves the box empty and disabled.
		/// </summary>
		void FillChoices(ComboBox comboBox, ImGearCapabilities capabilityId)
		{
			comboBox.Items.Clear();
			try
			{
				using (ImGearCap cap = this.mainForm.imGearTWAIN.GetCapability(capabilityId, ImGearMessages.GET))
				{
					if (cap is ImGearCapEnumeration)
					{
						ImGearCapEnumeration values = (ImGearCapEnumeration)cap;
						for (int i = 0; i < values.Count; i++)
						{
							comboBox.Items.Add(new Choice(capabilityId, values[i]));
						}
						comboBox.SelectedIndex = values.CurrentValueIndex;
					}
					else if (cap is ImGearCapOneValue)
					{
						comboBox.Items.Add(new Choice(capabilityId, ((ImGearCapOneValue)cap).Value));
						comboBox.SelectedIndex = 0;
					}
				}
			}
			catch (ImGearException)
			{
			}
			comboBox.Enabled = comboBox.Items.Count > 0;
		}

		void scanButton_Click(object sender, EventArgs e)
		{
			if (this.pixelTypeComboBox.SelectedItem != null)
			{
				SetValue(ImGearCapabilities.ICAP_PIXELTYPE, ((Choice)this.pixelTypeComboBox.SelectedItem).Value);
			}
			if (this.resolutionComboBox.SelectedItem != null)
			{
				object resolution = ((Choice)this.resolutionComboBox.SelectedItem).Value;
				SetValue(ImGearCapabilities.ICAP_XRESOLUTION, resolution);
				SetValue(ImGearCapabilities.ICAP_YRESOLUTION, resolution);
			}
			this.mainForm.ScanWithoutGUI();
			this.DialogResult = DialogResult.OK;
			Close();
		}

		void SetValue(ImGearCapabilities capabilityId, object value)
		{
			using (ImGearCapOneValue cap = new ImGearCapOneValue(capabilityId))
			{
				cap.Value = value;
				this.mainForm.imGearTWAIN.SetCapability(cap);
			}
		}

		/// <summary>
		/// A capability value as the boxes list it: pixel types by name, resolutions in dpi.
		/// </summary>
		class Choice
		{
			readonly ImGearCapabilities capabilityId;
			public readonly object Value;

			public Choice(ImGearCapabilities capabilityId, object value)
			{
				this.capabilityId = capabilityId;
				this.Value = value;
			}

			public override string ToString()
			{
				if (this.capabilityId == ImGearCapabilities.ICAP_PIXELTYPE)
				{
					// TWAIN's pixel types (TWPT_)
					switch (Convert.ToInt32(this.Value))
					{
						case 0:
							return "Black and white";
						case 1:
							return "Gray";
						case 2:
							return "RGB";
					}
				}
				return Convert.ToString(this.Value);
			}
		}
	}
}
