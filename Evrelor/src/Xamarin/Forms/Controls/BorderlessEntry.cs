/*
 * An Entry subclass with only an empty constructor, adding no behaviour of its own.
 */
namespace Xamarin.Forms.Controls
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {
        }
    }
}
