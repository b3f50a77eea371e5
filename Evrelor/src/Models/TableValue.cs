/*
 * Holds one bindable string, Value, whose setter passes through SetProperty with the property's
 * name.
 */
using TinyMVVM;

namespace Evrelor.Models
{
    public class TableValue: TinyModel
    {
        private string _value;
        public string Value
        {
            get
            {
                return _value;
            }
            set { SetProperty(ref _value, value, nameof(Value)); }
        }
    }
}
