/*
 * Custom-field sync engine; it adds nothing to the single pull inherited from ISyncService.
 */
namespace Evrelor.IServices
{
    public interface ISyncCustomFieldService : ISyncService
    {
    }
}
