namespace WebConfigEditor.Views {
    
    public partial class CustomProviderView : System.Windows.Window {
        
        public CustomProviderView() {
            this.InitializeComponent();
        }
    }
}
