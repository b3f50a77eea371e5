namespace Evrelor.Models
{
    /// <summary>
    /// Values of Intervention.IsDone.
    /// </summary>
    public enum TodoItemStatus
    {
        NotDone = 0,
        Done = 1,
        WillBeDone = 2
    }
}
