// Stand-in for the Xamarin.Android runtime glue (Android.Runtime, Java.Lang.Object): only the members Evrelor calls.
using System;

namespace Android.Runtime
{
    /// <summary>How a managed peer owns its Java handle; there is no Java side here.</summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    /// <summary>Marks a parameter whose int values are mapped to an enum by the binding generator.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Resource ids are compile-time constants in this build, so there is nothing to update.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.Lang
{
    /// <summary>Base of every Java-bound object; here a plain managed object with an empty handle.</summary>
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>A class of the app, as Java sees a managed type.</summary>
    public sealed class Class : Object
    {
        Class(System.Type type)
        {
            Type = type;
        }

        public string Name => Type.FullName;

        internal System.Type Type { get; }

        public static Class FromType(System.Type type) => new Class(type);
    }
}
