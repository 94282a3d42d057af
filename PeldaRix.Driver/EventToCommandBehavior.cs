/*
 * Lets a view's event run a command. On attach it finds the event by name through reflection,
 * builds a delegate of that event's handler type that points at OnEvent, and subscribes it; on
 * detach it removes that same delegate. EventName must be set before the behavior is attached. The
 * command always runs with a null parameter, and the event's arguments are ignored.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// Runs Command whenever the attached view raises the event named by EventName.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);

            // An unknown event name fails at attach time with an ArgumentException instead of
            // silently doing nothing.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event named {EventName}");
            // OnEvent's (object, object) signature fits any handler type whose arguments are
            // reference types, e.g. EventHandler<FocusEventArgs>.
            _handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent))
                .CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            if (Command != null && Command.CanExecute(null))
                Command.Execute(null);
        }
    }
}
