/*
 * Contract for interventions: lists by day, by week range, postponed, not yet assigned and by
 * search; one intervention by Guid; server-side history and group pages; assignment; and filling
 * in Cerfa data. GetCategoryRelation, FillCerfa and FillCerfa15497 return their result directly;
 * every other member is asynchronous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;
using Evrelor.Models.Response;

namespace Evrelor.IServices
{
    public interface IInterventionService
    {
        /// <summary>
        /// showNotDone and a limit are shared with the week and search lists, so all three can be
        /// filtered and capped alike.
        /// </summary>
        Task<List<Intervention>> GetInterventions(DateTime day, bool showNotDone, int limit);

        Task<List<Intervention>> GetPostponeInterventions();

        Task<List<Intervention>> GetInterventionsByWeek(DateTime start, DateTime end, bool showNotDone, int limit);

        Task<List<Intervention>> SearchInterventions(string searchKey, bool showNotDone, int limit);

        Task<Intervention> GetIntervention(Guid id);

        Category GetCategoryRelation(Category category);

        /// <summary>
        /// Takes a group server id and a page number instead of an offset and limit.
        /// </summary>
        Task<InterventionGroupResponse> GetInterventionByGroupId(int groupId, int page);

        Task<InterventionHistoryRespone> GetInterventionHistory(int interventionServerId);

        /// <summary>
        /// Unlike GetInterventions, the day is nullable and the list is paged by offset.
        /// </summary>
        Task<List<Intervention>> GetInterventionsNotAssigned(DateTime? day, int offset, int limit);

        /// <summary>
        /// Keyed by the intervention's server id rather than its Guid; the result comes back as a
        /// string.
        /// </summary>
        Task<string> SetInterventionAssignation(int interventionServerId);

        /// <summary>
        /// Sets the intervention's Cerfa 15497 sheets and Cerfa 1301 rows and check lists.
        /// </summary>
        Intervention FillCerfa(Intervention intervention);

        /// <summary>
        /// Gives a Cerfa 15497 sheet its choices and bottle lines.
        /// </summary>
        Cerfa15497New FillCerfa15497(Cerfa15497New sheet);
    }
}
