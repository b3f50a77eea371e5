/*
 * Read-only contract for equipment: a search that can be narrowed by customer and address server
 * ids, one equipment by Guid, and for a given equipment its gammes, media links and interventions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IEquipmentService
    {
        /// <summary>
        /// clientId, adresseId, offset and limit all default to 0, so a call with only a search key
        /// leaves their meaning to the implementation.
        /// </summary>
        Task<List<Equipment>> SearchEquipments(string searchKey, int clientId = 0, int adresseId = 0, int offset = 0, int limit = 0);

        Task<Equipment> GetEquipmentDetail(Guid id);

        Task<List<Gamme>> GetGammes(Equipment equipment);

        Task<List<MediaLink>> GetMediaLinks(Equipment equipment);

        Task<List<Intervention>> GetInterventions(Equipment equipment);
    }
}
