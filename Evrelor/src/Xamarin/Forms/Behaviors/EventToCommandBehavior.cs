/*
 * Hooks a view's event by name through reflection when the behavior is attached and unhooks it on
 * detach, sending each firing to OnEvent. The behavior copies the view's BindingContext and
 * follows its changes, so Command and CommandParameter can bind to the view's own context.
 * EventName is read only at attach time, so changing it later does not move the hook.
 */
using System;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms.Behaviors
{
    /// <summary>
    /// Runs Command when the named event of the view fires, with the event arguments turned into
    /// the command parameter by EventArgsConverter. A view without that event is left alone.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior), null);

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

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        /// <summary>
        /// These three fields are filled in OnAttachedTo and read back in OnDetachingFrom, so that
        /// exactly the delegate that was added is the one removed.
        /// </summary>
        View associatedObject;
        EventInfo eventInfo;
        Delegate handler;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            // Copies the context now, and again in OnBindingContextChanged, so bindings on this
            // behavior resolve against the same object as the view's.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            // An empty name, or an event that the view's runtime type does not have, leaves
            // eventInfo null; nothing is hooked, and detach skips the removal.
            eventInfo = string.IsNullOrEmpty(EventName) ? null : bindable.GetType().GetRuntimeEvent(EventName);
            if (eventInfo != null)
            {
                // OnEvent takes (object, object), so CreateDelegate can bind it to the event's own
                // handler type, for example EventHandler<TextChangedEventArgs>, because the
                // event-args class fits the object parameter.
                var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
                handler = method.CreateDelegate(eventInfo.EventHandlerType, this);
                eventInfo.AddEventHandler(bindable, handler);
            }
        }

        protected override void OnDetachingFrom(View bindable)
        {
            if (eventInfo != null && handler != null)
            {
                eventInfo.RemoveEventHandler(bindable, handler);
            }
            // Removes the context hook before the reference is dropped, so a detached behavior no
            // longer follows the view.
            bindable.BindingContextChanged -= OnBindingContextChanged;
            associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = associatedObject?.BindingContext;
        }

        void OnEvent(object sender, object eventArgs)
        {
            if (Command == null)
            {
                return;
            }
            object parameter = CommandParameter;
            // A set CommandParameter always wins. The converter runs only when no parameter is
            // set, and it receives the raw event arguments.
            if (parameter == null && EventArgsConverter != null)
            {
                parameter = EventArgsConverter.Convert(eventArgs, typeof(object), null, null);
            }
            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
