namespace WebConfigEditor.Views.Slots {
    
    public partial class DataProviderSlotView : System.Windows.Controls.UserControl {
        
        public DataProviderSlotView() {
            this.InitializeComponent();
        }
    }
}
