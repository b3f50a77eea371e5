/*
 * Sync engine for intervention custom-field values; it offers only the pull inherited from
 * ISyncService.
 */
namespace Evrelor.IServices
{
    public interface ISyncCustomFieldValueInterventionService : ISyncService
    {
    }
}
