namespace WebConfigEditor.Views {
    
    public partial class ConnectionStringsView : System.Windows.Window {
        
        public ConnectionStringsView() {
            this.InitializeComponent();
        }
    }
}
