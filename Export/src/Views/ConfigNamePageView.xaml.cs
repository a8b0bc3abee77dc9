/*
 * Code-behind for a user control whose grid turns the Enter key into a move to the next focusable
 * element, so Enter steps between input fields as Tab does.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System.Windows.Input;

/// <summary>
/// Interaction logic for ConfigNamePageView.xaml
/// </summary>
namespace Export.Views
{
    public partial class ConfigNamePageView : UserControl
    {
        public ConfigNamePageView()
        {
            InitializeComponent();
        }
        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            UIElement element = e.OriginalSource as UIElement;
            if (e.Key == Key.Enter)
            {
                // Marking the event handled keeps the focused control from also acting on Enter.
                e.Handled = true;

                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
