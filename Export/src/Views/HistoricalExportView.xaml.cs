/*
 * Hosts the historical export dialog for one configuration item and turns the view model's export
 * or cancel request into the dialog result.
 */
using Export.Model;
using System;

namespace Export.Views
{
    /// <summary>
    /// Interaction logic for HistoricalExportView.xaml
    /// </summary>
    public partial class HistoricalExportView : DevExpress.Xpf.Core.DXWindow
    {
        public HistoricalExportView(Configdataitem cfg)
        {
            InitializeComponent();

            var vm = new ViewModel.HistoricalExportViewModel();
            vm.Config = cfg;
            vm.RequestCancel += HistoricalExportRequestCancel;
            vm.RequestExport += HistoricalExportRequestExport;
            this.DataContext = vm;
        }

        private void HistoricalExportRequestCancel(object sender, EventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }        

        /// <summary>
        /// A DialogResult of true means export and false means cancel; setting it throws unless the
        /// window was opened with ShowDialog.
        /// </summary>
        private void HistoricalExportRequestExport(object sender, EventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
