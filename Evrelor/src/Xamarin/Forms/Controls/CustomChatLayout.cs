/*
 * A Frame subclass with only an empty constructor, adding no behaviour of its own.
 */
using Xamarin.Forms;

namespace Xamarin.Forms.Controls
{
    public class CustomChatLayout : Frame
    {
        public CustomChatLayout()
        {
        }
    }
}
