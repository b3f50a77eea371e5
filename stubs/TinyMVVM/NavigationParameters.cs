// Stand-in for TinyMVVM (not served here): only the members Evrelor calls, written from its callers.
using System.Collections.Generic;

namespace TinyMVVM
{
    /// <summary>
    /// Values handed to a view model by key; filled with Add or a collection initializer.
    /// </summary>
    public class NavigationParameters : Dictionary<string, object>
    {
        /// <summary>
        /// The value under key, or default(T) when the key is missing or holds null. A value of
        /// another type throws InvalidCastException.
        /// </summary>
        public T GetValue<T>(string key)
        {
            if (key == null || !TryGetValue(key, out var value) || value == null)
            {
                return default(T);
            }

            return (T)value;
        }
    }
}
