using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for UcSpinnerSwirl.xaml
/// </summary>
namespace Export.Views
{
    public partial class UcSpinnerSwirl : UserControl
    {
        /// <summary>
        /// The swirl animation starts from the ellipse's Loaded trigger in XAML.
        /// </summary>
        public UcSpinnerSwirl()
        {
            InitializeComponent();
        }
    }
}
