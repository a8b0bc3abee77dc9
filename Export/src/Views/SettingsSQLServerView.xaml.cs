/*
 * Opens the SQL Server settings window with a new SettingsSQLServerViewModel as its data context,
 * and closes the window when the view model raises RequestClose.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.ServerMode;

namespace Export.Views
{
    /// <summary>
    /// Interaction logic for SettingsSQLServerView.xaml
    /// </summary>
    public partial class SettingsSQLServerView : DXWindow
    {
        public SettingsSQLServerView()
        {
            InitializeComponent();

            var context = new Export.ViewModel.SettingsSQLServerViewModel();
            context.RequestClose += (o, e) => 
            {
                this.Close();
            };
            this.DataContext = context;
        }
    }
}
