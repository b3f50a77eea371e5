namespace Evrelor.Helpers
{
    /// <summary>
    /// Imported with `using static` by Public.cs; it has no members of its own.
    /// </summary>
    public static class SettingsHelper
    {
    }
}
