/*
 * Asynchronous reads of universal items: all of them, and a related UniversalMi for a given one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IUniversalService
    {
        Task<List<UniversalMi>> GetAllUniversals();

        Task<UniversalMi> GetUniversalRelation(UniversalMi universal);
    }
}
