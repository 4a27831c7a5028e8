namespace WebConfigEditor.Views {
    
    public partial class SqlProvider2View : System.Windows.Window {
        
        public SqlProvider2View() {
            this.InitializeComponent();
        }
    }
}
