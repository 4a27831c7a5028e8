namespace WebConfigEditor.Views {
    
    public partial class SqlProvider3View : System.Windows.Window {
        
        public SqlProvider3View() {
            this.InitializeComponent();
        }
    }
}
