namespace WebConfigEditor.Views {
    
    public partial class ErrorLoggingView : System.Windows.Window {
        
        public ErrorLoggingView() {
            this.InitializeComponent();
        }
    }
}
