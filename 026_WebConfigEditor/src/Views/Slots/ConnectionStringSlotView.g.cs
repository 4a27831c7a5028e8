namespace WebConfigEditor.Views.Slots {
    
    public partial class ConnectionStringSlotView : System.Windows.Controls.UserControl {
        
        public ConnectionStringSlotView() {
            this.InitializeComponent();
        }
    }
}
