/*
 * Code-behind for a schedule page that ties the minutes editor's lower bound to the hours editor.
 * While hours is below 1 the minutes must be at least 2, and otherwise minutes may go down to 0.
 * It also makes Enter move focus to the next field in the grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System.Windows.Input;

/// <summary>
/// Interaction logic for SchedularPageView.xaml
/// </summary>
namespace Export.Views
{
    public partial class SchedularPageView : UserControl
    {
        public SchedularPageView()
        {
            InitializeComponent();
        }

        private void OnEveryHrsEditValueChanging(object sender, EditValueChangingEventArgs e)
        {
            int minsValue = 2;
            int everyHrsValue = 0;
            try
            {
                // A value that does not parse leaves everyHrsValue at 0, which takes the below-1
                // branch; for example, an empty hours field forces at least 2 minutes.
                Int32.TryParse(e.NewValue.ToString(),out everyHrsValue);
            }
            catch (Exception )
            {
            }
            if (everyHrsValue < 1)
            {
                EveryMins.MinValue = minsValue;// set minvalue is 2
                if (EveryMins.Value < 2) // if current is lesser than 2 change its value
                {
                    EveryMins.Value = 2;
                    EveryMins.Focus();  //force edit focus to re-inti to work around silly bug ! 
                    everyHrs.Focus();   //return focus
                }
            }
            else
                EveryMins.MinValue = 0;
        }

        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            UIElement element = e.OriginalSource as UIElement;
            if (e.Key == Key.Enter)
            {
                e.Handled = true;

                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
