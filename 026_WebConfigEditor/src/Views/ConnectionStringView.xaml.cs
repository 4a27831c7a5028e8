namespace WebConfigEditor.Views {
    
    public partial class ConnectionStringView : System.Windows.Window {
        
        public ConnectionStringView() {
            this.InitializeComponent();
        }
    }
}
