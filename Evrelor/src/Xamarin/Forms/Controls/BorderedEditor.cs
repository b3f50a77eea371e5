/*
 * An Editor subclass with an empty constructor and a read-only Control property that nothing here
 * sets.
 */
using Xamarin.Forms;

namespace Xamarin.Forms.Controls
{
    public class BorderedEditor : Editor
    {
        public object Control { get; }

        public BorderedEditor()
        {

        }
    }
}
