/*
 * Expense sync engine: adds a pull with success and error callbacks and an overlay option, and a
 * push that takes a method number.
 */
using System;
using System.Threading.Tasks;

namespace Evrelor.IServices
{
    public interface ISyncExpenseService : ISyncService
    {
        Task<bool> SyncFromServer(int method, Action onSuccess, Action<string> onError = null, bool showOverlay = false);

        Task<bool> SyncToServer(int method);
    }
}
