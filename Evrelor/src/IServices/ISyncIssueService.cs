/*
 * Issue sync engine: the inherited pull plus a push to the server that takes a method number.
 */
using System.Threading.Tasks;

namespace Evrelor.IServices
{
    public interface ISyncIssueService : ISyncService
    {
        Task<bool> SyncToServer(int method);
    }
}
