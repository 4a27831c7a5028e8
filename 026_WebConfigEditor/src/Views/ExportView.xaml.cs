namespace WebConfigEditor.Views {
    
    public partial class ExportView : System.Windows.Window {
        
        public ExportView() {
            this.InitializeComponent();
        }
    }
}
