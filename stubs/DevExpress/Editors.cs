// Compile-only stand-in for DevExpress 20.2 (see DevExpress.Xpf.Core.v20.2.csproj): the editors of
// DevExpress.Xpf.Editors that the client's XAML and C# use. No behaviour.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangingEventArgs : RoutedEventArgs
    {
        public object OldValue { get; set; }
        public object NewValue { get; set; }
    }

    public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);

    public class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(BaseEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(BaseEdit));
        public object EditValue { get { return GetValue(EditValueProperty); } set { SetValue(EditValueProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        /// <summary>
        /// This stub never raises EditValueChanging. DevExpress raises it before EditValue changes
        /// and passes the old and new values.
        /// </summary>
        public event EditValueChangingEventHandler EditValueChanging;
    }

    public class TextEditBase : BaseEdit
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextEditBase));
        /// <summary>
        /// Text and EditValue are separate values in this stub. In DevExpress, the editor keeps its
        /// displayed text in step with EditValue.
        /// </summary>
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
    }

    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, TimeSpan }

    public class TextEdit : TextEditBase
    {
        /// <summary>
        /// Mask and MaskType are only stored here. DevExpress uses them to restrict and format what
        /// the user types.
        /// </summary>
        public string Mask { get; set; }
        public MaskType MaskType { get; set; }
    }

    public class PasswordBoxEdit : TextEditBase { }

    public enum GlyphKind { None, User, Custom, Apply, Cancel, DropDown, Down, Edit, First, Last, Left, Minus, Next, Plus, Prev, Redo, Refresh, Right, Search, Undo, Up, Folder }

    public class ButtonInfo : DependencyObject
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonInfo));
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object Content { get; set; }
        public GlyphKind GlyphKind { get; set; }
        public Thickness Padding { get; set; }
    }

    public enum SpinButtonKind { Default, Horizontal, Vertical }

    public class SpinButtonInfo : ButtonInfo
    {
        public bool IsLeft { get; set; }
        public SpinButtonKind Kind { get; set; }
    }

    [ContentProperty("Buttons")]
    public class ButtonEdit : TextEdit
    {
        public bool AllowDefaultButton { get; set; }
        public Collection<ButtonInfo> Buttons { get; } = new Collection<ButtonInfo>();
    }

    public class SpinEdit : ButtonEdit
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(SpinEdit));
        public decimal Value { get { return (decimal)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        /// <summary>
        /// MinValue and MaxValue do not limit Value in this stub, whereas the DevExpress SpinEdit
        /// keeps the edited value inside that range.
        /// </summary>
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
    }

    public class DateEdit : ButtonEdit
    {
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(System.DateTime?), typeof(DateEdit));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(System.DateTime?), typeof(DateEdit));
        public System.DateTime? MinValue { get { return (System.DateTime?)GetValue(MinValueProperty); } set { SetValue(MinValueProperty, value); } }
        public System.DateTime? MaxValue { get { return (System.DateTime?)GetValue(MaxValueProperty); } set { SetValue(MaxValueProperty, value); } }
    }

    public class ComboBoxEdit : ButtonEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(ComboBoxEdit));
        public object ItemsSource { get { return GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public string DisplayMember { get; set; }
    }

    public class ListBoxEdit : BaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(ListBoxEdit));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(ListBoxEdit));
        public object ItemsSource { get { return GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public string DisplayMember { get; set; }
    }
}

namespace DevExpress.Xpf.Editors.Internal
{
    /// <summary>Stand-in: the client's XAML declares this namespace without using a type of it.</summary>
    public static class EditorsInternalNamespace { }
}
