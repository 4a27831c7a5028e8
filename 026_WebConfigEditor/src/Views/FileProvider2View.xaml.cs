namespace WebConfigEditor.Views {
    
    public partial class FileProvider2View : System.Windows.Window {
        
        public FileProvider2View() {
            this.InitializeComponent();
        }
    }
}
