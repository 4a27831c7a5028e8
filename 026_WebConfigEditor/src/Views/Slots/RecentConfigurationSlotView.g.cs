namespace WebConfigEditor.Views.Slots {
    
    public partial class RecentConfigurationSlotView : System.Windows.Controls.UserControl {
        
        public RecentConfigurationSlotView() {
            this.InitializeComponent();
        }
    }
}
