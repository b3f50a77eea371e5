using Evrelor.ViewModels.Quotes;
using Syncfusion.ListView.XForms;

namespace Evrelor.Views.Quotes
{
    public partial class NewQuotePage : Xamarin.Forms.Controls.ExtendContentPage
    {
        /// <summary>
        /// A line dropped at another place: the quote's lines take the same order (the list moves
        /// its own row after this).
        /// </summary>
        private void OnLineDragging(object sender, ItemDraggingEventArgs e)
        {
            if (e.Action == DragAction.Drop && e.NewIndex != e.OldIndex)
            {
                (BindingContext as NewQuoteViewModel)?.MoveLine(e.OldIndex, e.NewIndex);
            }
        }
    }
}
