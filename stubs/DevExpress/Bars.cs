// Compile-only stand-in for DevExpress 20.2 (see DevExpress.Xpf.Core.v20.2.csproj): the menu and
// status bars of DevExpress.Xpf.Bars that the client's XAML uses. No behaviour.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Bars
{
    public enum BarContainerType { None, Top, Bottom, Left, Right, Floating }

    /// <summary>
    /// Command and CommandParameter are only stored here, and nothing runs the command. In
    /// DevExpress, clicking a bar item executes its Command with CommandParameter.
    /// </summary>
    public class BarItem : FrameworkContentElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(BarItem));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(BarItem));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(BarItem));
        public static readonly DependencyProperty HintProperty = DependencyProperty.Register("Hint", typeof(object), typeof(BarItem));
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public object Hint { get { return GetValue(HintProperty); } set { SetValue(HintProperty, value); } }
        public ImageSource Glyph { get; set; }
    }

    public class BarButtonItem : BarItem { }

    public class BarStaticItem : BarItem { }

    public class BarItemLink : FrameworkContentElement
    {
        public string BarItemName { get; set; }
    }

    public class BarButtonItemLink : BarItemLink { }

    public class BarSubItemLink : BarItemLink { }

    public class BarStaticItemLink : BarItemLink { }

    [ContentProperty("ItemLinks")]
    public class BarSubItem : BarItem
    {
        public Collection<BarItemLink> ItemLinks { get; } = new Collection<BarItemLink>();
    }

    public class BarDockInfo : DependencyObject
    {
        public BarContainerType ContainerType { get; set; }
    }

    [ContentProperty("ItemLinks")]
    public class Bar : FrameworkContentElement
    {
        public bool IsMainMenu { get; set; }
        public bool IsStatusBar { get; set; }
        public BarDockInfo DockInfo { get; set; }
        public Collection<BarItemLink> ItemLinks { get; } = new Collection<BarItemLink>();
    }

    public class BarManager : ContentControl
    {
        public Collection<BarItem> Items { get; } = new Collection<BarItem>();
        public Collection<Bar> Bars { get; } = new Collection<Bar>();
    }
}
