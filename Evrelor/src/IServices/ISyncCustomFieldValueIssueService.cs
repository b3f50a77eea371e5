/*
 * Sync engine for issue custom-field values; it offers only the pull inherited from ISyncService.
 */
namespace Evrelor.IServices
{
    public interface ISyncCustomFieldValueIssueService : ISyncService
    {
    }
}
