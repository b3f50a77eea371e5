// Stand-in for TinyMVVM (not served here): only the members Evrelor calls, written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TinyMVVM
{
    /// <summary>
    /// Base of bindable models and view models. It declares no public settable property on
    /// purpose: sqlite-net maps the table classes that derive from it.
    /// </summary>
    public class TinyModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged, then runs onChanged; returns false and
        /// does nothing when the value is equal to the stored one.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;
            OnPropertyChanged(propertyName);
            onChanged?.Invoke();
            return true;
        }

        /// <summary>Raises PropertyChanged for one property (the caller by default).</summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Raises PropertyChanged for each name in turn.</summary>
        public void OnPropertyChanged(params string[] propertyNames)
        {
            foreach (var name in propertyNames ?? new string[0])
            {
                OnPropertyChanged(name);
            }
        }
    }
}
