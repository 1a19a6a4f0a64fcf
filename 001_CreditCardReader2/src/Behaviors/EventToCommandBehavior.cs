/*
 * Bridges a control's event to an ICommand. On attach it finds the event named by EventName on the
 * control's runtime type, builds a delegate of that event's handler type bound to OnEvent, and
 * subscribes it. On detach it removes that same delegate. The event's arguments become the command
 * parameter.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace CreditCardReader2.Behaviors
{
    /// <summary>
    /// Runs Command whenever the control raises the event named by EventName.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// Holds the delegate subscribed in OnAttachedTo so OnDetachingFrom can remove it; null
        /// while detached.
        /// </summary>
        Delegate eventHandler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // EventName must already be set when the behavior is attached, and a name the
            // control's type lacks throws here.
            var eventInfo = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"EventToCommandBehavior: can't register the '{EventName}' event.");
            // The handler takes (object, object), so it fits any event's EventHandler<T>.
            eventHandler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // EventName must still name the event it named at attach time, since the event is
            // looked up again here.
            bindable.GetType().GetRuntimeEvent(EventName).RemoveEventHandler(bindable, eventHandler);
            eventHandler = null;
            base.OnDetachingFrom(bindable);
        }

        void OnEvent(object sender, object eventArgs)
        {
            // The event arguments go to both CanExecute and Execute; with no Command bound, the
            // event is ignored.
            if (Command != null && Command.CanExecute(eventArgs))
                Command.Execute(eventArgs);
        }
    }
}
