/*
 * Sync engine for equipment custom-field values; it offers only the pull inherited from
 * ISyncService.
 */
namespace Evrelor.IServices
{
    public interface ISyncCustomFieldValueEquipmentService : ISyncService
    {
    }
}
