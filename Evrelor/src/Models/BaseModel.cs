/*
 * BaseModel extends TinyModel with a change-notifying setter that model property setters call,
 * plus an ExcludedProperties array kept out of the SQLite table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SQLite;
using TinyMVVM;

namespace Evrelor.Models
{
    public class BaseModel : TinyModel
    {
        [Ignore]
        public virtual string[] ExcludedProperties { get; set; }

        /// <summary>
        /// Returns false and raises nothing when the default comparer finds the values equal.
        /// Otherwise it stores the value, notifies the caller's property name, then notifies each
        /// related name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", params string[] relatedProperty)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;

            OnPropertyChanged(propertyName);
            foreach (string relator in relatedProperty)
                OnPropertyChanged(relator);

            return true;
        }
    }
}
