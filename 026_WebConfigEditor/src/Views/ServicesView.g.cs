namespace WebConfigEditor.Views {
    
    public partial class ServicesView : System.Windows.Window {
        
        public ServicesView() {
            this.InitializeComponent();
        }
    }
}
