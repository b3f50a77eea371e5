namespace Evrelor.Views.Issues
{
    /// <summary>
    /// What NewIssuePage's pieces call and no piece holds: the parents of the equipment header
    /// (NewIssuePage.EquipmentHeader.cs), where it finds EquipmentV and its resources.
    /// </summary>
    public partial class NewIssuePage : Xamarin.Forms.Controls.ExtendContentPage
    {
        private sealed partial class EquipmentHeaderTemplate
        {
            internal object[] parentValues;
        }
    }
}
