namespace WebConfigEditor.Views {
    
    public partial class NewDataProvidersView : System.Windows.Window {
        
        public NewDataProvidersView() {
            this.InitializeComponent();
        }
    }
}
