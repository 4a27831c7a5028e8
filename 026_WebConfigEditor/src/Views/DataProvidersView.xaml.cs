namespace WebConfigEditor.Views {
    
    public partial class DataProvidersView : System.Windows.Window {
        
        public DataProvidersView() {
            this.InitializeComponent();
        }
    }
}
