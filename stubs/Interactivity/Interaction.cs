// Compile-only stand-in for System.Windows.Interactivity (see System.Windows.Interactivity.csproj):
// the triggers and actions the client's XAML uses. No behaviour.
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : DependencyObject { }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : DependencyObject
    {
        public Collection<TriggerAction> Actions { get; } = new Collection<TriggerAction>();
    }

    /// <summary>
    /// EventTrigger here only stores EventName. The library's trigger subscribes to that event on
    /// the object it is attached to and invokes its actions when the event fires; this stub never
    /// does.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        public string EventName { get; set; }
    }

    public class TriggerCollection : Collection<TriggerBase> { }

    /// <summary>
    /// Command and CommandParameter are only stored. The library's action executes the command with
    /// its parameter when its trigger fires; in this stub nothing ever executes it.
    /// </summary>
    public class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction));
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
    }

    public static class Interaction
    {
        /// <summary>
        /// Registered without a property-changed callback, so a collection set here is never
        /// attached to its object. The library attaches its triggers when this property changes.
        /// </summary>
        public static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("Triggers", typeof(TriggerCollection), typeof(Interaction));
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null) obj.SetValue(TriggersProperty, triggers = new TriggerCollection());
            return triggers;
        }
    }
}
