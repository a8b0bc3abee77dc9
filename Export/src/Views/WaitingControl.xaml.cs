using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for WaitingControl.xaml
/// </summary>
namespace Export.Views
{
    public partial class WaitingControl : UserControl
    {
        /// <summary>
        /// Display only; the decorator and loading image are declared in XAML.
        /// </summary>
        public WaitingControl()
        {
            InitializeComponent();
        }
    }
}
