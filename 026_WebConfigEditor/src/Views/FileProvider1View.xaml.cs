namespace WebConfigEditor.Views {
    
    public partial class FileProvider1View : System.Windows.Window {
        
        public FileProvider1View() {
            this.InitializeComponent();
        }
    }
}
