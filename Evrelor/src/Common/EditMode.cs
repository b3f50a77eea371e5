namespace Evrelor.Common
{
    /// <summary>
    /// Whether a form makes a new row or changes an existing one; New must stay 0.
    /// </summary>
    public enum EditMode
    {
        New = 0,
        Modify = 1
    }
}
