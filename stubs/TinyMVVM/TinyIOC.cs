// Stand-in for TinyMVVM (not served here): only the members Evrelor calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace TinyMVVM.IoC
{
    /// <summary>The application's one container.</summary>
    public static class TinyIOC
    {
        public static TinyContainer Container { get; } = new TinyContainer();
    }

    /// <summary>
    /// Small IoC container with constructor injection. A type registered by interface is built
    /// once (singleton); an unregistered concrete class (a view model) is built anew on each
    /// Resolve, choosing the public constructor with the most parameters that can all be resolved.
    /// </summary>
    public class TinyContainer
    {
        private readonly object gate = new object();
        private readonly Dictionary<Type, Func<object>> registrations = new Dictionary<Type, Func<object>>();

        [ThreadStatic]
        private static HashSet<Type> building;

        /// <summary>Maps TInterface to one TImplementation, built on first Resolve. Replaces an earlier registration.</summary>
        public void Register<TInterface, TImplementation>() where TImplementation : class, TInterface
        {
            object instance = null;
            Set(typeof(TInterface), () =>
            {
                lock (gate)
                {
                    return instance ?? (instance = Build(typeof(TImplementation)));
                }
            });
        }

        /// <summary>Maps T to the given instance. Replaces an earlier registration.</summary>
        public void Register<T>(T instance)
        {
            Set(typeof(T), () => instance);
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            var factory = Lookup(type);
            if (factory != null)
            {
                return factory();
            }

            if (!IsBuildable(type))
            {
                throw new InvalidOperationException("TinyIOC: nothing is registered for " + type.FullName + ".");
            }

            return Build(type);
        }

        /// <summary>Forgets every registration (for tests).</summary>
        public void Reset()
        {
            lock (gate)
            {
                registrations.Clear();
            }
        }

        private void Set(Type type, Func<object> factory)
        {
            lock (gate)
            {
                registrations[type] = factory;
            }
        }

        private Func<object> Lookup(Type type)
        {
            lock (gate)
            {
                return registrations.TryGetValue(type, out var factory) ? factory : null;
            }
        }

        private static bool IsBuildable(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type) && !type.ContainsGenericParameters;
        }

        private object Build(Type type)
        {
            return TryBuild(type, out var instance) ? instance
                : throw new InvalidOperationException("TinyIOC: no public constructor of " + type.FullName + " has parameters that can all be resolved.");
        }

        /// <summary>False when no constructor fits; exceptions from the constructor body pass through.</summary>
        private bool TryBuild(Type type, out object instance)
        {
            instance = null;
            building = building ?? new HashSet<Type>();
            if (!building.Add(type))
            {
                throw new InvalidOperationException("TinyIOC: circular dependency on " + type.FullName + ".");
            }

            try
            {
                foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
                {
                    if (TryArguments(constructor.GetParameters(), out var arguments))
                    {
                        try
                        {
                            instance = constructor.Invoke(arguments);
                            return true;
                        }
                        catch (TargetInvocationException ex) when (ex.InnerException != null)
                        {
                            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        }
                    }
                }

                return false;
            }
            finally
            {
                building.Remove(type);
            }
        }

        private bool TryArguments(ParameterInfo[] parameters, out object[] arguments)
        {
            arguments = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType;
                var factory = Lookup(type);
                if (factory != null)
                {
                    arguments[i] = factory();
                }
                else if (IsBuildable(type) && TryBuild(type, out var built))
                {
                    arguments[i] = built;
                }
                else if (parameters[i].HasDefaultValue)
                {
                    arguments[i] = parameters[i].DefaultValue;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
    }
}
