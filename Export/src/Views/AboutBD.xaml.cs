/*
 * Shows the About window over the main window, with an AboutViewModel as data context whose
 * RequestClose event closes it.
 */
using System;

namespace Export.Views
{
    /// <summary>
    /// Interaction logic for AboutBD.xaml
    /// </summary>
    public partial class AboutBD : System.Windows.Window
    {
        /// <summary>
        /// Setting Owner keeps this window above the main window and closes it when the main window
        /// closes.
        /// </summary>
        public AboutBD(MainWindow mainwindow)
        {
            InitializeComponent();

            var vm = new ViewModel.AboutViewModel();
            vm.RequestClose += AboutRequestClose;
            this.DataContext = vm;
            Owner = mainwindow;
        }

        private void AboutRequestClose(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
