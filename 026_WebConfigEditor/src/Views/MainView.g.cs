namespace WebConfigEditor.Views {
    
    public partial class MainView : System.Windows.Window {
        
        public MainView() {
            this.InitializeComponent();
        }
    }
}
