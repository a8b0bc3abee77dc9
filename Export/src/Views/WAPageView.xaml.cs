/*
 * Code-behind for a page that lists WAccess entries in a grid. When the grid view loads, it finds
 * the entry matching the view model's current Waccess by URL, ignoring case, and by exact user
 * name, then selects and focuses that row. Enter moves focus to the next field, Tab from the grid
 * goes to the URL text box, and loading clears any overridden mouse cursor.
 */
using Export.ViewModel;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Export.Model;
using System.Windows.Input;


namespace Export.Views
{
    /// <summary>
    /// Interaction logic for WAPage.xaml
    /// </summary>
    public partial class WAPageView : UserControl
    {
        public WAPageView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting OverrideCursor to null gives cursor control back to the individual elements
            // across the application.
            Mouse.OverrideCursor = null;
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
        private void GridView_Loaded(object sender, RoutedEventArgs e)
        {
            ObservableCollection<WAccess> dataSource = (ObservableCollection<WAccess>)grid1.ItemsSource;
            if (dataSource == null)
                return;
            if (dataSource.Count <= 0)
                return;
            
            string selWAUrl = ((WAPageViewModel)this.DataContext).Waccess.WAUrl;
            string selUserName = ((WAPageViewModel)this.DataContext).Waccess.Username;

            if ((String.IsNullOrEmpty(selWAUrl)) || (String.IsNullOrEmpty(selUserName)))
                return;

            int i = 0;
            for (i = 0; i < dataSource.Count; i++)
            {
                if (dataSource[i].WAUrl.ToLower() == selWAUrl.ToLower() && dataSource[i].Username == selUserName)
                {
                    // The source index i is passed as a visible index, so the handle points at the
                    // matched item when the grid shows rows in source order.
                    int rowHandle = grid1.GetRowHandleByVisibleIndex(i);
                    // A negative handle ends the loop without selecting anything.
                    if (rowHandle >= 0)
                    {
                        // BeginSelection and EndSelection wrap the changes so they apply as one
                        // batch, and UnselectAll leaves only the matched row selected.
                        gridview1.DataControl.BeginSelection();
                        gridview1.DataControl.UnselectAll();
                        gridview1.DataControl.SelectItem(rowHandle);
                        gridview1.FocusedRowHandle = rowHandle;
                        gridview1.DataControl.EndSelection();
                    }
                    else
                        break;
                    // The search stops at the first match.
                    return;
                }
            }
        }
        
        private void Gridview1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                waurlTxt.Focus();
                e.Handled = true;
            }
        }
    }
}
