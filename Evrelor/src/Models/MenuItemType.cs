namespace Evrelor.Models
{
    /// <summary>
    /// Menu entries; each value is the id MenuUtils.NavigateFromMenu opens.
    /// </summary>
    public enum MenuItemType
    {
        Interventions = 0,
        InterventionsNotAssigned = 2,
        Calendar = 3,
        Messages = 4,
        Quote = 5,
        Invoice = 6,
        Issue = 7,
        Customers = 8,
        Addresses = 9,
        Equipment = 10,
        Products = 11,
        Tracking = 12,
        Settings = 13,
        About = 14,
        AbsenceRequest = 16,
        Expense = 17,
        LogOut = 18
    }
}
