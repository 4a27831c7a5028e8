namespace WebConfigEditor.Views.Slots {
    
    public partial class MenuSlotView : System.Windows.Controls.UserControl {
        
        public MenuSlotView() {
            this.InitializeComponent();
        }
    }
}
