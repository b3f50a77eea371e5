namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A drag and drop in ExtendedStackLayout: the item moved from one index to another.
    /// </summary>
    public class DragNDropEvenArgs
    {
        public DragNDropEvenArgs(int from, int to, object parameter)
        {
            From = from;
            To = to;
            Parameter = parameter;
        }

        public int From { get; }

        public int To { get; }

        public object Parameter { get; }
    }
}
