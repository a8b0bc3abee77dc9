// Compile-only stand-in for DevExpress 20.2 (see DevExpress.Xpf.Core.v20.2.csproj): the behaviours
// of DevExpress.Mvvm that the client's XAML uses. No behaviour.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Mvvm.UI.Interactivity
{
    public class Behavior : DependencyObject { }

    public class BehaviorCollection : Collection<Behavior> { }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction));
        public static BehaviorCollection GetBehaviors(DependencyObject d)
        {
            var behaviors = (BehaviorCollection)d.GetValue(BehaviorsProperty);
            if (behaviors == null) d.SetValue(BehaviorsProperty, behaviors = new BehaviorCollection());
            return behaviors;
        }
    }
}

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// This stub never subscribes to the event named by EventName, so Command never runs.
    /// DevExpress executes Command when that event fires on the associated object.
    /// </summary>
    public class EventToCommand : Interactivity.Behavior
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(EventToCommand));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(EventToCommand));
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public string EventName { get; set; }
        public bool PassEventArgsToCommand { get; set; }
    }
}
