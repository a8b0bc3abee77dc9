/*
 * Opens the MySQL settings window with a new SettingsMySQLViewModel as its data context, and
 * closes the window when the view model raises RequestClose.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.ServerMode;

namespace Export.Views
{
    /// <summary>
    /// Interaction logic for SettingsMySQLView.xaml
    /// </summary>
    public partial class SettingsMySQLView : DXWindow
    {
        public SettingsMySQLView()
        {
            InitializeComponent();

            var context = new Export.ViewModel.SettingsMySQLViewModel();
            context.RequestClose += (o, e) => 
            {
                this.Close();
            };
            this.DataContext = context;
        }
    }
}
