/*
 * Sync engine for invoice custom-field values; it offers only the pull inherited from
 * ISyncService.
 */
namespace Evrelor.IServices
{
    public interface ISyncCustomFieldValueInvoiceService : ISyncService
    {
    }
}
