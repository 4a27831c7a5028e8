namespace WebConfigEditor.Views.Slots {
    
    public partial class NewDataProviderSlotView : System.Windows.Controls.UserControl {
        
        public NewDataProviderSlotView() {
            this.InitializeComponent();
        }
    }
}
