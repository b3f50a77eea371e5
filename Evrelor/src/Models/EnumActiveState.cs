namespace Evrelor.Models
{
    /// <summary>
    /// Values of the IsActif columns.
    /// </summary>
    public enum EnumActiveState
    {
        Actf = 1
    }
}
