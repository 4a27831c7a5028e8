namespace WebConfigEditor.Views {
    
    public partial class ConfigurationView : System.Windows.Window {
        
        public ConfigurationView() {
            this.InitializeComponent();
        }
    }
}
