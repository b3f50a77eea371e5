namespace Evrelor.Views.Equipments
{
    /// <summary>
    /// What the pieces .MediaTile.cs and .AddressCard.cs (the address rows) take from the XAML compiler's
    /// output they were cut from: the parent values their templates look the page and its
    /// resources up in.
    /// </summary>
    public partial class EquipmentDetailPage
    {
        private sealed partial class MediaTemplate
        {
            internal object[] parentValues;
        }

        private sealed partial class AddressDataTemplate
        {
            internal object[] parentValues;
        }
    }
}
