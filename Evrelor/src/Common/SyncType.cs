namespace Evrelor.Common
{
    /// <summary>
    /// The part of the data a sync button asks for.
    /// </summary>
    public enum SyncType
    {
        All,
        Intervention,
        Client,
        Address,
        Equipment,
        Product,
        Invoice,
        Quote,
        Issue,
        Message,
        Tracking,
        Absence,
        Expense
    }
}
