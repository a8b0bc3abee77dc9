using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for SummaryPageView.xaml
/// </summary>
namespace Export.Views
{
    public partial class SummaryPageView : UserControl
    {
        /// <summary>
        /// Read-only summary; every value comes from bindings on the DataContext.
        /// </summary>
        public SummaryPageView()
        {
            InitializeComponent();
        }
    }
}
