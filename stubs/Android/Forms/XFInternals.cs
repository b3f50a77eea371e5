// Stand-in glue for what Xamarin.Forms lets only its own platform assemblies call (internal
// members), reached by reflection: lifecycle sends, platform-enabled flags, focus, resets.
using System;
using System.Collections;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    static class XFInternals
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static void Call(object target, Type type, string name, params object[] args)
        {
            var method = type.GetMethod(name, Any, null, Array.ConvertAll(args, a => a.GetType()), null)
                ?? throw new MissingMethodException(type.FullName, name);
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        public static void SendStart(Application app) => Call(app, typeof(Application), "SendStart");
        public static void SendResume(Application app) => Call(app, typeof(Application), "SendResume");
        public static void SendSleep(Application app) => Call(app, typeof(Application), "SendSleep");

        /// <summary>Marks an element as having a native view (pages send alerts only then).</summary>
        public static void SetPlatformEnabled(VisualElement element)
        {
            var property = typeof(VisualElement).GetProperty("IsPlatformEnabled", Any);
            if (!(bool)property.GetValue(element))
            {
                property.SetValue(element, true);
            }
        }

        /// <summary>Sets IsFocused as the native view would (raises Focused/Unfocused).</summary>
        public static void SetFocused(VisualElement element, bool focused)
        {
            var key = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", Any).GetValue(null);
            element.SetValue(key, focused);
        }

        /// <summary>Forgets the static state a previous app instance left in Xamarin.Forms.</summary>
        public static void Reset()
        {
            Call(null, typeof(MessagingCenter), "ClearSubscribers");
            var implementations = (IDictionary)typeof(DependencyService).GetField("DependencyImplementations", Any).GetValue(null);
            var types = (IList)typeof(DependencyService).GetField("DependencyTypes", Any).GetValue(null);
            lock (implementations)
            {
                implementations.Clear();
                types.Clear();
            }
            typeof(DependencyService).GetField("s_initialized", Any).SetValue(null, false);
            typeof(Ticker).GetField("s_ticker", Any).SetValue(null, null);
            Application.Current = null;
        }
    }
}
