namespace WebConfigEditor.Views {
    
    public partial class LicensingView : System.Windows.Window {
        
        public LicensingView() {
            this.InitializeComponent();
        }
    }
}
