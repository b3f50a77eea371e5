/*
 * Holds two defensive helpers that turn failures into fallback results instead of exceptions. They
 * convert an object to a decimal, and set a model property by name while raising its change
 * notification.
 */
using System;
using Evrelor.Helpers;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

using static Evrelor.Helpers.SettingsHelper;

namespace Evrelor
{
    public static class Public
    {

        public static decimal GetDecimal(object input)
        {
            try
            {
                // Any conversion exception, for example "abc" or a value beyond decimal range,
                // yields zero instead.
                return Convert.ToDecimal(input);
            }
            catch
            {
                return decimal.Zero;
            }
        }

        public static bool SetProperty<TSource, TValue>(this TSource source, string propertyName, TValue value) where TSource : TinyModel
        {
            try
            {
                // A null `source` casts to null, so the method returns false without touching
                // anything.
                var so = (TinyModel)(object)source;

                if (so != null)
                {
                    // If no public property has that name, nothing is set, yet the notification
                    // below still fires and true is returned.
                    typeof(TSource).GetProperty(propertyName)?.SetValue(source, value);

                    so.OnPropertyChanged(propertyName);

                    return true;
                }

                return false;
            }
            catch (System.Exception ex)
            {
                // Reflection errors such as a type mismatch are logged with their stack trace and
                // reported as false.
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
                return false;
            }
        }
    }
}
