namespace WebConfigEditor.Views {
    
    public partial class SqlProvider1View : System.Windows.Window {
        
        public SqlProvider1View() {
            this.InitializeComponent();
        }
    }
}
