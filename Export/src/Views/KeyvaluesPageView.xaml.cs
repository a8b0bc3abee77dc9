/*
 * Shows key values in a tree list and keeps its filter in step with two check boxes. It re-sorts
 * and re-filters the tree whenever bound data arrives, and maps keys pressed in the tree to focus,
 * selection and expand or collapse actions. UpdateFilter builds one criteria that always keeps
 * only key value nodes not yet selected. The criteria also hides advanced or not available entries
 * unless the matching box is checked. Space hands the selection over to the KeyvaluesPageViewModel
 * held in the DataContext.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Export.Model;
using Export.ViewModel;
using Strings = Export.Properties.Strings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Export.Views
{
    /// <summary>
    /// Interaction logic for KeyvaluesPageView.xaml
    /// </summary>
    public partial class KeyvaluesPageView : UserControl
    {
        public KeyvaluesPageView()
        {
            InitializeComponent();
            // Applies the filter once at construction, so the tree starts filtered by the check
            // boxes' initial states.
            UpdateFilter();
        }

        /// <summary>
        /// Each time bound data reaches the target, the tree is sorted by Name and the filter is
        /// rebuilt.
        /// </summary>
        private void OnTargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            treeListControl1.SortBy("Name");
            UpdateFilter();
        }

        private void TreeListView1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab moves focus straight to ButRight, and marking the key handled stops the tree's
            // own tab navigation.
            if (e.Key == Key.Tab)
            {
                ButRight.Focus();
                e.Handled = true;
            }
            // Dealing with Space key
            else if (e.Key == Key.Space)
            {
                // Only KvDataDX rows react to Space. For any other selected item the key passes
                // through unhandled.
                if ((sender as TreeListView).DataControl.SelectedItem is KvDataDX)
                {
                    (DataContext as KeyvaluesPageViewModel).AddToSelection(this);
                    e.Handled = true;
                }
            }
            // Handling arrow-left and -right: -right expands the node and -left collapses it.
            else if (e.Key == Key.Right || e.Key == Key.Left)
            {
                if ((sender as TreeListView).DataControl.SelectedItem is KvDataDX)
                {
                    // The first selected row handle is the node that is expanded (Right) or
                    // collapsed (Left).
                    int[] rHandles = treeListView1.DataControl.GetSelectedRowHandles();
                    if (e.Key == Key.Right)
                    {
                        treeListView1.ExpandNode(rHandles[0]);
                    }
                    else
                    {
                        treeListView1.CollapseNode(rHandles[0]);
                    }
                    e.Handled = true;
                }
            }
        }

        private void ShowAdvancedKeyvaluesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            UpdateFilter();
        }

        private void ShowNotAvailableKeyvaluesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            UpdateFilter();
        }

        private void UpdateFilter()
        {
            // Nothing changes while either box is indeterminate, because IsChecked is null then.
            if (ShowAdvancedKeyvaluesCheckBox.IsChecked.HasValue)
            {
                if (ShowNotAvailableKeyvaluesCheckBox.IsChecked.HasValue)
                {
                    // The base rule is node type equals KeyvalueNode and Selected is false. For
                    // example, with Advanced unchecked and Not available checked, the result is
                    // NodeType = KeyvalueNode AND Selected = false AND Advanced = false.
                    DevExpress.Data.Filtering.CriteriaOperator crit = new DevExpress.Data.Filtering.BinaryOperator(KeyvalueTreeNodeTypeColumn.FieldName, (int)KeyvalueTreeNodeType.KeyvalueNode, DevExpress.Data.Filtering.BinaryOperatorType.Equal);
                    crit &= new DevExpress.Data.Filtering.BinaryOperator(KeyvalueTreeSelectedColumn.FieldName, false, DevExpress.Data.Filtering.BinaryOperatorType.Equal);
                    if (ShowAdvancedKeyvaluesCheckBox.IsChecked.Value == false)
                    {
                        crit &= new DevExpress.Data.Filtering.BinaryOperator(KeyvalueTreeAdvancedColumn.FieldName, false, DevExpress.Data.Filtering.BinaryOperatorType.Equal);
                    }
                    if (ShowNotAvailableKeyvaluesCheckBox.IsChecked.Value == false)
                    {
                        crit &= new DevExpress.Data.Filtering.BinaryOperator(KeyvalueTreeNotAvailableColumn.FieldName, false, DevExpress.Data.Filtering.BinaryOperatorType.Equal);
                    }

                    // The criteria is cleared and then set, so each call ends with exactly the
                    // criteria just built.
                    treeListControl1.FilterCriteria = null;
                    treeListControl1.FilterCriteria = crit;
                }
            }
        }
    }
}
