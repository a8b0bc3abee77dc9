// Compile-only stand-in for DevExpress 20.2 (see DevExpress.Xpf.Core.v20.2.csproj): the grid and
// tree list of DevExpress.Xpf.Grid that the client's XAML and C# use. No behaviour.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Grid
{
    public class ItemsSourceChangedEventArgs : EventArgs { }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);

    public enum ColumnSortOrder { None, Ascending, Descending }

    public enum AutoGenerateColumnsMode { None, AddNew, KeepOld, RemoveOld }

    public enum ShowSearchPanelMode { Default, Always, Never }

    public enum GridViewNavigationStyle { Row, Cell, None }

    public enum NewItemRowPosition { None, Top, Bottom }

    public class ColumnBase : FrameworkContentElement
    {
        public string FieldName { get; set; }
        public object Header { get; set; }
        public bool Visible { get; set; }
        public double Width { get; set; }
        public double MinWidth { get; set; }
        public bool ReadOnly { get; set; }
        public ColumnSortOrder SortOrder { get; set; }
        public bool ShowInColumnChooser { get; set; }
        public bool AllowColumnFiltering { get; set; }
        public DataTemplate CellTemplate { get; set; }
        public Style CellStyle { get; set; }
    }

    public class GridColumn : ColumnBase { }

    public class TreeListColumn : ColumnBase { }

    public class RowData : DependencyObject
    {
        public object Row { get; set; }
    }

    public class GridRowContent : Control { }

    public class CellContentPresenter : Control { }

    public class TreeListNode
    {
        public int RowHandle { get; set; }
        public int VisibleIndex { get; set; }
    }

    public class DataControlBase : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(DataControlBase));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(DataControlBase));
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register("CurrentItem", typeof(object), typeof(DataControlBase));
        public static readonly DependencyProperty ShowLoadingPanelProperty = DependencyProperty.Register("ShowLoadingPanel", typeof(bool), typeof(DataControlBase));
        public object ItemsSource { get { return GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public bool ShowLoadingPanel { get { return (bool)GetValue(ShowLoadingPanelProperty); } set { SetValue(ShowLoadingPanelProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public object CurrentItem { get { return GetValue(CurrentItemProperty); } set { SetValue(CurrentItemProperty, value); } }
        /// <summary>
        /// SelectedItems stays an empty list that never tracks the selection. In DevExpress, it
        /// holds the selected rows.
        /// </summary>
        public IList SelectedItems { get; } = new ArrayList();
        public CriteriaOperator FilterCriteria { get; set; }
        /// <summary>
        /// VisibleRowCount is fixed at 0, and GetSelectedRowHandles returns an empty array, so
        /// loops over rows or selections do nothing against this stub. DevExpress returns the real
        /// count and handles.
        /// </summary>
        public int VisibleRowCount { get { return 0; } }
        public event ItemsSourceChangedEventHandler ItemsSourceChanged;
        public int[] GetSelectedRowHandles() { return new int[0]; }
        /// <summary>
        /// The visible index is handed back unchanged as the row handle. In DevExpress, the two can
        /// differ once rows are sorted, filtered or grouped.
        /// </summary>
        public int GetRowHandleByVisibleIndex(int visibleIndex) { return visibleIndex; }
        public void SelectItem(int rowHandle) { }
        public void UnselectAll() { }
        public void BeginSelection() { }
        public void EndSelection() { }
        public void RefreshRow(int rowHandle) { }
        public void SortBy(string fieldName) { }
    }

    [ContentProperty("Columns")]
    public class GridControl : DataControlBase
    {
        public Collection<GridColumn> Columns { get; } = new Collection<GridColumn>();
        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }
        public TableView View { get; set; }
    }

    [ContentProperty("Columns")]
    public class TreeListControl : DataControlBase
    {
        public Collection<TreeListColumn> Columns { get; } = new Collection<TreeListColumn>();
        public TreeListView View { get; set; }
    }

    public class DataViewBase : Control
    {
        public DataControlBase DataControl { get; set; }
        public int FocusedRowHandle { get; set; }
        public bool AllowEditing { get; set; }
        public bool IsColumnMenuEnabled { get; set; }
        public event CancelRoutedEventHandler BeforeLayoutRefresh;
    }

    public class TableView : DataViewBase
    {
        public GridControl Grid { get; set; }
        public ShowSearchPanelMode ShowSearchPanelMode { get; set; }
        public bool ShowColumnHeaders { get; set; }
        public GridViewNavigationStyle NavigationStyle { get; set; }
        public bool ShowHorizontalLines { get; set; }
        public bool ShowVerticalLines { get; set; }
        public NewItemRowPosition NewItemRowPosition { get; set; }
        public bool ShowIndicator { get; set; }
        public bool AllowGrouping { get; set; }
        public Collection<object> RowCellMenuCustomizations { get; } = new Collection<object>();
    }

    public class TreeListView : DataViewBase
    {
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }
        public bool AutoWidth { get; set; }
        public bool ShowNodeImages { get; set; }
        public void ExpandNode(int rowHandle) { }
        public void CollapseNode(int rowHandle) { }
        /// <summary>
        /// Both node lookups return null here, while DevExpress returns the node for a valid row
        /// handle or visible index.
        /// </summary>
        public TreeListNode GetNodeByRowHandle(int rowHandle) { return null; }
        public TreeListNode GetNodeByVisibleIndex(int visibleIndex) { return null; }
    }
}

namespace DevExpress.Xpf.Grid.Themes
{
    public enum GridRowThemeKeys { FocusedStyle, SelectedStyle }

    public class GridRowThemeKeyExtension : ResourceKey
    {
        public GridRowThemeKeys ResourceKey { get; set; }
        public bool IsThemeIndependent { get; set; }
        public override Assembly Assembly { get { return typeof(GridRowThemeKeyExtension).Assembly; } }
    }
}
