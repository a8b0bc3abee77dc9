/*
 * Code-behind for a location tree list that adds keyboard handling. Space toggles the selected
 * LocDataDX item's IsChecked, Tab jumps to the butclear button, and Right or Left expands or
 * collapses the selected node. Each key it acts on is marked handled, so the tree list's own
 * handling of that key is skipped.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using System.Windows.Input;
using Export.Model;


/// <summary>
/// Interaction logic for LocationPageView.xaml
/// </summary>
namespace Export.Views
{
    public partial class LocationPageView : UserControl
    {

        public LocationPageView()
        {           
			InitializeComponent();         
        }

        private void TreeListView1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                LocDataDX l;
                if ((l = this.treeListView1.DataControl.SelectedItem as LocDataDX) != null)
                {
                    // A null IsChecked stays null; true becomes false and false becomes true.
                    l.IsChecked = l.IsChecked == null ? null : (bool?)(!(bool)l.IsChecked);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Tab)
            {
                butclear.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Left)
            {
                if (this.treeListView1.DataControl.SelectedItem is LocDataDX)
                {
                    // When several rows are selected, only the first selected row handle is
                    // expanded or collapsed.
                    int[] selectedRowHandles = this.treeListView1.DataControl.GetSelectedRowHandles();
                    if (e.Key == Key.Right)
                    {
                        this.treeListView1.ExpandNode(selectedRowHandles[0]);
                    }
                    else
                    {
                        this.treeListView1.CollapseNode(selectedRowHandles[0]);
                    }
                    e.Handled = true;
                }
            }       
        }
    }
}
